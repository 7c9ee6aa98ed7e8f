/*
 * Gives an element focus within its focus scope when it loads, driven by the attached
 * OnLoadedKeyboardFocused flag. Setting the flag true subscribes Loaded and Unloaded. Loaded makes
 * the element the focused element of its nearest focus scope, and Unloaded removes the Loaded
 * handler. Setting the flag false removes both handlers.
 */
using System.Windows;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Views.Behaviors
{
    public static class FocusBehavior
    {
        #region DependencyProperties

        public static readonly DependencyProperty OnLoadedKeyboardFocusedProperty =
            DependencyProperty.RegisterAttached("OnLoadedKeyboardFocused", typeof(bool), typeof(FocusBehavior), new PropertyMetadata(false, OnOnLoadedKeyboardFocusedPropertyChanged));

        #endregion
        #region Setter Getter 
        public static bool GetOnLoadedKeyboardFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(FocusBehavior.OnLoadedKeyboardFocusedProperty);
        }

        public static void SetOnLoadedKeyboardFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(FocusBehavior.OnLoadedKeyboardFocusedProperty, value);
        }

        #endregion

        #region Methods

        public static void OnOnLoadedKeyboardFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = d as FrameworkElement;
            if (element == null) return;

            // The property is registered as bool with a false default, so this cast always
            // succeeds.
            if ((bool)e.NewValue)
            {
                element.Loaded += ElementLoaded;
                element.Unloaded += ElementUnloaded;
            }
            else
            {
                UnSubscride(element);
                element.Unloaded -= ElementUnloaded;
            }
        }

        private static void ElementUnloaded(object sender, RoutedEventArgs e)
        {
            var item = sender as FrameworkElement;
            if (item == null) return;

            // Only Loaded is removed here and Unloaded stays attached, so an element that unloads
            // and later loads again is not refocused on that next load.
            UnSubscride(item);
        }

        private static void ElementLoaded(object sender, RoutedEventArgs e)
        {
            var item = sender as FrameworkElement;
            if (item == null) return;
            FocusSubscription(item);           
        }

        private static void FocusSubscription(FrameworkElement element)
        {
            if (element == null) return;
            // GetFocusScope finds the nearest ancestor focus scope, and the element becomes that
            // scope's focused element.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(element), element);
        }

        private static void UnSubscride(FrameworkElement element)
        {
            if (element == null) return;

                element.Loaded -= ElementLoaded;
        }

        #endregion
    }
}
