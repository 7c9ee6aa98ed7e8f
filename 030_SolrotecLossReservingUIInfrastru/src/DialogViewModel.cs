using System;
using System.Threading.Tasks;
using System.Windows;
using Solrotec.LossReserving.UI.Common;
using Belnevan.Client.Common.Interaction;
using Prism.Commands;
using System.Windows.Input;
using Belnevan.Client.Common;

namespace Solrotec.LossReserving.UI.Infrastructure {
	/// <summary>
	/// Base view model for dialogs with save, cancel and two optional extra commands. Save stays
	/// disabled while bound input reports validation errors, and closing with unsaved changes asks
	/// for confirmation first.
	/// </summary>
	public class DialogViewModel : DependencyObject, ICancelable {
		#region Declaration.

		// Commands that are bound to button controls on the view:
		private readonly DelegateCommand<Window> _saveCommand;
		private readonly DelegateCommand<Window> _cancelCommand;
		private readonly DelegateCommand<Window> _extensionCommand;
		private readonly DelegateCommand<Window> _extensionCommand2;

		// Commands that are bound to other events on the view:
		private readonly NovusInteractionRequest<Confirmation> _confirmCancelInteractionRequest;

		private readonly NovusInteractionRequest<Notification> _errorInteractionRequest;

		private bool _hasBindingValidationErrors;
		#endregion

		#region Bindable properties.
		public ICommand SaveCommand => _saveCommand;
		public ICommand CancelCommand => _cancelCommand;
		public ICommand ExtensionCommand => _extensionCommand;
		public ICommand ExtensionCommand2 => _extensionCommand2;

		public static readonly DependencyProperty IsDirtyProperty =
			DependencyProperty.Register("IsDirty", typeof(bool), typeof(DialogViewModel), new PropertyMetadata(false));
		public bool IsDirty {
			get { return (bool)GetValue(IsDirtyProperty); }
			set { SetValue(IsDirtyProperty, value); }
		}

		public static readonly DependencyProperty HasErrorsProperty =
			DependencyProperty.RegisterAttached("HasErrors", typeof(bool), typeof(DialogViewModel), new PropertyMetadata(false, OnHasErrorsChanged));

		/// <summary>
		/// Any element can set this attached flag. The nearest logical ancestor whose DataContext
		/// is a DialogViewModel takes the value, and elements with no such ancestor are ignored.
		/// All elements share one flag, so the last change wins.
		/// </summary>
		private static void OnHasErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if(!(d is FrameworkElement fe)) {
				return;
			}
			var vm = FindContainingDialogViewModel(fe);
			if(vm == null) {
				return;
			}
			vm._hasBindingValidationErrors = (bool)e.NewValue;
			vm.UpdateSaveStatus();
		}

		private static DialogViewModel FindContainingDialogViewModel(FrameworkElement source) {
			for(var parent = source; parent != null; parent = LogicalTreeHelper.GetParent(parent) as FrameworkElement) {
				if(parent.DataContext is DialogViewModel vm) {
					return vm;
				}
			}
			return null;
		}

		public static bool GetHasErrors(FrameworkElement fe) {
			return (bool)fe.GetValue(HasErrorsProperty);
		}

		public static void SetHasErrors(FrameworkElement fe, bool val) {
			fe.SetValue(HasErrorsProperty, val);
		}

		#endregion Bindable properties.

		#region Read only properties.
		public virtual string Title => "Confirmation";

		public virtual object ExtensionCommandContent => string.Empty;
		public virtual object ExtensionCommandContent2 => string.Empty;
		#endregion Read only properties.

