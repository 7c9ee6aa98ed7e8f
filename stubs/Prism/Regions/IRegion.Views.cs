// Stand-in for Prism 6's Prism.Regions.IRegion (Prism is not served): the views a region holds,
// which of them are active, its behaviours and the region manager it is registered with.
namespace Prism.Regions
{
    public partial interface IRegion
    {
        string Name { get; set; }

        IViewsCollection Views { get; }

        IViewsCollection ActiveViews { get; }

        IRegionManager RegionManager { get; set; }

        IRegionBehaviorCollection Behaviors { get; }

        IRegionManager Add(object view);

        IRegionManager Add(object view, string viewName);

        /// <summary>
        /// Adds the view under the name; with createRegionManagerScope the view gets a new region
        /// manager of its own (returned), else the region's manager is returned.
        /// </summary>
        IRegionManager Add(object view, string viewName, bool createRegionManagerScope);

        void Remove(object view);

        void Activate(object view);

        void Deactivate(object view);

        /// <summary>The view added under the name, or null.</summary>
        object GetView(string viewName);
    }
}
