using System.Collections.Specialized;
using System.ComponentModel.Composition;
using Prism.Regions;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.Prism.RegionAdapter
{
    /// <summary>
    /// A region hosted by the floating-window Desktop (as its IFloatingWindowHost): each view added
    /// is opened on the desktop; activating a view activates its floating window, and the window the
    /// desktop activates becomes the active view. A floating window that closes leaves the region.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class DesktopRegionAdapter : RegionAdapterBase<IFloatingWindowHost>
    {
        [ImportingConstructor]
        public DesktopRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, IFloatingWindowHost regionTarget)
        {
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action != NotifyCollectionChangedAction.Add)
                    return;
                foreach (var view in e.NewItems)
                {
                    if (view is IFloatingWindow window)
                        window.Closed += (ws, we) =>
                        {
                            if (region.Views.Contains(view))
                                region.Remove(view);
                        };
                    regionTarget.Add(view);
                }
            };

            region.ActiveViews.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                    foreach (var view in e.NewItems)
                        if (view is IFloatingWindow window)
                            window.IsActive = true;
            };

            regionTarget.ActiveWindowChanged += (s, e) =>
            {
                if (e.NewValue != null && region.Views.Contains(e.NewValue) && !region.ActiveViews.Contains(e.NewValue))
                    region.Activate(e.NewValue);
            };
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }
}
