/*
 * Backs a confirm/cancel button pair inside a window. Both commands receive the control as their
 * parameter. Confirm marks a Prism Confirmation found in the control's DataContext as confirmed,
 * and then both commands close the window that directly parents the control.
 */
using Prism.Commands;
using Prism.Mvvm;
using System.Windows;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Graphs.Controls.ViewModel
{
    internal class ConfirmCancelControlVM : BindableBase
    {
        private readonly DelegateCommand<FrameworkElement> _confirmCommand;
        private readonly DelegateCommand<FrameworkElement> _closeCommand;

        public ConfirmCancelControlVM()
        {
            _confirmCommand = new DelegateCommand<FrameworkElement>(Confirm);
            _closeCommand = new DelegateCommand<FrameworkElement>(Close);
        }

        public ICommand ConfirmCommand => _confirmCommand;

        public ICommand CloseCommand => _closeCommand;

        private void Confirm(FrameworkElement control)
        {
            // When the DataContext is not a Confirmation, nothing is marked and the window only
            // closes, so Confirmed stays at its prior value.
            if (control?.DataContext is Prism.Interactivity.InteractionRequest.Confirmation confirmation)
            {
                confirmation.Confirmed = true;
            }

            Close(control);
        }

        private void Close(FrameworkElement control)
        {
            // Only the direct Parent is checked, so a control nested below other elements finds no
            // window and nothing closes.
            var window = control?.Parent as Window;
            window?.Close();
        }
    }
}
