// Stand-in for Prism 6's ContentControlRegionAdapter and ItemsControlRegionAdapter (Prism is not
// served): the adapters the bootstrapper maps for WPF's ContentControl (its Content is the region's
// active view; the first view added becomes active) and ItemsControl (its items are the region's
// views, all active).
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls;

namespace Prism.Regions
{
    public class ContentControlRegionAdapter : RegionAdapterBase<ContentControl>
    {
        public ContentControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ContentControl regionTarget)
        {
            // Prism's adapter also throws when Content is bound; this stub checks only the value.
            if (regionTarget.Content != null)
                throw new InvalidOperationException("A ContentControl that hosts a region must have no content of its own.");
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                    region.Activate(e.NewItems[0]);
            };
            region.ActiveViews.CollectionChanged += (s, e) => regionTarget.Content = region.ActiveViews.FirstOrDefault();
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }

    public class ItemsControlRegionAdapter : RegionAdapterBase<ItemsControl>
    {
        public ItemsControlRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, ItemsControl regionTarget)
        {
            // Existing items throw here; Prism's adapter moves them into the region and then sets
            // ItemsSource to region.Views instead of copying views into Items.
            if (regionTarget.Items.Count > 0 || regionTarget.ItemsSource != null)
                throw new InvalidOperationException("An ItemsControl that hosts a region must have no items of its own.");
            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.OldItems != null)
                    foreach (var view in e.OldItems)
                        regionTarget.Items.Remove(view);
                if (e.NewItems != null)
                    foreach (var view in e.NewItems)
                        regionTarget.Items.Add(view);
            };
        }

        protected override IRegion CreateRegion()
        {
            return new AllActiveRegion();
        }
    }
}
