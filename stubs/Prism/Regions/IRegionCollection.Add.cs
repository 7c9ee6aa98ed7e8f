// Stand-in for Prism 6's Prism.Regions.IRegionCollection.Add (Prism is not served): registers a
// region under its name.
namespace Prism.Regions
{
    public partial interface IRegionCollection
    {
        void Add(IRegion region);
    }
}
