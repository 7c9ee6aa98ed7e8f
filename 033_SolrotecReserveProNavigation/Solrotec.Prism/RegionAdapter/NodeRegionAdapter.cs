/*
 * The adapter attaches handlers only to the region, so data flows one way: region activation
 * decides what the node shows, and nothing on the node changes the region.
 */
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using Prism.Regions;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.Prism.RegionAdapter
{
    /// <summary>
    /// A region hosted by a navigation Node: the node's Content is the region's active view. The
    /// first view added becomes active.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class NodeRegionAdapter : RegionAdapterBase<Node>
    {
        [ImportingConstructor]
        public NodeRegionAdapter(IRegionBehaviorFactory regionBehaviorFactory) : base(regionBehaviorFactory)
        {
        }

        protected override void Adapt(IRegion region, Node regionTarget)
        {
            region.Views.CollectionChanged += (s, e) =>
            {
                // Only the first item of a batch is activated, and only while nothing is active.
                if (e.Action == NotifyCollectionChangedAction.Add && !region.ActiveViews.Any())
                    region.Activate(e.NewItems[0]);
            };
            // With no active view, or an active view that is not a UIElement, Content becomes null
            // and the node shows nothing.
            region.ActiveViews.CollectionChanged += (s, e) =>
                regionTarget.Content = region.ActiveViews.FirstOrDefault() as UIElement;
        }

        protected override IRegion CreateRegion()
        {
            return new SingleActiveRegion();
        }
    }
}
