/*
 * Collections node referring to a composite view, flagged when it is a system link.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Navigation
{
    public interface ICompositeViewReference: ICollectionsNode
    {
        bool IsSystemLink { get; }
    }
}
