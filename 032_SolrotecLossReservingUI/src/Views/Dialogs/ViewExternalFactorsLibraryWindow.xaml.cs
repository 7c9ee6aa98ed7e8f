/*
 * Shows the external factors library of a given manager view model for editing. When the window
 * unloads, disposal of its children is queued at background priority.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Solrotec.LossReserving.UI.Common.Helpers;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Syncfusion.Windows.Controls.Grid;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ViewExternalFactorsLibraryWindow.xaml
    /// </summary>
    public partial class ViewExternalFactorsLibraryWindow : Window
    {
        public ViewExternalFactorsLibraryWindow()
        {
            InitializeComponent();
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            Dispatcher.InvokeAsync(() => {
                DisposeHelper.DisposeAllChildren(this);
            }, System.Windows.Threading.DispatcherPriority.Background);

        }

        /// <summary>
        /// Chains to the parameterless constructor so that the components and the Unloaded handler
        /// are set up first.
        /// </summary>
        public ViewExternalFactorsLibraryWindow(ExternalFactorsManagerVM externalFactorsManagerVM) : this()
        {
            ExternalFactorsManagerVM = externalFactorsManagerVM;
            // DataContext takes the library once, here. A library assigned to the manager later
            // does not reach this window.
            DataContext = ExternalFactorsLibrary;
        }

        public ExternalFactorsManagerVM ExternalFactorsManagerVM { get; set; }

        /// <summary>
        /// Reads through the manager each time it is called. It throws when the manager is null, as
        /// it is after the parameterless constructor.
        /// </summary>
        public ViewModel.Model.ExternalFactorsLibrary ExternalFactorsLibrary => ExternalFactorsManagerVM.ExternalFactorsLibrary;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

            // The Comments field does not have LostFocus triggers bound to it
            // this just ensures that something typed in the box gets committed.
            CommentsTextBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            Close();
        }
    }
}
