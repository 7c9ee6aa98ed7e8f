/*
 * Backs a settings dialog for exhibit statistics, interpolated factors and per-exhibit statistics
 * visibility. Statistics for four exhibit types are kept in a dictionary, but only one type is
 * edited at a time through a working list and its collection view. Switching the type, committing
 * or exporting first copies that working list back into the dictionary. CommitCommand writes
 * everything back to the project model, the engine, the interpolation options object and two child
 * factor managers. The same settings can be serialized to JSON and saved to or loaded from a file
 * or a database export list; loading rebuilds the dictionary and refreshes the bound view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using ZentaBex.DesktopIntegration.Dtos;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels;
using CommonServiceLocator;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Belnevan.Client.Common;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using ExportListType = Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels.ExportListType;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    public class DeterministicSettingsVM : BindableBase
    {
        /// <summary>
        /// Options of the exhibit type currently shown, reassigned by DisplayExhibitTypeStatistics;
        /// CommitCommand writes statistics back only when this is non-null.
        /// </summary>
        private StatOptions _statOptions;
        /// <summary>
        /// Working list for the shown exhibit type; Add, Remove and the move commands change this
        /// list, not the dictionary, until SaveCurrentExhibitTypeStatistics or
        /// CreateExhibitStatisticSettingsDto copies it back.
        /// </summary>
        private ObservableCollection<StatItem> _statItems;
        private InterpolationSelection _selectedInterpolationItem;
        private ExhibitType _exhibitType;

        /// <summary>
        /// Keyed by exhibit display id (Rpid), true when statistics are shown for that exhibit;
        /// filled from the catalog by GetDisplayStatistics, and loading from a DTO only updates
        /// keys already present.
        /// </summary>
        public Dictionary<int, bool> StatisticsVisibilityDictionary { get; set; } = new Dictionary<int, bool>();
        /// <summary>
        /// Holds one entry for each of Incremental, Cumulative, CaseInc and CaseOS, each taken
        /// through Clone from the project model; Add fails if a key is added twice.
        /// </summary>
        private readonly Dictionary<ExhibitType, StatOptions> _exhibitTypesStatisticsDictionary;

        /// <summary>
        /// Default collection view over _statItems, replaced on every DisplayExhibitTypeStatistics
        /// call; its CurrentItem is the row that Remove, MoveUp and MoveDown act on.
        /// </summary>
        public ICollectionView StatItems { get; private set; }
        public ICommand AddCommand { get; private set; }
        public ICommand RemoveCommand { get; private set; }
        public ICommand CommitCommand { get; private set; }

        public ObservableCollection<InterpolationSelection> InterpolationSelections { get; set; }
        public ICommand AddInterpolationItemCommand { get; private set; }
        public ICommand RemoveInterpolationItemCommand { get; private set; }

        public ICommand MoveUpItemCommand { get; private set; }
        public ICommand MoveDownItemCommand { get; private set; }

        public ICommand MoveUpInterpolationItemCommand { get; private set; }
        public ICommand MoveDownInterpolationItemCommand { get; private set; }

        public InterpolationSelection SelectedInterpolationItem
        {
            get { return _selectedInterpolationItem; }
            // Besides notifying bindings, refreshes the enabled state of every command whose
            // CanExecute depends on a selection, including the stat-item move commands.
            set
            {
                _selectedInterpolationItem = value;
                OnPropertyChanged(() => SelectedInterpolationItem);
                ((DelegateCommand)RemoveInterpolationItemCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)MoveDownItemCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)MoveUpItemCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)MoveUpInterpolationItemCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)MoveDownInterpolationItemCommand).RaiseCanExecuteChanged();
            }
        }

        public bool DisplayInterpolationOnExhibits { get; set; }

        public bool UseInterpolatedFactorsInMethods { get; set; }

        public bool AbbreviateLabels { get; set; }

        public bool AbbreviateStatLabels { get; set; }

        public bool ExcludePriorRowFromAllStatistics { get; set; }

        public bool CanSeeExcludePriorRowFromAllStatistics
        {
            // Evaluated on each read, so it follows the project currently loaded; false when there
            // is none.
            get
            {
                var projectVm = ObjectManager.Instance.ProjectModel;
                return projectVm != null && projectVm.Settings.IsFirstExpPerIncAllPrior;
            }
        }

        /// <summary>
        /// The constructor sets at most one flag of each pair, and CommitCommand maps them back by
        /// testing only the first flag: with both false, Policy and Partial are written.
        /// </summary>
        public bool PeriodType_Accident { get; set; }
        public bool PeriodType_Policy { get; set; }
        public bool PeriodAdjustment_Full { get; set; }
        public bool PeriodAdjustment_Partial { get; set; }

        public ICommand ShowDisplayStatisticsWindowCommand { get; private set; }
        public InteractionRequest<Confirmation> DisplayStatisticsWindowRequest { get; private set; }
        public InterpolationSelection InterpolationSelectionForHistoricals { get; private set; }

        [Import]
        public ITelemetry Telemetry { get; private set; }
        public ProjectViewModel ProjectVM { get; private set; }
        public InteractionRequest<Notification> LoadCompletedMessage { get; private set; }
        /// <summary>
        /// Resolved through the service locator when the instance is created, before the
        /// constructor body runs.
        /// </summary>
        public ProjectController ProjectController { get; } = ServiceLocator.Current.GetInstance<ProjectController>();

        /// <summary>
        /// Order matters here: the commands must exist before DisplayExhibitTypeStatistics calls
        /// UpdateButtons, and ProjectVM must be set before GetDisplayStatistics reads it.
        /// </summary>
        public DeterministicSettingsVM()
        {
            {
                this.LoadCompletedMessage = new InteractionRequest<Notification>();

                AddCommand = new DelegateCommand(
                    () =>
                    {
                        // New rows start as Regular and become the current item, so Remove and the
                        // move commands apply to them at once.
                        var statItem = new StatItem { StatType = StatTypeEnum.Regular };
                        _statItems.Add(statItem);

                        ICollectionView defaultView = CollectionViewSource.GetDefaultView(_statItems);
                        defaultView?.MoveCurrentTo(statItem);
                    }
                );

                // Remove, MoveUp and MoveDown are enabled only while the view has a current item.
                RemoveCommand = new DelegateCommand(
                    Remove,
                    CanManipulate
                );

                MoveUpItemCommand = new DelegateCommand(
                    MoveUp,
                    CanManipulate
                );

                MoveDownItemCommand = new DelegateCommand(
                    MoveDown,
                    CanManipulate
                );

                SaveExhibitOptionsToFileCommand = new DelegateCommand(
                    async () => {
                        await SaveExhibitOptionsToFile();
                    },
                    CanSaveExhibitOptionsToFile
                );

                LoadExhibitOptionsFromFileCommand = new DelegateCommand(
                    async () => {
                        await LoadExhibitOptionsFromFile();
                    },
                    CanLoadExhibitOptionsFromFile
                );

                SaveExhibitOptionsToDatabaseCommand = new DelegateCommand(
                    async () => {
                        await SaveExhibitOptionsToDatabase();
                    },
                    CanSaveExhibitOptionsToDatabase
                );

                LoadExhibitOptionsFromDatabaseCommand = new DelegateCommand(
                    async () => {
                        await LoadExhibitOptionsFromDatabase();
                    },
                    CanLoadExhibitOptionsFromDatabase
                );

                // Must be filled before DisplayExhibitTypeStatistics, which indexes it;
                // Incremental is the type shown first.
                _exhibitTypesStatisticsDictionary = new Dictionary<ExhibitType, StatOptions>();
                LoadAllExhibitTypeStatistics();

                _exhibitType = ExhibitType.Incremental;
                DisplayExhibitTypeStatistics(_exhibitType);

                ProjectViewModel pvm = ObjectManager.Instance.ProjectModel;

                ProjectVM = pvm;

                this.ExcludePriorRowFromAllStatistics = pvm.ExcludeAllPriorRowFromStatistics;

                this.AbbreviateStatLabels = pvm.AbbreviateStatisticLabels;

                this.InterpolationSelectionForHistoricals = pvm.InterpolationSelectionForHistoricals;

                // Kept in a local that CommitCommand captures, so the commit writes back into this
                // same object and saves it.
                InterpolationOptions interpolationOptions = XEngine.CreateInterpolationOptions();

                if (interpolationOptions != null)
                {
                    // A null Selections list becomes an empty collection.
                    this.InterpolationSelections = new ObservableCollection<InterpolationSelection>(interpolationOptions.Selections ?? Enumerable.Empty<InterpolationSelection>());
                    this.DisplayInterpolationOnExhibits = interpolationOptions.DisplayInterpolationOnExhibits;
                    this.UseInterpolatedFactorsInMethods = interpolationOptions.UseInterpolatedFactorsInMethods;
                    this.AbbreviateLabels = interpolationOptions.AbbreviateLabels;
                    // A PeriodType other than Accident or Policy leaves both flags false.
                    switch (interpolationOptions.PeriodType)
                    {
                        case PeriodEnum.Accident:
                            this.PeriodType_Accident = true;
                            break;
                        case PeriodEnum.Policy:
                            this.PeriodType_Policy = true;
                            break;
                    }
                    switch (interpolationOptions.PeriodAdjustment)
                    {
                        case PeriodAdjustmentEnum.Full:
                            this.PeriodAdjustment_Full = true;
                            break;
                        case PeriodAdjustmentEnum.Partial:
                            this.PeriodAdjustment_Partial = true;
                            break;
                    }

                    // The interpolation commands are created only when interpolation options
                    // exist.
                    this.AddInterpolationItemCommand = new DelegateCommand(
                        () =>
                        {
                            // New rows default to a logarithmic curve on incurred loss and are
                            // selected right away.
                            var item = new InterpolationSelection
                            {
                                CurveType = CurveTypeEnum.Logarithmic,
                                InputType = InputTypeEnum.IncurredLoss
                            };
                            this.InterpolationSelections.Add(item);

                            this.SelectedInterpolationItem = item;
                        }
                    );

                    this.RemoveInterpolationItemCommand = new DelegateCommand(
                        () => { this.InterpolationSelections.Remove(this.SelectedInterpolationItem); },
                        () => this.SelectedInterpolationItem != null
                    );

                    this.MoveUpInterpolationItemCommand = new DelegateCommand(
                        () =>
                        {
                            // A missing item (index -1) or the first row (index 0) is left in
                            // place; for an item at index 2, it is removed and reinserted at 1,
                            // then selected again so command states refresh.
                            int index = this.InterpolationSelections.IndexOf(this.SelectedInterpolationItem);
                            if (index > 0)
                            {
                                InterpolationSelection item = this.InterpolationSelections[index];
                                this.InterpolationSelections.RemoveAt(index);
                                this.InterpolationSelections.Insert(index - 1, item);

                                this.SelectedInterpolationItem = item;
                            }
                        },
                        () => this.SelectedInterpolationItem != null
                    );

                    this.MoveDownInterpolationItemCommand = new DelegateCommand(
                        () =>
                        {
                            int index = this.InterpolationSelections.IndexOf(this.SelectedInterpolationItem);
                            // Excludes both a missing item and the last row; an item at index 1 of
                            // 4 moves to index 2.
                            if (index >= 0 && index < this.InterpolationSelections.Count - 1)
                            {
                                InterpolationSelection item = this.InterpolationSelections[index];
                                this.InterpolationSelections.RemoveAt(index);
                                this.InterpolationSelections.Insert(index + 1, item);

                                this.SelectedInterpolationItem = item;
                            }
                        },
                        () => this.SelectedInterpolationItem != null
                    );
                }

                // Built after ProjectVM is set, because suppression is looked up on it for each
                // exhibit.
                this.StatisticsVisibilityDictionary = GetDisplayStatistics();

                CommitCommand = new DelegateCommand(
                    () =>
                    {
                        // Runs first and unconditionally, so the historical selection is committed
                        // even when no statistics options are loaded.
                        pvm.InterpolationSelectionForHistoricals = this.InterpolationSelectionForHistoricals;

                        if (_statOptions != null)
                        {
                            // Copies the visible list back first; otherwise edits made to the
                            // shown exhibit type would be missing from the loop below.
                            this.SaveCurrentExhibitTypeStatistics();
                            foreach (ExhibitType type in _exhibitTypesStatisticsDictionary.Keys)
                            {
                                StatOptions originalStats = _exhibitTypesStatisticsDictionary[type];

                                // Only Stats is carried over; the abbreviation and prior-row flags
                                // reach the project through SetStatisticsFlags.
                                var statOptions = new StatOptions() {
                                    Stats = originalStats.Stats
                                };

                                ObjectManager.Instance.ProjectModel.SetExhibitTypesStatistics(type, statOptions);
                            }

                            pvm.SetStatisticsFlags(this.ExcludePriorRowFromAllStatistics, this.AbbreviateStatLabels);

                        // Nested inside the _statOptions check: the engine receives only the
                        // Incremental options, with both flags set on them, and only when a line
                        // of business is current.
                        if (pvm.CurrentLOB != null)
                        {
                            StatOptions incStatOptions = _exhibitTypesStatisticsDictionary[ExhibitType.Incremental];
                            incStatOptions.AbbreviateLabels = this.AbbreviateStatLabels;
                            incStatOptions.ExcludeAPInStats = this.ExcludePriorRowFromAllStatistics;
                            XEngine.SetStatOptions(incStatOptions);
                        }
                        }

                        if (interpolationOptions != null)
                        {
                            interpolationOptions.Selections = this.InterpolationSelections.ToList();
                            interpolationOptions.DisplayInterpolationOnExhibits = this.DisplayInterpolationOnExhibits;
                            interpolationOptions.UseInterpolatedFactorsInMethods = this.UseInterpolatedFactorsInMethods;
                            interpolationOptions.AbbreviateLabels = this.AbbreviateLabels;
                            // Maps the radio flags to enums, e.g. Accident true and Full false
                            // gives Accident and Partial.
                            interpolationOptions.PeriodType = this.PeriodType_Accident ? PeriodEnum.Accident : PeriodEnum.Policy;
                            interpolationOptions.PeriodAdjustment = this.PeriodAdjustment_Full ? PeriodAdjustmentEnum.Full : PeriodAdjustmentEnum.Partial;

                            interpolationOptions.Save();
                        }

                        // Hands every visibility entry to the project as an (Rpid, shown) pair.
                        ProjectVM.UpdateStatisticsVisibility(
                            StatisticsVisibilityDictionary.Select(item => new Tuple<int, bool>(item.Key, item.Value))
                        );

                        // The child managers commit last, after project and engine settings are
                        // written.
                        this.ExternalFactorsManagerVM.CommitChanges();
                        this.HistoricalFactorsManagerViewModel.CommitChanges();
                    }
                );
            }


            // Created after the commands; CommitCommand reads these properties only when it runs,
            // so the later assignment is enough.
            this.ExternalFactorsManagerVM = new ExternalFactorsManagerVM();
            HistoricalFactorsManagerViewModel = new HistoricalFactorsManagerViewModel(ObjectManager.Instance.ProjectModel);

            ShowDisplayStatisticsWindowCommand = new DelegateCommand(DisplayStatisticsWindow);
            DisplayStatisticsWindowRequest = new InteractionRequest<Confirmation>();
        }

        /// <summary>
        /// Returns a new instance holding only CurveType and InputType, so changes made by the
        /// caller do not alter the stored selection.
        /// </summary>
        public InterpolationSelection GetInterpolationSelectionForHistoricalFactors()
        {
            var selection = this.InterpolationSelectionForHistoricals;
            return new InterpolationSelection
            {
                CurveType = selection.CurveType,
                InputType = selection.InputType
            };
        }

        /// <summary>
        /// Stores the given reference as is; it reaches the project model only when CommitCommand
        /// runs.
        /// </summary>
        public void SetInterpolationSelectionForHistoricalFactors(InterpolationSelection selection)
        {
            this.InterpolationSelectionForHistoricals = selection;
        }

        private async void DisplayStatisticsWindow()
        {
            // The dialog gets this view model as its content and starts with Confirmed false.
            var confirm = new Confirmation
            {
                Content = new DisplayStatisticsVm(this),
                Confirmed = false,
            };
            DisplayStatisticsWindowRequest.Raise(confirm);
            var flag = confirm.Confirmed;
        }

        #region "Statistics Methods"

        public ExternalFactorsManagerVM ExternalFactorsManagerVM { get; set; }
        public HistoricalFactorsManagerViewModel HistoricalFactorsManagerViewModel { get; set; }


        /// <summary>
        /// Shared CanExecute for the three stat-item commands.
        /// </summary>
        protected bool CanManipulate()
        {
            return this.StatItems.CurrentItem != null;
        }

        // Moves the currently selected item down one position in the collection
        protected void MoveDown()
        {
            // Example: the current item at index 1 of 3 moves to index 2 and stays current; the
            // last row stays where it is.
            if (!(this.StatItems.CurrentItem is StatItem statItem))
                return;

            var index = _statItems.IndexOf(statItem);
            if (index < _statItems.Count - 1)
            {
                _statItems.RemoveAt(index);
                _statItems.Insert(index + 1, statItem);

                this.StatItems.MoveCurrentToPosition(index + 1);
            }
            // Refreshes the view whether or not the item moved.
            this.StatItems.Refresh();
        }

        // Moves the currently selected item up one position in the collection
        protected void MoveUp()
        {
            // Example: the current item at index 2 moves to index 1 and stays current; index 0
            // stays where it is.
            if (!(this.StatItems.CurrentItem is StatItem statItem))
                return;

            var index = _statItems.IndexOf(statItem);
            if (index > 0)
            {
                _statItems.RemoveAt(index);
                _statItems.Insert(index - 1, statItem);

                this.StatItems.MoveCurrentToPosition(index - 1);
            }
        }

        // Removes the selected item from the collection
        protected void Remove()
        {
            // Gets the same view as StatItems, since DisplayExhibitTypeStatistics took it from
            // GetDefaultView; with no current item, Remove gets null and nothing is removed.
            ICollectionView defaultView = CollectionViewSource.GetDefaultView(_statItems);
            _statItems.Remove(defaultView?.CurrentItem as StatItem);
        }

        public ExhibitType ExhibitType
        {
            get => _exhibitType;
            set
            {
                // Setting the same value does nothing, so the working list is not rebuilt.
                if (_exhibitType == value)
                    return;

                // Must run before _exhibitType changes, because it stores the working list under
                // the current type; reversing the order would file the old list under the new
                // type.
                SaveCurrentExhibitTypeStatistics();

                _exhibitType = value;
                OnPropertyChanged(() => ExhibitType);

                DisplayExhibitTypeStatistics(this.ExhibitType);
            }
        }

        /// <summary>
        /// Adds all four types with Add, so it can run only once per instance, as the constructor
        /// does.
        /// </summary>
        protected void LoadAllExhibitTypeStatistics()
        {
            ProjectViewModel pvm = ObjectManager.Instance.ProjectModel;

            // get cloned settings and store in new object

            StatOptions statistics = (StatOptions)pvm.GetExhibitTypesStatistics(ExhibitType.Incremental).Clone();
            _exhibitTypesStatisticsDictionary.Add(ExhibitType.Incremental, statistics);

            statistics = (StatOptions)pvm.GetExhibitTypesStatistics(ExhibitType.Cumulative).Clone();
            _exhibitTypesStatisticsDictionary.Add(ExhibitType.Cumulative, statistics);

            statistics = (StatOptions)pvm.GetExhibitTypesStatistics(ExhibitType.CaseInc).Clone();
            _exhibitTypesStatisticsDictionary.Add(ExhibitType.CaseInc, statistics);

            statistics = (StatOptions)pvm.GetExhibitTypesStatistics(ExhibitType.CaseOS).Clone();
            _exhibitTypesStatisticsDictionary.Add(ExhibitType.CaseOS, statistics);
        }

        protected void DisplayExhibitTypeStatistics(ExhibitType exhibitType)
        {
            // Throws for a type missing from the dictionary; a null entry or null Stats gives an
            // empty working list.
            _statOptions = _exhibitTypesStatisticsDictionary[exhibitType];

            _statItems = new ObservableCollection<StatItem>(_statOptions?.Stats ?? Enumerable.Empty<StatItem>());

            this.StatItems = CollectionViewSource.GetDefaultView(_statItems);
            // Handlers are attached to the new view so command states follow changes to the list
            // and to the current item.
            StatItems.CollectionChanged += StatItemsOnCollectionChanged;
            StatItems.CurrentChanged += StatItemsOnCurrentChanged;

            // The view object itself is replaced, so bindings must be told to read StatItems
            // again.
            OnPropertyChanged(() => StatItems);

            UpdateButtons();
        }

        private void StatItemsOnCurrentChanged(object sender, EventArgs eventArgs)
        {
            this.UpdateButtons();
        }

        private void StatItemsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            this.UpdateButtons();
        }

        protected void SetExhibitTypeStatisticsChanged(ExhibitType exhibitType, bool changed)
        {
            StatOptions currStatOption = _exhibitTypesStatisticsDictionary[exhibitType];

            _exhibitTypesStatisticsDictionary[exhibitType] = currStatOption;
        }

        protected void SaveCurrentExhibitTypeStatistics()
        {
            // Replaces the entry with new options holding only a copy of the working list; other
            // fields of the old entry are not carried over.
            var statOptions = new StatOptions
            {
                Stats = _statItems.ToList()
            };

            _exhibitTypesStatisticsDictionary[this.ExhibitType] = statOptions;
        }

        /// <summary>
        /// Refreshes the three commands gated by CanManipulate.
        /// </summary>
        private void UpdateButtons()
        {
            ((DelegateCommand)MoveUpItemCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)MoveDownItemCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)RemoveCommand).RaiseCanExecuteChanged();
        }

        #region "Save and Load Exhibit Options"

        public ICommand SaveExhibitOptionsToFileCommand { get; }
        /// <summary>
        /// Serializes the current settings to JSON and hands them to the file helper; errors are
        /// logged and reported, not rethrown.
        /// </summary>
        public async Task SaveExhibitOptionsToFile()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Save Exhibit Options To File.");

                ExhibitSettingsDto dto = CreateExhibitSettingsDto();
                // ExhibitDefaults isn't defaults, it is the list of exhibits (all user adjusted values)
                dto.ExhibitDefaults = null;
                // ExhibitDefaults was nulled just above, so the per-exhibit values are left out of
                // the file.
                string toFile = JsonConvert.SerializeObject(dto);
                var h = new ExhibitOptionsFileHelper();
                await h.Save(toFile);
            }
            catch (Exception e)
            {
                ErrorHandler.Log("Failed to save Exhibit Options to File.", e, nameof(SaveExhibitOptionsToFile));

                this.ProjectController.ReportErrorRequest.Raise(new Notification { Content = "Failed to save Exhibit Options to File.", Title = "Error" });
            }
        }
        private bool CanSaveExhibitOptionsToFile()
        {
            return true;
        }

        public ICommand LoadExhibitOptionsFromFileCommand { get; }
        public async Task LoadExhibitOptionsFromFile()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Load Exhibit Options From File.");

                var h = new ExhibitOptionsFileHelper();
                var json = await h.Load();
                // A null or empty result returns quietly, with neither a success nor an error
                // message.
                if (string.IsNullOrEmpty(json)) return;

                // Any deserialization or apply error goes to the catch below and shows one generic
                // error.
                ExhibitSettingsDto dtoFromFile = JsonConvert.DeserializeObject<ExhibitSettingsDto>(json);

                this.SetDialogDataFromDto(dtoFromFile);


                LoadCompletedMessage.Raise(new Notification { Content = "Exhibit Options for Statistics and Interpolated Factors loaded successfully", Title = "Exhibit Options" }, n => { });
            }
            catch (Exception e)
            {
                ErrorHandler.Log("Failed to load Exhibit Options from File.", e, nameof(LoadExhibitOptionsFromFile));

                this.ProjectController.ReportErrorRequest.Raise(new Notification { Content = "Failed to load Exhibit Options from File.", Title = "Error" });
            }
        }
        private bool CanLoadExhibitOptionsFromFile()
        {
            return true;
        }

        public ICommand SaveExhibitOptionsToDatabaseCommand { get; }
        /// <summary>
        /// Opens a naming dialog, then serializes and saves the settings as an export list; the
        /// workspace chosen before the dialog is restored after a successful save.
        /// </summary>
        public async Task SaveExhibitOptionsToDatabase()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Save Exhibit Options to Database.");

                await this.ProjectController.InitializeZentaBexIntegration();
                var originalWorkspaceDto = this.ProjectController.SelectedWorkspace;

                var exportTpe = ExportListType.ExhibitOptions;


                #region Get name for Export List

                var confirmationTitle = "Save Exhibit Options to Database";
                var vm = new SaveExportListToDbViewModel(exportTpe, this.ProjectController);
                var confirm = new Confirmation { Content = vm, Title = confirmationTitle };
                this.ProjectController.OpenSaveListToDbWindowRequest.Raise(confirm);

                #endregion

                // Cancelling returns before anything is serialized; the restore of the original
                // workspace further down is skipped on this path and when an exception is thrown.
                if (!confirm.Confirmed) return;

                ExhibitSettingsDto dto = CreateExhibitSettingsDto();
                // ExhibitDefaults isn't defaults, it is the list of exhibits (all user adjusted values)
                dto.ExhibitDefaults = null;

                string data = JsonConvert.SerializeObject(dto);


                // Save Export List to database
                await this.SaveExportList(data, exportTpe, vm);
                // Set back original workspace
                this.ProjectController.SelectedWorkspace = originalWorkspaceDto;
            }
            catch (Exception e)
            {
                ErrorHandler.Log("Failed to save Exhibit Options to Database.", e, nameof(SaveExhibitOptionsToDatabase));
                this.ProjectController.ReportErrorRequest.Raise(new Notification { Content = "Failed to save Exhibit Options to Database.", Title = "Error" });
            }
        }

        /// <summary>
        /// Creates a new list or overwrites one by name in the workspace chosen in the dialog; any
        /// other action saves nothing.
        /// </summary>
        public async Task SaveExportList(string data, ExportListType exportType, SaveExportListToDbViewModel vm)
        {
            #region Save List to DB

            if (vm.ExportListAction == ExportListAction.CreateNew)
            {
                var newExportList = new NewExportListDTO
                {
                    ListData = data,
                    ListName = vm.ExportListName,
                    ListType = exportType.ToString()
                };

                // ListType carries the enum name as text, e.g. "ExhibitOptions".
                await this.ProjectController.CreateExportedList(vm.SelectedWorkspace.WorkspaceId, newExportList);
            }
            else if (vm.ExportListAction == ExportListAction.Overwrite)
            {
                var updExportList = new UpdateExportListDataDTO
                {
                    ListData = data,
                    ListName = vm.ExportListName,
                    ListType = exportType.ToString()
                };

                await this.ProjectController.UpdateExportedListData(vm.SelectedWorkspace.WorkspaceId, updExportList);
            }

            #endregion
        }

        private bool CanSaveExhibitOptionsToDatabase()
        {
            return true;
        }

        public ICommand LoadExhibitOptionsFromDatabaseCommand { get; }
        /// <summary>
        /// Lets the user pick a stored export list, then applies its JSON the same way as a file
        /// load and restores the original workspace.
        /// </summary>
        public async Task LoadExhibitOptionsFromDatabase()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Load Exhibit Options from Database.");

                await this.ProjectController.InitializeZentaBexIntegration();
                var originalWorkspaceDto = this.ProjectController.SelectedWorkspace;

                var confirmationTitle = "Load Exhibit Options from Database";
                var vm = new LoadExportListFromDbViewModel(ExportListType.ExhibitOptions, this.ProjectController);
                var confirm = new Confirmation { Content = vm, Title = confirmationTitle };
                this.ProjectController.OpenLoadListFromDbWindowRequest.Raise(confirm);

                if (!confirm.Confirmed) return;

                string json = vm.TheSelectedExportList.ListData;
                // A list with no data returns before the workspace is restored.
                if (string.IsNullOrEmpty(json)) return;

                ExhibitSettingsDto dtoFromDb = JsonConvert.DeserializeObject<ExhibitSettingsDto>(json);
                SetDialogDataFromDto(dtoFromDb);

                this.ProjectController.SelectedWorkspace = originalWorkspaceDto;


                LoadCompletedMessage.Raise(new Notification { Content = "Exhibit Options for Statistics and Interpolated Factors loaded successfully", Title = "Exhibit Options" }, n => { });
            }
            catch (Exception e)
            {
                ErrorHandler.Log("Failed to load Exhibit Options from Database.", e, nameof(LoadExhibitOptionsFromDatabase));

                this.ProjectController.ReportErrorRequest.Raise(new Notification { Content = "Failed to load Exhibit Options from Database.", Title = "Error" });
            }
        }
        private bool CanLoadExhibitOptionsFromDatabase()
        {
            return true;
        }


        #endregion

        #region "DTO Translation Methods"

        /// <summary>
        /// Emits the four exhibit types in a fixed order, each built from the dictionary, with the
        /// shown type taken from the working list.
        /// </summary>
        private ExhibitSettingsDto CreateExhibitSettingsDto()
        {
            var dto = new ExhibitSettingsDto();

            dto.AbbreviateStatisticsLabels = this.AbbreviateStatLabels;
            dto.ExcludeAllPriorRowInStatistics = this.ExcludePriorRowFromAllStatistics;

            var lst = new List<ExhibitStatisticSettingsDto>();
            ExhibitStatisticSettingsDto exhibitStatisticSettingsDto = CreateExhibitStatisticSettingsDto(ExhibitType.Incremental);
            lst.Add(exhibitStatisticSettingsDto);
            ExhibitStatisticSettingsDto statisticSettingsDto = CreateExhibitStatisticSettingsDto(ExhibitType.Cumulative);
            lst.Add(statisticSettingsDto);
            ExhibitStatisticSettingsDto statisticSettingsDto1 = CreateExhibitStatisticSettingsDto(ExhibitType.CaseInc);
            lst.Add(statisticSettingsDto1);
            ExhibitStatisticSettingsDto statisticSettingsDto2 = CreateExhibitStatisticSettingsDto(ExhibitType.CaseOS);
            lst.Add(statisticSettingsDto2);
            dto.StatisticSettings = lst.ToArray();

            // Sorted with shown exhibits first, then by id: {5: false, 2: true, 3: true} becomes
            // 2, 3, 5.
            dto.DisplaysStatistics = StatisticsVisibilityDictionary
                .OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key)
                .Select(kv => new ExhibitDislaysStatisticsDto { Displays = kv.Value, Rpid = kv.Key }).ToArray();

            dto.AbbreviateInterpolatedStatisticLabels = this.AbbreviateLabels;
            dto.DisplayInterpolationOnExhibits = this.DisplayInterpolationOnExhibits;
            dto.UseInterpolatedFactorsInMethods = this.UseInterpolatedFactorsInMethods;
            if (InterpolationSelections != null)
            {
                var tmpLst = new List<ExhibitInterpolatedStatisticSettingsDto>();
                var intrSelections = this.InterpolationSelections.ToList();
                foreach (InterpolationSelection selection in intrSelections)
                {
                    var interpolatedStatistic = new ExhibitInterpolatedStatisticSettingsDto
                    {
                        Input = selection.InputType.ToString(),
                        CurveFit = selection.CurveType.ToString()
                    };
                    tmpLst.Add(interpolatedStatistic);
                }

                dto.InterpolatedStatisticSettings = tmpLst.ToArray();
            }

            // Both save paths set this back to null right after the call.
            dto.ExhibitDefaults = ProjectVM.ExhibitDefaultsSerializer;

            // A copy of the historical selection, turned into a JSON token for the DTO.
            InterpolationSelection junk = this.GetInterpolationSelectionForHistoricalFactors();
            dto.InterpolationSelectionForHistoricalFactors = JToken.FromObject(junk);

            return dto;
        }

        private ExhibitStatisticSettingsDto CreateExhibitStatisticSettingsDto(ExhibitType exhibitType)
        {
            var exhibitStatisticSettingsDto = new ExhibitStatisticSettingsDto();

            exhibitStatisticSettingsDto.ExhibitType = exhibitType.ToString();
            StatOptions statOptions = _exhibitTypesStatisticsDictionary[exhibitType];

            // Active becomes the loaded one
            if (exhibitType == this._exhibitType)
            {
                statOptions.Stats = _statItems.ToList();
            }

            // The array is sized to the list count and filled in list order.
            exhibitStatisticSettingsDto.Statistics = new ExhibitStatisticsDto[statOptions.Stats.Count];
            int i = 0;
            foreach (StatItem statItem in statOptions.Stats)
            {
                ExhibitStatisticsDto exhibitStatisticsDto = DtoFactory.CreateExhibitStatisticsDto(statItem);
                exhibitStatisticSettingsDto.Statistics[i] = exhibitStatisticsDto;
                i++;
            }
            return exhibitStatisticSettingsDto;
        }

        /// <summary>
        /// Applies a loaded DTO to every dialog setting, then rebuilds the working list and raises
        /// change notices for the plain properties.
        /// </summary>
        private void SetDialogDataFromDto(ExhibitSettingsDto dto)
        {
            foreach (var dsDto in dto.DisplaysStatistics)
            {
                // Only the remainder of the id matters: 2015 and 15 both map to key 15, and keys
                // not already present are ignored.
                var rpid = dsDto.Rpid % 1000;
                if (this.StatisticsVisibilityDictionary.ContainsKey(rpid))
                {
                    this.StatisticsVisibilityDictionary[dsDto.Rpid % 1000] = dsDto.Displays;
                }
            }

            var localEtElDictionary = new Dictionary<ExhibitType, StatOptions>();
            foreach (var sDto in dto.StatisticSettings)
            {
                var statOptions = new StatOptions();
                var statItems = new List<StatItem>();
                string exhibitTypeString = sDto.ExhibitType;
                // An unknown exhibit type name throws, and the caller reports it as a failed load.
                var exhibitTypeToSaveKey = (ExhibitType)Enum.Parse(typeof(ExhibitType), exhibitTypeString);
                foreach (var statsDto in sDto.Statistics)
                {
                    var statItem = new StatItem();
                    // Unparsable type or weight names leave the new StatItem's defaults in place.
                    if (Enum.TryParse<StatTypeEnum>(statsDto.StatisticType, out StatTypeEnum colType))
                    {
                        statItem.StatType = colType;
                    }
                    if (Enum.TryParse<StatWeightEnum>(statsDto.Weight, out StatWeightEnum wt))
                    {
                        statItem.Weight = wt;
                    }
                    statItem.ExclFirst = statsDto.ExclFirst;
                    statItem.ExclLast = statsDto.ExclLast;
                    statItem.InclZeros = statsDto.InclZeros;
                    statItem.UseLast = statsDto.UseLast;
                    statItem.ExclHiLow = statsDto.ExclHiLow;
                    statItems.Add(statItem);
                }
                statOptions.Stats = statItems;
                statOptions.AbbreviateLabels = dto.AbbreviateStatisticsLabels;
                statOptions.ExcludeAPInStats = dto.ExcludeAllPriorRowInStatistics;
                // A DTO that lists the same exhibit type twice throws here.
                localEtElDictionary.Add(exhibitTypeToSaveKey, statOptions);
            }
            //only copy the stats
            foreach (ExhibitType exhibitType in localEtElDictionary.Keys)
            {
                var statOptions = new StatOptions()
                {
                    Stats = localEtElDictionary[exhibitType].Stats
                };
                this._exhibitTypesStatisticsDictionary[exhibitType] = statOptions;
            }

            // General Options
            ExcludePriorRowFromAllStatistics = dto.ExcludeAllPriorRowInStatistics;
            AbbreviateStatLabels = dto.AbbreviateStatisticsLabels;
            AbbreviateLabels = dto.AbbreviateInterpolatedStatisticLabels;
            DisplayInterpolationOnExhibits = dto.DisplayInterpolationOnExhibits;
            UseInterpolatedFactorsInMethods = dto.UseInterpolatedFactorsInMethods;
            // A DTO without a historical selection keeps the current one.
            var jt = dto.InterpolationSelectionForHistoricalFactors;
            if (jt != null)
                this.InterpolationSelectionForHistoricals = jt.ToObject<InterpolationSelection>();

            // Interpolation Options
            var selections = dto.InterpolatedStatisticSettings.Select(s => new InterpolationSelection()
            {
                InputType = Enum.TryParse<InputTypeEnum>(s.Input, out InputTypeEnum inputType) ? inputType : InputTypeEnum.Undefined,
                CurveType = Enum.TryParse<CurveTypeEnum>(s.CurveFit, out CurveTypeEnum fit) ? fit : CurveTypeEnum.Undefined
            }).ToArray();

            // The collection object is replaced, so the notification below is needed for bindings
            // to follow it; CommitCommand reads the property when it runs and commits the new
            // list.
            this.InterpolationSelections = new ObservableCollection<InterpolationSelection>(selections);

            OnPropertyChanged(() => ExhibitType);
            // Rebuilds the working list from the loaded dictionary; without it the view would keep
            // the old list, and the next type switch or commit would write it back over the loaded
            // data.
            DisplayExhibitTypeStatistics(ExhibitType);

            // These are auto-properties with no notification of their own, so the changes are
            // announced here by name.
            OnPropertyChanged("ExcludePriorRowFromAllStatistics");
            OnPropertyChanged("AbbreviateStatLabels");
            OnPropertyChanged("AbbreviateLabels");
            OnPropertyChanged("DisplayInterpolationOnExhibits");
            OnPropertyChanged("UseInterpolatedFactorsInMethods");
            OnPropertyChanged("InterpolationSelectionForHistoricals");
            OnPropertyChanged("InterpolationSelections");
        }

        #endregion

        #region "Exhibit Display Statistics Methods"

        /// <summary>
        /// Maps each table exhibit to whether statistics are shown; a repeated Rpid would make Add
        /// throw.
        /// </summary>
        private Dictionary<int, bool> GetDisplayStatistics()
        {
            var result = new Dictionary<int, bool>();
            foreach (ExhibitDescriptionData exhibitData in GetExhibits())
            {
                bool displayExhibit = !ProjectVM.ShouldSuppressStatistics(exhibitData.Rpid);
                result.Add(exhibitData.Rpid, displayExhibit);
            }
            return result;
        }

        private IEnumerable<ExhibitDescriptionData> GetExhibits()
        {
            // Without a catalog, no exhibits are returned and the visibility dictionary stays
            // empty.
            var root = XEngine.GetCatalog();
            if (root == null)
            {
                return Enumerable.Empty<ExhibitDescriptionData>();
            }

            // Lazily keeps only leaf catalog items that are tables, so each table definition is
            // fetched while the caller enumerates.
            return root.TraverseLeafs()
                .Where(ci => ci.DataObjectType == RpObjectEnum.Table)
                .Select(CreateExhibitEntry);
        }

        private ExhibitDescriptionData CreateExhibitEntry(CatalogItem ci)
        {
            // The exhibit type comes from the table definition, while the id and name come from
            // the catalog item.
            TableDefinition info = XEngine.GetTableDefinition(ci.Id);
            return new ExhibitDescriptionData
            {
                Rpid = ci.DisplayId,
                ExhibitType = info.ExhibitType,
                ExhibitName = ci.Name
            };
        }

        #endregion

        #endregion

    }
}
