// Stand-in for Prism 6's Prism.Regions.Region (Prism is not served): holds named views, keeps
// which are active, runs its behaviours and navigates to a view by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using CommonServiceLocator;

namespace Prism.Regions
{
    public class Region : IRegion
    {
        private readonly ViewsCollection _views = new ViewsCollection();
        private readonly ViewsCollection _activeViews = new ViewsCollection();
        private readonly Dictionary<object, string> _viewNames = new Dictionary<object, string>();

        public Region()
        {
            Behaviors = new RegionBehaviorCollection(this);
        }

        public string Name { get; set; }

        public object Context { get; set; }

        public IViewsCollection Views => _views;

        public IViewsCollection ActiveViews => _activeViews;

        public IRegionManager RegionManager { get; set; }

        public IRegionBehaviorCollection Behaviors { get; }

        public IRegionManager Add(object view)
        {
            return Add(view, null, false);
        }

        /// <summary>
        /// A null or empty name passes through here to the unnamed add; Prism's Region throws
        /// ArgumentException for it.
        /// </summary>
        public IRegionManager Add(object view, string viewName)
        {
            return Add(view, viewName, false);
        }

        public virtual IRegionManager Add(object view, string viewName, bool createRegionManagerScope)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            if (_views.Contains(view))
                throw new InvalidOperationException("The view is already in region '" + Name + "'.");
            if (viewName != null && GetView(viewName) != null)
                throw new InvalidOperationException("Region '" + Name + "' already has a view named '" + viewName + "'.");

            IRegionManager manager = RegionManager;
            if (createRegionManagerScope)
            {
                if (RegionManager == null)
                    throw new InvalidOperationException("Region '" + Name + "' has no region manager to create a scope from.");
                manager = RegionManager.CreateRegionManager();
                if (view is DependencyObject element)
                    global::Prism.Regions.RegionManager.SetRegionManager(element, manager);
            }
            if (viewName != null)
                _viewNames[view] = viewName;
            _views.Add(view);
            return manager;
        }

        public virtual void Remove(object view)
        {
            if (!_views.Contains(view))
                throw new ArgumentException("The view is not in region '" + Name + "'.", nameof(view));
            _activeViews.Remove(view);
            _views.Remove(view);
            _viewNames.Remove(view);
        }

        public virtual void Activate(object view)
        {
            if (!_views.Contains(view))
                throw new ArgumentException("The view is not in region '" + Name + "'.", nameof(view));
            if (!_activeViews.Contains(view))
                _activeViews.Add(view);
        }

        /// <summary>
        /// A view not in the region is ignored here; Prism's Region throws ArgumentException for
        /// it, as Activate and Remove do.
        /// </summary>
        public virtual void Deactivate(object view)
        {
            _activeViews.Remove(view);
        }

        public object GetView(string viewName)
        {
            if (string.IsNullOrEmpty(viewName))
                throw new ArgumentException("A view name is required.", nameof(viewName));
            return _viewNames.Where(p => p.Value == viewName).Select(p => p.Key).FirstOrDefault();
        }

        /// <summary>
        /// Shows the view the target names: a view of the region added under that name or of a
        /// type of that name (and, when it is INavigationAware, accepting the navigation), else a
        /// new one from the service locator under that contract name. The active views are told
        /// they are left, and the target that it is shown.
        /// </summary>
        public void RequestNavigate(Uri target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            var name = target.OriginalString.Split('?')[0];
            var context = new NavigationContext(new RegionNavigationService(this), target);

            var view = _views.FirstOrDefault(v =>
                    (_viewNames.TryGetValue(v, out var n) && n == name || v.GetType().Name == name || v.GetType().FullName == name)
                    && (!(v is INavigationAware aware) || aware.IsNavigationTarget(context)));
            if (view == null)
            {
                view = ServiceLocator.Current.GetInstance<object>(name);
                Add(view);
            }

            // Only the view itself is asked for INavigationAware, and nothing is confirmed or
            // journaled; Prism's navigation service also calls the view's DataContext, honours
            // IConfirmNavigationRequest and records a journal entry.
            foreach (var active in _activeViews.Where(v => v != view).ToList())
                (active as INavigationAware)?.OnNavigatedFrom(context);
            Activate(view);
            (view as INavigationAware)?.OnNavigatedTo(context);
        }

        internal string GetViewName(object view)
        {
            return _viewNames.TryGetValue(view, out var name) ? name : null;
        }
    }
}
