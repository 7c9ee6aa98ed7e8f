using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CommonServiceLocator;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Prirebex.Model.Interface;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Solrotec.Data.Interfaces;
using Solrotec.LossReserving.Services;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Helpers;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.Export;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels;
using ZentaBex.DesktopIntegration.Dtos;
using ExportListType = Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels.ExportListType;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// The application controller: holds the open project, opens, saves and closes it (from a
    /// file or the enterprise server), runs the batch steps and raises the dialogs the shell shows.
    /// </summary>
    [Export(typeof(ProjectController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ProjectController : INotifyPropertyChanged, IDrillDownDataProvider
    {
        private ProjectViewModel _project;
        private ExternalDataManager edm;
        private bool _enterpriseServerConnected;
        private WorkspaceDto _selectedWorkspace;
        private string _matlabVersion;
        private bool _isSelHeteroEnabled = true;
        private bool _isAllHeteroEnabled = true;
        private bool _isSelDiagEnabled = true;
        private bool _isAllDiagEnabled = true;
        private bool _isSelSimEnabled = true;
        private bool _isAllSimEnabled = true;
        private readonly DelegateCommand _loadCollectionViewCommand;
        private readonly DelegateCommand _saveCollectionViewCommand;
        private readonly Dictionary<Tuple<Segment, Token>, Window> _openedWindows = new Dictionary<Tuple<Segment, Token>, Window>();

        public ProjectController()
        {
            _loadCollectionViewCommand = new DelegateCommand(async () => await LoadCollectionView(), CanLoadCollectionView);
            _saveCollectionViewCommand = new DelegateCommand(async () => await SaveCollectionView(), CanSaveCollectionView);
            SaveCollectionViewToDbCommand = new DelegateCommand(async () => await SaveCollectionViewToDb(), CanSaveCollectionViewToDb);
            LoadCollectionViewFromDbCommand = new DelegateCommand(async () => await LoadCollectionViewFromDb(), CanLoadCollectionViewFromDb);
            SaveExhibitOptionsToFileCommand = new DelegateCommand(async () => await SaveExhibitOptionsToFile(), CanSaveExhibitOptionsToFile);
            RefreshTrianglesCommand = new DelegateCommand(() => StartLoadingTriangles(ReportLoadResults), CanLoadTriangles);
            ShowDataTypesCommand = new DelegateCommand(() => SetTodSource(), CanLoadTriangles);
            ShowDimensionsCommand = new DelegateCommand(ShowDimensions, CanShowDimensions);
            UndoCheckOutProjectCommand = new DelegateCommand(async () => await UndoCheckOutProject(), CanUndoCheckOutProject);
            SaveAndCheckInProjectToDatabaseCommand = Commands.DelegateCommandExt.FromAsyncHandler<bool>(SaveAndCheckInProjectToDatabase, CanSaveAndCheckInProjectToDatabase);
            SaveInterimProjectCommand = Commands.DelegateCommandExt.FromAsyncHandler<bool>(SaveInterimProject, () => IsInterimProject);

            OpenSaveListToDbWindowRequest = new InteractionRequest<Confirmation>();
            OpenLoadListFromDbWindowRequest = new InteractionRequest<Confirmation>();
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Services

        [Import(AllowDefault = true)]
        public IZentaBexFacade ZentaBexFacade { get; set; }

        [Import(AllowDefault = true)]
        public ILicenseService LicenseService { get; set; }

        [Import(AllowDefault = true)]
        public ITelemetry Telemetry { get; set; }

        [Import(AllowDefault = true)]
        public IDataConfigurationStore DataConfigurationStore { get; set; }

        [Import(AllowDefault = true)]
        public ISystemDefaultSettings SystemDefaults { get; set; }

        public IDialogService DialogService => ServiceLocator.Current.GetInstance<IDialogService>();

        public ITaskManager TaskManager => Global.TaskManager;

        public ITask CreateNewTask() => TaskHelper.CreateNewTask(TaskManager);

        #endregion

        #region Project

        public ProjectViewModel ProjectVM
        {
            get { return _project; }
            set
            {
                if (_project != value)
                {
                    _project = value;
                    NotifyPropertyChanged(nameof(ProjectVM));
                    NotifyPropertyChanged(nameof(HasProject));
                    NotifyPropertyChanged(nameof(Settings));
                }
            }
        }

        public ProjectViewModel GetProject() => ProjectVM;

        public ProjectSettings Settings => ProjectVM?.Settings;

        public bool HasProject => _project != null;

        public bool HasSegments => _project?.Segments != null && _project.Segments.Count > 0;

        public bool IsRunningBatch { get; set; }

        public ObservableCollection<RecentProjectVM> RecentProjects { get; } = new ObservableCollection<RecentProjectVM>();

        public ObservableCollection<RecentFolderVM> RecentFolders { get; } = new ObservableCollection<RecentFolderVM>();

        public string MatlabVersion
        {
            get { return _matlabVersion; }
            set
            {
                if (_matlabVersion != value)
                {
                    _matlabVersion = value;
                    NotifyPropertyChanged(nameof(MatlabVersion));
                }
            }
        }

        public void OpenProject(string fileName)
        {
            LoadProject(fileName);
        }

        public bool LoadProject(string fileName)
        {
            throw new NotImplementedException();
        }

        public bool SaveProject(string fileName)
        {
            throw new NotImplementedException();
        }

        public bool SaveProjectSync(ProjectViewModel project)
        {
            throw new NotImplementedException();
        }

        public void CloseProject()
        {
            throw new NotImplementedException();
        }

        public Task<bool> CanShutdown()
        {
            throw new NotImplementedException();
        }

        public void AdjustSmoothingRangesForPartialPeriod()
        {
            ProjectVM?.AdjustSmoothingRangesForPartialPeriod();
        }

        public void ExportDataToExcel(List<Exportable> exportables, ExportToExcelFormattingOption formattingOption)
        {
            ObjectManager.Instance.RenderToExcel(exportables, formattingOption);
        }

        #endregion

        #region Commands and command state

        public DelegateCommand RefreshTrianglesCommand { get; }
        public DelegateCommand ShowDataTypesCommand { get; }
        public DelegateCommand ShowDimensionsCommand { get; }
        public DelegateCommand UndoCheckOutProjectCommand { get; }
        public Commands.DelegateCommandExt SaveAndCheckInProjectToDatabaseCommand { get; }
        public Commands.DelegateCommandExt SaveInterimProjectCommand { get; }

        public bool IsSelHeteroEnabled { get { return _isSelHeteroEnabled; } set { _isSelHeteroEnabled = value; NotifyPropertyChanged(nameof(IsSelHeteroEnabled)); } }
        public bool IsAllHeteroEnabled { get { return _isAllHeteroEnabled; } set { _isAllHeteroEnabled = value; NotifyPropertyChanged(nameof(IsAllHeteroEnabled)); } }
        public bool IsSelDiagEnabled { get { return _isSelDiagEnabled; } set { _isSelDiagEnabled = value; NotifyPropertyChanged(nameof(IsSelDiagEnabled)); } }
        public bool IsAllDiagEnabled { get { return _isAllDiagEnabled; } set { _isAllDiagEnabled = value; NotifyPropertyChanged(nameof(IsAllDiagEnabled)); } }
        public bool IsSelSimEnabled { get { return _isSelSimEnabled; } set { _isSelSimEnabled = value; NotifyPropertyChanged(nameof(IsSelSimEnabled)); } }
        public bool IsAllSimEnabled { get { return _isAllSimEnabled; } set { _isAllSimEnabled = value; NotifyPropertyChanged(nameof(IsAllSimEnabled)); } }

        public bool IsDataImportEnabled => LicenseService?.IsLicensed("DataImport") ?? false;

        public void UpdateCommands()
        {
            throw new NotImplementedException();
        }

        private void UpdateDataServerCommands()
        {
            RefreshTrianglesCommand.RaiseCanExecuteChanged();
            ShowDataTypesCommand.RaiseCanExecuteChanged();
        }

        private bool CanLoadTriangles()
        {
            return HasProject && Edm != null && Edm.IsConnected;
        }

        #endregion

        #region Interaction requests

        public InteractionRequest<Notification> ReportErrorRequest { get; } = new InteractionRequest<Notification>();
        public InteractionRequest<Notification> ReportWarningRequest { get; } = new InteractionRequest<Notification>();
        public InteractionRequest<Notification> ReportImportErrorRequest { get; } = new InteractionRequest<Notification>();
        public InteractionRequest<Notification> MiracleRequest { get; } = new InteractionRequest<Notification>();
        public InteractionRequest<Notification> ProjectCannotBeSavedNotificationRequest { get; } = new InteractionRequest<Notification>();
        public InteractionRequest<Notification> DeleteInterimProjectFailedNotificationRequest { get; } = new InteractionRequest<Notification>();
        public InteractionRequest<Notification> UndoProjectCheckOutFailedNotificationRequest { get; } = new InteractionRequest<Notification>();
        public InteractionRequest<Confirmation> UndoProjectCheckOutConformationRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> LossOfDataWarningRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> CompressColumnsConfirmationRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> CompressRowsConfirmationRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> ContinueSavingUdoLibraryConfirmationRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> ContinueSavingProjectConfirmationRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> ContinueLoadingCollectionSetConfirmationRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> OpenSegmentsDimensionsWindowRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> SelectSegmentsRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> GetLimitAmountRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> SelectToDSourceForSegmentsRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> ShowEnterpriseTableConflictsRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> CloseEnterpriseProjectRequest { get; } = new InteractionRequest<Confirmation>();

        private void ShowErrorNotification(string message)
        {
            ReportErrorRequest.Raise(new Notification { Content = message, Title = "Error" });
        }

        private void ReportAsyncException(string message, AggregateException exception)
        {
            var inner = exception.Flatten().InnerExceptions.FirstOrDefault() ?? exception;
            ErrorHandler.Log(message, inner, nameof(ReportAsyncException));
            ShowErrorNotification(message + ": " + inner.Message);
        }

        private void NotifyDataSourceNotAvailable(string dataSourceRef)
        {
            ReportWarningRequest.Raise(new Notification
            {
                Title = "Data source not available",
                Content = string.IsNullOrWhiteSpace(dataSourceRef)
                    ? "No data source is selected."
                    : "The data source '" + dataSourceRef + "' is not available."
            });
        }

        public Task RaiseErrorMessageAsync(string message)
        {
            return ReportErrorRequest.RaiseAsync(new Notification { Content = message, Title = "Error" });
        }

        public Task<IList<string>> GetCellClaimsData(IDrillDownTarget target)
        {
            throw new NotImplementedException();
        }

        public static void ShowMessageBox(object sender, System.IO.ErrorEventArgs e)
        {
            Belnevan.Client.Common.MessageBox.Show(e.GetException().Message, "Error");
        }

        public static void NotifyShellNavigationChanged(object sender, EventArgs e)
        {
            dynamic view = ServiceLocator.Current.GetInstance<Window>("MainWindow");
            view.NotifyNavigationChanged();
        }

        #endregion

        #region Windows

        public IDictionary<Tuple<Segment, int>, Window> OpenedCompositeWindowDictionary { get; } = new Dictionary<Tuple<Segment, int>, Window>();

        public async Task OpenWindow(Segment segment, Token token, Func<Segment, Token, Task<Window>> createWindow)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<KeyValuePair<Token, Window>> GetWindowTokens(Segment segment, int id)
        {
            throw new NotImplementedException();
        }

        public void NotifyWindowClosed(Window window)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Data import

        public RecordDefinition CurrentRecordDefintion { get; set; }

        public string CurrentCSVFileName { get; set; }

        private ProjectConfig CurrentProjectConfig => throw new NotImplementedException();

        private Task<IEnumerable<Tuple<string, IEnumerable<Tuple<string, double, double>>>>[]> LoadTriangleData(IStatDataSource ds, DataLoadRequest request, ProjectViewModel projectViewModel)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Enterprise

        public ObservableCollection<WorkspaceDto> Workspaces { get; } = new ObservableCollection<WorkspaceDto>();

        public WorkspaceDto SelectedWorkspace
        {
            get { return _selectedWorkspace; }
            set
            {
                if (_selectedWorkspace != value)
                {
                    _selectedWorkspace = value;
                    NotifyPropertyChanged(nameof(SelectedWorkspace));
                }
            }
        }

        public void EnterpriseConnect(string siteUrl)
        {
            throw new NotImplementedException();
        }

        public async Task InitializeZentaBexIntegration()
        {
            throw new NotImplementedException();
        }

        public async Task<bool> OpenEnterpriseProject(EnterpriseProjectId enterpriseProjectId)
        {
            throw new NotImplementedException();
        }

        public async Task<bool> SaveInterimProject()
        {
            throw new NotImplementedException();
        }

        private async Task<bool> SaveNewProjectToDatabase(bool useVerbiage)
        {
            throw new NotImplementedException();
        }

        public async Task<bool> IsTokenExpired()
        {
            throw new NotImplementedException();
        }

        private void ReportEnterpriseProjectSaveError(ITask task, string message, Exception exception)
        {
            ErrorHandler.Log(message, exception, nameof(ReportEnterpriseProjectSaveError));
            task?.Close(message);
            UpdateCommands();
            ProjectCannotBeSavedNotificationRequest.Raise(new Notification { Content = message, Title = "Error" });
        }

        public async Task SaveExportList(string data, ExportListType listType, SaveExportListToDbViewModel vm)
        {
            if (vm.ExportListAction == ExportListAction.CreateNew)
            {
                await CreateExportedList(vm.SelectedWorkspace.WorkspaceId, new NewExportListDTO
                {
                    ListData = data,
                    ListName = vm.ExportListName,
                    ListType = listType.ToString()
                });
            }
            else if (vm.ExportListAction == ExportListAction.Overwrite)
            {
                await UpdateExportedListData(vm.SelectedWorkspace.WorkspaceId, new UpdateExportListDataDTO
                {
                    ListData = data,
                    ListName = vm.ExportListName,
                    ListType = listType.ToString()
                });
            }
        }

        #endregion

        #region Table library

        private bool TableLibraryDefinitionHasChanges(ProjectViewModel projectViewModel)
        {
            return projectViewModel.TableLibraryChanged;
        }

        private bool HasTableLibraryPermission(WorkspaceDto workspace)
        {
            throw new NotImplementedException();
        }

        private async Task<bool> IsTableLibraryLocked()
        {
            return await ZentaBexFacade.GetWorkspaceUdoLibraryLockStatus(SelectedWorkspace.WorkspaceId);
        }

        private WorkspaceUdoDefinitionsDto MergeTableLibraries(int workspaceId, WorkspaceUdoDefinitionsDto serverLibrary, List<CatalogUpdate> catalogUpdates)
        {
            throw new NotImplementedException();
        }

        private string ListChangedTables(ProjectViewModel projectViewModel, List<CatalogUpdate> catalogUpdates)
        {
            throw new NotImplementedException();
        }

        private async Task<int?> UpdateServerTableLibrary(WorkspaceUdoDefinitionsDto udoDefinitions)
        {
            var version = await ZentaBexFacade.SaveWorkspaceUdoDefinitions(udoDefinitions.WorkspaceId, udoDefinitions);
            return version?.Version;
        }

        private void DowngradeTableLibrary(WorkspaceUdoDefinitionsDto serverLibrary)
        {
            throw new NotImplementedException();
        }

        private async Task ShowEnterpriseTableConflicts(IList<TableError> errors)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Navigation and collections

        private string GetNavigationDefinitionAsString()
        {
            throw new NotImplementedException();
        }

        private NavNodeElement CloneNavigationTree(NavigationNodeElement navigationTree)
        {
            throw new NotImplementedException();
        }

        private List<Composite> CloneNavigationCompositesList(IEnumerable<NavigationComposite> composites)
        {
            throw new NotImplementedException();
        }

        private void InvalidateCompositeManager()
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Exhibit options and data defaults

        private void SetDefaultExhibitOptions(ExhibitSettingsDto exhibitSettings)
        {
            throw new NotImplementedException();
        }

        private void FillBlanksSettings(IDictionary<int, FillBlankItem> settings)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
