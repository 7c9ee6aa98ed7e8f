/*
 * Holds the dialog state for clearing manual selections: the user ticks any of three tables to
 * clear and one or more segments. A change to any checkbox or to the segment selection reruns
 * UpdateSaveStatus. CanSave allows saving only when at least one table flag is set and the segment
 * collection reports a selection. SaveChanges then hands the chosen segments and flags to the
 * project view model.
 */
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Infrastructure;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class ClearManualSelectionsViewModel : DialogViewModel, INotifyPropertyChanged
    {
        #region PrivateVariables

        private bool _clearSdfs = false;
        private bool _clearInterpolatedSdfs = false;
        private bool _clearUltimates = false;

        #endregion

        #region PublicProperties

        public ProjectViewModel ProjectVM { get; set; }

        /// <summary>
        /// True if the user wants to clear the Selected Development Factors table
        /// </summary>
        public bool ClearSdfs
        {
            get
            {
                return _clearSdfs;
            }
            set
            {
                // After storing the value, the setter raises the notification again and refreshes
                // save status, so the save command follows the checkbox.
                SetProperty(ref _clearSdfs, value, nameof(ClearSdfs));
                FirePropertyChanged(nameof(ClearSdfs));
                UpdateSaveStatus();
            }
        }

        /// <summary>
        /// True if the user wants to clear the Interpolated Selected Development Factors table
        /// </summary>
        public bool ClearInterpolatedSdfs
        {
            get
            {
                return _clearInterpolatedSdfs;
            }
            set
            {
                SetProperty(ref _clearInterpolatedSdfs, value, nameof(ClearInterpolatedSdfs));
                FirePropertyChanged(nameof(ClearInterpolatedSdfs));
                UpdateSaveStatus();
            }
        }

        /// <summary>
        /// True if the user wants to clear the Selected Ultimates table
        /// </summary>
        public bool ClearUltimates
        {
            get
            {
                return _clearUltimates;
            }
            set
            {
                SetProperty(ref _clearUltimates, value, nameof(ClearUltimates));
                FirePropertyChanged(nameof(ClearUltimates));
                UpdateSaveStatus();
            }
        }

        /// <summary>
        /// The segments that can be updated with Manual Selections
        /// </summary>
        public SelectableItemsCollection<Segment> Segments { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Segments wraps the project's ordered segments, and the IsSelectedChanged handler keeps
        /// save status in step with segment ticks. pvm is dereferenced here through
        /// OrderedSegments, so it has to be set.
        /// </summary>
        public ClearManualSelectionsViewModel(ProjectViewModel pvm)
        {
            ProjectVM = pvm;
            Segments = new SelectableItemsCollection<Segment>(ProjectVM.OrderedSegments);
            Segments.IsSelectedChanged += Segments_IsSelectedChanged;
        }

        #endregion

        #region EventHandlers

        void Segments_IsSelectedChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateSaveStatus();
        }

        #endregion

        #region Methods

        protected bool HasOptionsSelected()
        {
            // For example, ClearUltimates alone with one segment selected gives true, while all
            // three flags set with no segment selected gives false.
            return (this.ClearSdfs || this.ClearInterpolatedSdfs || this.ClearUltimates) && this.Segments.IsSelected;
        }

        #endregion

        #region CommandImplementations

        protected override bool CanSave(Window arg)
        {
            return HasOptionsSelected();
        }

        public override void SaveChanges()
        {
            // The Where/Select query is deferred, so the selected segments are read when
            // ClearManualSelections enumerates it, not at this line.
            var selectedSegments = this.Segments.Where(i => i.IsSelected).Select(i => i.Item);
            ProjectVM.ClearManualSelections(selectedSegments, this.ClearSdfs, this.ClearInterpolatedSdfs, this.ClearUltimates);
        }

        #endregion
    }
}
