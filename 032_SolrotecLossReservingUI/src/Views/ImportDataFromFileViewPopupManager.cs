/*
 * Attached bool property that, when it changes on a ToggleButton, copies the new value into the
 * button's IsChecked once the dispatcher reaches idle.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace Solrotec.LossReserving.UI.Views
{
    internal static class ImportDataFromFileViewPopupManager
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.RegisterAttached("IsChecked", typeof(bool), typeof(ImportDataFromFileViewPopupManager), new PropertyMetadata(OnIsCheckedChanged));

        public static void SetIsChecked(DependencyObject o, bool value) => o.SetValue(IsCheckedProperty, value);
        public static bool GetIsChecked(DependencyObject o) => (bool)o.GetValue(IsCheckedProperty);

        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool value = (bool)e.NewValue;
            // The write is queued at ContextIdle rather than done at once, so it runs after
            // higher-priority dispatcher work has finished. Targets that are not ToggleButtons are
            // ignored.
            if (d is ToggleButton button)
                button.Dispatcher.BeginInvoke(new System.Action(() => button.IsChecked = value), DispatcherPriority.ContextIdle);
        }
    }
}
