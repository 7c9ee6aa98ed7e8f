/*
 * Handles drops of NavNodeElement objects onto a WPF TreeView by moving or copying the dragged
 * node to the spot nearest the cursor. On each drop the handler clears a shared candidate list,
 * DropScan walks the realized tree items recursively and records every marked drop target near the
 * cursor, and the candidate closest to the cursor wins. The winner either adopts the dragged node
 * as a child or gets it as a sibling above or below itself. With no candidate, the node is
 * appended to the tree's root collection when ItemsSource is an ObservableCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views.Behaviors
{
    public class NavNodeDropBehavior : Behavior<TreeView>
    {
        /// <summary>
        /// Margin in WPF units around each drop target that still counts as near; a 100x20 target
        /// accepts cursor points from (-10,-10) to (110,30).
        /// </summary>
        private const double WiggleRoom = 10;

        /// <summary>
        /// Filled by DropScan during a single drop and read right after, so it must be cleared
        /// before every scan or stale nodes from earlier drops could win.
        /// </summary>
        private readonly List<DropInfo> _listDropInfo = new List<DropInfo>();

        protected override void OnAttached()
        {
            AssociatedObject.Drop += AssociatedObject_Drop;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Drop -= AssociatedObject_Drop;
        }

        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            NavNodeElement sourceNode = e.Data.GetData(typeof(NavNodeElement)) as NavNodeElement;
            if (sourceNode != null)
            {
                TreeView targetTreeView = sender as TreeView;

                _listDropInfo.Clear();

                DropScan(targetTreeView.Items, e, targetTreeView.ItemContainerGenerator);

                if (_listDropInfo.Count > 0)
                {
                    // Detaching happens before the target index is computed, so when source and
                    // target share a parent the IndexOf below already reflects the removal; for
                    // system nodes sourceNode becomes a clone and the original stays put.
                    DetachNavNode(ref sourceNode);

                    // Min orders by CompareTo, which looks only at DistanceToDropPoint, so the
                    // candidate whose center is closest to the cursor wins.
                    DropInfo target = _listDropInfo.Min();

                    // Becoming a child needs the cursor inside the target's real bounds, not just
                    // the margin, and the target must be a RiskSegmentTree node; anything else
                    // becomes a sibling.
                    if (target.IsDropTarget && target.Node.NodeType == NavNodeElement.ItemType.RiskSegmentTree)
                    {
                        // An expanded node shows the new child first, right under its header; a
                        // collapsed one gets it appended and is then expanded so the drop is
                        // visible.
                        if (target.Node.IsExpanded)
                        {
                            target.Node.Children.Insert(0, sourceNode);
                        }
                        else
                        {
                            target.Node.Children.Add(sourceNode);
                            target.Node.IsExpanded = true;
                        }
                    }
                    else
                    {
                        // For example, a target at index 2 with the cursor below its center gives
                        // insertion point 3, just after it.
                        int targetInsertionPoint = target.Node.Parent.Children.ToList().IndexOf(target.Node);
                        if (!target.IsAboveCenter)
                        {
                            targetInsertionPoint++;
                        }

                        if (targetInsertionPoint > target.Node.Parent.Children.Count)
                        {
                            target.Node.Parent.Children.Add(sourceNode);
                        }
                        else
                        {
                            target.Node.Parent.Children.Insert(targetInsertionPoint, sourceNode);
                        }
                    }

                    e.Handled = true;
                }
                else
                {
                    // we were dropped in empty space
                    ObservableCollection<NavNodeElement> TreeViewItemSource = (targetTreeView.ItemsSource as ObservableCollection<NavNodeElement>);
                    if (TreeViewItemSource != null )
                    {
                        DetachNavNode(ref sourceNode);
                        TreeViewItemSource.Add(sourceNode);
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Taken by ref so the caller's variable is replaced by the clone for system nodes.
        /// </summary>
        private void DetachNavNode(ref NavNodeElement node)
        {
            if (node.IsSystemNode)
            {
                // this will be replaced because we can only have one instance per node 
                node = node.Clone();
            }
            else
            {
                // remove it from old location
                node.Parent.Children.Remove(node);
            }
        }

        /// <summary>
        /// Only items whose containers are generated are measured, and the dragged node is skipped
        /// together with its subtree, so it can never be its own target; children of expanded items
        /// are scanned before their parent.
        /// </summary>
        private void DropScan(ItemCollection collection, DragEventArgs e, ItemContainerGenerator generator)
        {
            NavNodeElement draggedData = (NavNodeElement)e.Data.GetData(typeof(NavNodeElement));
            foreach (NavNodeElement node in collection)
            {
                if (node != draggedData)
                {
                    TreeViewItem item = (TreeViewItem)generator.ContainerFromItem(node);
                    if (item != null)
                    {
                        FrameworkElement visualTarget = (FrameworkElement)FindVisualDropTarget(item);
                        if (visualTarget != null)
                        {
                            if (item.IsExpanded)
                            {
                                DropScan(item.Items, e, item.ItemContainerGenerator);
                            }

                            Point posnRelativeToTarget = e.GetPosition(visualTarget);

                            Rect targetBounds = new Rect(0, 0, visualTarget.ActualWidth, visualTarget.ActualHeight);
                            Rect wiggleBounds = new Rect(-WiggleRoom, -WiggleRoom,
                                visualTarget.ActualWidth + 2 * WiggleRoom,
                                visualTarget.ActualHeight + 2 * WiggleRoom);

                            // Straight-line distance from cursor to target center; a 100x20 target
                            // with the cursor at (50,25) gives 15, inside the margin but not the
                            // bounds, and below center.
                            double distance =
                                Math.Sqrt(Math.Pow(visualTarget.ActualWidth/2 - posnRelativeToTarget.X, 2) +
                                          Math.Pow(visualTarget.ActualHeight/2 - posnRelativeToTarget.Y, 2));
                            DropInfo info = new DropInfo
                            {
                                Node = node,
                                DistanceToDropPoint = distance,
                                IsDropTarget = targetBounds.Contains(posnRelativeToTarget),
                                IsAboveCenter = posnRelativeToTarget.Y < (visualTarget.ActualHeight/2)
                            };

                            if (wiggleBounds.Contains(posnRelativeToTarget))
                            {
                                _listDropInfo.Add(info);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual children, not the node itself, returning the first
        /// element whose attached IsVisualDropTarget flag is set, or null when none is found.
        /// </summary>
        public static DependencyObject FindVisualDropTarget(DependencyObject node)
        {
            DependencyObject visualDropTarget = null;
            int numChildItems = VisualTreeHelper.GetChildrenCount(node);
            for (int i = 0; i < numChildItems; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(node, i);
                if (NavNodeElement.GetIsVisualDropTarget(child))
                {
                    visualDropTarget = child;
                }
                else
                {
                    visualDropTarget = FindVisualDropTarget(child);
                }

                if (visualDropTarget != null)
                {
                    break;
                }
            }

            return visualDropTarget;
        }

        private struct DropInfo : IComparable<DropInfo>
        {
            public NavNodeElement Node;
            public double DistanceToDropPoint;
            public bool IsDropTarget;
            public bool IsAboveCenter;

            /// <summary>
            /// Compares distance alone, so equal distances tie regardless of node or flags.
            /// </summary>
            public int CompareTo(DropInfo other)
            {
                if (DistanceToDropPoint < other.DistanceToDropPoint)
                    return -1;
                if (DistanceToDropPoint > other.DistanceToDropPoint)
                    return 1;

                return 0;
            }
        }
    }
}
