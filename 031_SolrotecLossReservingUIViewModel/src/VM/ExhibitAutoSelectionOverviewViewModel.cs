/*
 * Shows the exhibit auto-selection defaults as a filterable list of row view models, held in
 * _exhibits. EditSelected opens a dialog seeded from the first selected row and writes the
 * confirmed result to every selected row. SaveChanges pushes the non-empty rows into
 * ProjectVM.ExhibitDefaults, keyed by DisplayId. Extension first saves, then lets the user pick
 * segments to apply the defaults to. Four commands move the same non-empty rows, serialized by
 * GetDtoJson, to or from a file or a database list through ProjectController, and loaded JSON is
 * handed to SetExhibits.
 */
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Solrotec.LossReserving.UI.ViewModel.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.ViewModel;
using ZentaBex.DesktopIntegration.Dtos;
using ZentaBex.DesktopIntegration.WebApi.Sdk;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels;
using Belnevan.Client.Common;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using ExportListType = Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels.ExportListType;

namespace Solrotec.LossReserving.UI.ViewModel.VM {
    public partial class ExhibitAutoSelectionOverviewViewModel : SetDefaultsOverviewViewModel<ExhibitAutoSelectionListItemViewModel>, INotifyPropertyChanged {
        /// <summary>
        /// TypeFilter's setter refreshes this view so any filter that reads _typeFilter is
        /// evaluated again. No property-changed notice is raised for TypeFilter itself.
        /// </summary>
        public ICollectionView Exhibits { get; private set; }

        public ICollectionView AvailableTypes { get; private set; }

        ExhibitType _typeFilter;
        List<ExhibitAutoSelectionListItemViewModel> _exhibits;
        public ExhibitType TypeFilter {
            get => _typeFilter;
            set {
                this._typeFilter = value;
                this.Exhibits.Refresh();
            }
        }

