using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Windows;
using Prism.Regions;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.Prism.RegionBehaviors
{
    /// <summary>
    /// Hands each view of the region, and its DataContext, that is IRegionManagerAware the region
    /// manager it works with: the view's own scoped manager when it was added with a scope, else
    /// the region's. A view that leaves the region is given null.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class RegionAwareBehaviour : RegionBehavior
    {
        protected override void OnAttach()
        {
            Apply(new List<object>(Region.Views), true);
            Region.Views.CollectionChanged += OnViewsChanged;
        }

        private void OnViewsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                Apply(e.OldItems, false);
            if (e.NewItems != null)
                Apply(e.NewItems, true);
        }

        private void Apply(IList views, bool added)
        {
            foreach (var view in views)
            {
                IRegionManager manager = null;
                if (added)
                    manager = (view is DependencyObject element ? RegionManager.GetRegionManager(element) : null) ?? Region.RegionManager;
                SetRegionManager(view, manager);
                if (view is FrameworkElement frameworkElement)
                    SetRegionManager(frameworkElement.DataContext, manager);
            }
        }

        private static void SetRegionManager(object target, IRegionManager manager)
        {
            if (target is IRegionManagerAware aware)
                aware.RegionManager = manager;
        }
    }
}