		#region INotifyPropertyChanged boilerplate.
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected void FirePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null) {
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
		}

		protected bool SetProperty<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string name = null) {
			if(!Equals(field, value)) {
				field = value;
				FirePropertyChanged(name);
				return true;
			}
			return false;
		}
		#endregion INotifyPropertyChanged boilerplate.

		#region Dialog utility members.

		public NovusInteractionRequest<Confirmation> ConfirmCancelInteractionRequest => _confirmCancelInteractionRequest;

		/// <summary>
		/// The content to display on the save/ok button.
		/// </summary>
		public string OkButtonContent { get; set; }

		public DialogViewModel() {
			OkButtonContent = "OK";

			LongRunningSave = false;

			_saveCommand = new DelegateCommand<Window>(Save, CanExecuteSaveCommand);
			_cancelCommand = new DelegateCommand<Window>(Cancel);

			_extensionCommand = new DelegateCommand<Window>(Extension, CanExecuteExtension);

			_extensionCommand2 = new DelegateCommand<Window>(Extension2, CanExecuteExtension2);

			_confirmCancelInteractionRequest = new NovusInteractionRequest<Confirmation>();
			_errorInteractionRequest = new NovusInteractionRequest<Notification>();
		}

		/// <summary>
		/// Override in the view model derived from DialogViewModel to control extension status.
		/// </summary>
		protected virtual bool CanExecuteExtension(Window window) {
			// Derived classes that do not need the window can override the parameterless overload
			// instead. The extension is disabled by default.
			return CanExecuteExtension();
		}

		protected virtual bool CanExecuteExtension() {
			return false;
		}

		protected virtual void Extension(Window window) {
			Extension();
		}

		protected virtual void Extension() {
		}

		/// <summary>
		/// DelegateCommand does not re-query CanExecute on its own, so derived classes must call
		/// this when the extension's state changes.
		/// </summary>
		protected void RaiseExtensionStatusChanged() {
			_extensionCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Override in derived class to return true if there is an extension command.
		/// </summary>
		public virtual bool HasExtensionCommand => false;

		/// <summary>
		/// Override in the view model derived from DialogViewModel to control extension status.
		/// </summary>
		protected virtual bool CanExecuteExtension2(Window window) {
			return CanExecuteExtension2();
		}

		protected virtual bool CanExecuteExtension2() {
			return false;
		}

		protected virtual void Extension2(Window window) {
			Extension2();
		}

		protected virtual void Extension2() {
		}

		protected void RaiseExtensionStatusChanged2() {
			_extensionCommand2.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Override in derived class to return true if there is an extension command.
		/// </summary>
		public virtual bool HasExtensionCommand2 => false;

		/// <summary>
		/// An exception from CanSave is logged and disables save instead of escaping from the
		/// command's CanExecute query.
		/// </summary>
		private bool CanExecuteSaveCommand(Window arg) {
			try {
				return CanSave(arg) && !_hasBindingValidationErrors;
			} catch(Exception e) {
				ErrorHandler.Log("DialogViewModel.CanExcutesaveCommand - " + e.Message, "CanExecuteSaveCommand");
				return false;
			}
		}

		/// <summary>
		/// Override in the view model derived from DialogViewModel to capture and control save status.
		/// </summary>
		protected virtual bool CanSave(Window arg) {
			return true;
		}

		/// <summary>
		/// Call after any controls have updated the view model state.
		/// </summary>
		public virtual void UpdateSaveStatus() {
			_saveCommand.RaiseCanExecuteChanged();
		}

		/// <summary>
		/// Sets the same flag the attached HasErrors property writes, replacing whatever it last
		/// set.
		/// </summary>
		public void UpdateSaveStatus(bool uiValidationErrors) {
			_hasBindingValidationErrors = uiValidationErrors;
			_saveCommand.RaiseCanExecuteChanged();
		}

		private void Cancel(Window window) {
			// Unsaved changes need a confirmation first. The dialog closes with a false result
			// only if the user confirms.
			if(IsDirty) {
				_confirmCancelInteractionRequest.NovusRaise(
				new Confirmation { Title = Title, Content = "Are you sure you want to close this window without saving your changes?" },
					confirmation => {
						if(confirmation.Confirmed) {
							DoCancel(window);
						}
					});
			} else {
				DoCancel(window);
			}
		}

		/// <summary>
		/// Returns true at once when nothing is dirty. Otherwise the answer is whatever the
		/// confirmation callback set before NovusRaise returned, and stays false if the callback
		/// has not run by then.
		/// </summary>
		public bool CanClose(Window window) {
			if(!IsDirty) {
				return true;
			}
			var canClose = false;
			ConfirmCancel(confirmation => { canClose = confirmation.Confirmed; });
			return canClose;
		}

		private void ConfirmCancel(Action<Confirmation> action) {
			_confirmCancelInteractionRequest.NovusRaise(new Confirmation { Title = Title, Content = "Are you sure you want to close this window without saving your changes?" }, action);
		}

		private static void DoCancel(Window window) {
			window.DialogResult = false;
			window.Close();
		}

		/// <summary>
		/// If this flag is true, the Save operation is long-running (asynchronous).
		/// </summary>
		public bool LongRunningSave { get; set; }

		/// <summary>
		/// Override in views that have a save action.
		/// </summary>
		public virtual void SaveChanges() {
		}

		/// <summary>
		/// Override in views that have a save action (preferred for new coding, use async to allow application to remain responsive).
		/// </summary>
		public virtual Task<bool> ConditionalSaveChanges() {
			// If a dialog overrides only SaveChanges, it always reports success, so the dialog
			// closes unless SaveChanges throws.
			SaveChanges();
			return Task.FromResult(true);
		}

		/// <summary>
		/// This is async void, so every exception from the save is caught here and shown in an
		/// error notification rather than left unhandled. The window closes with a true result only
		/// when the save reports success and a window was passed.
		/// </summary>
		private async void Save(Window window) {
			try {
				var successful = await ConditionalSaveChanges();
				if(window != null && successful) {
					window.DialogResult = true;
					window.Close();
				}
			} catch(Exception ex) {
				_errorInteractionRequest.NovusRaise(new Notification { Title = "Error", Content = ex.Message });
			}
		}

		#endregion Dialog utility members.
	}
}
