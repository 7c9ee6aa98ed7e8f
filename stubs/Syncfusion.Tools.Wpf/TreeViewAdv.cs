// Stand-in for Syncfusion's TreeViewAdv, TreeViewItemAdv and TreeViewColumnHeader
// (Syncfusion.Windows.Tools.Controls, not served): a tree whose SelectedTreeItem is the selected
// item (a top-level item or the data of a nested container); selecting raises SelectedItemChanged
// (old, new) and SelectionChanged. It draws plain WPF item containers.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// With no template, this stub shows its items as plain containers: IsExpanded collapses
    /// nothing, and clicking an item does not select it, unlike Syncfusion's TreeViewAdv, which
    /// draws expandable nodes and selects one on click. Selection here changes only through
    /// SelectedTreeItem or a container's IsSelected.
    /// </summary>
    public class TreeViewAdv : ItemsControl
    {
        public static readonly DependencyProperty SelectedTreeItemProperty =
            DependencyProperty.Register("SelectedTreeItem", typeof(object), typeof(TreeViewAdv), new PropertyMetadata(null, OnSelectedTreeItemChanged));

        public static readonly RoutedEvent SelectedItemChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedItemChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(TreeViewAdv));

        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(TreeViewAdv));

        public object SelectedTreeItem
        {
            get { return GetValue(SelectedTreeItemProperty); }
            set { SetValue(SelectedTreeItemProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged
        {
            add { AddHandler(SelectedItemChangedEvent, value); }
            remove { RemoveHandler(SelectedItemChangedEvent, value); }
        }

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemAdv();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItemAdv;
        }

        private static void OnSelectedTreeItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tree = (TreeViewAdv)d;
            tree.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, SelectedItemChangedEvent));
            tree.RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent,
                e.OldValue == null ? new object[0] : new[] { e.OldValue },
                e.NewValue == null ? new object[0] : new[] { e.NewValue }));
        }
    }

    public class TreeViewItemAdv : HeaderedItemsControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(TreeViewItemAdv), new PropertyMetadata(false, OnIsSelectedChanged));

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(TreeViewItemAdv), new PropertyMetadata(false));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemAdv();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItemAdv;
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue)
                return;
            var container = (TreeViewItemAdv)d;
            var owner = ItemsControl.ItemsControlFromItemContainer(container);
            var item = owner?.ItemContainerGenerator.ItemFromContainer(container) ?? container;
            for (var parent = owner; parent != null; parent = ItemsControl.ItemsControlFromItemContainer(parent))
            {
                if (parent is TreeViewAdv tree)
                {
                    tree.SelectedTreeItem = item;
                    return;
                }
            }
        }
    }

    public class TreeViewColumnHeader : Control
    {
    }
}
