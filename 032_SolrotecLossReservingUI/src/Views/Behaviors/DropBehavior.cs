/*
 * Attached property that routes a WPF element's Drop event to an ICommand: setting the command
 * hooks the event, and each drop runs whatever command is stored on the sender at that moment,
 * passing the dropped data.
 */
using System.Windows;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Views.Behaviors
{
    public static class DropBehavior
    {
        public static readonly DependencyProperty DropCommandProperty =
            DependencyProperty.RegisterAttached("DropCommand", typeof (ICommand), typeof (DropBehavior), new PropertyMetadata(new PropertyChangedCallback(DropCommandPropertyChangedCallBack)));

        #region Setter Getter 
        public static void SetDropCommand(UIElement element, ICommand inCommand)
        {
            element.SetValue(DropBehavior.DropCommandProperty,inCommand);
        }

        public static ICommand GetDropCommand(UIElement element)
        {
            return (ICommand)element.GetValue(DropBehavior.DropCommandProperty);
        }


        #endregion

        #region Methods

        /// <summary>
        /// Drop is hooked only when a non-null command is set on a FrameworkElement. The handler is
        /// removed when the element unloads and hooked again when it loads.
        /// </summary>
        private static void DropCommandPropertyChangedCallBack(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement element = obj as FrameworkElement;
            // Setting the command back to null leaves the handler attached, but drops then do
            // nothing because the handler finds no command.
            if (element == null || args.NewValue == null ) return;

            element.Drop += OnDropHandler;

            element.Unloaded += (sender, eventargs) => element.Drop -= OnDropHandler; ;
            // Removing before adding stops Loaded from stacking a second subscription onto one
            // that is still attached.
            element.Loaded += (sender, eventargs) => { element.Drop -= OnDropHandler; element.Drop += OnDropHandler; };
        }

        private static void OnDropHandler(object sender, DragEventArgs args)
        {
            UIElement element = sender as UIElement;
            if (element == null) return;

            // The command is read at drop time, so replacing it needs no rehooking.
            ICommand command = GetDropCommand(element);
            if (command == null) return;
            // The command receives the drag's IDataObject rather than the event args.
            command.Execute(args.Data);
            // Marking the event handled stops it from bubbling to ordinary Drop handlers on
            // ancestor elements.
            args.Handled = true;
        }

        #endregion
    }
}
