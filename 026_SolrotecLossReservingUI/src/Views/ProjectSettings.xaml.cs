/*
 * Edits the project's shared settings view model in place. The constructor gets the settings from
 * the service locator, refreshes the stochastic table list, binds the settings and starts an edit.
 * OK commits the edit and reapplies the table mapping to each segment's data. Cancel restores the
 * term discount values and rolls the edit back. Closing any other way also rolls the edit back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.VM;
using CommonServiceLocator;

namespace Solrotec.LossReserving.UI.Views
{
    public partial class ProjectSettings : Window
    {
        #region Private Variables

        private Solrotec.LossReserving.UI.ViewModel.ProjectSettings _projectSettings;
        /// <summary>
        /// Set by either button before Close, so that OnClosed, which runs during Close, does not
        /// cancel the edit a second time.
        /// </summary>
        private bool _buttonWasClicked;

        #endregion
        public ProjectSettings()
        {
            _projectSettings = ServiceLocator.Current.GetInstance<Solrotec.LossReserving.UI.ViewModel.ProjectController>().ProjectVM.Settings;
            // Runs before InitializeComponent, so the available tables are refreshed before the
            // bindings are created.
            _projectSettings.StochasticTableMapper.RerfeshAvailableTables();
            InitializeComponent();
            LayoutRoot.DataContext = _projectSettings;
            if (LayoutRoot.DataContext != null) 
                _projectSettings.BeginEdit();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            _buttonWasClicked = true;
            if (LayoutRoot.DataContext != null)
            {
                dynamic currentProjSettings = LayoutRoot.DataContext;
                {
                    TermDiscountVM termDiscountVM = currentProjSettings.TermDiscountVM;
                    // The term discount list, view rate and last index files and rates are
                    // restored from their Original copies before CancelEdit rolls back the rest.
                    termDiscountVM.TermDiscountList = termDiscountVM.OriginalDiscountList;
                    termDiscountVM.ViewRate = termDiscountVM.OriginalViewRate;
                    termDiscountVM.LastIndexFiles = termDiscountVM.OriginalIndexFiles;
                    termDiscountVM.LastIndexRates = termDiscountVM.OriginalIndexRates;

                    currentProjSettings.CancelEdit();
                }
            }
            this.Close();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            _buttonWasClicked = true;
            if (LayoutRoot.DataContext != null)
            {
                dynamic currentProjSettings = LayoutRoot.DataContext;
                {
                    currentProjSettings.EndEdit();
                }
                // The segments' stochastic input tables follow the committed choices.
                foreach (var segment in ServiceLocator.Current.GetInstance<Solrotec.LossReserving.UI.ViewModel.ProjectController>().ProjectVM.SegmentsList)
                    segment.Data?.SetMapping(_projectSettings.StochasticTableMapper);
            }
            this.Close(); 
        }

        protected override void OnClosed(System.EventArgs e)
        {
            // Closing from the title bar leaves the flag false, so the edit is cancelled here,
            // without restoring the term discount values.
            if (!_buttonWasClicked)
            {
                if (LayoutRoot.DataContext != null)
                {
                    dynamic currentProjSettings = LayoutRoot.DataContext;
                    {
                        currentProjSettings.CancelEdit();
                    }
                }
            }
            base.OnClosed(e);
        }
    }
}
