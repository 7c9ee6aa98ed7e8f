using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using Solrotec.LossReserving.UI.Infrastructure;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels
{
    /// <summary>
    /// Provides a dialog option that can only pick from a list of available options.
    /// </summary>
    public class InterimProjectNamesDialogViewModel : DialogViewModel
    {
        public static readonly DependencyProperty InterimProjectsProperty =
            DependencyProperty.Register("InterimProjects", typeof(ICollectionView), typeof(InterimProjectNamesDialogViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        /// <param name="projectNames">The input properties that will be exposed in the dialog.</param>
        public InterimProjectNamesDialogViewModel(IEnumerable<IInterimProject> projectNames)
        {
            // The default view is shared by every view over the same collection, so its current
            // item can also be changed elsewhere.
            InterimProjects = CollectionViewSource.GetDefaultView(projectNames);
            // Moving the current item re-runs the save check, which keeps OK enabled only while an
            // item is current.
            InterimProjects.CurrentChanged += InterimProjects_CurrentChanged;
        }

        private void InterimProjects_CurrentChanged(object sender, System.EventArgs e)
        {
            UpdateSaveStatus();
        }

        /// <summary>
        /// Gets or sets <see cref="ICollectionView"/> that can be used to pick the project of interest.
        /// </summary>
        public ICollectionView InterimProjects
        {
            get => (ICollectionView)GetValue(InterimProjectsProperty);
            set => SetValue(InterimProjectsProperty, value);
        }

        protected override bool CanSave(Window arg)
        {
            return Selected != null;
        }

        /// <summary>
        /// Gets the project that was selected.
        /// </summary>
        public IInterimProject Selected => (IInterimProject)InterimProjects.CurrentItem;
    }
}
