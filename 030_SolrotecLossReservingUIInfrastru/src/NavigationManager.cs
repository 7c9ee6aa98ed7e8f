/*
 * Attached properties through which elements and Node objects join a Navigator. Navigator and
 * NavType share one callback, which attaches the element once both are set, whichever is set last.
 * Setting IsSelected or IsSecondarySelected to true on a Node records it on its navigator as the
 * primary selected node or the current content node. Setting ParentSelector queues binding to that
 * selector on the dispatcher. GetSelectedNode searches a Node tree using the ViewInstance and
 * IsSelected values stored here.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    public static class NavigationManager
    {
        /// <summary>
        /// Role of an element in navigation. The default Unknown keeps OnNavigatorChanged from
        /// attaching the element.
        /// </summary>
        public enum NavType
        {
            Unknown,
            Primary,
            PrimaryData,
            PrimaryModels,
            Secondary,
            Selector,
            Content,
            PrimaryNoSelector,
            NodeInTag
        };

        public static readonly DependencyProperty NavigatorProperty = DependencyProperty.RegisterAttached(
            "Navigator",
            typeof(Navigator),
            typeof(NavigationManager),
            new PropertyMetadata(OnNavigatorChanged));

        public static readonly DependencyProperty ItemStyleTemplateProperty = DependencyProperty.RegisterAttached(
            "ItemStyleTemplate",
            typeof(Style),
            typeof(NavigationManager),
            new PropertyMetadata());

        /// <summary>
        /// Shares OnNavigatorChanged with NavigatorProperty, so attachment happens whichever of the
        /// two is set first.
        /// </summary>
        public static readonly DependencyProperty NavTypeProperty = DependencyProperty.RegisterAttached(
            "NavType",
            typeof(NavType),
            typeof(NavigationManager),
            new PropertyMetadata(NavType.Unknown, OnNavigatorChanged));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.RegisterAttached(
            "IsSelected",
            typeof(bool),
            typeof(NavigationManager),
            new PropertyMetadata(OnIsSelectedChanged));

        public static readonly DependencyProperty IsSecondarySelectedProperty = DependencyProperty.RegisterAttached(
            "IsSecondarySelected",
            typeof(bool),
            typeof(NavigationManager),
            new PropertyMetadata(OnIsSecondarySelectedChanged));

        public static readonly DependencyProperty ParentSelectorProperty = DependencyProperty.RegisterAttached(
            "ParentSelector",
            typeof(Selector),
            typeof(NavigationManager),
            new PropertyMetadata(OnParentSelectorChanged));

        /// <summary>
        /// Stored only; nothing in these methods reads StyleMap, ItemStyleTemplate or Node.
        /// </summary>
        public static readonly DependencyProperty StyleMapProperty = DependencyProperty.RegisterAttached(
            "StyleMap",
            typeof(StyleMap),
            typeof(NavigationManager),
            new PropertyMetadata(null));

        public static readonly DependencyProperty NodeProperty = DependencyProperty.RegisterAttached(
            "Node",
            typeof(Node),
            typeof(NavigationManager),
            new PropertyMetadata());

        /// <summary>
        /// View linked to a Node. When it implements ISupportSelectedNode, GetSelectedNode asks it
        /// instead of searching the subtree.
        /// </summary>
        public static readonly DependencyProperty ViewInstanceProperty = DependencyProperty.RegisterAttached(
            "ViewInstance",
            typeof(object),
            typeof(NavigationManager),
            new PropertyMetadata());

        public static void SetNavigator(DependencyObject o, Navigator value)
        {
            o.SetValue(NavigatorProperty, value);
        }

        public static Navigator GetNavigator(DependencyObject o)
        {
            return (Navigator)o.GetValue(NavigatorProperty);
        }

        public static void SetItemStyleTemplate(DependencyObject o, Style value)
        {
            o.SetValue(ItemStyleTemplateProperty, value);
        }

        public static Style GetItemStyleTemplate(DependencyObject o)
        {
            return (Style)o.GetValue(ItemStyleTemplateProperty);
        }

        public static void SetNavType(DependencyObject o, NavType value)
        {
            o.SetValue(NavTypeProperty, value);
        }

        public static NavType GetNavType(DependencyObject o)
        {
            return (NavType)o.GetValue(NavTypeProperty);
        }

        public static void SetIsSelected(DependencyObject o, bool value)
        {
            o.SetValue(IsSelectedProperty, value);
        }

        public static bool GetIsSelected(DependencyObject o)
        {
            return (bool)o.GetValue(IsSelectedProperty);
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a change to true acts, so clearing the flag leaves the navigator's
            // PrimarySelectedNode unchanged. Only Node objects are handled.
            if ((bool)e.NewValue)
            {
                if (d is Node n)
                {
                    ((Navigator)n.Navigator).PrimarySelectedNode = n;
                }
            }
        }

        public static void SetIsSecondarySelected(DependencyObject o, bool value)
        {
            o.SetValue(IsSecondarySelectedProperty, value);
        }

        public static bool GetIsSecondarySelected(DependencyObject o)
        {
            return (bool)o.GetValue(IsSecondarySelectedProperty);
        }

        private static void OnIsSecondarySelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Like IsSelected, but records the node as the navigator's CurrentContentNode. A
            // change to false is ignored.
            if ((bool)e.NewValue)
            {
                if (d is Node n)
                {
                    ((Navigator)n.Navigator).CurrentContentNode = n;
                }
            }
        }

        public static void SetParentSelector(DependencyObject o, Selector value)
        {
            o.SetValue(ParentSelectorProperty, value);
        }

        public static Selector GetParentSelector(DependencyObject o)
        {
            return (Selector)o.GetValue(ParentSelectorProperty);
        }

        public static void SetStyleMap(DependencyObject o, StyleMap value)
        {
            o.SetValue(StyleMapProperty, value);
        }

        public static StyleMap GetStyleMap(DependencyObject o)
        {
            return (StyleMap)o.GetValue(StyleMapProperty);
        }

        public static void SetNode(DependencyObject o, Node value)
        {
            o.SetValue(NodeProperty, value);
        }

        public static Node GetNode(DependencyObject o)
        {
            return (Node)o.GetValue(NodeProperty);
        }

        public static void SetViewInstance(DependencyObject o, object value)
        {
            o.SetValue(ViewInstanceProperty, value);
        }

        public static object GetViewInstance(DependencyObject o)
        {
            return o.GetValue(ViewInstanceProperty);
        }

        private static void OnNavigatorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only UIElements are attached. Both values are read fresh, and AttachToUIElement runs
            // again on each later change to either while both are set.
            if (d is UIElement el)
            {
                var navigator = GetNavigator(d);
                var type = GetNavType(d);
                if (navigator != null && type != NavType.Unknown)
                {
                    navigator.AttachToUIElement(d);
                }
            }
        }

        private static void OnParentSelectorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Setting null does nothing. GetNavigator is read when the queued action runs, not
            // now, so a Navigator set later in the same pass is found.
            if (e.NewValue is Selector sel)
            {
                d.Dispatcher.BeginInvoke(new Action(() =>
                {
                    GetNavigator(d).BindToParentSelector(d, sel);
                }));
            }
        }

        /// <summary>
        /// Search order: a view implementing ISupportSelectedNode answers for the node and its
        /// subtree. Otherwise the node itself is returned if IsSelected is true. Otherwise the
        /// children are searched depth-first. Example: with root A and children B and C where only
        /// C is selected, B's subtree yields null and C is returned.
        /// </summary>
        public static Node GetSelectedNode(Node node)
        {
            if (GetViewInstance(node) is ISupportSelectedNode supportsSelectedNode)
            {
                return supportsSelectedNode.GetSelectedNode();
            }
            else if (GetIsSelected(node))
            {
                return node;
            }
            else
            {
                // The first hit in child order ends the search, so if several nodes are selected,
                // the earliest one depth-first wins. A node with no selection anywhere below
                // returns null.
                foreach (Node c in node.Children)
                {
                    Node selected = GetSelectedNode(c);
                    if (selected != null)
                        return selected;
                }

                return null;
            }
        }
    }
}
