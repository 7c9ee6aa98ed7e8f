/*
 * Keeps an Accordion in step with a Prism region in both directions. Region additions and removals
 * add or remove AccordionItems, region activation sets the accordion's selection, and user
 * selection activates the matching view. A dictionary shared by the three handlers maps each view
 * to its item.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using Prism.Regions;

namespace Solrotec.Prism.RegionAdapter
{
    /// <summary>
    /// A region hosted by an Accordion: each view is the content of an AccordionItem headed by the
    /// view's title, and the selected item is the active view (both ways). The first view added
    /// becomes active.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class AccordionRegionAdapter : RegionAdapterBase<Accordion>
    {
        [ImportingConstructor]
        public AccordionRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, Accordion regionTarget)
        {
            // Maps each view to the item that wraps it; Dictionary.Add throws if the same view
            // object is added twice.
            var items = new Dictionary<object, AccordionItem>();

            region.Views.CollectionChanged += (s, e) =>
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (var view in e.NewItems)
                    {
                        var item = new AccordionItem { Header = ViewTitle.Of(view), Content = view };
                        items.Add(view, item);
                        regionTarget.Items.Add(item);
                    }
                    // Only the first view of a batch is activated, and only while nothing is
                    // active, so later additions leave the current selection alone.
                    if (!region.ActiveViews.Any())
                        region.Activate(e.NewItems[0]);
                }
                else if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    foreach (var view in e.OldItems)
                    {
                        regionTarget.Items.Remove(items[view]);
                        items.Remove(view);
                    }
                }
            };

            region.ActiveViews.CollectionChanged += (s, e) =>
            {
                var active = region.ActiveViews.FirstOrDefault();
                // Every change, deactivation included, re-reads the region; with no active view
                // the accordion's selection is cleared.
                regionTarget.SelectedItem = active == null ? null : items[active];
            };

            regionTarget.SelectionChanged += (s, e) =>
            {
                // SelectionChanged bubbles up from selectors nested inside item content, so only
                // the accordion's own changes are handled.
                if (e.OriginalSource != regionTarget)
                    return;
                var view = (e.AddedItems.Cast<object>().FirstOrDefault() as AccordionItem)?.Content;
                // Views already removed or already active are skipped, so a selection set by the
                // handler above does not activate again.
                if (view != null && region.Views.Contains(view) && !region.ActiveViews.Contains(view))
                    region.Activate(view);
            };
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }
}
