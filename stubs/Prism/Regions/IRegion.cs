// Stand-in for Prism 6's Prism.Regions.IRegion (Prism is not served): one named region and the
// object its views are shown for.
namespace Prism.Regions
{
    public interface IRegion
    {
        object Context { get; set; }
    }
}
