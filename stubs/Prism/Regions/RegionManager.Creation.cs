// Stand-in for Prism 6's region creation (Prism is not served): an element given a RegionName gets
// a region from the adapter that RegionAdapterMappings (from the service locator) names for its
// type, registered with the region manager attached to it or to its nearest ancestor. An element
// whose manager cannot be found yet waits until it is loaded, or until UpdateRegions is called (as
// the region collection does before each look-up).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CommonServiceLocator;

namespace Prism.Regions
{
    public partial class RegionManager
    {
        private static readonly List<WeakReference> _pendingRegionTargets = new List<WeakReference>();

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue == null)
                return;
            lock (_pendingRegionTargets)
                _pendingRegionTargets.Add(new WeakReference(d));
            if (d is FrameworkElement element && !element.IsLoaded)
            {
                RoutedEventHandler loaded = null;
                loaded = (s, a) => { element.Loaded -= loaded; UpdateRegions(); };
                element.Loaded += loaded;
            }
            UpdateRegions();
        }

        /// <summary>
        /// Creates the region of every named element whose region manager can now be found.
        /// </summary>
        public static void UpdateRegions()
        {
            if (!ServiceLocator.IsLocationProviderSet)
                return;
            List<DependencyObject> ready;
            lock (_pendingRegionTargets)
            {
                _pendingRegionTargets.RemoveAll(r => !r.IsAlive);
                ready = _pendingRegionTargets.Select(r => r.Target as DependencyObject)
                                             .Where(t => t != null && FindRegionManager(t) != null).ToList();
                _pendingRegionTargets.RemoveAll(r => ready.Contains(r.Target));
            }
            foreach (var target in ready)
            {
                var mappings = ServiceLocator.Current.GetInstance<RegionAdapterMappings>();
                var region = mappings.GetMapping(target.GetType()).Initialize(target, GetRegionName(target));
                FindRegionManager(target).Regions.Add(region);
            }
        }

        private static IRegionManager FindRegionManager(DependencyObject target)
        {
            for (var element = target; element != null;
                 element = LogicalTreeHelper.GetParent(element) ?? (element is Visual ? VisualTreeHelper.GetParent(element) : null))
            {
                var manager = GetRegionManager(element);
                if (manager != null)
                    return manager;
            }
            return null;
        }
    }
}
