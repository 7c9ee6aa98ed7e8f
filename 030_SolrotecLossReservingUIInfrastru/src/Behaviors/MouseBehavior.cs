/*
 * Lets XAML run an ICommand when an element raises MouseEnter, MouseLeave or MouseLeftButtonDown,
 * using attached properties. Each event has a command property and a parameter property. Changing
 * the command property runs a callback that hooks or unhooks one shared static handler on the
 * element. When the event fires, that handler reads both values back from the sender and executes
 * the command. The parameter property has no callback and is read at each event, so it can be set
 * before or after the command.
 */
using System.Windows;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Infrastructure.Behaviors
{
    public static class MouseBehavior
    {
        /// <summary>
        /// The change callback is how the event gets hooked; the default value is null, so nothing
        /// is hooked until a command is set.
        /// </summary>
        public static readonly DependencyProperty MouseEnterCommandProperty =
            DependencyProperty.RegisterAttached("MouseEnterCommand", typeof(ICommand),
                typeof(MouseBehavior), new FrameworkPropertyMetadata(MouseEnterCommandChanged));

        public static readonly DependencyProperty MouseEnterCommandParameterProperty =
            DependencyProperty.RegisterAttached("MouseEnterCommandParameter", typeof(object),
                typeof(MouseBehavior), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// The target must be a FrameworkElement; the cast throws for any other DependencyObject.
        /// </summary>
        private static void MouseEnterCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;
            if (e.NewValue != null)
            {
                // Removing first keeps exactly one subscription when one non-null command replaces
                // another; removing a handler that was never added does nothing.
                element.MouseEnter -= OnMouseEnter;
                element.MouseEnter += OnMouseEnter;
            }
            else
            {
                // Setting the command back to null detaches the handler, so the element stops
                // calling into this class.
                element.MouseEnter -= OnMouseEnter;
            }
        }

        private static void OnMouseEnter(object sender, MouseEventArgs e)
        {
            // Skips the command if an earlier handler for this event already marked it handled.
            if (e.Handled) return;

            var element = (FrameworkElement)sender;
            // The command is looked up at event time rather than captured when hooked, so one
            // static handler serves every element.
            var command = GetMouseEnterCommand(element);
            var parameter = GetMouseEnterCommandParameter(element);
            // The parameter is null if none was set; a null command is skipped.
            command?.Execute(parameter);
        }

        /// <summary>
        /// Typed as UIElement for XAML, but the change callback still needs a FrameworkElement.
        /// </summary>
        public static void SetMouseEnterCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseEnterCommandProperty, value);
        }

        public static ICommand GetMouseEnterCommand(UIElement element)
        {
            return (ICommand)element.GetValue(MouseEnterCommandProperty);
        }

        public static void SetMouseEnterCommandParameter(UIElement element, object value)
        {
            element.SetValue(MouseEnterCommandParameterProperty, value);
        }

        public static object GetMouseEnterCommandParameter(UIElement element)
        {
            return element.GetValue(MouseEnterCommandParameterProperty);
        }

        /// <summary>
        /// Same hook-on-change pattern as the MouseEnter pair, but for MouseLeave.
        /// </summary>
        public static readonly DependencyProperty MouseLeaveCommandProperty =
            DependencyProperty.RegisterAttached("MouseLeaveCommand", typeof(ICommand),
                typeof(MouseBehavior), new FrameworkPropertyMetadata(MouseLeaveCommandChanged));

        public static readonly DependencyProperty MouseLeaveCommandParameterProperty =
            DependencyProperty.RegisterAttached("MouseLeaveCommandParameter", typeof(object),
                typeof(MouseBehavior), new FrameworkPropertyMetadata(null));

        private static void MouseLeaveCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;
            // As with MouseEnter, removing before adding prevents a second subscription when the
            // command is replaced.
            if (e.NewValue != null)
            {
                element.MouseLeave -= OnMouseLeave;
                element.MouseLeave += OnMouseLeave;
            }
            else
            {
                element.MouseLeave -= OnMouseLeave;
            }
        }

        private static void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // A leave already marked handled does not run the command.
            if (e.Handled) return;

            var element = (FrameworkElement)sender;
            var command = GetMouseLeaveCommand(element);
            var parameter = GetMouseLeaveCommandParameter(element);
            command?.Execute(parameter);
        }

        public static void SetMouseLeaveCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseLeaveCommandProperty, value);
        }

        public static ICommand GetMouseLeaveCommand(UIElement element)
        {
            return (ICommand)element.GetValue(MouseLeaveCommandProperty);
        }

        public static void SetMouseLeaveCommandParameter(UIElement element, object value)
        {
            element.SetValue(MouseLeaveCommandParameterProperty, value);
        }

        public static object GetMouseLeaveCommandParameter(UIElement element)
        {
            return element.GetValue(MouseLeaveCommandParameterProperty);
        }

        /// <summary>
        /// Same pattern again for MouseLeftButtonDown.
        /// </summary>
        public static readonly DependencyProperty MouseLeftButtonDownCommandProperty =
            DependencyProperty.RegisterAttached("MouseLeftButtonDownCommand", typeof(ICommand),
                typeof(MouseBehavior), new FrameworkPropertyMetadata(MouseLeftButtonDownCommandChanged));

        public static readonly DependencyProperty MouseLeftButtonDownCommandParameterProperty =
            DependencyProperty.RegisterAttached("MouseLeftButtonDownCommandParameter", typeof(object),
                typeof(MouseBehavior), new FrameworkPropertyMetadata(null));

        private static void MouseLeftButtonDownCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;
            if (e.NewValue != null)
            {
                // Removing before adding prevents double execution per click when the command is
                // replaced.
                element.MouseLeftButtonDown -= OnMouseLeftButtonDown;
                element.MouseLeftButtonDown += OnMouseLeftButtonDown;
            }
            else
            {
                element.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            }
        }

        /// <summary>
        /// Taking MouseEventArgs still fits the MouseButtonEventHandler delegate because delegate
        /// parameters are contravariant.
        /// </summary>
        private static void OnMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            // A click already handled by an earlier handler on the route does not run the command.
            if (e.Handled) return;

            var element = (FrameworkElement)sender;
            var command = GetMouseLeftButtonDownCommand(element);
            var parameter = GetMouseLeftButtonDownCommandParameter(element);
            command?.Execute(parameter);
        }

        public static void SetMouseLeftButtonDownCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseLeftButtonDownCommandProperty, value);
        }

        public static ICommand GetMouseLeftButtonDownCommand(UIElement element)
        {
            return (ICommand)element.GetValue(MouseLeftButtonDownCommandProperty);
        }

        public static void SetMouseLeftButtonDownCommandParameter(UIElement element, object value)
        {
            element.SetValue(MouseLeftButtonDownCommandParameterProperty, value);
        }

        /// <summary>
        /// Returns null when no parameter was set, which is then passed to Execute.
        /// </summary>
        public static object GetMouseLeftButtonDownCommandParameter(UIElement element)
        {
            return element.GetValue(MouseLeftButtonDownCommandParameterProperty);
        }
    }
}
