// Stand-in for Prism 6's Prism.Regions.SingleActiveRegion (Prism is not served): a region in
// which activating a view deactivates the one that was active.
using System.Linq;

namespace Prism.Regions
{
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            foreach (var active in ActiveViews.Where(v => v != view).ToList())
                Deactivate(active);
            base.Activate(view);
        }
    }
}
