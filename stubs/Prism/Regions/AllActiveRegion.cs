// Stand-in for Prism 6's Prism.Regions.AllActiveRegion (Prism is not served): a region whose
// views are all active from the moment they are added.
using System;

namespace Prism.Regions
{
    public class AllActiveRegion : Region
    {
        public override IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            var manager = base.Add(view, viewName, createRegionManagerScope);
            Activate(view);
            return manager;
        }

        public override void Deactivate(object view)
        {
            throw new InvalidOperationException("The views of region '" + Name + "' cannot be deactivated.");
        }
    }
}
