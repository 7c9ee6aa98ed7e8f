/*
 * Hosts a WPF dialog whose view model is built from the external factors library of the manager
 * passed to the constructor. The two selection handlers forward list and tree selection changes to
 * that view model. The OK button runs its commit command and then closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for ExternalFactorsSetsToSegmentMapperWindow.xaml
    /// </summary>
    public partial class ExternalFactorsSetsToSegmentMapperWindow : Window
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExternalFactorsSetsToSegmentMapperWindow()
        {
            InitializeComponent();
        }
        public ExternalFactorsSetsToSegmentMapperWindow(ExternalFactorsManagerVM externalFactorsManagerVM)
            : this()
        {
            this.ExternalFactorsManagerVM = externalFactorsManagerVM;

            // ExternalFactorsLibrary reads through ExternalFactorsManagerVM, so the assignment
            // above must come first, and a null manager throws here.
            DataContext = new ExternalFactorsSetsToSegmentMapperVM(ExternalFactorsLibrary);
        }
        /// <summary>
        /// Setting this later does not rebuild the view model already in DataContext.
        /// </summary>
        public ExternalFactorsManagerVM ExternalFactorsManagerVM { get; set; }
        public ExternalFactorsLibrary ExternalFactorsLibrary
        {
            // There is no null guard, so this throws when the parameterless constructor left the
            // manager unset.
            get { return ExternalFactorsManagerVM.ExternalFactorsLibrary; }
        }

        private void ExternalFactorSets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = DataContext as ExternalFactorsSetsToSegmentMapperVM;
            // This is ignored when DataContext is not this view model, for example after the
            // parameterless constructor.
            if (viewModel == null)
                return;

            viewModel.SelectedExternalFactorsChanged();
        }

        private void SegmentsTreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = DataContext as ExternalFactorsSetsToSegmentMapperVM;
            if (viewModel == null)
                return;

            viewModel.SelectedSegmentsTreeViewChanged();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // The mapping reaches the segments only here; DialogResult stays unset, so ShowDialog
            // returns false or null.
            (DataContext as ExternalFactorsSetsToSegmentMapperVM)?.CommitCommand.Execute(null);
            // If the commit throws, this line is not reached and the window stays open.
            this.Close();
        }
    }
}
