using System;
using System.Windows;
using System.Windows.Input;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views.Behaviors
{
    /// <summary>
    /// Attached flag for the table lists and collections trees: pressing on a row (IDragSource)
    /// or tree node (NavNodeElement) and moving starts a drag of its own data object, which the
    /// print, export and extract lists and the collection cells take. A node shows IsDragging
    /// while it is dragged, so the folder view does not navigate meanwhile.
    /// </summary>
    public static class DragSourceBehavior
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(DragSourceBehavior), new PropertyMetadata(false, OnIsEnabledChanged));

        private static Point? _pressedAt;

        public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);

        public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= OnPressed;
            element.PreviewMouseMove -= OnMoved;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += OnPressed;
                element.PreviewMouseMove += OnMoved;
            }
        }

        private static void OnPressed(object sender, MouseButtonEventArgs e) => _pressedAt = e.GetPosition(null);

        private static void OnMoved(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed || _pressedAt == null)
                return;
            var moved = e.GetPosition(null) - _pressedAt.Value;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            _pressedAt = null;

            // The row or node pressed on is the data context of the element under the mouse
            // (empty list space and scroll bars carry the list's own context and start nothing).
            var item = (e.OriginalSource as FrameworkElement)?.DataContext;
            var node = item as NavNodeElement;
            var data = node != null ? new DataObject(node) : (item as IDragSource)?.GetDataObject();
            if (data == null)
                return;
            if (node != null)
                node.IsDragging = true;
            DragDrop.DoDragDrop((DependencyObject)sender, data, DragDropEffects.Copy | DragDropEffects.Move);
            if (node != null)
                node.IsDragging = false;
        }
    }
}
