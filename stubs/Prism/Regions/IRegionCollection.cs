// Stand-in for Prism 6's Prism.Regions.IRegionCollection (Prism is not served): the regions of a
// region manager by name.
namespace Prism.Regions
{
    public partial interface IRegionCollection
    {
        IRegion this[string regionName] { get; }

        bool ContainsRegionWithName(string regionName);

        bool Remove(string regionName);
    }
}
