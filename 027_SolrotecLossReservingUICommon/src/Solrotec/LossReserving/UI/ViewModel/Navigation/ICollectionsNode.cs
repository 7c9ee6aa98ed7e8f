/*
 * Base tree node with an id, an editable name and a leaf flag.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Navigation
{
    public interface ICollectionsNode
    {
        string Id { get; }
        string Name { get; set; }
        bool IsLeaf { get; }
    }
}
