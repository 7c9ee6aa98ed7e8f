/*
 * Core of the controller: it holds the one open project in ProjectVM, and opening a project file
 * or an enterprise project closes the current one first. Project files are read through
 * AriusProject and wrapped in a ProjectViewModel. Enterprise projects come through ZentaBexFacade,
 * together with a workspace table library that is merged, versioned, written back or downgraded
 * before the project itself is stored. Most changes to the project or the server state end with
 * UpdateCommands, so command availability and bound flags follow them. Triangles are fetched from
 * the data server as one request per segment request and measure and written into input tables.
 * Navigation trees and composites are converted to and from serializable models, and windows shown
 * for segments are tracked in a nested registry that CloseProject empties.
 */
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
using Prirebex.Model;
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
        /// <summary>
        /// The single open project. Change it only through the ProjectVM setter, because that
        /// setter raises the notifications for ProjectVM, HasProject and Settings. HasProject reads
        /// this field directly.
        /// </summary>
        private ProjectViewModel _project;
        private ExternalDataManager edm;
        private bool _enterpriseServerConnected;
        private bool _isRunningBatch;
        private WorkspaceDto _selectedWorkspace;
        /// <summary>
        /// Null means the engine has not been asked yet. The getter replaces it with an empty
        /// string while the background request runs.
        /// </summary>
        private string _matlabVersion;
        /// <summary>
        /// These six flags start as true and change only through their properties below.
        /// </summary>
        private bool _isSelHeteroEnabled = true;
        private bool _isAllHeteroEnabled = true;
        private bool _isSelDiagEnabled = true;
        private bool _isAllDiagEnabled = true;
        private bool _isSelSimEnabled = true;
        private bool _isAllSimEnabled = true;
        /// <summary>
        /// The two collection-view commands are kept only in fields, so that UpdateCommands can
        /// refresh them together with the public commands.
        /// </summary>
        private readonly DelegateCommand _loadCollectionViewCommand;
        private readonly DelegateCommand _saveCollectionViewCommand;
        /// <summary>
        /// Created on first use through the Windows property. CloseProject checks this field rather
        /// than the property, so a project that never opened a window does not create the registry.
        /// </summary>
        private OpenWindows _openWindows;

        /// <summary>
        /// Builds every command once per controller. Async handlers are wrapped in lambdas that
        /// await them. The two bool-returning save handlers go through
        /// DelegateCommandExt.FromAsyncHandler, and CanCloseProject passes them to the close
        /// dialog.
        /// </summary>
        public ProjectController()
        {
            _loadCollectionViewCommand = new DelegateCommand(async () => await LoadCollectionView(), CanLoadCollectionView);
            _saveCollectionViewCommand = new DelegateCommand(async () => await SaveCollectionView(), CanSaveCollectionView);
            SaveCollectionViewToDbCommand = new DelegateCommand(async () => await SaveCollectionViewToDb(), CanSaveCollectionViewToDb);
            LoadCollectionViewFromDbCommand = new DelegateCommand(async () => await LoadCollectionViewFromDb(), CanLoadCollectionViewFromDb);
            SaveExhibitOptionsToFileCommand = new DelegateCommand(async () => await SaveExhibitOptionsToFile(), CanSaveExhibitOptionsToFile);
            RefreshTrianglesCommand = new DelegateCommand(() => StartLoadingTriangles(ReportLoadResults), CanLoadTriangles);
            ShowDataTypesCommand = new DelegateCommand(() => SetTodSource(), CanLoadTriangles);
            MapMeasuresCommand = new DelegateCommand(MapMeasures, CanLoadTriangles);
            // Import from file depends only on Edm being set and reporting IsConnected. Unlike
            // CanLoadTriangles, it does not also need an open project.
            ImportDataFromFileCommand = new DelegateCommand(() => ImportDataFromFileRequest.Raise(new Notification { Title = "Import Data From File" }), () => Edm != null && Edm.IsConnected);
            ShowDimensionsCommand = new DelegateCommand(ShowDimensions, CanShowDimensions);
            DefineCalculatedSegmentCommand = new DelegateCommand(DefineCalculatedSegment);
            UndoCheckOutProjectCommand = new DelegateCommand(async () => await UndoCheckOutProject(), CanUndoCheckOutProject);
            SaveAndCheckInProjectToDatabaseCommand = Commands.DelegateCommandExt.FromAsyncHandler<bool>(SaveAndCheckInProjectToDatabase, CanSaveAndCheckInProjectToDatabase);
            // Availability follows IsInterimProject, which UpdateCommands re-notifies alongside
            // this command.
            SaveInterimProjectCommand = Commands.DelegateCommandExt.FromAsyncHandler<bool>(SaveInterimProject, () => IsInterimProject);

            OpenSaveListToDbWindowRequest = new InteractionRequest<Confirmation>();
            OpenLoadListFromDbWindowRequest = new InteractionRequest<Confirmation>();
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised on whatever thread calls it. The MatlabVersion continuation, for example, raises
        /// it from a thread-pool thread.
        /// </summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Services

        /// <summary>
        /// AllowDefault lets composition succeed without a facade. The enterprise methods then
        /// check for null (EnterpriseConnect, InitializeZentaBexIntegration) or assume the facade
        /// is present.
        /// </summary>
        [Import(AllowDefault = true)]
        public IZentaBexFacade ZentaBexFacade { get; set; }

        [Import(AllowDefault = true)]
        public ILicenseService LicenseService { get; set; }

        [Import(AllowDefault = true)]
        public ITelemetry Telemetry { get; set; }

        [Import(AllowDefault = true)]
        public IDataConfigurationStore DataConfigurationStore { get; set; }

        [Import(AllowDefault = true)]
        public IChartDefaultOptionsProvider ChartDefaultOptions { get; set; }

        /// <summary>
        /// What a project opened here starts from: the chart defaults and the deterministic
        /// licence.
        /// </summary>
        private ISystemDefaultSettings SystemDefaults => new Options.SystemDefaultSettings(ChartDefaultOptions, LicenseService);

        /// <summary>
        /// Resolved from the service locator on every access instead of being imported, so each use
        /// gets whatever instance the locator returns at that moment.
        /// </summary>
        public IDialogService DialogService => ServiceLocator.Current.GetInstance<IDialogService>();

        public ITaskManager TaskManager => Global.TaskManager;

        /// <summary>
        /// Tasks made here are started and closed by the enterprise save methods, or closed through
        /// ReportEnterpriseProjectSaveError when they fail.
        /// </summary>
        public ITask CreateNewTask() => TaskHelper.CreateNewTask(TaskManager);

        #endregion

        #region Project

        public ProjectViewModel ProjectVM
        {
            get { return _project; }
            set
            {
                // Reference comparison. Assigning the same view model again raises nothing, so
                // when CreateNewEnterpriseProject and OpenEnterpriseProject both assign one new
                // project, only the first assignment notifies.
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

        /// <summary>
        /// False both when no project is open and when the open project's Segments is null or
        /// empty.
        /// </summary>
        public bool HasSegments => _project?.Segments != null && _project.Segments.Count > 0;

        /// <summary>
        /// Set while a batch script runs: the controller's questions are then answered by the
        /// batch-mode handler (confirmations accepted, notifications dropped).
        /// </summary>
        public bool IsRunningBatch
        {
            get { return _isRunningBatch; }
            set
            {
                _isRunningBatch = value;
                // The batch handler is created on the first switch to true and then kept. Turning
                // batch mode off leaves it in place, and a later switch to true reuses it.
                if (value && BatchModeEventHandler == null)
                    BatchModeEventHandler = new ProjectControllerEventHandlerInBatchMode(this);
            }
        }

        /// <summary>
        /// Newest first: AddRecentProject moves an entry to index 0 every time a project is opened
        /// or saved.
        /// </summary>
        public ObservableCollection<RecentProjectVM> RecentProjects { get; } = new ObservableCollection<RecentProjectVM>();

        public ObservableCollection<RecentFolderVM> RecentFolders { get; } = new ObservableCollection<RecentFolderVM>();

        /// <summary>
        /// The calculation engine's runtime version, asked of the engine in the background the
        /// first time it is read; a change notification follows when it is known.
        /// </summary>
        public string MatlabVersion
        {
            get
            {
                if (_matlabVersion == null)
                {
                    // Storing the empty string before the request starts means reads during the
                    // request, and reads after a failed request, return empty without starting
                    // another request. A failure is only logged and is never retried.
                    _matlabVersion = string.Empty;
                    Task.Run(() => Belnevan.Client.MIL.ServiceRequestLayer.ServiceRequests.Instance.GetRuntimeVersion())
                        .ContinueWith(t =>
                        {
                            // On success the private setter stores the version and raises the
                            // change notification from the continuation's thread.
                            if (t.Status == TaskStatus.RanToCompletion)
                                MatlabVersion = t.Result;
                            else
                                ErrorHandler.Log("Cannot read the calculation engine version", t.Exception, nameof(MatlabVersion));
                        });
                }
                return _matlabVersion;
            }
            private set
            {
                if (_matlabVersion != value)
                {
                    _matlabVersion = value;
                    NotifyPropertyChanged(nameof(MatlabVersion));
                }
            }
        }

        /// <summary>
        /// The shell's open: loads the file and reports a failure to the user instead of throwing.
        /// </summary>
        public void OpenProject(string fileName)
        {
            try
            {
                // Telemetry is an optional import and may be null.
                Telemetry?.TrackEvent("AriusDesktop.Open Project");
                // A false result (blank name or unreadable structure) and a thrown exception both
                // end in an error notification. Only the exception is also logged.
                if (!LoadProject(fileName))
                    ShowErrorNotification("The project '" + fileName + "' could not be opened.");
            }
            catch (Exception ex)
            {
                ErrorHandler.Log("Cannot open project " + fileName, ex, nameof(OpenProject));
                ShowErrorNotification("The project '" + fileName + "' could not be opened: " + ex.Message);
            }
        }

        /// <summary>
        /// Opens a project file (.apj) and makes it the open project, closing the one open before.
        /// Returns false when the file's structure cannot be read; a file that cannot be opened
        /// throws.
        /// </summary>
        public bool LoadProject(string fileName)
        {
            // A blank name returns before CloseProject, so the current project stays open.
            if (string.IsNullOrWhiteSpace(fileName))
                return false;

            // The current project is closed before the new file is opened, so a failed open leaves
            // no project open.
            CloseProject();

            // An exception here is thrown outside the try below, because there is nothing to
            // dispose yet.
            IAriusProject project = AriusProject.Open(fileName, false);
            ProjectViewModel projectViewModel;
            try
            {
                projectViewModel = ProjectViewModel.LoadProject(project, SystemDefaults);
            }
            catch
            {
                // The file is disposed before the exception is rethrown, so a failed load does not
                // keep it open.
                project.Dispose();
                throw;
            }

            if (projectViewModel == null)
            {
                // Same cleanup for a structure that could not be read, but this case reports false
                // instead of throwing.
                project.Dispose();
                return false;
            }

            // Projects opened from a file always get the desktop mode.
            projectViewModel.ProjectMode = ProjectMode.Desktop;
            ProjectVM = projectViewModel;
            // Uses the path the opened file reports rather than the name passed in.
            AddRecentProject(project.FilePath);
            UpdateCommands();
            return true;
        }

        /// <summary>
        /// Saves the open project to a project file: the file it came from when the name is the
        /// same, otherwise a new file, which then becomes the project's file.
        /// </summary>
        public bool SaveProject(string fileName)
        {
            var projectViewModel = ProjectVM;
            if (projectViewModel == null || string.IsNullOrWhiteSpace(fileName))
                return false;

            var current = projectViewModel.CurrentProject;
            // The current file is reused only when its path equals the full path of fileName,
            // ignoring case. A relative or differently cased name for the same file therefore
            // still saves in place. Any other name opens or creates a file through
            // AriusProject.OpenOrCreate.
            var target = current != null && string.Equals(current.FilePath, Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase)
                ? current
                : AriusProject.OpenOrCreate(fileName, false);

            var saved = projectViewModel.SaveProject(target);
            // The recent list is updated even when saving returns false.
            AddRecentProject(target.FilePath);
            UpdateCommands();
            return saved;
        }

        /// <summary>
        /// Saves a project back to the file it was loaded from.
        /// </summary>
        public bool SaveProjectSync(ProjectViewModel project)
        {
            // Returns false for a null project or one with no backing file, and nothing else is
            // checked.
            if (project?.CurrentProject == null)
                return false;

            return project.SaveProject(project.CurrentProject);
        }

        public void CloseProject()
        {
            // Registered windows are closed even when no project is open.
            if (_openWindows != null)
                CloseOpenWindows();

            var projectViewModel = ProjectVM;
            if (projectViewModel == null)
                return;

            // The view model is closed before ProjectVM is cleared, so handlers of the change
            // notification see a project that is already closed.
            projectViewModel.CloseProject();
            ProjectVM = null;
            UpdateCommands();
        }

        /// <summary>
        /// Asks whether the program may close. A checked-out enterprise project is offered the same
        /// choices as on closing it (CanCloseProject); any other open project asks for
        /// confirmation, since unsaved changes are lost.
        /// </summary>
        public async Task<bool> CanShutdown()
        {
            var projectViewModel = ProjectVM;
            if (projectViewModel == null)
                return true;

            // A project checked out by the current user skips the data-loss warning and goes
            // through the close dialog of CanCloseProject instead.
            if (projectViewModel.IsProjectCheckedOutForCurrentUser())
                return await CanCloseProject();

            var confirmation = await LossOfDataWarningRequest.RaiseAsync(new Confirmation
            {
                Title = "Exit",
                Content = "Any changes made since the project was last saved will be lost." + Environment.NewLine + "Do you wish to continue?"
            });
            // Cancelling the warning keeps the program running.
            return confirmation.Confirmed;
        }

        /// <summary>
        /// Whether the open project may close. A checked-out enterprise project is offered save
        /// locally, save and check in, or don't save; the choice's result decides (Cancel, or
        /// closing the dialog, keeps the project open).
        /// </summary>
        public async Task<bool> CanCloseProject()
        {
            // The comparison with true treats both no open project (null) and a project that is
            // not checked out as closable.
            if (ProjectVM?.IsProjectCheckedOutForCurrentUser() != true)
                return true;

            var closeViewModel = new CloseEnterpriseProjectViewModel(SaveAndCheckInProjectToDatabaseCommand, SaveInterimProjectCommand);
            // The dialog is awaited first. Only then is the chosen action run and its bool
            // returned, so a failed save keeps the project open.
            await CloseEnterpriseProjectRequest.RaiseAsync(new Confirmation { Title = "Close Project", Content = closeViewModel });
            return await closeViewModel.Result.Execute<bool>();
        }

        private void AddRecentProject(string filePath)
        {
            // A blank path adds nothing, for example for a project with no file path.
            if (string.IsNullOrWhiteSpace(filePath))
                return;

            var path = Path.GetDirectoryName(filePath);
            var name = Path.GetFileName(filePath);
            // Entries match on folder and file name, ignoring case. Example: opening x.apj in
            // folder a, then y.apj, then X.APJ in folder A leaves two entries, with the last
            // spelling at the top.
            var existing = RecentProjects.FirstOrDefault(p => string.Equals(p.ProjectPath, path, StringComparison.OrdinalIgnoreCase)
                                                              && string.Equals(p.ProjectName, name, StringComparison.OrdinalIgnoreCase));
            if (existing != null)
                RecentProjects.Remove(existing);

            RecentProjects.Insert(0, new RecentProjectVM { ProjectPath = path, ProjectName = name });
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
        public DelegateCommand MapMeasuresCommand { get; }
        public DelegateCommand ImportDataFromFileCommand { get; }
        public DelegateCommand ShowDimensionsCommand { get; }
        public DelegateCommand DefineCalculatedSegmentCommand { get; }
        public DelegateCommand UndoCheckOutProjectCommand { get; }
        public Commands.DelegateCommandExt SaveAndCheckInProjectToDatabaseCommand { get; }
        public Commands.DelegateCommandExt SaveInterimProjectCommand { get; }

        /// <summary>
        /// Each of these setters notifies on every assignment, even when the value does not change.
        /// </summary>
        public bool IsSelHeteroEnabled { get { return _isSelHeteroEnabled; } set { _isSelHeteroEnabled = value; NotifyPropertyChanged(nameof(IsSelHeteroEnabled)); } }
        public bool IsAllHeteroEnabled { get { return _isAllHeteroEnabled; } set { _isAllHeteroEnabled = value; NotifyPropertyChanged(nameof(IsAllHeteroEnabled)); } }
        public bool IsSelDiagEnabled { get { return _isSelDiagEnabled; } set { _isSelDiagEnabled = value; NotifyPropertyChanged(nameof(IsSelDiagEnabled)); } }
        public bool IsAllDiagEnabled { get { return _isAllDiagEnabled; } set { _isAllDiagEnabled = value; NotifyPropertyChanged(nameof(IsAllDiagEnabled)); } }
        public bool IsSelSimEnabled { get { return _isSelSimEnabled; } set { _isSelSimEnabled = value; NotifyPropertyChanged(nameof(IsSelSimEnabled)); } }
        public bool IsAllSimEnabled { get { return _isAllSimEnabled; } set { _isAllSimEnabled = value; NotifyPropertyChanged(nameof(IsAllSimEnabled)); } }

        /// <summary>
        /// False when no licence service was imported.
        /// </summary>
        public bool IsDataImportEnabled => LicenseService?.IsLicensed("DataImport") ?? false;

        /// <summary>
        /// Re-evaluates every command's availability and the state properties the shell binds to,
        /// after the open project or the server connection changed.
        /// </summary>
        public void UpdateCommands()
        {
            // These eight are plain DelegateCommands and are refreshed directly.
            foreach (var command in new[] { _loadCollectionViewCommand, _saveCollectionViewCommand, RefreshTrianglesCommand, ShowDataTypesCommand, MapMeasuresCommand, ImportDataFromFileCommand, ShowDimensionsCommand, UndoCheckOutProjectCommand })
                command.RaiseCanExecuteChanged();

            // The cast skips any of these three that is null or is not a DelegateCommandBase.
            foreach (var command in new[] { SaveCollectionViewToDbCommand, LoadCollectionViewFromDbCommand, SaveExhibitOptionsToFileCommand })
                (command as DelegateCommandBase)?.RaiseCanExecuteChanged();

            SaveAndCheckInProjectToDatabaseCommand.RaiseCanExecuteChanged();
            SaveInterimProjectCommand.RaiseCanExecuteChanged();

            // These properties are re-notified here because they read the project and server
            // state, which change without raising their own notifications.
            NotifyPropertyChanged(nameof(HasProject));
            NotifyPropertyChanged(nameof(HasEnterpriseProject));
            NotifyPropertyChanged(nameof(IsInterimProject));
            NotifyPropertyChanged(nameof(CanSaveAndCheckInProjectToDb));
            NotifyPropertyChanged(nameof(IsDataImportEnabled));
        }

        /// <summary>
        /// A narrower refresh than UpdateCommands: only the four commands that depend on the
        /// data-server connection.
        /// </summary>
        private void UpdateDataServerCommands()
        {
            RefreshTrianglesCommand.RaiseCanExecuteChanged();
            ShowDataTypesCommand.RaiseCanExecuteChanged();
            MapMeasuresCommand.RaiseCanExecuteChanged();
            ImportDataFromFileCommand.RaiseCanExecuteChanged();
        }

        private bool CanLoadTriangles()
        {
            // All three conditions must hold. A missing or disconnected Edm disables loading even
            // while a project is open.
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
        public InteractionRequest<Confirmation> DefineCalculatedSegmentRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> SelectSegmentsRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> GetLimitAmountRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Interactions.ConfigureDataMapping> ConfigureDataMappingRequest { get; } = new InteractionRequest<Interactions.ConfigureDataMapping>();
        public InteractionRequest<Notification> ImportDataFromFileRequest { get; } = new InteractionRequest<Notification>();
        public InteractionRequest<Confirmation> SelectToDSourceForSegmentsRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> ShowEnterpriseTableConflictsRequest { get; } = new InteractionRequest<Confirmation>();
        public InteractionRequest<Confirmation> CloseEnterpriseProjectRequest { get; } = new InteractionRequest<Confirmation>();

        private void ShowErrorNotification(string message)
        {
            ReportErrorRequest.Raise(new Notification { Content = message, Title = "Error" });
        }

        private void ReportAsyncException(string message, AggregateException exception)
        {
            // The first inner exception after flattening nested aggregates is what gets logged and
            // shown. An aggregate with no inner exception falls back to itself.
            var inner = exception.Flatten().InnerExceptions.FirstOrDefault() ?? exception;
            ErrorHandler.Log(message, inner, nameof(ReportAsyncException));
            ShowErrorNotification(message + ": " + inner.Message);
        }

        private void NotifyDataSourceNotAvailable(string dataSourceRef)
        {
            // A blank reference gets a generic message instead of quoting an empty name.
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
            // Unlike ShowErrorNotification, this returns the RaiseAsync task, so callers can await
            // the notification's callback.
            return ReportErrorRequest.RaiseAsync(new Notification { Content = message, Title = "Error" });
        }

        /// <summary>
        /// The claims behind one cell (or column) of a triangle loaded from the data server: the
        /// segment's data link names the query and splits, the project its shape and measures.
        /// </summary>
        public async Task<IList<string>> GetCellClaimsData(IDrillDownTarget target)
        {
            var projectViewModel = ProjectVM;
            // A missing project, segment or data link, or a null Edm.Current, all end in the
            // InvalidOperationException below, which names the table.
            var segment = projectViewModel?.Segments.FirstOrDefault(s => s.Name == target.SegmentName);
            if (segment?.DataLink == null || Edm?.Current == null)
                throw new InvalidOperationException("The table '" + target.TableName + "' was not loaded from a data server.");

            // The measures are the names of the MeasureMap fields whose Target equals the table
            // name, ignoring case. A project with no map sends an empty list.
            var measures = (projectViewModel.MeasureMap ?? new List<DataField>())
                .Where(f => string.Equals(f.Target, target.TableName, StringComparison.OrdinalIgnoreCase))
                .Select(f => f.Name)
                .ToArray();
            // The split key becomes a record set with one record. Example: keys A and B with
            // values x and y give FieldNames [A, B] and Records [[x, y]].
            var splitKey = segment.DataLink.SplitKey;

            var request = new CellClaimsDataRequest
            {
                DataSourceRef = projectViewModel.DataSourceRef,
                ValuationDate = projectViewModel.Settings.AsOfDateAsDateTime,
                Shape = CurrentProjectConfig,
                Measures = measures,
                QueryRef = segment.DataLink.QueryRef,
                Splits = new StringRecordSet
                {
                    FieldNames = splitKey.Select(k => k.Key).ToArray(),
                    Records = new List<string[]> { splitKey.Select(k => k.Value).ToArray() }
                },
                RowIndex = target.RowIndex,
                ColumnIndex = target.IsColumn ? -1 : target.ColIndex
            };

            return await Edm.Current.FetchInputCellClaimsDataAsync(request);
        }

        public static void ShowMessageBox(object sender, System.IO.ErrorEventArgs e)
        {
            // Shows only the exception's message, with no logging.
            Belnevan.Client.Common.MessageBox.Show(e.GetException().Message, "Error");
        }

        public static void NotifyShellNavigationChanged(object sender, EventArgs e)
        {
            // The window is found by the name "MainWindow" and called through dynamic, so
            // NotifyNavigationChanged is bound only at run time.
            dynamic view = ServiceLocator.Current.GetInstance<Window>("MainWindow");
            view.NotifyNavigationChanged();
        }

        #endregion

        #region Windows

        /// <summary>
        /// Exposes the registry's composite dictionary itself, so entries added by callers are
        /// later found by Remove and CloseAll.
        /// </summary>
        public IDictionary<Tuple<Segment, int>, Window> OpenedCompositeWindowDictionary => Windows.Composites;

        /// <summary>
        /// Shows the window of a table or view: the one already open for that segment and token is
        /// brought to the front, otherwise a new one is made and remembered until it closes.
        /// </summary>
        public async Task OpenWindow(Segment segment, Token token, Func<Segment, Token, Task<Window>> createWindow)
        {
            // A window already registered for the pair is restored and activated, and createWindow
            // is not called.
            if (Windows.Activate(segment, token))
                return;

            var window = await createWindow(segment, token);
            // A null result from the factory is neither shown nor registered.
            if (window != null)
                Windows.Show(segment, token, window);
        }

        /// <summary>
        /// The open windows of one segment that show the table with the given id.
        /// </summary>
        public IEnumerable<KeyValuePair<Token, Window>> GetWindowTokens(Segment segment, int id)
        {
            // Returns a list rather than a lazy query, so callers can close windows from it while
            // Remove changes the dictionary.
            return Windows.GetTokens(segment, id);
        }

        public void NotifyWindowClosed(Window window)
        {
            Windows.Remove(window);
        }

        /// <summary>
        /// Creates the registry on first access. Every method that goes through this property
        /// therefore works even before any window was opened.
        /// </summary>
        private OpenWindows Windows => _openWindows ?? (_openWindows = new OpenWindows());

        /// <summary>
        /// NoInlining keeps the registry's window code out of CloseProject's compiled body.
        /// CloseProject only reaches it when the field is already set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CloseOpenWindows()
        {
            Windows.CloseAll();
        }

        /// <summary>
        /// The windows opened for the project. Kept apart from the controller (with the code that
        /// names the window type) so that the controller loads where the WPF assemblies are absent.
        /// </summary>
        private sealed class OpenWindows
        {
            /// <summary>
            /// One entry per segment and token pair. Show overwrites an existing entry for the same
            /// pair.
            /// </summary>
            private readonly Dictionary<Tuple<Segment, Token>, Window> _views = new Dictionary<Tuple<Segment, Token>, Window>();

            /// <summary>
            /// Keyed by segment and an int. Show never writes here; callers fill it through
            /// OpenedCompositeWindowDictionary.
            /// </summary>
            public readonly Dictionary<Tuple<Segment, int>, Window> Composites = new Dictionary<Tuple<Segment, int>, Window>();

            public bool Activate(Segment segment, Token token)
            {
                Window window;
                if (!_views.TryGetValue(Tuple.Create(segment, token), out window))
                    return false;

                // A minimized window is restored before it is activated, so activation brings it
                // into view.
                if (window.WindowState == WindowState.Minimized)
                    window.WindowState = WindowState.Normal;
                window.Activate();
                return true;
            }

            public void Show(Segment segment, Token token, Window window)
            {
                _views[Tuple.Create(segment, token)] = window;
                window.Show();
            }

            public IEnumerable<KeyValuePair<Token, Window>> GetTokens(Segment segment, int id)
            {
                // Matches by the segment and by the token's Id, across every token type with that
                // Id.
                return _views
                    .Where(kvp => kvp.Key.Item1 == segment && kvp.Key.Item2.Id == id)
                    .Select(kvp => new KeyValuePair<Token, Window>(kvp.Key.Item2, kvp.Value))
                    .ToList();
            }

            public void Remove(Window window)
            {
                // A window can be stored under several keys, in either dictionary. Its keys are
                // collected into a list first and then removed, because a dictionary cannot change
                // while it is being enumerated.
                foreach (var key in _views.Where(kvp => kvp.Value == window).Select(kvp => kvp.Key).ToList())
                    _views.Remove(key);

                foreach (var key in Composites.Where(kvp => kvp.Value == window).Select(kvp => kvp.Key).ToList())
                    Composites.Remove(key);
            }

            public void CloseAll()
            {
                // The windows are copied into a list before any is closed, so Remove calls
                // triggered by closing do not disturb this loop. The dictionaries are cleared
                // afterwards in any case.
                foreach (var window in _views.Values.Concat(Composites.Values).ToList())
                    window.Close();

                _views.Clear();
                Composites.Clear();
            }
        }

        #endregion

        #region Data import

        public RecordDefinition CurrentRecordDefintion { get; set; }

        public string CurrentCSVFileName { get; set; }

        /// <summary>
        /// The open project's shape as the data server asks for it: the first exposure period and
        /// the valuation date, the period lengths and counts, and the all-prior row.
        /// </summary>
        private ProjectConfig CurrentProjectConfig
        {
            get
            {
                // Needs an open project; with none this throws a NullReferenceException.
                var settings = ProjectVM.Settings;
                return new ProjectConfig
                {
                    HasAllPrior = settings.IsFirstExpPerIncAllPrior,
                    BaseDate = new DateTime(settings.FirstExposurePeriodYear, settings.FirstExposurePeriodEndMonth, 1).AddMonths(1 - settings.ExpoPeriodLength),
                    EvalDate = settings.AsOfDateAsDateTime,
                    Base = new BaseAxisConfig { PeriodType = ToPeriodUnit(settings.ExpoPeriodLength), Number = settings.nExpoPeriods },
                    Development = new DevAxisConfig { PeriodType = ToPeriodUnit(settings.DevPeriodLength), First = settings.FirstDevelopmentMonth }
                };
            }
        }

        private static DatePeriodUnit ToPeriodUnit(int months)
        {
            // Only lengths of 1, 3, 6 and 12 months are accepted. Any other length, such as 2,
            // throws ArgumentOutOfRangeException and aborts building the configuration.
            switch (months)
            {
                case 1: return DatePeriodUnit.Month;
                case 3: return DatePeriodUnit.Quarter;
                case 6: return DatePeriodUnit.HalfYear;
                case 12: return DatePeriodUnit.Year;
                default: throw new ArgumentOutOfRangeException(nameof(months), months, "No data server period unit has this length in months.");
            }
        }

        /// <summary>
        /// Loads the chosen segments' triangles from the data server, one request per segment and
        /// measure, into the tables the measures are mapped to. A segment of the project with the
        /// same name is filled, otherwise a new one is added; each is linked to its query and split.
        /// For each request: the segments with, per table loaded, its name, the number of rows and
        /// the total of the values.
        /// </summary>
        private async Task<IEnumerable<Tuple<string, IEnumerable<Tuple<string, double, double>>>>[]> LoadTriangleData(IStatDataSource ds, DataLoadRequest request, ProjectViewModel projectViewModel)
        {
            // One entry per segment request, in the order of request.Segments.
            var results = new List<IEnumerable<Tuple<string, IEnumerable<Tuple<string, double, double>>>>>();
            foreach (var segmentRequest in request.Segments)
            {
                // Keyed by segment name, so tables written by different mappings into the same
                // segment are collected in one list.
                var loaded = new Dictionary<string, List<Tuple<string, double, double>>>();
                foreach (var mapping in request.Mapping)
                {
                    // One request per mapping, each asking for a single measure (the mapping key).
                    // All requests share the as-of date, shape, limit and prior row.
                    var dataRequest = new DataRequest
                    {
                        DataSourceRef = DataSourceRef?.Ref,
                        ValuationDate = request.AsOf,
                        Shape = request.ProjectConfiguration,
                        Measures = new[] { mapping.Key },
                        QueryRef = segmentRequest.QueryRef,
                        Splits = segmentRequest.SelectedSplits,
                        HasLimit = request.HasLimit,
                        Limit = request.Limit,
                        PriorRow = Edm.PriorRow.ToString()
                    };

                    // No cancellation is possible. A null response counts as a response with no
                    // segments.
                    var data = await ds.FetchDataAsync(dataRequest, System.Threading.CancellationToken.None);
                    foreach (var segmentData in data?.Segments ?? Enumerable.Empty<SegmentDataObject>())
                    {
                        var name = SegmentName(segmentData);
                        // Segments are matched by name. A name the project lacks adds a new
                        // segment with an empty second argument.
                        var segment = projectViewModel.Segments.FirstOrDefault(s => s.Name == name)
                                      ?? projectViewModel.AddSegment(name, string.Empty);
                        // Only an unlinked segment gets a link. An existing link is kept even when
                        // this request used a different query.
                        if (segment.DataLink == null)
                            segment.DataLink = new ExternalDataReference { QueryRef = segmentRequest.QueryRef, SplitKey = SplitKey(segmentData) };

                        List<Tuple<string, double, double>> tables;
                        if (!loaded.TryGetValue(name, out tables))
                            loaded[name] = tables = new List<Tuple<string, double, double>>();

                        foreach (var measure in segmentData.Measures ?? Enumerable.Empty<MeasureDataObject>())
                        {
                            // The target table is found by the mapping value's Id. A segment
                            // without that input table skips the measure, and nothing is recorded
                            // for it.
                            var model = segment.GetInputModel(mapping.Value.Id);
                            if (model == null)
                                continue;

                            tables.Add(WriteMeasure(model, measure, request.TreatMissingDataAsZero, mapping.Value.Name));
                        }
                    }
                }

                // Each segment's list of loaded tables is paired with its name; a segment that
                // received no measures appears with an empty list.
                results.Add(loaded.Select(kvp => Tuple.Create(kvp.Key, (IEnumerable<Tuple<string, double, double>>)kvp.Value)).ToList());
            }

            return results.ToArray();
        }

        private static string SegmentName(SegmentDataObject segmentData)
        {
            // Split entries with fewer than two items are ignored, and the second item of each
            // remaining entry is used. Example: [[A, x], [B, y]] gives "x - y". With no usable
            // entries the segment's Id is the name.
            var values = (segmentData.SplitKey ?? new List<string[]>()).Where(k => k.Length > 1).Select(k => k[1]).ToList();
            return values.Count > 0 ? string.Join(" - ", values) : segmentData.Id;
        }

        private static KeyValuePair<string, string>[] SplitKey(SegmentDataObject segmentData)
        {
            // Uses the same filtering as SegmentName, so a segment's name and its link's split key
            // come from the same pairs.
            return (segmentData.SplitKey ?? new List<string[]>())
                .Where(k => k.Length > 1)
                .Select(k => new KeyValuePair<string, string>(k[0], k[1]))
                .ToArray();
        }

        /// <summary>
        /// Writes one measure's developments (one list per exposure period) into the input table,
        /// as incremental or cumulative values as the server sent them. A missing value is a blank
        /// cell, or zero when missing data counts as zero.
        /// </summary>
        private static Tuple<string, double, double> WriteMeasure(IInputModel model, MeasureDataObject measure, bool treatMissingDataAsZero, string tableName)
        {
            var developments = measure.Developments ?? new List<DevelopmentDataObject>();
            // Missing values become 0 or NaN. Example: developments [[1, null], [2]] with missing
            // as blank give rows [[1, NaN], [2]], a row count of 2 and a total of 3, because NaN
            // is left out of the sum.
            var rows = developments.Select(d => d.Select(v => v ?? (treatMissingDataAsZero ? 0.0 : double.NaN)).ToArray()).ToArray();
            var total = rows.SelectMany(r => r).Where(v => !double.IsNaN(v)).Sum();

            // The table is written under TableUpdateLock, as a single CopyFrom into either the
            // incremental or the cumulative side, never both.
            using (TableUpdateLock.Lock(model))
            {
                var target = measure.IsIncremental ? model.Incremental : model.Cumulative;
                target.CopyFrom(new RowsArrayAdapter(rows));
            }

            // The row count is returned as a double so it fits the same tuple type as the total.
            return Tuple.Create(tableName, (double)rows.Length, total);
        }

        #endregion

        #region Enterprise

        /// <summary>
        /// Replaced as a whole by InitializeZentaBexIntegration, never edited in place.
        /// </summary>
        public List<WorkspaceDto> Workspaces { get; private set; } = new List<WorkspaceDto>();

        public WorkspaceDto SelectedWorkspace
        {
            get { return _selectedWorkspace; }
            set
            {
                // Reference comparison: a different object for the same workspace still counts as
                // a change.
                if (_selectedWorkspace != value)
                {
                    _selectedWorkspace = value;
                    NotifyPropertyChanged(nameof(SelectedWorkspace));
                }
            }
        }

        /// <summary>
        /// Points the enterprise server client at the given site.
        /// </summary>
        public void EnterpriseConnect(string siteUrl)
        {
            if (ZentaBexFacade == null || string.IsNullOrWhiteSpace(siteUrl))
                return;

            ZentaBexFacade.Connect(siteUrl);
            // Set as soon as Connect returns, without a server round trip.
            // InitializeZentaBexIntegration later overwrites it from the workspace call.
            EnterpriseServerConnected = true;
            UpdateCommands();
        }

        /// <summary>
        /// Connects to the licensed enterprise server when not connected yet, and reads the
        /// workspaces the user may use (the cached list when the server cannot be reached). The
        /// selected workspace is kept when it is still listed, otherwise the first one is taken.
        /// </summary>
        public async Task InitializeZentaBexIntegration()
        {
            if (ZentaBexFacade == null)
                throw new InvalidOperationException("The enterprise server is not available.");

            if (!EnterpriseServerConnected)
            {
                var dataServer = LicenseService?.GetValue("DataServer");
                // Both a DataServer value and an Enterprise licence are required. If either is
                // missing, UnauthorizedAccessException is thrown before any connection is
                // attempted.
                if (string.IsNullOrWhiteSpace(dataServer) || LicenseService?.IsLicensed("Enterprise") != true)
                    throw new UnauthorizedAccessException("The enterprise server is not licensed.");

                EnterpriseConnect(dataServer);
            }

            var workspaces = await ZentaBexFacade.GetWorkspaces();
            Workspaces = workspaces.Item1.ToList();
            // The second tuple item becomes the connected flag. A false value makes the next call
            // repeat the licence check and connect again.
            EnterpriseServerConnected = workspaces.Item2;

            // Compared by WorkspaceId, because the list holds new objects after every call. An
            // empty list leaves no workspace selected.
            if (SelectedWorkspace == null || Workspaces.All(w => w.WorkspaceId != SelectedWorkspace.WorkspaceId))
                SelectedWorkspace = Workspaces.FirstOrDefault();

            UpdateCommands();
        }

        /// <summary>
        /// Opens a project of the enterprise server: a new project of the workspace (project id
        /// -1), a read-only copy, or a checked-out copy. A project checked out before is opened from
        /// its local interim copy; otherwise it is checked out and an interim copy is saved.
        /// </summary>
        public async Task<bool> OpenEnterpriseProject(EnterpriseProjectId enterpriseProjectId)
        {
            // Licence or connection errors from the initialisation propagate to the caller.
            await InitializeZentaBexIntegration();

            // A workspace not in the user's list is asked of the server directly.
            var workspace = Workspaces.FirstOrDefault(w => w.WorkspaceId == enterpriseProjectId.WorkspaceId)
                            ?? await ZentaBexFacade.GetWorkspace(enterpriseProjectId.WorkspaceId);
            // A workspace that cannot be found returns false before anything changes, so the
            // current project stays open.
            if (workspace == null)
                return false;

            // The workspace is selected before the current project closes, so the helpers below
            // that read SelectedWorkspace see the new one.
            SelectedWorkspace = workspace;
            CloseProject();

            ProjectViewModel projectViewModel;
            // Project id -1 and New mode both create a project instead of loading one.
            if (enterpriseProjectId.ProjectId == -1 || enterpriseProjectId.Mode == ProjectMode.New)
            {
                projectViewModel = await CreateNewEnterpriseProject(workspace);
            }
            else if (enterpriseProjectId.IsReadOnly())
            {
                var projectDto = await ZentaBexFacade.LoadProject(workspace.WorkspaceId, enterpriseProjectId.ProjectId);
                projectViewModel = await ProjectViewModelFactory.CreateProjectViewModel(projectDto, workspace, SystemDefaults);
                if (projectViewModel != null)
                    projectViewModel.ProjectMode = ProjectMode.ReadOnly;
            }
            else
            {
                projectViewModel = await OpenCheckedOutProject(workspace, enterpriseProjectId.ProjectId);
            }

            if (projectViewModel == null)
                return false;

            // These run before ProjectVM is assigned below. For a new project it was already
            // assigned inside CreateNewEnterpriseProject, and the repeated assignment raises
            // nothing.
            UpdateNavigationDefinitions(projectViewModel);
            UpdateHistoricalFactors(projectViewModel);
            UpdateExternalFactorsLibraries(projectViewModel);
            UpdateSegmentExternalFactorsSets(projectViewModel);

            ProjectVM = projectViewModel;
            UpdateCommands();
            return true;
        }

        private async Task<ProjectViewModel> OpenCheckedOutProject(WorkspaceDto workspace, int projectId)
        {
            // Picks the newest interim copy (by LocalTimestamp) saved for the same workspace and
            // project.
            var interimCopy = (await ZentaBexFacade.GetAllSavedInterimProjects())
                .Where(d => d.WorkspaceId == workspace.WorkspaceId && d.ProjectId == projectId)
                .OrderByDescending(d => d.LocalTimestamp)
                .FirstOrDefault();

            ProjectDto projectDto;
            if (interimCopy != null)
            {
                projectDto = ZentaBexFacade.LoadInterimProject(interimCopy);
            }
            else
            {
                // The project is checked out before it is loaded, so the copy that is loaded is
                // the one now checked out.
                await CheckOutProjectFromDatabase(workspace.WorkspaceId, projectId);
                projectDto = await ZentaBexFacade.LoadProject(workspace.WorkspaceId, projectId);
            }

            var projectViewModel = await ProjectViewModelFactory.CreateProjectViewModel(projectDto, workspace, SystemDefaults);
            if (projectViewModel == null)
                return null;

            projectViewModel.ProjectMode = ProjectMode.CheckedOut;
            // An existing interim copy is reused as the descriptor. Otherwise one is saved at once
            // (third argument true), and the check-in later deletes whatever copy this descriptor
            // points to.
            projectViewModel.Descriptor = interimCopy ?? await ZentaBexFacade.SaveInterimProject(workspace.WorkspaceId, projectViewModel, true);
            return projectViewModel;
        }

        /// <summary>
        /// A new, empty project of the workspace, with the workspace's table library and
        /// dimensions; it is stored on the server by its first save.
        /// </summary>
        private async Task<ProjectViewModel> CreateNewEnterpriseProject(WorkspaceDto workspace)
        {
            // Fetched before ClearAll, so a failed fetch leaves the shared object manager as it
            // was.
            var library = await GetServerTableLibrary(workspace.WorkspaceId);

            ObjectManager.Instance.ClearAll();
            // A missing or blank library gives no template, and the project starts without a table
            // library.
            var template = string.IsNullOrWhiteSpace(library?.UdoDefinition) ? null : JObject.Parse(library.UdoDefinition);
            var projectViewModel = new ProjectViewModel(SystemDefaults, template == null ? null : ProjectViewModelFactory.InitTableLibrary(template, false))
            {
                ProjectMode = ProjectMode.New,
                TableLibraryVersion = library?.Version
            };

            ProjectVM = projectViewModel;
            // Runs after the assignment, with the new project already current.
            UpdateProjectDimensions();
            return projectViewModel;
        }

        /// <summary>
        /// Saves the open enterprise project to its local interim copy, without the server.
        /// </summary>
        public async Task<bool> SaveInterimProject()
        {
            var projectViewModel = ProjectVM;
            // Returns false without a save when no project is open or no workspace is selected.
            if (projectViewModel == null || SelectedWorkspace == null)
                return false;

            try
            {
                // The navigation definitions are serialized first, so the interim copy includes
                // them.
                SaveNavigationDefinitionsAsString(projectViewModel);
                // The descriptor is replaced by the one for the newly saved interim copy.
                projectViewModel.Descriptor = await ExecuteTask(
                    () => ZentaBexFacade.SaveInterimProject(SelectedWorkspace.WorkspaceId, projectViewModel, false),
                    "Saving project locally...", "Project saved locally", "Failed to save project locally");
                UpdateCommands();
                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.Log("Failed to save project locally", ex, nameof(SaveInterimProject));
                ShowErrorNotification("Failed to save project locally: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Stores the open project on the server as a new project. With verbiage the user confirms
        /// the name and gives a comment first; a changed table library is saved before the project.
        /// </summary>
        private async Task<bool> SaveNewProjectToDatabase(bool useVerbiage)
        {
            // The token check comes first, so an expired session stops the save before any dialog
            // appears.
            if (await IsTokenExpired())
                return false;

            var projectViewModel = ProjectVM;
            // Expects a selected workspace. With none, this throws outside the try below and the
            // exception leaves the method.
            var workspaceId = SelectedWorkspace.WorkspaceId;
            var comment = string.Empty;

            // With verbiage the dialog may rename the project and no uniqueness check is made.
            // Without it the name must be unique, or an exception leaves the method before any
            // task exists.
            if (useVerbiage)
            {
                var confirmDto = new ProjectUpdateConfirmation(this) { Comment = comment, ProjectName = projectViewModel.Settings.ProjectName };
                var confirmation = new Confirmation { Title = "Confirm Save Project", Content = confirmDto };
                ContinueSavingProjectConfirmationRequest.Raise(confirmation);
                if (!confirmation.Confirmed)
                    return false;

                comment = confirmDto.Comment;
                projectViewModel.Settings.ProjectName = confirmDto.ProjectName;
            }
            else if (!await IsProjectNameUnique(projectViewModel.Settings.ProjectName))
            {
                throw new Exception("Project is not unique");
            }

            var task = CreateNewTask();
            try
            {
                task.AsyncStart();
                task.Status = "Saving project in database...";

                if (TableLibraryDefinitionHasChanges(projectViewModel))
                {
                    // Throwing inside the try means the generic catch below logs and reports this,
                    // just like a failed save.
                    if (IsRunningBatch)
                        throw new Exception("Failed - Should not update UDO Library.");

                    var serverLibrary = await GetServerTableLibrary(workspaceId);
                    // The catalog list is thrown away, because no confirmation is shown for a new
                    // project.
                    var udoDefinitions = MergeTableLibraries(workspaceId, serverLibrary, new List<CatalogUpdate>());
                    // A blank merged definition means nothing is left to store. The library is
                    // then not written and the project keeps its version.
                    if (!string.IsNullOrWhiteSpace(udoDefinitions.UdoDefinition))
                        projectViewModel.TableLibraryVersion = await UpdateServerTableLibrary(udoDefinitions);
                }

                // Serialized before creation, so the stored project includes its navigation.
                SaveNavigationDefinitionsAsString(projectViewModel);
                var created = await ZentaBexFacade.CreateProject(workspaceId, projectViewModel, comment);
                if (!created)
                    throw new Exception("Failed to save project in database");

                // After creation the local copy is switched to read-only.
                projectViewModel.ProjectMode = ProjectMode.ReadOnly;
                task.Close("Project saved in database");
                UpdateCommands();
                return true;
            }
            catch (TemplateMergeException exception)
            {
                task.Close("Failed to save UDO library in database");
                UpdateCommands();
                await ShowEnterpriseTableConflicts(exception.Errors);
                return false;
            }
            catch (Exception exception)
            {
                ReportEnterpriseProjectSaveError(task, "Failed to save project in database", exception);
                return false;
            }
        }

        /// <summary>
        /// True (after telling the user) when the server no longer accepts the sign-in.
        /// </summary>
        public async Task<bool> IsTokenExpired()
        {
            try
            {
                await ZentaBexFacade.GetCurrentUser();
                return false;
            }
            catch (Exception e) when (e is UnauthorizedAccessException || (e as Refit.ApiException)?.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                ShowErrorNotification("Your session with the enterprise server has expired. Please sign in again.");
                return true;
            }
        }

        private void ReportEnterpriseProjectSaveError(ITask task, string message, Exception exception)
        {
            // Logs, closes the task with the message (a null task is skipped), refreshes commands,
            // and then shows the same message as a notification.
            ErrorHandler.Log(message, exception, nameof(ReportEnterpriseProjectSaveError));
            task?.Close(message);
            UpdateCommands();
            ProjectCannotBeSavedNotificationRequest.Raise(new Notification { Content = message, Title = "Error" });
        }

        public async Task SaveExportList(string data, ExportListType listType, SaveExportListToDbViewModel vm)
        {
            // Any action other than CreateNew or Overwrite saves nothing.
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
            // The project's own change flag decides. Nothing is compared with the server here.
            return projectViewModel.TableLibraryChanged;
        }

        private const string TableLibraryPermission = "UdoLibrary.Edit";

        private bool HasTableLibraryPermission(WorkspaceDto workspace)
        {
            // A null workspace or permission list means no permission. The check is an exact match
            // on the permission string.
            return workspace?.Permissions != null && workspace.Permissions.Contains(TableLibraryPermission);
        }

        private async Task<bool> IsTableLibraryLocked()
        {
            // Asks the server on every call, and needs a selected workspace.
            return await ZentaBexFacade.GetWorkspaceUdoLibraryLockStatus(SelectedWorkspace.WorkspaceId);
        }

        /// <summary>
        /// Brings a newer server library into the project's (conflicts throw a
        /// TemplateMergeException), then returns the library to store: the project's whole
        /// library when it has changed tables, which are listed in catalogUpdates, and no
        /// definition when nothing is left to store.
        /// </summary>
        private WorkspaceUdoDefinitionsDto MergeTableLibraries(int workspaceId, WorkspaceUdoDefinitionsDto serverLibrary, List<CatalogUpdate> catalogUpdates)
        {
            var projectViewModel = ProjectVM;
            var definitionManager = projectViewModel.ObjectDefinitionManager;
            // The changed tables are read before the server merge, so they list the project's own
            // edits and not tables brought in from the server.
            var changedTables = projectViewModel.GetUpdatedTables(true).ToList();

            // Merges only when the server has a definition and its version differs from the
            // project's. Example: a project at version 4 with the server at 5 merges first, while
            // equal versions skip the merge.
            if (!string.IsNullOrWhiteSpace(serverLibrary?.UdoDefinition) && serverLibrary.Version != projectViewModel.TableLibraryVersion)
            {
                var serverProcessor = new TemplateProcessor(definitionManager, null);
                serverProcessor.SetUdoLibraryTemplate(JObject.Parse(serverLibrary.UdoDefinition));
                var errors = serverProcessor.PreviewMerge(true);
                // Any error detail of DataLoss severity or higher aborts the whole save through
                // TemplateMergeException, and the merge is not applied.
                if (errors.Any(e => e.Details != null && e.Details.Any(d => d.Severity >= TableErrorSeverity.DataLoss)))
                    throw new TemplateMergeException { Errors = errors };

                // Applied only after the preview found no DataLoss, so the project now holds the
                // server's definitions combined with its own.
                serverProcessor.MergeTemplate(true);
            }

            // The result carries the server's version and no definition. Callers treat a blank
            // definition as nothing to store.
            var result = new WorkspaceUdoDefinitionsDto { WorkspaceId = workspaceId, Version = serverLibrary?.Version };
            if (changedTables.Count == 0)
                return result;

            foreach (var table in changedTables)
            {
                // A table whose type is None, or whose id no longer has a catalog entry, is listed
                // as Deleted. Every other changed table is listed as Modified.
                var updateType = table.DataObjectType == Prirebex.Model.DataObjectType.None || definitionManager.GetCatalogEntry(table.Id, Prirebex.Model.DataObjectType.None) == null
                    ? CatalogUpdateType.Deleted
                    : CatalogUpdateType.Modified;
                catalogUpdates.Add(new CatalogUpdate(table.CatalogRef, updateType, ExhibitType.Undefined));
            }

            // The whole merged library, not only the changed tables, is serialized as compact
            // JSON.
            result.UdoDefinition = new TemplateProcessor(definitionManager, null).GetUdoLibraryTemplate().ToString(Formatting.None);
            return result;
        }

        /// <summary>
        /// The comment offered for a table library update: one line per changed table.
        /// </summary>
        private string ListChangedTables(ProjectViewModel projectViewModel, List<CatalogUpdate> catalogUpdates)
        {
            // Example line: "Modified: Losses (12)". The Name falls back to ShortName, and updates
            // without a Reference are left out.
            var lines = catalogUpdates
                .Where(u => u.Reference != null)
                .Select(u => string.Format("{0}: {1} ({2})", u.UpdateType, u.Reference.Name ?? u.Reference.ShortName, u.Reference.RPID));
            return string.Join(Environment.NewLine, lines);
        }

        private async Task<int?> UpdateServerTableLibrary(WorkspaceUdoDefinitionsDto udoDefinitions)
        {
            var version = await ZentaBexFacade.SaveWorkspaceUdoDefinitions(udoDefinitions.WorkspaceId, udoDefinitions);
            // A null response gives a null version, which is then stored on the project.
            return version?.Version;
        }

        /// <summary>
        /// Puts the server's library back in the project in place of the local changes, which are
        /// then no longer counted as changed.
        /// </summary>
        private void DowngradeTableLibrary(WorkspaceUdoDefinitionsDto serverLibrary)
        {
            var projectViewModel = ProjectVM;
            // With a blank server definition only the version changes; the project's tables are
            // left as they are.
            if (!string.IsNullOrWhiteSpace(serverLibrary?.UdoDefinition))
            {
                var processor = new TemplateProcessor(projectViewModel.ObjectDefinitionManager, null);
                processor.SetUdoLibraryTemplate(JObject.Parse(serverLibrary.UdoDefinition));
                processor.MergeTemplate(false);
            }

            // The project takes the server's version, or null when there is no server library.
            projectViewModel.TableLibraryVersion = serverLibrary?.Version;
        }

        private async Task ShowEnterpriseTableConflicts(IList<TableError> errors)
        {
            // The error list itself is the dialog content. The task completes when the dialog's
            // callback runs.
            await ShowEnterpriseTableConflictsRequest.RaiseAsync(new Confirmation
            {
                Title = "UDO Library Conflicts",
                Content = errors
            });
        }

        #endregion

        #region Navigation and collections

        /// <summary>
        /// TypeNameHandling.Auto writes a type name wherever the runtime type differs from the
        /// declared one. That lets the token subclasses of composite elements be read back as
        /// themselves. Property names are written in camelCase.
        /// </summary>
        private static readonly JsonSerializerSettings NavigationJsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            TypeNameHandling = TypeNameHandling.Auto
        };

        /// <summary>
        /// The project's collections tree and collections as the JSON stored with an enterprise
        /// project or a collection set; UpdateNavigationDefinitions reads it back.
        /// </summary>
        private string GetNavigationDefinitionAsString()
        {
            // Reads the navigation object from the object manager. If it is absent, the tree is
            // stored as null.
            var navigation = (VM.Navigation)ObjectManager.Instance.FindObjectFromExportID(eDataObjectType.Navigation);
            var composites = ProjectVM?.Composites?.AllComposites ?? new List<Composite>();

            var definition = new ZentaBex.Integration.Models.Navigation
            {
                NavigationTree = ToNavigationNode(navigation?.NavigationRoot),
                Composites = composites.Select(ToNavigationComposite).ToList()
            };

            // Reading this JSON back must use the same settings, or the type names and camelCase
            // names will not match.
            return JsonConvert.SerializeObject(definition, NavigationJsonSettings);
        }

        private static NavigationNodeElement ToNavigationNode(NavNodeElement node)
        {
            if (node == null)
                return null;

            var result = new NavigationNodeElement
            {
                Name = node.Name,
                Id = node.Id,
                NodeType = node.NodeType.ToString(),
                IsContextVisible = node.IsContextVisible,
                IsSystemLink = node.IsSystemLink,
                LicenseContext = node.LicenseContext,
                IsSelected = node.IsSelected,
                IsExpanded = node.IsExpanded,
                IsSystemNode = node.IsSystemNode,
                IsEditable = node.IsEditable
            };
            // Recurses through the whole subtree, keeping the order of the children.
            result.Children.AddRange(node.Children.Select(ToNavigationNode));
            return result;
        }

        private NavNodeElement CloneNavigationTree(NavigationNodeElement navigationTree)
        {
            if (navigationTree == null)
                return null;

            NavNodeElement.ItemType nodeType;
            // The parse result is ignored. An unknown type name leaves nodeType at the default
            // value of ItemType.
            Enum.TryParse(navigationTree.NodeType, out nodeType);

            var node = new NavNodeElement
            {
                Name = navigationTree.Name,
                Id = navigationTree.Id,
                NodeType = nodeType,
                IsContextVisible = navigationTree.IsContextVisible,
                IsSystemLink = navigationTree.IsSystemLink,
                LicenseContext = navigationTree.LicenseContext,
                IsSelected = navigationTree.IsSelected,
                IsExpanded = navigationTree.IsExpanded,
                IsSystemNode = navigationTree.IsSystemNode,
                IsEditable = navigationTree.IsEditable
            };
            // Builds the tree back recursively, child by child, the reverse of ToNavigationNode.
            foreach (var child in navigationTree.Children)
                node.Children.Add(CloneNavigationTree(child));
            return node;
        }

        private static NavigationComposite ToNavigationComposite(Composite composite)
        {
            var result = new NavigationComposite
            {
                Name = composite.Name,
                Description = composite.Description,
                CompositeId = composite.CompositeID,
                Rows = composite.Rows,
                Columns = composite.Cols,
                Uid = composite.UID
            };
            // Elements that are not CompositeElement are stored with a row and column span of 1.
            foreach (var element in composite.Composites)
            {
                result.Composites.Add(new NavigationCompositeElement
                {
                    Token = ToNavigationToken(element.Token),
                    Row = element.Row,
                    Column = element.Column,
                    RowSpan = (element as CompositeElement)?.RowSpan ?? 1,
                    ColumnSpan = (element as CompositeElement)?.ColSpan ?? 1
                });
            }
            return result;
        }

        private static NavigationCompositeElementToken ToNavigationToken(Token token)
        {
            switch (token)
            {
                case RPToken rpToken:
                    return new NavigationElementRpToken { Id = rpToken.Id, Name = rpToken.Name, GraphType = rpToken.GraphType };
                case StochasticToken stochasticToken:
                    return new NavigationElementStochasticToken { Id = stochasticToken.Id, Name = stochasticToken.Name, SerialPath = stochasticToken.SerialPath, SegmentId = stochasticToken.SegmentID };
                case ViewReference viewReference:
                    return new NavigationElementViewReferenceToken { Id = viewReference.Id, Name = viewReference.Name, DataPath = viewReference.DataPath, Tag = viewReference.Tag, ViewTypeAsString = viewReference.GetViewTypeAsString() };
                // Other token types are stored as null. CloneNavigationCompositesList drops
                // elements with a null token, so such elements are not restored.
                default:
                    return null;
            }
        }

        private List<Composite> CloneNavigationCompositesList(IEnumerable<NavigationComposite> composites)
        {
            var result = new List<Composite>();
            foreach (var navigationComposite in composites ?? Enumerable.Empty<NavigationComposite>())
            {
                var elements = navigationComposite.Composites
                    .Where(e => e.Token != null)
                    .Select(e => new CompositeElement
                    {
                        Token = ToToken(e.Token),
                        Row = e.Row,
                        Column = e.Column,
                        RowSpan = e.RowSpan,
                        ColSpan = e.ColumnSpan,
                        GraphType = (e.Token as NavigationElementRpToken)?.GraphType
                    });

                result.Add(new Composite(elements)
                {
                    Name = navigationComposite.Name,
                    Description = navigationComposite.Description,
                    CompositeID = navigationComposite.CompositeId,
                    Rows = navigationComposite.Rows,
                    Cols = navigationComposite.Columns,
                    UID = navigationComposite.Uid
                });
            }
            return result;
        }

        private static Token ToToken(NavigationCompositeElementToken token)
        {
            switch (token)
            {
                case NavigationElementStochasticToken stochastic:
                    return new StochasticToken(stochastic.SerialPath, stochastic.SegmentId, stochastic.Name);
                case NavigationElementViewReferenceToken viewReference:
                    return new ViewReference(viewReference.DataPath, viewReference.ViewTypeAsString) { Name = viewReference.Name, Tag = viewReference.Tag };
                case NavigationElementRpToken rp:
                    return new RPToken(rp.Id, rp.Name) { GraphType = rp.GraphType };
                default:
                    // Any other token type is rebuilt as an RPToken with only its Id and Name.
                    return new RPToken(token.Id, token.Name);
            }
        }

        private void InvalidateCompositeManager()
        {
            // A null instance from the locator is skipped.
            ServiceLocator.Current.GetInstance<ICompositeManager>()?.Invalidate();
        }

        #endregion

        #region Exhibit options and data defaults

        /// <summary>
        /// Applies a stored set of exhibit options (statistics and interpolation) to the project.
        /// </summary>
        private void SetDefaultExhibitOptions(ExhibitSettingsDto exhibitSettings)
        {
            // Only ExhibitSettings is set on the wrapper. Both calls receive the same object, and
            // an open project is required.
            var settings = new ProjectSettingsDto { ExhibitSettings = exhibitSettings };
            ProjectViewModelFactory.ConfigureExhibits(ProjectVM, settings);
            ProjectVM.InitializeInterpolatesStatistics(settings);
        }

        /// <summary>
        /// Applies a stored set of data defaults (fill values per table) to the project.
        /// </summary>
        private void FillBlanksSettings(IDictionary<int, FillBlankItem> settings)
        {
            // Each entry becomes a triple of its key, its Value and its AllCells flag.
            ProjectVM.FillBlanksSettings.Update(settings.Select(kvp => Tuple.Create(kvp.Key, kvp.Value.Value, kvp.Value.AllCells)));
        }

        #endregion
    }
}
