/*
 * Token that points at a view through a data path and a tag, with the view type kept as text.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class NavigationElementViewReferenceToken : NavigationCompositeElementToken
    {
        public string DataPath { get; set; }

        public string Tag { get; set; }

        public string ViewTypeAsString { get; set; }
    }
}
