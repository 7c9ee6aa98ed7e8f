/*
 * Hosts a UserControl, resolved from the service locator by DialogKey, inside a modal AriusDialog
 * for a Prism interaction request. Invoke first prepares the dialog. If the notification content
 * is a DialogViewModel it becomes the view model; otherwise the content is wrapped as Parameters.
 * Cancel is enabled only for confirmations, and the minimum and initial sizes come from attached
 * properties on the control before the title and owner are chosen. A failure while preparing is
 * reported and ends the call with no callback. Otherwise the dialog is shown, Confirmed is set on
 * an explicit accept, the callback runs unless something throws, and the data context is cleared
 * afterwards.
 */
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Prism.Interactivity.InteractionRequest;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Solrotec.LossReserving.UI.Views.Actions
{
    /// <summary>
    /// Displays a dialog with the help of Prism interaction request.
    /// </summary>
    public class ShowDialogAction : TriggerAction<FrameworkElement>
    {
        /// <summary>
        /// Explicit owner. When it is unset, the associated element is used if it is a Window,
        /// otherwise its nearest Window ancestor.
        /// </summary>
        public static readonly DependencyProperty OwnerWindowProperty = DependencyProperty.Register(nameof(OwnerWindow), typeof(Window), typeof(ShowDialogAction), new PropertyMetadata(default(Window)));

        public Window OwnerWindow
        {
            get { return (Window)GetValue(OwnerWindowProperty); }
            set { SetValue(OwnerWindowProperty, value); }
        }

        /// <summary>
        /// Applied to every dialog this action shows; defaults to CanResizeWithGrip.
        /// </summary>
        public static readonly DependencyProperty ResizeModeProperty = DependencyProperty.Register(nameof(ResizeMode), typeof(ResizeMode), typeof(ShowDialogAction), new PropertyMetadata(ResizeMode.CanResizeWithGrip));

        public ResizeMode ResizeMode
        {
            get { return (ResizeMode)GetValue(ResizeModeProperty); }
            set { SetValue(ResizeModeProperty, value); }
        }

        /// <summary>
        /// Attached to the dialog's UserControl and stored as strings, then parsed when the dialog
        /// opens. MinWidth and MinHeight must be whole pixel counts; InitialWidth and InitialHeight
        /// take either pixels or a fraction of the primary screen.
        /// </summary>
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.RegisterAttached("MinWidth", typeof(string), typeof(ShowDialogAction), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.RegisterAttached("MinHeight", typeof(string), typeof(ShowDialogAction), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty InitialWidthProperty = DependencyProperty.RegisterAttached("InitialWidth", typeof(string), typeof(ShowDialogAction), new PropertyMetadata(default(string)));

        public static readonly DependencyProperty InitialHeightProperty = DependencyProperty.RegisterAttached("InitialHeight", typeof(string), typeof(ShowDialogAction), new PropertyMetadata(default(string)));


        /// <summary>
        /// The width accessors are typed for UserControl and the height accessors for any
        /// DependencyObject, which limits where the width properties can be set from XAML.
        /// </summary>
        public static void SetMinWidth(UserControl element, string value) => element.SetValue(MinWidthProperty, value);

        public static string GetMinWidth(UserControl element) => (string)element.GetValue(MinWidthProperty);

        public static void SetMinHeight(DependencyObject element, string value) => element.SetValue(MinHeightProperty, value);

        public static string GetMinHeight(DependencyObject element) => (string)element.GetValue(MinHeightProperty);

        public static void SetInitialWidth(UserControl element, string value) => element.SetValue(InitialWidthProperty, value);

        public static string GetInitialWidth(UserControl element) => (string)element.GetValue(InitialWidthProperty);

        public static void SetInitialHeight(DependencyObject element, string value) => element.SetValue(InitialHeightProperty, value);

        public static string GetInitialHeight(DependencyObject element) => (string)element.GetValue(InitialHeightProperty);

        /// <summary>
        /// Turns an initial-size string into pixels: values above 1 are absolute, and values in (0,
        /// 1] are a fraction of max. Example: "0.5" with a 1920-pixel screen width gives 960 and
        /// "800" gives 800, while "0", "-3" or "abc" give null. Exactly "1" means the whole screen,
        /// not one pixel.
        /// </summary>
        private double? ParseDimension(string val, double max)
        {
            if (string.IsNullOrWhiteSpace(val))
                return null;

            double parsed;
            // Invariant culture means "0,5" fails to parse. A leading sign is allowed, but the <=
            // 0 check then rejects negatives; exponents and thousands separators are not accepted.
            if (!double.TryParse(val, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out parsed)
                || parsed <= 0.0)
                return null;

            if (parsed > 1)
                return parsed;

            return max * parsed;
        }
        /// <summary>
        /// Sets an explicit Width or Height where one was given and keeps SizeToContent only for
        /// the dimension left unset.
        /// </summary>
        private void ApplyInitialSize(AriusDialog dlg, System.Windows.Controls.UserControl content)
        {
            double? initWidth = ParseDimension(GetInitialWidth(content), SystemParameters.PrimaryScreenWidth);
            double? initHeight = ParseDimension(GetInitialHeight(content), SystemParameters.PrimaryScreenHeight);

            // fit content where not initialized = bit flag approach is OK because SizeToContent is enum: { Manual = 0, Height = 1, Width = 2, WidthAndHeight = 3 }
            int fit = 3;
            if (initWidth.HasValue)
            {
                dlg.Width = initWidth.Value;
                fit &= ~1;
            }
            if (initHeight.HasValue)
            {
                dlg.Height = initHeight.Value;
                fit &= ~2;
            }
            // WPF defines SizeToContent Width as 1 and Height as 2. Width only leaves 2 (Height);
            // height only leaves 1 (Width); both leave 0 (Manual); neither leaves 3
            // (WidthAndHeight).
            dlg.SizeToContent = (SizeToContent)fit;
        }

        /// <summary>
        /// Executes the action.
        /// </summary>
        /// <param name="parameter">The <see cref="Prism.Interactivity.InteractionRequest.InteractionRequestedEventArgs"/></param>
        protected override void Invoke(object parameter)
        {
            // Declared outside both try blocks so the show step can use what preparation built.
            InteractionRequestedEventArgs args;
            IConfirmation confirmationRequest;
            AriusDialog dlg;
            try
            {
                args = (InteractionRequestedEventArgs)parameter;
                // Resolved anew on each invocation; a failed resolution is caught below and
                // reported as a preparation failure.
                var dialogControl = ServiceLocator.Current.GetInstance<System.Windows.Controls.UserControl>(this.DialogKey);
                var confirmation = args.Context;
                confirmationRequest = confirmation as IConfirmation;
                // Minimums are parsed as integers, unlike the initial sizes, so "0.5" is ignored
                // here rather than read as a screen fraction.
                var minWidth = this.GetMinWidthValue(dialogControl);
                var minHeight = this.GetMinHeightValue(dialogControl);

                // Content that already is a DialogViewModel becomes the data context directly;
                // anything else is wrapped so the control can still reach it through Parameters.
                var viewModel = confirmation.Content as DialogViewModel;

                if (viewModel == null)
                {
                    viewModel = new ConfirmationDialogViewModel
                    {
                        Parameters = confirmation.Content
                    };
                }
                dlg = new AriusDialog(true)
                {
                    Content = dialogControl,
                    DataContext = viewModel,
                    IsCancelEnabled = confirmationRequest != null,
                };

                if (minHeight.HasValue)
                {
                    dlg.MinHeight = minHeight.Value;
                }

                if (minWidth.HasValue)
                {
                    dlg.MinWidth = minWidth.Value;
                }

                // Fall back on static dialog title if none is specified
                if (!string.IsNullOrWhiteSpace(confirmation.Title))
                {
                    dlg.Title = confirmation.Title;
                }
                else if (!string.IsNullOrWhiteSpace(this.DialogTitle))
                {
                    // DialogTitle is used only when the notification has no title; with neither,
                    // the dialog keeps its own title.
                    dlg.Title = this.DialogTitle;
                }

                // Owner precedence is the bound OwnerWindow, then the associated element itself,
                // then its nearest Window ancestor; with none of these the dialog is unowned.
                var ownerWindow = this.OwnerWindow ??
                                    this.AssociatedObject as Window ??
                                    MyVisualTreeHelper.FindAncestor<Window>(this.AssociatedObject);

                if (ownerWindow != null)
                {
                    dlg.Owner = ownerWindow;
                }

                // Runs after the minimums are set, and WPF will not size the window below them, so
                // an initial size smaller than a minimum ends up at the minimum.
                ApplyInitialSize(dlg, dialogControl);

                dlg.ResizeMode = ResizeMode;
            }
            catch (Exception e)
            {
                Belnevan.Client.Common.ErrorHandler.Report($"Failed to prepare dialog for {this.DialogKey}", e);
                // No callback is made on this path, so the requester is not notified.
                return;
            }

            try
            {
                // Show the dialog
                var val = dlg.ShowDialog();
                // Only an explicit true confirms; false or null leaves Confirmed untouched.
                if (val == true && confirmationRequest != null)
                {
                    confirmationRequest.Confirmed = true;
                }

                // Also runs after a cancel. If ShowDialog or the callback itself throws, the
                // exception is reported instead.
                args.Callback();
            }
            catch (Exception e)
            {
                Belnevan.Client.Common.ErrorHandler.Report($"Error while showing dialog for {this.DialogKey}", e);
            }
            finally
            {
                // Runs whether showing succeeded or not, detaching the view model from the closed
                // dialog.
                dlg.DataContext = null;
            }
        }

        /// <summary>
        /// Returns the MinWidth as whole pixels, or null when it is empty or not an integer.
        /// Example: " 300 " gives 300 and "300.5" gives null.
        /// </summary>
        private int? GetMinWidthValue(UserControl dialogControl)
        {
            string rawVal = GetMinWidth(dialogControl);

            if (rawVal == null || string.IsNullOrWhiteSpace(rawVal))
                return null;

            int parsed;
            if (!int.TryParse(rawVal.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
                return null;

            return parsed;
        }

        /// <summary>
        /// Same parsing as GetMinWidthValue, applied to MinHeight.
        /// </summary>
        private int? GetMinHeightValue(UserControl dialogControl)
        {
            string rawVal = GetMinHeight(dialogControl);

            if (rawVal == null || string.IsNullOrWhiteSpace(rawVal))
                return null;

            int parsed;
            if (!int.TryParse(rawVal.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed))
                return null;

            return parsed;
        }

        /// <summary>
        /// The key by which the content control dialog will be resolved
        /// </summary>
        /// <remarks>
        /// Note, that the dialog needs to be registered in the consuming module.
        /// </remarks>
        public string DialogKey { get; set; }

        /// <summary>
        /// The title of the dialog
        /// </summary>
        /// <remarks>
        /// Use binding to a property from the notification so change the action.
        /// </remarks>
        public string DialogTitle { get; set; }
    }
}
