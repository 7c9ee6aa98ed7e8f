// Stand-in for Syncfusion's GroupBar and BusyIndicator (Syncfusion.Windows.Tools.Controls, not
// served). GroupBar: a list of groups with a selected header, a selected object (whose change
// subclasses hook through OnSelectedObjectChanged), collapsed or not; Dispose lets go of its
// groups. BusyIndicator: content that cannot be used while IsBusy. Plain WPF controls.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    public class GroupBar : ItemsControl, IDisposable
    {
        public static readonly DependencyProperty SelectedObjectProperty =
            DependencyProperty.Register("SelectedObject", typeof(object), typeof(GroupBar),
                new PropertyMetadata(null, (d, e) => ((GroupBar)d).OnSelectedObjectChanged(e)));

        public static readonly DependencyProperty SelectedHeaderProperty =
            DependencyProperty.Register("SelectedHeader", typeof(object), typeof(GroupBar), new PropertyMetadata(null));

        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.Register("IsCollapsed", typeof(bool), typeof(GroupBar), new PropertyMetadata(false));

        public object SelectedObject
        {
            get { return GetValue(SelectedObjectProperty); }
            set { SetValue(SelectedObjectProperty, value); }
        }

        public object SelectedHeader
        {
            get { return GetValue(SelectedHeaderProperty); }
            set { SetValue(SelectedHeaderProperty, value); }
        }

        public bool IsCollapsed
        {
            get { return (bool)GetValue(IsCollapsedProperty); }
            set { SetValue(IsCollapsedProperty, value); }
        }

        protected virtual void OnSelectedObjectChanged(DependencyPropertyChangedEventArgs e)
        {
        }

        public void Dispose()
        {
            if (ItemsSource != null)
                ItemsSource = null;
            else
                Items.Clear();
            SelectedHeader = null;
            SelectedObject = null;
        }
    }

    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator),
                new PropertyMetadata(false, (d, e) => ((BusyIndicator)d).IsHitTestVisible = !(bool)e.NewValue));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }
    }
}
