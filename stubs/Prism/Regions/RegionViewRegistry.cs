// Stand-in for Prism 6's view discovery (Prism is not served): IRegionViewRegistry keeps, per region
// name, the views to create for it; RegionManager's RegisterViewWithRegion extension writes into the
// registry the service locator hands out.
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace Prism.Regions
{
    public interface IRegionViewRegistry
    {
        event EventHandler<ViewRegisteredEventArgs> ContentRegistered;

        IEnumerable<object> GetContents(string regionName);

        void RegisterViewWithRegion(string regionName, Type viewType);

        void RegisterViewWithRegion(string regionName, Func<object> getContentDelegate);
    }

    public class ViewRegisteredEventArgs : EventArgs
    {
        public ViewRegisteredEventArgs(string regionName, Func<object> getViewDelegate)
        {
            RegionName = regionName;
            GetView = getViewDelegate;
        }

        public string RegionName { get; }

        public Func<object> GetView { get; }
    }

    public class RegionViewRegistry : IRegionViewRegistry
    {
        private readonly IServiceLocator _serviceLocator;
        private readonly List<KeyValuePair<string, Func<object>>> _registrations = new List<KeyValuePair<string, Func<object>>>();

        public RegionViewRegistry(IServiceLocator serviceLocator)
        {
            _serviceLocator = serviceLocator;
        }

        /// <summary>
        /// A plain event holds each subscriber, such as an AutoPopulateRegionBehavior, for as long
        /// as the registry lives, unlike Prism, which keeps these listeners through weak delegates.
        /// </summary>
        public event EventHandler<ViewRegisteredEventArgs> ContentRegistered;

        /// <summary>Creates a new instance of each view registered for the region.</summary>
        public IEnumerable<object> GetContents(string regionName)
        {
            return _registrations.Where(r => r.Key == regionName).Select(r => r.Value()).ToList();
        }

        public void RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (viewType == null)
                throw new ArgumentNullException(nameof(viewType));
            RegisterViewWithRegion(regionName, () => _serviceLocator.GetInstance(viewType));
        }

        public void RegisterViewWithRegion(string regionName, Func<object> getContentDelegate)
        {
            if (regionName == null)
                throw new ArgumentNullException(nameof(regionName));
            if (getContentDelegate == null)
                throw new ArgumentNullException(nameof(getContentDelegate));
            _registrations.Add(new KeyValuePair<string, Func<object>>(regionName, getContentDelegate));
            ContentRegistered?.Invoke(this, new ViewRegisteredEventArgs(regionName, getContentDelegate));
        }
    }

    public static class RegionManagerExtensions
    {
        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Type viewType)
        {
            ServiceLocator.Current.GetInstance<IRegionViewRegistry>().RegisterViewWithRegion(regionName, viewType);
            return regionManager;
        }

        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Func<object> getContentDelegate)
        {
            ServiceLocator.Current.GetInstance<IRegionViewRegistry>().RegisterViewWithRegion(regionName, getContentDelegate);
            return regionManager;
        }
    }

    /// <summary>
    /// Fills its region with the views registered for the region's name, at once and as more are
    /// registered.
    /// </summary>
    public class AutoPopulateRegionBehavior : RegionBehavior
    {
        public const string BehaviorKey = "AutoPopulate";

        private readonly IRegionViewRegistry _registry;

        public AutoPopulateRegionBehavior(IRegionViewRegistry registry)
        {
            _registry = registry ?? throw new ArgumentNullException(nameof(registry));
        }

        /// <summary>
        /// Reads Region.Name at once, whereas Prism subscribes to the region's PropertyChanged when
        /// the name is still null or empty and starts populating only once a name is set.
        /// </summary>
        protected override void OnAttach()
        {
            foreach (var view in _registry.GetContents(Region.Name))
                AddView(view);
            _registry.ContentRegistered += OnContentRegistered;
        }

        private void OnContentRegistered(object sender, ViewRegisteredEventArgs e)
        {
            if (e.RegionName == Region.Name)
                AddView(e.GetView());
        }

        private void AddView(object view)
        {
            if (!Region.Views.Contains(view))
                Region.Add(view);
        }
    }
}