        /// <summary>
        /// Telemetry is filled by MEF import. Every use goes through ?. so a missing import only
        /// skips tracking.
        /// </summary>
        [Import]
        public ITelemetry Telemetry { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ExhibitAutoSelectionOverviewViewModel() {
            // DelegateCommand takes an Action, so each async lambda runs fire-and-forget. Each
            // command method catches its own exceptions, logs them and reports an error
            // notification.
            SaveExhibitDefaultsToFileCommand =
                new DelegateCommand(async () => await SaveExhibitDefaultsToFile(),
                                    CanSaveExhibitDefaultsToFile);
            LoadExhibitDefaultsFromFileCommand =
                new DelegateCommand(async () => await LoadExhibitDefaultsFromFile(),
                                    CanLoadExhibitDefaultsFromFile);
            SaveExhibitDefaultsToDatabaseCommand =
                new DelegateCommand(async () => await SaveExhibitDefaultsToDatabase(),
                                    CanSaveExhibitDefaultsToDatabase);
            LoadExhibitDefaultsFromDatabaseCommand =
                new DelegateCommand(async () => await LoadExhibitDefaultsFromDatabase(),
                                    CanLoadExhibitDefaultsFromDatabase);
        }

        /// <summary>
        /// Comparer&lt;bool&gt; orders false before true, so non-empty rows come before empty ones.
        /// Ties are broken by a case-insensitive ordinal compare of Name. For example, an empty
        /// "Alpha" sorts after a non-empty "beta".
        /// </summary>
        static int DefaultSort(ExhibitAutoSelectionListItemViewModel e1, ExhibitAutoSelectionListItemViewModel e2) {
            int eOrd = Comparer<bool>.Default.Compare(e1.Empty, e2.Empty);
            if(eOrd != 0)
                return eOrd;

            return StringComparer.OrdinalIgnoreCase.Compare(e1.Name, e2.Name);
        }
        /// <summary>
        /// The yielded order is the dialog's choice list: DBNull first as "no selection", then one
        /// StatSummary per statistic, then AddAll and PriorSelected with index -1, then HardCoded
        /// 0, 1 and 2.
        /// </summary>
        private IEnumerable<object> BuildAvailableSelectionsList(ExhibitType exhibitType) {

            // empty selection
            yield return DBNull.Value;

            // add financial stat summaries
            var statList = ProjectVM.GetExhibitTypesStatistics(exhibitType)?.Stats;
            // Missing statistics or a null Stats list give a count of 0, so only the fixed entries
            // are yielded.
            int statCount = statList?.Count ?? 0;
            for (int i = 0; i < statCount; ++i) {
                var stat = statList[i];
                if (stat.StatType == StatTypeEnum.Count)
                    continue;

                // The index is the statistic's position in the full list, so skipped Count entries
                // leave gaps. For stats [Mean, Count, Median] the summaries get indices 0 and 2.
                yield return new TypedExhibitReference(new ExhibitReference(ExhibitBlockType.StatSummary, i), exhibitType);
            }
            yield return new TypedExhibitReference(new ExhibitReference(ExhibitBlockType.AddAll, -1), exhibitType);
            yield return new TypedExhibitReference(new ExhibitReference(ExhibitBlockType.PriorSelected, -1), exhibitType);

            // add hard-coded exhibits of matching type
            for (int i = 0; i < 3; ++i)
                yield return new TypedExhibitReference(new ExhibitReference(ExhibitBlockType.HardCoded, i), exhibitType);
        }
        /// <summary>
        /// Does nothing when the selection holds no row view models. Otherwise the first row seeds
        /// the dialog, and the confirmed values are written to every selected row.
        /// </summary>
        protected override async void EditSelected(IEnumerable<object> selector) {
            var selectedExhibits = selector.OfType<ExhibitAutoSelectionListItemViewModel>()
                .ToList();
            var primarySelected = selectedExhibits.FirstOrDefault();

            if (null != primarySelected) {
                var interpolations = ProjectVM.GetInterpolationOptions()?.Selections;

                var selectables = BuildAvailableSelectionsList(primarySelected.ExhibitType)
                    .ToList();

                // A NaN limit is shown as 1.0 with its enable flag off. A set limit is shown with
                // its value and the flag on.
                var vm = new ExhibitAutoSelectorViewModel
                {
                    AvailableRowReferences = selectables,
                    AvailableInterpolations = interpolations,
                    CurrentInterpolatedSdfOption = InterpolatedSdfsOption.None,
                    Limits =
                    {
                        Value = double.IsNaN(primarySelected.Value) ? 1.0 : primarySelected.Value,
                        FillBlanks = !double.IsNaN(primarySelected.Value),
                        Ceiling = double.IsNaN(primarySelected.Ceiling) ? 1.0 : primarySelected.Ceiling,
                        HasCeiling = !double.IsNaN(primarySelected.Ceiling),
                        Floor = double.IsNaN(primarySelected.Floor) ? 1.0 : primarySelected.Floor,
                        HasFloor = !double.IsNaN(primarySelected.Floor)
                    }
                };
                vm.ParseSelected(primarySelected.Selected);
                // Only an Interpolation-block reference switches the dialog to CurveFit. Any other
                // interpolated reference leaves the option at None.
                if (primarySelected.Interpolated?.Block == ExhibitBlockType.Interpolation)
                {
                    vm.CurrentInterpolatedSdfOption = InterpolatedSdfsOption.CurveFit;
                    vm.SelectedInterpolationIndex = primarySelected.Interpolated.Index;
                }
                // Splits the combined ClearManual flags back into the dialog's two separate
                // checkboxes.
                vm.ClearManualOverrides = (primarySelected.ClearManual & FactorType.ZscFactors) != FactorType.None;
                vm.ClearInterpolatedManualOverrides = (primarySelected.ClearManual & FactorType.InterpolatedFactors) != FactorType.None;

                var req = new Confirmation { Content = vm };
                EditRequest.Raise(req);

                // Confirmed is read right after Raise returns. If it is false, the rows are left
                // untouched.
                if (req.Confirmed) {
                    // Stays null unless CurveFit is chosen, so choosing None clears Interpolated
                    // on every selected row.
                    ExhibitReference interpolatedRef = null;
                    if (vm.CurrentInterpolatedSdfOption == InterpolatedSdfsOption.CurveFit) {
                        interpolatedRef = new ExhibitReference(ExhibitBlockType.Interpolation, vm.SelectedInterpolationIndex);
                    }
                    foreach (var i in selectedExhibits) {
                        i.Selected = vm.GetSelected();
                        i.ClearSelected = vm.ClearManualOverrides;
                        i.Interpolated = interpolatedRef;
                        i.ClearInterpolated = vm.ClearInterpolatedManualOverrides;
                        // Disabled limits are written back as NaN. A row whose settings are all
                        // disabled or cleared becomes Empty again.
                        i.Value = vm.Limits.FillBlanks ? vm.Limits.Value : double.NaN;
                        i.Floor = vm.Limits.HasFloor ? vm.Limits.Floor : double.NaN;
                        i.Ceiling = vm.Limits.HasCeiling ? vm.Limits.Ceiling : double.NaN;
                    }
                }
            }
        }

        #region Command: Save

        protected override bool CanSave(System.Windows.Window arg) {
            return base.CanSave(arg);
        }

        public override void SaveChanges() {
            // Empty rows are left out, and each entry is keyed by DisplayId rather than the full
            // id. The projection matches GetDtoJson.
            ProjectVM.ExhibitDefaults.Update(_exhibits
                .Where(i => !i.Empty)
                .Select(i => Tuple.Create(i.DisplayId, new ExhibitDefaultSelections
                {
                    ClearManual = i.ClearManual,
                    Selected = i.Selected,
                    Interpolated = i.Interpolated,
                    Value = i.Value,
                    Floor = i.Floor,
                    Ceiling = i.Ceiling
                }))
            );
        }

        #endregion

        #region Command: Extension

        public override bool HasExtensionCommand => true;

        /// <summary>
        /// The extension command is enabled exactly when Save is.
        /// </summary>
        protected override bool CanExecuteExtension() { return CanSave(null); }

        protected override void Extension(System.Windows.Window window) {
            // Saves first so the defaults applied to segments include the current edits.
            base.SaveCommand.Execute(window);

            // A null Segments list counts as none stored. Segments already in the stored list
            // start out ticked in the picker.
            var existing = new HashSet<System.Guid>(ProjectVM.ExhibitDefaults.Segments ?? Enumerable.Empty<System.Guid>());
            var segments = new SelectableItemsCollection<Segment>(ProjectVM.OrderedSegments);
            // Guid.Parse throws FormatException for a UID that is not a GUID, and that exception
            // leaves this method uncaught.
            for(int i = 0; i != segments.Count; ++i)
                segments[i].IsSelected =
                    existing.Contains(System.Guid.Parse(segments[i].Item.UID));

            var req = new Prism.Interactivity.InteractionRequest.Confirmation
            {
                Content = segments
            };
            // The callback applies the defaults only on confirmation, and only to the segments
            // left ticked.
            PickSegmentsRequest.Raise(req, (c) => {
                if (c.Confirmed) {
                    ProjectVM.ApplyDefaultSelections(segments.Where(i => i.IsSelected)
                        .Select(i => i.Item));
                }
            });
        }

        #endregion

        #region Command: SaveExhibitDefaultsToFile
        public ICommand SaveExhibitDefaultsToFileCommand { get; }
        public async Task SaveExhibitDefaultsToFile()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Save Exhibit Defaults To File.");

                // The JSON is built before the helper is created, so a serialization failure lands
                // in the catch like a write failure.
                var dto = GetDtoJson();

                var exhibitDefaultsFileHelper = new ExhibitDefaultsFileHelper();
                await exhibitDefaultsFileHelper.Save(dto);
            }
            catch (System.Exception ex)
            {
                ErrorHandler.Log("Failed to save Exhibit Defaults to File.", ex, nameof(SaveExhibitDefaultsToFile));
                ProjectController.ReportErrorRequest.Raise(new Notification
                {
                    Content = "Failed to save Exhibit Defaults to File.",
                    Title = "Error"
                });
            }
        }

