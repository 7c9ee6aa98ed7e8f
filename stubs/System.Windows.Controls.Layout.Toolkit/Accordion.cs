// Stand-in for the WPF Toolkit's System.Windows.Controls.Accordion and AccordionItem (layout
// toolkit, not served): an items control of headed panels of which one is selected; selecting an
// item raises SelectionChanged with the item added and the one left removed. It draws plain WPF
// headered content, not the toolkit's expanding panels.

namespace System.Windows.Controls
{
    public class Accordion : ItemsControl
    {
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(Accordion));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(Accordion), new PropertyMetadata(null, OnSelectedItemChanged));

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new AccordionItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is AccordionItem;
        }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var accordion = (Accordion)d;
            if ((e.OldValue as AccordionItem ?? accordion.ItemContainerGenerator.ContainerFromItem(e.OldValue)) is AccordionItem oldItem)
                oldItem.IsSelected = false;
            if ((e.NewValue as AccordionItem ?? accordion.ItemContainerGenerator.ContainerFromItem(e.NewValue)) is AccordionItem newItem)
                newItem.IsSelected = true;
            accordion.RaiseEvent(new SelectionChangedEventArgs(SelectionChangedEvent,
                e.OldValue == null ? new object[0] : new[] { e.OldValue },
                e.NewValue == null ? new object[0] : new[] { e.NewValue }));
        }
    }

    public class AccordionItem : HeaderedContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(AccordionItem), new PropertyMetadata(false, OnIsSelectedChanged));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var container = (AccordionItem)d;
            if (!((LogicalTreeHelper.GetParent(container) ?? ItemsControl.ItemsControlFromItemContainer(container)) is Accordion accordion))
                return;
            var item = accordion.Items.Contains(container) ? container : accordion.ItemContainerGenerator.ItemFromContainer(container);
            // Nothing is selected until an item or SelectedItem is set, and unselecting the
            // selected item sets SelectedItem to null; the toolkit's Accordion, in its default
            // SelectionMode of One, keeps one item selected.
            if ((bool)e.NewValue)
                accordion.SelectedItem = item;
            else if (Equals(accordion.SelectedItem, item))
                accordion.SelectedItem = null;
        }
    }
}
