using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// Base of the windows that show a table or graph. A view whose table was deleted raises
    /// TableDeleted; when no element on the way up handles it, the window closes. The window's
    /// messages reach WndProcHook, and ZoomFactor scales the content (the zoom panel of the
    /// template sets it).
    /// </summary>
    public class AriusWindowBase : Window
    {
        public static readonly RoutedEvent TableDeletedEvent = EventManager.RegisterRoutedEvent(
            "TableDeleted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AriusWindowBase));

        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register(
            "ZoomFactor", typeof(double), typeof(AriusWindowBase), new PropertyMetadata(1d));

        static AriusWindowBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AriusWindowBase), new FrameworkPropertyMetadata(typeof(AriusWindowBase)));
        }

        public AriusWindowBase()
        {
            AddHandler(TableDeletedEvent, new RoutedEventHandler(OnTableDeleted));
        }

        public static void AddTableDeletedHandler(DependencyObject element, RoutedEventHandler handler)
        {
            (element as UIElement)?.AddHandler(TableDeletedEvent, handler);
        }

        public static void RemoveTableDeletedHandler(DependencyObject element, RoutedEventHandler handler)
        {
            (element as UIElement)?.RemoveHandler(TableDeletedEvent, handler);
        }

        /// <summary>
        /// The scale of the content, 1 for its own size.
        /// </summary>
        public double ZoomFactor
        {
            get { return (double)GetValue(ZoomFactorProperty); }
            set { SetValue(ZoomFactorProperty, value); }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle)?.AddHook(WndProcHook);
        }

        /// <summary>
        /// Sees every message of the window; returns IntPtr.Zero unless it handles one.
        /// </summary>
        protected virtual IntPtr WndProcHook(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        private void OnTableDeleted(object sender, RoutedEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }
            e.Handled = true;
            // Closed after the event has finished its route.
            Dispatcher.BeginInvoke(new Action(Close));
        }
    }
}
