// Stand-in for Syncfusion's TabControlExt and TabItemExt (Syncfusion.Windows.Tools.Controls, not
// served): a WPF TabControl that also raises SelectedItemChangedEvent with the old and new selected
// item, and keeps the tab being dragged in the static DragSourceObject and DraggedItem (which
// windows clear when they close). Tabs are not dragged here.
using System;
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    public delegate void SelectedItemChangedEventHandler(object sender, SelectedItemChangedEventArgs e);

    public class SelectedItemChangedEventArgs : EventArgs
    {
        public SelectedItemChangedEventArgs(object oldSelectedItem, object newSelectedItem)
        {
            OldSelectedItem = oldSelectedItem;
            NewSelectedItem = newSelectedItem;
        }

        public object OldSelectedItem { get; private set; }

        public object NewSelectedItem { get; private set; }
    }

    public class TabControlExt : TabControl
    {
        public static object DragSourceObject { get; set; }

        public static object DraggedItem { get; set; }

        public event SelectedItemChangedEventHandler SelectedItemChangedEvent;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (e.OriginalSource != this)
                return;
            var oldItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
            SelectedItemChangedEvent?.Invoke(this, new SelectedItemChangedEventArgs(oldItem, SelectedItem));
        }
    }

    public class TabItemExt : TabItem
    {
    }
}
