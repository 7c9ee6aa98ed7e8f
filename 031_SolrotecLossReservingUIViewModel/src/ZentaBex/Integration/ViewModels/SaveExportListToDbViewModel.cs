/*
 * A dialog view model for saving a named export list into a workspace. The constructor copies the
 * controller's workspaces and selects the current one. Each change of workspace clears the
 * existing-list collection and starts an asynchronous fetch wrapped in NotifyTaskCompletion; its
 * property-change events fill the collection, and results from superseded fetches are ignored. The
 * list name is validated through IDataErrorInfo and CanSave. ConditionalSaveChanges then asks the
 * controller whether the name is unique, otherwise raises an overwrite confirmation, and records
 * CreateNew or Overwrite in ExportListAction.
 */
using ZentaBex.DesktopIntegration.Dtos;
using Solrotec.LossReserving.UI.Infrastructure;
using Prism.Interactivity.InteractionRequest;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels
{
    public class SaveExportListToDbViewModel : DialogViewModel, INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly ProjectController _controller;
        private WorkspaceDto _selectedWorkspace;
        private ExportListDTO _selectedExportList;
        private ObservableCollection<ExportListDTO> _existingListsSource;
        private string _exportListName;
        /// <summary>
        /// Holds the most recent fetch; the result handler compares each sender against it to drop
        /// results from workspaces no longer selected.
        /// </summary>
        private NotifyTaskCompletion<IEnumerable<ExportListDTO>> _getExportListTask;
        /// <summary>
        /// Guards _getExportListTask across the workspace setter, the fetch start and the result
        /// handler.
        /// </summary>
        private readonly object _getExportListTaskLock = new object();
        /// <summary>
        /// Keyed by property name; only "ExportListName" is written here, and any entry makes
        /// CanSave return false.
        /// </summary>
        private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

        public SaveExportListToDbViewModel(ExportListType exportListType, ProjectController controller)
        {
            OverwriteExportListWindowRequest = new InteractionRequest<Confirmation>();
            ExportListType = exportListType;
            _existingListsSource = new ObservableCollection<ExportListDTO>();

            _controller = controller;
            // Copies the controller's workspaces into a new array, so the dialog's Workspaces list
            // is a separate list from the controller's collection.
            var workspaces = new WorkspaceDto[_controller.Workspaces.Count];
            _controller.Workspaces.CopyTo(workspaces);

            Workspaces = workspaces.ToList();
            // Assigning through the property starts the first fetch when the controller has a
            // selected workspace.
            SelectedWorkspace = _controller.SelectedWorkspace;
            // Going through the setter changes the name from null to empty, which raises the
            // change notification and recalculates the save status.
            ExportListName = string.Empty;
            ExportListAction = ExportListAction.CreateNew;
        }

        public ExportListAction ExportListAction { get; set; }

        public ExportListDTO SelectedExportList
        {
            get
            {
                return _selectedExportList;
            }

            set
            {
                // Picking an existing list copies its name, so a save usually fails the uniqueness
                // check and leads to the overwrite prompt; null leaves the typed name unchanged.
                _selectedExportList = value;
                if (_selectedExportList != null)
                {
                    ExportListName = _selectedExportList.ListName;
                }

                UpdateSaveStatus();
            }
        }

        private ExportListType ExportListType { get; }

        public InteractionRequest<Confirmation> OverwriteExportListWindowRequest { get; set; }

        public string OkButtonContent { get { return "Save"; } }

        public string CancelButtonContent { get { return "Cancel"; } }

        public string ExportListName
        {
            get
            {
                return _exportListName;
            }

            set
            {
                // Skips the validation and notifications when the value is unchanged.
                if (_exportListName == value)
                {
                    return;
                }

                _exportListName = value;

                // Only a literal space is checked: " Claims" and "Claims " record an error, while
                // "Loss Claims" passes.
                if (_exportListName.StartsWith(" ") || _exportListName.EndsWith(" "))
                {
                    _errors["ExportListName"] = $"{GetMainLabel()} cannot start or end with spaces.";
                }
                else
                {
                    _errors.Remove("ExportListName");
                }

                FirePropertyChanged(nameof(ExportListName));
                UpdateSaveStatus();
            }
        }

        public string ExistingListsLabel { get { return BuildExportedListsLabel(); } }

        public List<WorkspaceDto> Workspaces { get; set; }

        public WorkspaceDto SelectedWorkspace
        {
            get { return _selectedWorkspace; }
            set
            {
                if (_selectedWorkspace == value)
                {
                    return;
                }

                _selectedWorkspace = value;

                // Cleared before the new fetch so that lists from the previous workspace don't
                // remain visible.
                ExistingListsSource.Clear();

                lock (_getExportListTaskLock)
                {
                    if (_selectedWorkspace != null)
                    {
                        GetExportedListsForWorkspace(_selectedWorkspace.WorkspaceId);
                    }
                }

                FirePropertyChanged(nameof(ExistingListsSource));
                UpdateSaveStatus();
            }
        }

        private void GetExportedListsForWorkspace(int workspaceId)
        {
            lock (_getExportListTaskLock)
            {
                // Replacing _getExportListTask makes every earlier task stale, so the handler
                // discards its results.
                var task = new NotifyTaskCompletion<IEnumerable<ExportListDTO>>(GetExportedLists(workspaceId));
                task.PropertyChanged += GetExportedListsResult_PropertyChanged;
                _getExportListTask = task;
            }
        }

        protected async Task<IEnumerable<ExportListDTO>> GetExportedLists(int workspaceId)
        {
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

            lock(_getExportListTaskLock)
            {
                // A stale task is unsubscribed and its notification ignored, so a slow earlier
                // fetch can't add lists from another workspace.
                if (_getExportListTask != task)
                {
                    task.PropertyChanged -= GetExportedListsResult_PropertyChanged;
                    return;
                }
            }

            // On IsCompleted the selection is cleared and the handler unsubscribes. The
            // IsSuccessfullyCompleted branch therefore only runs if that notification arrives
            // before IsCompleted.
            if (e.PropertyName == nameof(task.IsCompleted))
            {
                SelectedExportList = null;
                task.PropertyChanged -= GetExportedListsResult_PropertyChanged;
                return;
            }
            else if (e.PropertyName == nameof(task.IsSuccessfullyCompleted))
            {
                // Orders the results by ListName ascending before they are appended to the
                // already-cleared collection.
                var listOfRecords = task.Result.OrderBy(r => r.ListName);
                ExistingListsSource.AddRange(listOfRecords);
                FirePropertyChanged(nameof(ExistingListsSource));
                // Re-raises ExportListName so that bound views re-read the name and its validation
                // entry once the lists arrive.
                FirePropertyChanged(nameof(ExportListName));
                UpdateSaveStatus();
            }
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
                default:
                    // Any ExportListType not listed above falls through to this label.
                    return "Collection Library set";
            }
        }

        protected string BuildExportedListsLabel()
        {
            return string.Concat("Save ", GetMainLabel());
        }

        public async Task<bool> CheckUniqueness()
        {
            var uniquenessCheck = new ExportListUniquenessDto { ListName = ExportListName, ListType = ExportListType.ToString() };
            // Requires SelectedWorkspace to be non-null; CanSave enforces this before a save is
            // offered.
            return await _controller.CheckExportedListUniqueness(SelectedWorkspace.WorkspaceId, uniquenessCheck);
        }

        public async Task<bool> CheckIfShouldOverwrite()
        {
            var title = "Overwrite " + GetMainLabel();
            var content = $"Do you want to overwrite the {GetMainLabel()}?";
            var confirmation = new Confirmation { Title = title, Content = content };
            // Confirmed is read right after Raise, so the result is whatever the view's handler
            // set before Raise returned.
            OverwriteExportListWindowRequest.Raise(confirmation);
            return confirmation.Confirmed;
        }

        /// <summary>
        /// Returns true when saving should go ahead, with ExportListAction set to match: a unique
        /// name creates a new list, and a confirmed prompt overwrites the existing one.
        /// </summary>
        public override async Task<bool> ConditionalSaveChanges()
        {
            var isUnique = await CheckUniqueness();
            if (isUnique)
            {
                ExportListAction = ExportListAction.CreateNew;
                return true;
            }

            var shouldOverwrite = await CheckIfShouldOverwrite();
            if (shouldOverwrite)
            {
                ExportListAction = ExportListAction.Overwrite;
                return true;
            }

            return false;
        }

        protected override bool CanSave(System.Windows.Window arg)
        {
            // Empty or whitespace-only names are rejected here, because the setter only flags
            // leading or trailing spaces.
            if (string.IsNullOrWhiteSpace(ExportListName) || SelectedWorkspace == null)
            {
                return false;
            }

            return _errors.Count == 0;
        }

        #region IDataErrorInfo implementation

        /// <summary>
        /// Object-level errors are never reported; validation is per property only.
        /// </summary>
        public string Error { get { return string.Empty; } }

        /// <summary>
        /// Returns null when the property has no recorded error, which WPF binding treats as valid.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                if (_errors.ContainsKey(columnName))
                {
                    result = _errors[columnName];
                }

                return result;
            }
        }

        #endregion
    }
}
