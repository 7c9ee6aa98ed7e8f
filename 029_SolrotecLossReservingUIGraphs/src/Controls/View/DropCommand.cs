/*
 * Attached property making an element a drop target: a non-null command turns drops on and
 * receives the dropped data, and null turns them off.
 */
using System.Windows;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Graphs.Controls.View
{
	/// <summary>
	/// Lets an element take drops and hands the dropped data to a command (a chart's
	/// DropExhibitTableCommand).
	/// </summary>
	internal static class DropCommand
	{
		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.RegisterAttached("Command", typeof(ICommand), typeof(DropCommand), new PropertyMetadata(null, OnCommandChanged));

		public static ICommand GetCommand(DependencyObject element) => (ICommand)element.GetValue(CommandProperty);

		public static void SetCommand(DependencyObject element, ICommand value) => element.SetValue(CommandProperty, value);

		private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (!(d is UIElement element))
				return;
			// Unhooking first keeps the handler from being added twice when one command replaces
			// another; the handler looks up the command at drop time.
			element.Drop -= OnDrop;
			element.AllowDrop = e.NewValue != null;
			if (e.NewValue != null)
				element.Drop += OnDrop;
		}

		private static void OnDrop(object sender, DragEventArgs e)
		{
			var command = GetCommand((DependencyObject)sender);
			// A command that refuses the data leaves the drop ignored.
			if (command != null && command.CanExecute(e.Data))
				command.Execute(e.Data);
		}
	}
}
