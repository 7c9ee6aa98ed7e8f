using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// A modal dialog showing a content control above OK and Cancel buttons (and a
    /// DialogViewModel's extension buttons where it has them). OK hands the work to the data
    /// context: a DialogViewModel saves and closes the dialog through its SaveCommand; a
    /// TableDefinitionModel stores its definition and the dialog closes with true once it is
    /// stored; any other data context closes with true once every bound input is valid. Cancel
    /// goes through a DialogViewModel's CancelCommand (which asks before dropping changes), and
    /// closing the window any other way asks an ICancelable data context first.
    /// </summary>
    [TemplatePart(Name = "PART_OkButton", Type = typeof(ButtonBase))]
    [TemplatePart(Name = "PART_CancelButton", Type = typeof(ButtonBase))]
    public class AriusDialog : Window
    {
        public static readonly DependencyProperty IsCancelEnabledProperty = DependencyProperty.Register(
            "IsCancelEnabled", typeof(bool), typeof(AriusDialog), new PropertyMetadata(true));

        private ButtonBase _okButton;
        private ButtonBase _cancelButton;

        static AriusDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AriusDialog), new FrameworkPropertyMetadata(typeof(AriusDialog)));
        }

        /// <summary>
        /// sizeToContent: whether the window takes the size of its content (callers that set a
        /// size switch it to Manual themselves).
        /// </summary>
        public AriusDialog(bool sizeToContent)
        {
            SizeToContent = sizeToContent ? SizeToContent.WidthAndHeight : SizeToContent.Manual;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Whether the dialog can be cancelled; without it only OK closes it from the buttons.
        /// </summary>
        public bool IsCancelEnabled
        {
            get { return (bool)GetValue(IsCancelEnabledProperty); }
            set { SetValue(IsCancelEnabledProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_okButton != null)
            {
                _okButton.Click -= OkButton_Click;
            }
            if (_cancelButton != null)
            {
                _cancelButton.Click -= CancelButton_Click;
            }
            _okButton = GetTemplateChild("PART_OkButton") as ButtonBase;
            _cancelButton = GetTemplateChild("PART_CancelButton") as ButtonBase;
            if (_okButton != null)
            {
                _okButton.Click += OkButton_Click;
            }
            if (_cancelButton != null)
            {
                _cancelButton.Click += CancelButton_Click;
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (!IsValid(this))
            {
                return;
            }
            switch (DataContext)
            {
                case DialogViewModel dialogViewModel:
                    if (dialogViewModel.SaveCommand.CanExecute(this))
                    {
                        dialogViewModel.SaveCommand.Execute(this);
                    }
                    break;
                case TableDefinitionModel definition:
                    if (definition.CommitChanges() != 0)
                    {
                        DialogResult = true;
                    }
                    break;
                default:
                    DialogResult = true;
                    break;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            if (!IsCancelEnabled)
            {
                return;
            }
            if (DataContext is DialogViewModel dialogViewModel)
            {
                dialogViewModel.CancelCommand.Execute(this);
            }
            else
            {
                DialogResult = false;
            }
        }

        /// <summary>
        /// A close that the buttons did not decide (the close box, Alt+F4) is put to an
        /// ICancelable data context, which may keep the window open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel && DialogResult == null && DataContext is ICancelable cancelable && !cancelable.CanClose(this))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// False when a bound input in the dialog reports a validation error; that input gets the
        /// keyboard focus.
        /// </summary>
        private static bool IsValid(DependencyObject node)
        {
            if (Validation.GetHasError(node))
            {
                if (node is IInputElement input)
                {
                    Keyboard.Focus(input);
                }
                return false;
            }
            return LogicalTreeHelper.GetChildren(node).OfType<DependencyObject>().All(IsValid);
        }
    }
}
