/*
 * Drives a dialog where the user picks a workspace and then one of the export lists stored there
 * for a given ExportListType, so that list can be loaded. Choosing a workspace clears the shown
 * lists and starts an asynchronous fetch through the ProjectController. The fetch is wrapped in a
 * NotifyTaskCompletion whose property notifications feed the results into ExistingListsSource.
 * Only the most recently started fetch is honoured, and a shared lock guards the field that
 * records it. Saving is allowed only while an export list is selected, and SaveChanges copies that
 * selection into TheSelectedExportList.
 */
using ZentaBex.DesktopIntegration.Dtos;
using Solrotec.LossReserving.UI.Infrastructure;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels
{
    public class LoadExportListFromDbViewModel : DialogViewModel
    {
        private readonly ProjectController _controller;
        private ExportListDTO _selectedExportList;
        private WorkspaceDto _selectedWorkspace;
        private ObservableCollection<ExportListDTO> _existingListsSource;
        /// <summary>
        /// The fetch whose results may still fill the list; it is replaced on each workspace change
        /// so that replies from earlier fetches can be recognised and dropped.
        /// </summary>
        private NotifyTaskCompletion<IEnumerable<ExportListDTO>> _getExportListTask;
        private readonly object _getExportListTaskLock = new object();

        public LoadExportListFromDbViewModel(ExportListType exportListType, ProjectController controller)
        {
            ExportListType = exportListType;
            _existingListsSource = new ObservableCollection<ExportListDTO>();

            _controller = controller;
            // Copies the controller's workspaces into a separate array, so this dialog's list does
            // not follow later additions or removals in the controller's collection.
            var workspaces = new WorkspaceDto[_controller.Workspaces.Count];
            _controller.Workspaces.CopyTo(workspaces);

            Workspaces = workspaces.ToList();
            // Going through the setter starts the first fetch for the controller's current
            // workspace; if that workspace is null, nothing is fetched.
            SelectedWorkspace = _controller.SelectedWorkspace;
        }

        /// <summary>
        /// Filled by SaveChanges with the list chosen when the dialog is confirmed.
        /// </summary>
        public ExportListDTO TheSelectedExportList { get; set; }

        public ExportListDTO SelectedExportList
        {
            get { return _selectedExportList; }
            set
            {
                _selectedExportList = value;
                // Re-evaluates CanSave, which needs a non-null selection.
                UpdateSaveStatus();
            }
        }

        private ExportListType ExportListType { get; }

        public string OkButtonContent { get { return "Load"; } }

        public string CancelButtonContent { get { return "Cancel"; } }

        public string ExistingListsLabel { get { return BuildExportedListsLabel(); } }

        public List<WorkspaceDto> Workspaces { get; set; }

        public WorkspaceDto SelectedWorkspace
        {
            get { return _selectedWorkspace; }
            set
            {
                // Reselecting the same workspace returns here, so the lists are not cleared and no
                // duplicate fetch starts.
                if (_selectedWorkspace == value)
                {
                    return;
                }

                _selectedWorkspace = value;

                ExistingListsSource.Clear();

                // C# locks are re-entrant, so taking the same lock again inside
                // GetExportedListsForWorkspace on this thread does not block.
                lock (_getExportListTaskLock)
                {
                    if (_selectedWorkspace != null)
                    {
                        GetExportedListsForWorkspace(_selectedWorkspace.WorkspaceId);
                    }
                }

                FirePropertyChanged(nameof(ExistingListsSource));
            }
        }

        private void GetExportedListsForWorkspace(int workspaceId)
        {
            lock (_getExportListTaskLock)
            {
                // Constructing the wrapper starts the query; storing the task afterwards marks it
                // as the current fetch that the handler will accept.
                var task = new NotifyTaskCompletion<IEnumerable<ExportListDTO>>(GetExportedLists(workspaceId));
                task.PropertyChanged += GetExportedListsResult_PropertyChanged;
                _getExportListTask = task;
            }
        }

        protected async Task<IEnumerable<ExportListDTO>> GetExportedLists(int workspaceId)
        {
            // The enum member's name, such as ExportToExcel, is sent as the list type.
            return await _controller.GetExportedLists(workspaceId, ExportListType.ToString());
        }

        public ObservableCollection<ExportListDTO> ExistingListsSource
        {
            get { return _existingListsSource; }
            set
            {
                _existingListsSource = value;
                FirePropertyChanged(nameof(ExistingListsSource));
            }
        }

        private void GetExportedListsResult_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var task = (NotifyTaskCompletion<IEnumerable<ExportListDTO>>)sender;

            lock (_getExportListTaskLock)
            {
                // A reply from a fetch superseded by a later workspace selection is detached and
                // ignored, so lists from an old workspace never mix into the new one.
                if (_getExportListTask != task)
                {
                    task.PropertyChanged -= GetExportedListsResult_PropertyChanged;
                    return;
                }
            }

            // An IsCompleted notification clears the selection and detaches the handler; an
            // IsSuccessfullyCompleted notification appends the results sorted by ListName.
            if (e.PropertyName == nameof(task.IsCompleted))
            {
                SelectedExportList = null;
                task.PropertyChanged -= GetExportedListsResult_PropertyChanged;
                return;
            }
            else if (e.PropertyName == nameof(task.IsSuccessfullyCompleted))
            {
                var listOfRecords = task.Result.OrderBy(r => r.ListName);
                ExistingListsSource.AddRange(listOfRecords);
                FirePropertyChanged(nameof(ExistingListsSource));
                FirePropertyChanged(nameof(SelectedExportList));
                UpdateSaveStatus();
            }
        }

        protected override bool CanSave(System.Windows.Window arg)
        {
            return SelectedExportList != null;
        }

        protected string GetMainLabel()
        {
            switch (ExportListType)
            {
                case ExportListType.ExportToExcel:
                    return "Export to Excel list";
                case ExportListType.PrintToPdf:
                    return "Export to PDF list";
                case ExportListType.ExtractTable:
                    return "Extract Table list";
                case ExportListType.ExhibitOptions:
                    return "Exhibit Options";
                case ExportListType.ExhibitDefaults:
                    return "Exhibit Defaults";
                case ExportListType.DataDefaults:
                    return "Data Defaults";
                // Any other ExportListType value falls back to this label.
                default:
                    return "Collection Library set";
            }
        }

        protected string BuildExportedListsLabel()
        {
            // For ExportToExcel this gives "Load Export to Excel list".
            return string.Concat("Load ", GetMainLabel());
        }

        public override void SaveChanges()
        {
            // Only records the choice for the code that opened the dialog; nothing is loaded here.
            TheSelectedExportList = SelectedExportList;
        }
    }
}
