/*
 * Token that adds a graph type to the base Id and Name.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class NavigationElementRpToken : NavigationCompositeElementToken
    {
        public string GraphType { get; set; }
    }
}
