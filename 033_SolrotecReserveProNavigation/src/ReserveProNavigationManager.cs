/*
 * An attached bool property. Setting it to true on a Control subscribes one shared static handler
 * to that control's MouseDoubleClick event, and setting it back to false unsubscribes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Solrotec.ReservePro.Navigation
{

	public static class ReserveProNavigationManager
	{
	#region DoubleClickToOpen Property 
		/// <summary>
		/// The metadata gives only a callback, so an unset property reads false. WPF runs the
		/// callback only when the value actually changes, so setting true again does not add the
		/// handler twice.
		/// </summary>
		public static readonly DependencyProperty DoubleClickToOpenProperty =
			DependencyProperty.RegisterAttached("DoubleClickToOpen", typeof(bool), typeof(ReserveProNavigationManager), new PropertyMetadata(OnDoubleClickToOpenChanged));

	public static void SetDoubleClickToOpen(DependencyObject o, bool value) {
		o.SetValue(DoubleClickToOpenProperty, value);
	}
	public static bool GetDoubleClickToOpen(DependencyObject o) {
		return (bool) o.GetValue(DoubleClickToOpenProperty);
	}

	private static void OnDoubleClickToOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
		// Targets that are not a Control become null here, and both helpers then do nothing.
		if((bool) e.NewValue) AttachToControl(d as Control);
		else DetachFromControl(d as Control);

	}

	private static void AttachToControl(Control ctrl) {
		if(ctrl != null)
			ctrl.MouseDoubleClick += MouseDoubleClick;
	}

	private static void DetachFromControl(Control ctrl) {
		if(ctrl != null)
			ctrl.MouseDoubleClick -= MouseDoubleClick;
	}

	private static void MouseDoubleClick(object sender, MouseButtonEventArgs e) {
		var control = sender as Control;
		var dataContext = control.DataContext;
	}

	#endregion
}
}
