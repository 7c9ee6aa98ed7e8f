using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Windows;
using Prism.Regions;
using Solrotec.Prism.Interfaces;

namespace Solrotec.Prism.RegionAdapter
{
    /// <summary>
    /// A region hosted by a main window: each view is shown in a peer window of its own (created by
    /// the window when it is an IAbstractDesktop, and kept in its PeerWindows). The active view is
    /// the peer window that has the focus; activating a view brings its window up, removing it
    /// closes the window, and closing the window removes the view.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class WindowRegionAdapter : RegionAdapterBase<Window>
    {
        [ImportingConstructor]
        public WindowRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, Window regionTarget)
        {
            var desktop = regionTarget as IAbstractDesktop;
            var windows = new Dictionary<object, Window>();

            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (var view in e.NewItems)
                    {
                        var window = desktop?.CreatePeer() ?? new Window();
                        window.Content = view;
                        window.Title = ViewTitle.Of(view);
                        windows.Add(view, window);
                        desktop?.PeerWindows.Add(window);
                        window.Activated += (ws, we) => region.Activate(view);
                        window.Deactivated += (ws, we) => region.Deactivate(view);
                        window.Closed += (ws, we) =>
                        {
                            desktop?.PeerWindows.Remove(window);
                            if (windows.Remove(view))
                                region.Remove(view);
                        };
                        window.Show();
                    }
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (var view in e.OldItems)
                    {
                        if (windows.TryGetValue(view, out var window))
                        {
                            windows.Remove(view);
                            window.Close();
                        }
                    }
                }
            };

            region.ActiveViews.CollectionChanged += (s, e) =>
            {
                if (e.Action != NotifyCollectionChangedAction.Add)
                    return;
                foreach (var view in e.NewItems)
                {
                    var window = windows[view];
                    if (window.WindowState == WindowState.Minimized)
                        window.WindowState = WindowState.Normal;
                    if (!window.IsActive)
                        window.Activate();
                }
            };
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }
}