        private bool CanSaveExhibitDefaultsToFile()
        {
            return true;
        }

        #endregion

        #region Command: LoadExhibitDefaultsFromFile
        public ICommand LoadExhibitDefaultsFromFileCommand { get; }
        public async Task LoadExhibitDefaultsFromFile()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Load Exhibit Defaults From File.");

                var exhibitDefaultsFileHelper = new ExhibitDefaultsFileHelper();
                var exhibitDefaults = await exhibitDefaultsFileHelper.Load();
                // A null or empty result loads nothing and shows no success message.
                if (string.IsNullOrEmpty(exhibitDefaults))
                    return;

                SetExhibits(exhibitDefaults);
                LoadCompletedMessage.Raise(new Notification
                {
                    Content = "Default settings loaded successfully",
                    Title = "Defaults Settings"
                });
            }
            catch (System.Exception ex)
            {
                ErrorHandler.Log("Failed to load Exhibit Defaults from File.", ex, nameof(LoadExhibitDefaultsFromFile));
                ProjectController.ReportErrorRequest.Raise(new Notification
                {
                    Content = "Failed to load Exhibit Defaults from File.",
                    Title = "Error"
                });
            }
        }

        private bool CanLoadExhibitDefaultsFromFile()
        {
            return true;
        }
        #endregion

        #region Command: SaveExhibitDefaultsToDatabase
        public ICommand SaveExhibitDefaultsToDatabaseCommand { get; }
        public async Task SaveExhibitDefaultsToDatabase()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Save Exhibit Defaults To Database.");

                // The integration is initialized before the workspace is read. The workspace
                // captured here is restored only after a successful save, not on cancel or on an
                // exception.
                await ProjectController.InitializeZentaBexIntegration();
                var originalSelectedWorkspace = ProjectController.SelectedWorkspace;

                var listType = ExportListType.ExhibitDefaults;
                var title = "Save Exhibit Defaults to Database";
                var vm = new SaveExportListToDbViewModel(listType, ProjectController);
                var confirmation = new Confirmation
                {
                    Content = vm,
                    Title = title
                };
                ProjectController.OpenSaveListToDbWindowRequest.Raise(confirmation);

                // Cancelling the dialog returns before any JSON is built or sent.
                if (confirmation.Confirmed == false)
                    return;

                // Reuses the same JSON that the file save writes.
                var sDto = GetDtoJson();
                await ProjectController.SaveExportList(sDto, listType, vm);
                
                ProjectController.SelectedWorkspace = originalSelectedWorkspace;
            }
            catch (System.Exception ex)
            {
                ErrorHandler.Log("Failed to save Exhibit Defaults to Database.", ex, nameof(SaveExhibitDefaultsToDatabase));
                ProjectController.ReportErrorRequest.Raise(new Notification
                {
                    Content = "Failed to save Exhibit Defaults to Database.",
                    Title = "Error"
                });
            }
        }

        private bool CanSaveExhibitDefaultsToDatabase()
        {
            return true;
        }
        #endregion

        #region Command: LoadExhibitDefaultsFromDatabase
        public ICommand LoadExhibitDefaultsFromDatabaseCommand { get; }
        public async Task LoadExhibitDefaultsFromDatabase()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Load Exhibit Defaults from Database.");

                await ProjectController.InitializeZentaBexIntegration();
                var originalSelectedWorkspace = ProjectController.SelectedWorkspace;

                var title = "Load Exhibit Defaults from Database";
                var vm = new LoadExportListFromDbViewModel(ExportListType.ExhibitDefaults, ProjectController);
                var confirmation = new Confirmation
                {
                    Content = vm,
                    Title = title
                };
                ProjectController.OpenLoadListFromDbWindowRequest.Raise(confirmation);

                if (confirmation.Confirmed == false)
                    return;

                // The selected list's stored JSON goes through the same SetExhibits path as a file
                // load.
                var defaults = vm.TheSelectedExportList.ListData;
                if (string.IsNullOrEmpty(defaults))
                    return;

                SetExhibits(defaults);
                LoadCompletedMessage.Raise(new Notification
                {
                    Content = "Default settings loaded successfully",
                    Title = "Defaults Settings"
                });
            }
            catch (System.Exception ex)
            {
                ErrorHandler.Log("Failed to load Exhibit Defaults from Database.", ex, nameof(LoadExhibitDefaultsFromDatabase));
                ProjectController.ReportErrorRequest.Raise(new Notification
                {
                    Content = "Failed to load Exhibit Defaults from Database.",
                    Title = "Error"
                });
            }
        }

        private bool CanLoadExhibitDefaultsFromDatabase()
        {
            return true;
        }
        #endregion

        private string GetDtoJson()
        {
            // Takes the same non-empty rows and fields as SaveChanges and turns the serializer's
            // result into a string with ToString. Both the file save and the database save use
            // this string.
            var exhibitList = _exhibits.Where(i => !i.Empty)
                .Select(i => Tuple.Create(i.DisplayId, new ExhibitDefaultSelections
                {
                    ClearManual = i.ClearManual,
                    Selected = i.Selected,
                    Interpolated = i.Interpolated,
                    Value = i.Value,
                    Floor = i.Floor,
                    Ceiling = i.Ceiling
                }));
            var exhibitDefaults = ExhibitDefaultSelectionSerializer.Serialize(exhibitList);
            return exhibitDefaults.ToString();
        }

        #region INotifyPropertyChanged

        /// <summary>
        /// The explicit interface event forwards subscriptions to the base class's PropertyChanged.
        /// Listeners attached through INotifyPropertyChanged therefore get the base class's
        /// notices.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }

        #endregion
    }
}
