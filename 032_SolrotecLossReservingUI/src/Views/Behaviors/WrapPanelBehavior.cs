/*
 * Lets a WrapPanel lay its children out in equal-width columns. Setting the attached
 * EnableGridArrangement property to true hooks the panel's SizeChanged event, and each size change
 * then sets ItemWidth to the widest child's desired width. Setting it back to false unhooks the
 * handler. On any element that is not a WrapPanel, the property has no effect.
 */
using System.Windows;
using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Views.Behaviors
{
    public static class WrapPanelBehavior
    {
        public static readonly DependencyProperty EnableGridArrangementProperty =
            DependencyProperty.RegisterAttached
                (
                    "EnableGridArrangement",
                    typeof(bool),
                    typeof(WrapPanelBehavior),
                    new PropertyMetadata(false, PropertyChangedCallback)
                );

        private static void PropertyChangedCallback(DependencyObject obj,
                                                    DependencyPropertyChangedEventArgs args)
        {
            WrapPanel panel_ = obj as WrapPanel;
            if (panel_ == null)
            {
                return;
            }

            // The callback runs only when the value actually changes, so assigning true twice does
            // not add the handler twice.
            if ((bool) args.NewValue)
            {
                panel_.SizeChanged += WrapPanelSizeChanged;
            }
            else
            {
                panel_.SizeChanged -= WrapPanelSizeChanged;
            }
        }

        private static void WrapPanelSizeChanged(object sender, SizeChangedEventArgs eventArgs)
        { 
            WrapPanel panel_ = sender as WrapPanel;
            if (panel_ == null)
            {
                return;
            }

            // For children with desired widths of 80, 120 and 95, ItemWidth becomes 120; with no
            // children it is set to 0.
            double width_ = 0;
            foreach(UIElement child_ in panel_.Children)
            {
                if (child_.DesiredSize.Width > width_)
                {
                    width_ = child_.DesiredSize.Width;
                }
            }
            panel_.ItemWidth = width_;
        }

        public static bool GetEnableGridArrangement(DependencyObject obj)
        {
            return (bool) obj.GetValue(EnableGridArrangementProperty);
        }

        public static void SetEnableGridArrangement(DependencyObject obj, bool value)
        {
            obj.SetValue(EnableGridArrangementProperty, value);
        }
    }
}
