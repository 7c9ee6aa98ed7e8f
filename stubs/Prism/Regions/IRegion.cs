// Stand-in for Prism 6's Prism.Regions.IRegion (Prism is not served): one named region and the
// object its views are shown for, and navigation to a named view.
namespace Prism.Regions
{
    public partial interface IRegion
    {
        object Context { get; set; }

        /// <summary>Shows the view registered under the given name in this region.</summary>
        void RequestNavigate(System.Uri target);
    }
}
