// Stand-in for Prism 6's Prism.Regions.IRegionManager.Regions (Prism is not served): the named
// regions the host has set up.
namespace Prism.Regions
{
    public partial interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }
}
