/*
 * Backs a dialog for fill-blank defaults. Each eligible catalog table gets a list item that holds
 * a fill value and an all-cells flag, and the item counts as empty when the value is NaN and the
 * flag is off. Initialize builds the items from a preview of the project's catalog, seeds them
 * from the project's saved FillBlanksSettings, and sorts them. SaveChanges writes the non-empty
 * items back, and the extension command saves and then lets the user pick segments to fill. The
 * same non-empty items travel as JSON keyed by catalog id to a file or the database, and a load
 * from either replaces every item's values through SetTables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels;
using Solrotec.LossReserving.UI.ViewModel.Helper;
using Newtonsoft.Json;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    class InputFillBlanksListItemViewModel : BindableBase, INamedListItem, IClearable
    {
        /// <summary>
        /// Only the catalog constructor sets this, so Clone can rebuild the category from it. It
        /// stays null for items made with the parameterless constructor.
        /// </summary>
        private CatalogItem _catalogItem;
        public InputFillBlanksListItemViewModel()
        {
        }

        /// <summary>
        /// FillValue starts as NaN, so a new item counts as empty. User-defined items go to "User
        /// Defined". Any other item takes its group from its single formula token, and Single
        /// throws unless there is exactly one token.
        /// </summary>
        public InputFillBlanksListItemViewModel(CatalogItem ci, ValueShape shape)
        {
            _catalogItem = ci;
            Id = ci.Id;
            DisplayId = ci.DisplayId;
            Name = ci.Name;
            DataShape = shape;
            FillValue = double.NaN;
            if (ci.IsUserDefined)
                Category = "User Defined";
            else
                switch (ci.FormulaTokens.Single().Category)
                {
                case DataObjectCategory.ProjectedLoss:
                case DataObjectCategory.ProjectedCount:
                    Category = "Results";
                    break;
                case DataObjectCategory.DevelopmentFactor:
                    Category = "Assumptions";
                    break;
                case DataObjectCategory.Input:
                    Category = "Inputs";
                    break;
                // Any other category shows its enum name as the group label.
                default:
                    Category = ci.FormulaTokens.Single().Category.ToString();
                    break;
                }
        }

        public int Id { get; set; }
        public string Category { get; set; }
        public int DisplayId { get; set; }
        public string Name { get; set; }
        public ValueShape DataShape { get; set; }

        private bool _allCells;
        public bool AllCells
        {
            get { return _allCells; }
            set { SetProperty(ref _allCells, value); }
        }

        private double _fillValue;
        public double FillValue
        {
            get { return _fillValue; }
            set { SetProperty(ref _fillValue, value); }
        }

        /// <summary>
        /// The edit dialog works on this copy. The catalog path rebuilds the item through the main
        /// constructor and carries over the two editable values, while the other path copies the
        /// fields one by one.
        /// </summary>
        public InputFillBlanksListItemViewModel Clone()
        {
            if (_catalogItem != null)
                return new InputFillBlanksListItemViewModel(_catalogItem, DataShape)
                {
                    AllCells = AllCells,
                    FillValue = FillValue
                };
            else
                return new InputFillBlanksListItemViewModel()
                {
                    Id = Id,
                    Category = Category,
                    DisplayId = DisplayId,
                    Name = Name,
                    AllCells = AllCells,
                    FillValue = FillValue
                };
        }

        public void Clear()
        {
            AllCells = false;
            FillValue = double.NaN;
        }

        /// <summary>
        /// An item is empty only when AllCells is false and FillValue is NaN. Empty items are left
        /// out of SaveChanges and of the JSON, so an item with AllCells false and FillValue 0 is
        /// not empty and is saved.
        /// </summary>
        public bool Empty
        {
            get { return !AllCells && double.IsNaN(FillValue); }
        }
    }

    class InputFillBlanksOverviewViewModel : SetDefaultsOverviewViewModel<InputFillBlanksListItemViewModel>, INotifyPropertyChanged
    {
        /// <summary>
        /// This list backs Tables. It is built once in Initialize, and SetTables changes these same
        /// instances in place.
        /// </summary>
        List<InputFillBlanksListItemViewModel> _tables;

        public ICollectionView Tables { get; private set; }

        /// <summary>
        /// Each command wraps an async method, and all four can-execute methods return true.
        /// </summary>
        public InputFillBlanksOverviewViewModel()
        {
            PickSegmentsRequest = new InteractionRequest<Confirmation>();
            SaveDataDefaultsToFileCommand = new DelegateCommand(async () => await SaveDataDefaultsToFile(), CanSaveDataDefaultsToFile);
            LoadDataDefaultsFromFileCommand = new DelegateCommand(async () => await LoadDataDefaultsFromFile(), CanLoadDataDefaultsFromFile);
            SaveDataDefaultsToDatabaseCommand = new DelegateCommand(async () => await SaveDataDefaultsToDatabase(), CanSaveDataDefaultsToDatabase);
            LoadDataDefaultsFromDatabaseCommand = new DelegateCommand(async () => await LoadDataDefaultsFromDatabase(), CanLoadDataDefaultsFromDatabase);
        }

        /// <summary>
        /// Returns early with no project, which leaves _tables and Tables null. A preview object
        /// manager walks every catalog leaf, and the using block disposes it when it implements
        /// IDisposable.
        /// </summary>
        protected override void Initialize()
        {
            ProjectViewModel project = ProjectVM;
            if (project == null) return;

            _tables = new List<InputFillBlanksListItemViewModel>();
            IObjectDefinitionManager objectDefinitionManager = project.ObjectDefinitionManager.CreatePreviewObjectManager(false);
            using (objectDefinitionManager as IDisposable)
            {
                foreach (CatalogItem ci in objectDefinitionManager.GetCatalogRoot().TraverseLeafs().ToList())
                {
                    InputFillBlanksListItemViewModel item = null;
                    switch (ci.DataObjectType)
                    {
                        case DataObjectType.Assumptions:
                            {
                                TableDefinition t = objectDefinitionManager.GetTableDefinition(ci.Id);
                                // ignore PlaceHolders and Data Selections, Results and prior group assumptions
                                if (t.Formula.IsEmpty() && !IsUltimate(ci))
                                {
                                    // The result is discarded, so only the check matters: Single
                                    // throws before the item is made if the leaf does not have
                                    // exactly one formula token.
                                    _ = ci.FormulaTokens.Single().Category;
                                    item = new InputFillBlanksListItemViewModel(ci, t.Shape);
                                }
                            }
                            break;
                        // Projected payments tables are always included and treated as scalars,
                        // whatever their definition's shape.
                        case DataObjectType.ProjectedPaymentsTable:
                            item = new InputFillBlanksListItemViewModel(ci, ValueShape.Scalar);
                            break;
                    }
                    if (item != null)
                    {
                        // A saved setting keyed by catalog id replaces the NaN default, and an
                        // item with no saved entry stays empty.
                        FillBlankItem savedItem;
                        if (project.FillBlanksSettings.TryGetValue(ci.Id, out savedItem))
                        {
                            item.FillValue = savedItem.Value;
                            item.AllCells = savedItem.AllCells;
                        }
                        _tables.Add(item);
                    }
                }
            }
            // The sort runs after all items are added, so the view starts in DefaultSort order.
            _tables.Sort(DefaultSort);
            Tables = CollectionViewSource.GetDefaultView(_tables);
        }

        /// <summary>
        /// SingleOrDefault gives null for a leaf with no tokens, which counts as not ultimate. More
        /// than one token throws.
        /// </summary>
        private bool IsUltimate(CatalogItem ci)
        {
            var cat = ci.FormulaTokens.SingleOrDefault()?.Category;
            return cat == DataObjectCategory.ProjectedLoss || cat == DataObjectCategory.ProjectedCount;
        }

        /// <summary>
        /// Items with a fill value come first, because false sorts before true for IsNaN. Ties fall
        /// to category and then to name, so a NaN item in "Inputs" sorts after an item with value 0
        /// in "Results".
        /// </summary>
        int DefaultSort(InputFillBlanksListItemViewModel x, InputFillBlanksListItemViewModel y)
        {
            int result = Comparer<bool>.Default.Compare(double.IsNaN(x.FillValue), double.IsNaN(y.FillValue));
            if (result != 0)
                return result;
            result = Comparer<string>.Default.Compare(x.Category, y.Category);
            if (result != 0)
                return result;
            return Comparer<string>.Default.Compare(x.Name, y.Name);
        }

        bool IsInput(CatalogItem ci)
        {
            switch (ci.DataObjectType)
            {
                case DataObjectType.ProjectedPaymentsTable:
                case DataObjectType.Assumptions:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Passes (id, value, all-cells) triples for non-empty items only, so a cleared item sends
        /// nothing to Update.
        /// </summary>
        public override void SaveChanges()
        {
            ProjectVM.FillBlanksSettings.Update(_tables.Where(i => !i.Empty).Select(i => Tuple.Create(i.Id, i.FillValue, i.AllCells)));
        }

        [Import]
        public ITelemetry Telemetry { get; private set; }
        public InteractionRequest<Confirmation> PickSegmentsRequest { get;}

        /// <summary>
        /// Runs the save command with the window before showing the segment picker. A segment is
        /// preselected when its UID, parsed as a Guid, is in the saved segment list. A null list
        /// selects none, and a UID that is not a Guid makes Parse throw.
        /// </summary>
        protected override void Extension(System.Windows.Window window)
        {
            base.SaveCommand.Execute(window);

            // Fill dialog SelectableItemsCollection
            var selectedUIDs = new HashSet<Guid>(ProjectVM.FillBlanksSettings.Segments ?? Enumerable.Empty<Guid>());
            var items = new SelectableItemsCollection<Segment>(ProjectVM.OrderedSegments);
            for (int i = 0; i < items.Count; i++)
            {
                items[i].IsSelected = selectedUIDs.Contains(Guid.Parse(items[i].Item.UID));
            }

            // Blanks are filled only when the dialog is confirmed, and only for the segments left
            // selected.
            PickSegmentsRequest.Raise(new Confirmation { Content = items }, c =>
            {
                if (c.Confirmed)
                {
                    ProjectVM.FillBlanks(items.Where(i=>i.IsSelected).Select(i=>i.Item));
                }
            });
        }

        /// <summary>
        /// The dialog edits a clone of the first selected item. On confirmation, its AllCells and
        /// FillValue are copied to every selected item, so one edit sets many tables. Cancelling
        /// drops the clone and leaves all items unchanged. With nothing of this type selected, the
        /// method returns at once.
        /// </summary>
        protected override async void EditSelected(IEnumerable<object> selector)
        {
            List<InputFillBlanksListItemViewModel> inputFillBlanksListItemViewModels = selector.OfType<InputFillBlanksListItemViewModel>().ToList();
            InputFillBlanksListItemViewModel selectedItem = inputFillBlanksListItemViewModels.FirstOrDefault();
            if (selectedItem == null)
                return;

            InputFillBlanksListItemViewModel tvm = selectedItem.Clone();
            var conf = new Confirmation { Content = tvm };
            EditRequest.Raise(conf);
            if (conf.Confirmed)
            {
                foreach (var item in inputFillBlanksListItemViewModels)
                {
                    item.AllCells = tvm.AllCells;
                    item.FillValue = tvm.FillValue;
                }
            }
        }

        public override bool HasExtensionCommand
        {
            get { return true; }
        }

        /// <summary>
        /// The extension command is enabled exactly when CanSave(null) allows it.
        /// </summary>
        protected override bool CanExecuteExtension()
        {
            return CanSave(null);
        }

        #region Data Defaults

        public ICommand SaveDataDefaultsToFileCommand { get; }
        /// <summary>
        /// The csv variable holds the JSON from GetDtoJson, the same text the database save sends.
        /// Failures are logged and reported, not rethrown.
        /// </summary>
        public async Task SaveDataDefaultsToFile()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Save Data Defaults to file.");

                string csv = GetDtoJson();
                DataDefaultsFileHelper helper = new DataDefaultsFileHelper();
                await helper.Save(csv);
            }
            catch (Exception exception)
            {
                ErrorHandler.Log("Failed to save Data Defaults to file.", exception);
                ProjectController.ReportErrorRequest.Raise(new Notification { Content = "Failed to save Data Defaults to file.", Title = "Error" });
            }
        }
        private bool CanSaveDataDefaultsToFile()
        {
            return true;
        }

        public ICommand LoadDataDefaultsFromFileCommand { get; }
        public async Task LoadDataDefaultsFromFile()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Load Data Defaults From file.");

                DataDefaultsFileHelper helper = new DataDefaultsFileHelper();
                string result = await helper.Load();

                // A null or empty result leaves the items unchanged and shows no success message.
                if(String.IsNullOrEmpty(result))
                    return;

                // The JSON maps catalog id to FillBlankItem, which is the shape GetDtoJson writes.
                IDictionary<int, FillBlankItem> dto = JsonConvert.DeserializeObject<IDictionary<int, FillBlankItem>>(result);
                SetTables(dto);

                LoadCompletedMessage.Raise( new Notification { Content = "Default settings loaded successfully", Title = "Defaults Settings" }, n => { });
            }
            catch (Exception exception)
            {
                ErrorHandler.Log("Failed to load Data Defaults from file.", exception);
                ProjectController.ReportErrorRequest.Raise(new Notification { Content = "Failed to load Data Defaults from file.", Title = "Error" });
            }
        }
        private bool CanLoadDataDefaultsFromFile()
        {
            return true;
        }

        public ICommand SaveDataDefaultsToDatabaseCommand { get; }
        /// <summary>
        /// The workspace selected before the dialog is put back only after a successful save. A
        /// cancelled dialog or an exception leaves the method before that step.
        /// </summary>
        public async Task SaveDataDefaultsToDatabase()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Save Data Defaults to database.");

                await ProjectController.InitializeZentaBexIntegration();

                var selectedWorkspace = ProjectController.SelectedWorkspace;

                var exportType = ExportListType.DataDefaults;

                var secondDialogTitle = "Save Data Defaults to Database";
                var item = new ZentaBex.Integration.ViewModels.SaveExportListToDbViewModel(exportType, ProjectController);

                Confirmation secondDialogConfirmation = new Confirmation { Content = item, Title = secondDialogTitle };
                ProjectController.OpenSaveListToDbWindowRequest.Raise(secondDialogConfirmation);
                if (!secondDialogConfirmation.Confirmed)
                    return;

                string data = GetDtoJson();
                await ProjectController.SaveExportList(data, exportType, item);

                ProjectController.SelectedWorkspace = selectedWorkspace;
            }
            catch (Exception exception)
            {
                ErrorHandler.Log("Failed to save Data Defaults to database.", exception);
                ProjectController.ReportErrorRequest.Raise(new Notification { Content = "Failed to save Data Defaults to database.", Title = "Error" });
            }
        }
        private bool CanSaveDataDefaultsToDatabase()
        {
            return true;
        }

        public ICommand LoadDataDefaultsFromDatabaseCommand { get; }
        /// <summary>
        /// Only a confirmed dialog reads the chosen export list's ListData. That text is parsed and
        /// applied the same way as a file load.
        /// </summary>
        public async Task LoadDataDefaultsFromDatabase()
        {
            try
            {
                Telemetry?.TrackEvent("AriusDesktop. Load Data Defaults from Database.");

                await ProjectController.InitializeZentaBexIntegration();
                var selectedWorkspace = ProjectController.SelectedWorkspace;

                string dialogTitle = "Load Data Defaults from Database";
                var selectFromDbView = new ZentaBex.Integration.ViewModels.LoadExportListFromDbViewModel(ExportListType.DataDefaults, ProjectController);

                Confirmation confirmation = new Confirmation { Content = selectFromDbView, Title = dialogTitle };
                ProjectController.OpenLoadListFromDbWindowRequest.Raise(confirmation);
                if (!confirmation.Confirmed)
                    return;

                IDictionary<int, FillBlankItem> dto = JsonConvert.DeserializeObject<IDictionary<int, FillBlankItem>>(selectFromDbView.TheSelectedExportList.ListData);                
                SetTables(dto);

                LoadCompletedMessage.Raise( new Notification { Content = "Default settings loaded successfully", Title = "Defaults Settings" }, n => { });
            }
            catch (Exception exception)
            {
                ErrorHandler.Log("Failed to load Data Defaults from Database.", exception);
                ProjectController.ReportErrorRequest.Raise(new Notification { Content = "Failed to load Data Defaults from Database.", Title = "Error" });
            }
        }
        private bool CanLoadDataDefaultsFromDatabase()
        {
            return true;
        }

        /// <summary>
        /// Serialises the non-empty items as a dictionary from catalog id to value and flag. An
        /// item with AllCells true and FillValue NaN is still written, while one with NaN and false
        /// is dropped. Duplicate ids would make ToDictionary throw.
        /// </summary>
        private string GetDtoJson()
        {
            return JsonConvert.SerializeObject(_tables.Where(i => !i.Empty)
                                                      .ToDictionary(i => i.Id, i => new FillBlankItem() { Value = i.FillValue, AllCells = i.AllCells}));
        }
        /// <summary>
        /// Applies a loaded set as a whole. Items missing from the data are cleared to empty rather
        /// than kept, and ids in the data that match no item are ignored. The view is fetched again
        /// and a change notice for Tables is raised so bindings refresh.
        /// </summary>
        private void SetTables(IDictionary<int, FillBlankItem> data)
        {
            foreach (InputFillBlanksListItemViewModel item in _tables)
            {
                if (data.TryGetValue(item.Id, out FillBlankItem i))
                {
                    item.AllCells = i.AllCells;
                    item.FillValue = i.Value;
                }
                else
                {
                    item.AllCells = false;
                    item.FillValue = double.NaN;
                }
            }

            Tables = CollectionViewSource.GetDefaultView(_tables);
            FirePropertyChanged(nameof(Tables));
        }

        #endregion
    }
}
