// Stand-in for Prism 6's Prism.Regions.IRegionManager (Prism is not served): the region manager
// the host hands out; views are added to a named region.
namespace Prism.Regions
{
    public partial interface IRegionManager
    {
        IRegionManager AddToRegion(string regionName, object view);
    }
}
