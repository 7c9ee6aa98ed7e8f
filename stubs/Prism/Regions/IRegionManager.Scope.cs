// Stand-in for Prism 6's Prism.Regions.IRegionManager.CreateRegionManager (Prism is not served):
// a new, empty region manager for a view that hosts regions of its own.
namespace Prism.Regions
{
    public partial interface IRegionManager
    {
        IRegionManager CreateRegionManager();
    }
}
