/*
 * Abstract base that gives every navigation token an Id and a Name.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public abstract class NavigationCompositeElementToken
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
