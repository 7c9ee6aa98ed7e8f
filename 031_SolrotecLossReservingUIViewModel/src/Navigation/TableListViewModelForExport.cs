/*
 * Keeps a project's Excel export list as an observable list of table items shown in the UI,
 * mirrored token by token in the project's ExportTable so that both hold the same tokens in the
 * same order. Tables arrive by drag and drop, from an .axl XML file, or from a database list
 * stored as JSON converted from that same XML; all three routes filter out non-exportable tokens
 * and tokens already listed. Sorting, moving and removal change AllItems and then rewrite
 * ExportTable.Tokens to match. Exporting asks for options through an interaction request, then
 * builds exportables for each selected segment plus one set of aggregation tables and hands them
 * to ProjectController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Specialized;
using Solrotec.LossReserving;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.VM;
using CommonServiceLocator;
using Microsoft.Win32;
using Solrotec.LossReserving.Services;
using Newtonsoft.Json;
using Belnevan.Client.Common;
using ReserveServices = Solrotec.ReservePro.Services;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Solrotec.LossReserving.UI.ViewModel.Export;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using ZentaBex.DesktopIntegration.Dtos;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels;
using Solrotec.ReservePro.ObjectModel;
using MessageBox = System.Windows.MessageBox;
using ExportListType = Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels.ExportListType;

namespace Solrotec.LossReserving.UI.ViewModel.Navigation
{
    /// <summary>
    /// Model for a collection of the tables in Project > Export list.
    /// Columns included: Name, Program Origin, Triangle Type
    /// </summary>
    [Export(typeof(TableListViewModelForExport))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TableListViewModelForExport : TableListViewModel
    {
        #region Variables

        /// <summary>
        /// Defaults to true so the guide shows until the first item arrives;
        /// AllItems_CollectionChanged then keeps it equal to whether AllItems is empty.
        /// </summary>
        public static readonly DependencyProperty ShowUserGuideProperty = DependencyProperty.Register("ShowUserGuide",
            typeof(bool), typeof(TableListViewModel),
            new UIPropertyMetadata(true));

        /// <summary>
        /// Holds the collection that backs the list; the typed AllItems property casts the stored
        /// value to ObservableCollection, so any value set here must be one.
        /// </summary>
        public static readonly DependencyProperty AllItemsProperty = DependencyProperty.Register("AllItems",
            typeof(IEnumerable<ListItemVM>), typeof(TableListViewModel), new PropertyMetadata(null));

        /// <summary>
        /// Property name and direction of the last Sort call; sorting the same name again flips the
        /// direction, and MoveUp or MoveDown reset the name so the next sort starts ascending.
        /// </summary>
        private string _lastSortedProperty;
        private ListSortDirection _lastSortDirection;

        /// <summary>
        /// Raised with an ExportToExcelOptionsViewModel as content; the view shows the dialog and
        /// sets Confirmed, which ExportSelectedSegments checks before doing any work.
        /// </summary>
        public InteractionRequest<Confirmation> OpenExportToExcelOptionsWindowRequest { get; set; }

        /// <summary>
        /// Raised by SaveListToDb and LoadListFromDb with their dialog view models; a false
        /// Confirmed ends the operation before anything is read or written.
        /// </summary>
        public InteractionRequest<Confirmation> OpenSaveListToDbWindowRequest { get; set; }
        public InteractionRequest<Confirmation> OpenLoadListFromDbWindowRequest { get; set; }
        /// <summary>
        /// Used by the database commands to report failures, because they catch their exceptions
        /// instead of showing a message box.
        /// </summary>
        public InteractionRequest<Notification> ErrorMessageRequest { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Imported as a non-shared part, so each consumer gets its own instance; the
        /// ProjectController gives access to the project whose ExportTable this list mirrors.
        /// </summary>
        [ImportingConstructor]
        public TableListViewModelForExport(
            Lazy<ICompositeManager> lazyCompositeManager,
            [ImportMany] IEnumerable<Lazy<ISupportTokens>> tokenHandlers,
            [Import("MainWindow")] Window mainWindow,
            IDockingWindowFactory dockwinfactory,
            IEventAggregator eventAggregator,
            ProjectController controller)
            : base(lazyCompositeManager, tokenHandlers, mainWindow, dockwinfactory, eventAggregator)
        {
            // Created before the handler is attached and before InitializeItems runs, so loading
            // the saved tokens already raises CollectionChanged and sets ShowUserGuide.
            AllItems = new ObservableCollection<ListItemVM>();

            ProjectController = controller;
            ExportCommand = new DelegateCommand(ExportSelectedSegments);
            RemoveTablesCommand = new DelegateCommand<IList>(RemoveTables);
            SaveListCommand = new DelegateCommand(SaveList);
            LoadListCommand = new DelegateCommand(LoadList);
            SaveListToDbCommand = new DelegateCommand(SaveListToDb);
            LoadListFromDbCommand = new DelegateCommand(LoadListFromDb);

            // Every add, remove, clear or move recomputes ShowUserGuide; the clear-and-refill in
            // Sort briefly sets it to true and then back to false.
            AllItems.CollectionChanged += this.AllItems_CollectionChanged;

            // The views bind to these requests, and the command handlers call Raise on them
            // directly, so they must exist before any command can run.
            this.OpenExportToExcelOptionsWindowRequest = new InteractionRequest<Confirmation>();
            this.OpenSaveListToDbWindowRequest = new InteractionRequest<Confirmation>();
            this.OpenLoadListFromDbWindowRequest = new InteractionRequest<Confirmation>();
            this.ErrorMessageRequest = new InteractionRequest<Notification>();

            InitializeItems();
        }

        private void AllItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset, Move and Add notifications all pass through here, so the flag tracks the
            // count after each change.
            ShowUserGuide = this.AllItems.Count == 0;
        }

        #endregion

        #region Commands

        public ICommand ExportCommand { get; private set; }
        public ICommand RemoveTablesCommand { get; private set; }
        public ICommand SaveListCommand { get; private set; }
        public ICommand LoadListCommand { get; private set; }
        public ICommand SaveListToDbCommand { get; private set; }
        public ICommand LoadListFromDbCommand { get; private set; }

        #endregion

        public ProjectController ProjectController { get; private set; }

        /// <summary>
        /// Fills the visible list from the tokens already stored in the project's ExportTable, in
        /// their stored order; these tokens are added as they are, without the exportable filter or
        /// the duplicate check that the drop paths apply.
        /// </summary>
        private void InitializeItems()
        {
            foreach (Token token in ProjectController.GetProject().ExportTable.Tokens)
            {
                AllItems.Add(this.CreateListItem(token, this.GetCurrentProject()));
            }
        }

        #region Attached properties

        /// <summary>
        /// Backed by a dependency property so the view can bind to it and show the guide text while
        /// the list is empty.
        /// </summary>
        public bool ShowUserGuide
        {
            get { return (bool)GetValue(ShowUserGuideProperty); }
            set { SetValue(ShowUserGuideProperty, value); }
        }

        #endregion

        #region Drag and drop

        /// <summary>
        /// Collects collection nodes from three levels: the dropped node itself, its children and
        /// its grandchildren; deeper collections are not visited. For example, dropping a folder
        /// whose child is a collection holding two exportable tables adds both tables, while a
        /// collection three levels down adds nothing.
        /// </summary>
        public void DropTarget(VM.NavNodeElement node)
        {
            var items = new List<ListItemVM>();
            ExportTable exportable = ProjectController.GetProject().ExportTable;
            if (node.NodeType == NavNodeElement.ItemType.COLLECTION)
            {
                items.AddRange(this.GetCollectionItems(node, this.GetCurrentProject()));
            }
            node.Children.Where(n => n.NodeType == NavNodeElement.ItemType.COLLECTION).ToList()
                .ForEach(n => items.AddRange(this.GetCollectionItems(n, this.GetCurrentProject())));
            node.Children.SelectMany(n => n.Children).Where(n => n.NodeType == NavNodeElement.ItemType.COLLECTION)
                .ToList()
                .ForEach(n => items.AddRange(this.GetCollectionItems(n, this.GetCurrentProject())));

            // Only items whose token passes GetIsExportable are added, and AddToExportables skips
            // tokens already listed, so dropping the same node a second time adds nothing.
            foreach (var listItemVM in items.Where(n => n.IsExportable))
            {
                AddToExportables(exportable, listItemVM.Token, listItemVM);
            }
        }

        /// <summary>
        /// Single-token entry point, also used by both loaders so that file and database lists go
        /// through the same exportable and duplicate filtering as drag and drop.
        /// </summary>
        public void DropTarget(Token token)
        {
            ExportTable exportable = ProjectController.GetProject().ExportTable;
            var itemVM = this.CreateListItem(token, this.GetCurrentProject());
            if (itemVM.IsExportable)
            {
                AddToExportables(exportable, token, itemVM);
            }
        }

        /// <summary>
        /// Adds to AllItems and ExportTable.Tokens together, which keeps the two lists in step; the
        /// duplicate check uses ExportTable.Tokens.Contains, so token equality decides what counts
        /// as already listed.
        /// </summary>
        private void AddToExportables(ExportTable exportable, Token token, ListItemVM itemVm)
        {
            if (!exportable.Tokens.Contains(token))
            {
                this.AllItems.Add(itemVm);
                exportable.Tokens.Add(token);
            }
        }
        #endregion

        #region Commands handlers

        private async void ExportSelectedSegments()
        {
            // The options dialog gets a snapshot of the current items, so changes to AllItems
            // after this point are not seen by it.
            var vm = new ExportToExcelOptionsViewModel(ProjectController, AllItems.ToList());
            Confirmation confirmation = new Confirmation { Content = vm };
            this.OpenExportToExcelOptionsWindowRequest.Raise(confirmation);
            if (!confirmation.Confirmed)
                return;

            // The work runs inside a task whose start and end methods open and dispose a wait
            // dialog; see CreateNewTask.
            ITask task = CreateNewTask();
            task.Running += (a, b) =>
            {
                // All segments are recalculated first so the exported tables hold current results.
                this.ProjectController.ProjectVM.RecalculateAllSegments();
                var exportables = new List<Exportable>();
                // Each selected segment yields the exportables built by Export, and aggregation
                // tables are added once after the loop rather than per segment. For example, 3
                // selected segments and a list of 2 RP tokens plus 1 aggregation view yield 3 × 2
                // = 6 deterministic exportables and 1 aggregation exportable.
                foreach (Segment segment in vm.SelectedSegments)
                {
                    exportables.AddRange(this.Export(segment));
                }
                exportables.AddRange(this.ExportAggregationTables());
                // Nothing is written to Excel when no exportables were built, for example when no
                // segment is selected and no aggregation view is listed.
                if (exportables.Count > 0)
                    ProjectController.ExportDataToExcel(exportables, vm.FormattingOption);

                // The chosen options are stored only after the export has run, inside the same
                // task handler.
                this.InitializeExportToExcelOptionsSelection(vm);
            };
            task.Completed += (a, b) =>
            {
                // Closing the task from its own Completed handler ends it once the Running work
                // has finished.
                task.Close(null);
            };
            task.Execute(false);
        }

        private void InitializeExportToExcelOptionsSelection(ExportToExcelOptionsViewModel vm)
        {
            // Stored on ProjectVM rather than on this view model; Guid.Parse throws
            // FormatException when a segment UID is not in GUID form.
            this.ProjectController.ProjectVM.ExportToExcelOptionsSelection.FormattingOption = vm.FormattingOption;
            this.ProjectController.ProjectVM.ExportToExcelOptionsSelection.Segments = vm.SelectedSegments.Select(s => Guid.Parse(s.UID)).ToList();
        }

        /// <summary>
        /// This API initiates a background thread to allow UI thread to invoke progress window.
        /// </summary>
        private ITask CreateNewTask()
        {
            ITask result = Global.TaskManager.CreateNewTask(false);
            // The IDisposable returned by the start method is the one the end method disposes, so
            // the wait dialog opened when the task starts is closed when it ends.
            result.SetAsync(
                //aStartMethod:
                   new Func<IDisposable>(() =>
                       ServiceLocator.Current.GetInstance<IDialogService>().ThreadedWaitDialog()),

                //aEndMethod:
                       new Action<IDisposable>(d => d.Dispose()),

                //aNotify:
                    true);
            return result;
        }

        private void SaveList()
        {

            try
            {
                // Starts in the application data directory; AddExtension with DefaultExt appends
                // .axl when the user types a name without an extension.
                SaveFileDialog fileDialog = new SaveFileDialog
                {
                    InitialDirectory = Utilities.DataDir,
                    Filter = @"Arius Export List (*.axl)|*.axl",
                    AddExtension = true,
                    DefaultExt = ".axl"
                };
                // ShowDialog returns a nullable bool, and only true means a file was picked; false
                // or null cancels.
                if (fileDialog.ShowDialog() == true)
                {
                    SaveList(fileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                // Any failure while writing, including file system errors from SaveList(string),
                // is shown here instead of propagating out of the command.
                MessageBox.Show("Cannot save table list: " + ex.Message, "Error", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }

        private void LoadList()
        {
            try
            {
                OpenFileDialog fileDialog = new OpenFileDialog
                {
                    InitialDirectory = Utilities.DataDir,
                    Filter = @"Arius Export List (*.axl)|*.axl",
                    AddExtension = true,
                    DefaultExt = ".axl"
                };
                if (fileDialog.ShowDialog() == true)
                {
                    // Loading replaces the current list; see LoadList(string).
                    LoadList(fileDialog.FileName);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Cannot load table list: " + ex.Message, "Error", MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }
        }

        private void SaveList(string fileName)
        {
            // The root element is named tokens, with one child per item in AllItems order;
            // LoadList and LoadListFromString only read elements under a root with that name.
            XElement xml = new XElement("tokens");
            foreach (ListItemVM item in AllItems)
            {
                Token token = item.Token;
                xml.Add(token.ToXML());
            }
            // OmitDuplicateNamespaces drops repeated namespace declarations that token elements
            // may carry.
            xml.Save(fileName, SaveOptions.OmitDuplicateNamespaces);
        }

        private void LoadList(string fileName)
        {
            // Both lists are cleared before the file is read, so the file replaces the current
            // list rather than merging with it.
            AllItems.Clear();
            ProjectController.GetProject().ExportTable.Tokens.Clear();
            var doc = XDocument.Load(fileName);
            var xml = doc.Root;
            // XDocument.Load throws on malformed XML; a document with no root is reported as a
            // wrong format.
            if (xml == null)
                throw new ArgumentException("Wrong file format");
            // A root with any other name is accepted but loads nothing, which leaves the list
            // empty.
            if (xml.Name.LocalName == "tokens")
            {
                foreach (XElement elem in xml.Elements())
                {
                    // Elements that Token.FromXML cannot turn into a token come back null and are
                    // skipped; the rest go through DropTarget, so non-exportable and repeated
                    // tokens are dropped as well.
                    Token token = Token.FromXML(elem);
                    if (token == null) continue;

                    DropTarget(token);
                }
            }
        }

        private void LoadListFromString(string exportList)
        {
            AllItems.Clear();
            ProjectController.GetProject().ExportTable.Tokens.Clear();
            // Newtonsoft turns the JSON written by SerializeAllTokensToJson back into an
            // XmlDocument whose root is the tokens element; it is then reparsed as an XDocument so
            // the same element loop as LoadList(string) applies.
            var xmlDoc = JsonConvert.DeserializeXmlNode(@exportList);
            if (xmlDoc == null)
                throw new ArgumentException("Wrong format");
            var xml = XDocument.Parse(xmlDoc.OuterXml).Root;
            if (xml == null)
                throw new ArgumentException("Wrong format");
            if (xml.Name.LocalName == "tokens")
            {
                foreach (XElement elem in xml.Elements())
                {
                    Token token = Token.FromXML(elem);
                    if (token == null)
                        continue;

                    DropTarget(token);
                }
            }

        }

        /// <summary>
        /// This API saves the list to the db.  It piggybacks on old code written to export to disk.
        /// </summary>
        private async void SaveListToDb()
        {
            try
            {
                // Awaited before the dialog opens; if it throws, the catch below reports the
                // failure and no dialog is shown.
                await ProjectController.InitializeZentaBexIntegration();

                // The workspace selected before the dialog is kept and put back after the save,
                // because the dialog's view model shares ProjectController and may change
                // SelectedWorkspace.
                var selectedWorkspace = ProjectController.SelectedWorkspace;

                string title = "Save Export to Excel List";
                var vm = new SaveExportListToDbViewModel(ExportListType.ExportToExcel, ProjectController);

                Confirmation confirmation = new Confirmation { Content = vm, Title = title };
                this.OpenSaveListToDbWindowRequest.Raise(confirmation);
                if (!confirmation.Confirmed)
                    return;

                // The JSON is the XML list from SaveList converted by Newtonsoft, so a database
                // list and an .axl file carry the same token elements.
                string json = SerializeAllTokensToJson();
                // CreateNew adds a list under the chosen name in the chosen workspace, and
                // Overwrite replaces the data of an existing one; any other action saves nothing
                // but still restores the workspace.
                if (vm.ExportListAction == ExportListAction.CreateNew)
                {
                    var ld = new NewExportListDTO()
                    {
                        ListData = json,
                        ListName = vm.ExportListName,
                        ListType = ExportListType.ExportToExcel.ToString()
                    };
                    await ProjectController.CreateExportedList(vm.SelectedWorkspace.WorkspaceId, ld);
                }
                else if (vm.ExportListAction == ExportListAction.Overwrite)
                {
                    var ld = new UpdateExportListDataDTO()
                    {
                        ListData = json,
                        ListName = vm.ExportListName,
                        ListType = ExportListType.ExportToExcel.ToString()
                    };

                    await ProjectController.UpdateExportedListData(vm.SelectedWorkspace.WorkspaceId, ld);
                }

                ProjectController.SelectedWorkspace = selectedWorkspace;
            }
            catch (Exception)
            {
                // Every exception, including those from the awaited calls, ends up here and is
                // shown through the interaction request, since an async void method has no caller
                // that could catch it.
                ErrorMessageRequest.Raise(new Notification { Title = "Error", Content = "Failed to save Export to Excel list to the database." });
            }
        }

        /// <summary>
        /// This API loads the list from the db.  It piggybacks on old code written to load from disk.
        /// </summary>
        private async void LoadListFromDb()
        {
            try
            {
                await ProjectController.InitializeZentaBexIntegration();

                var selectedWorkspace = ProjectController.SelectedWorkspace;

                string title = "Load Export to Excel List";

                var vm = new LoadExportListFromDbViewModel(ExportListType.ExportToExcel, ProjectController);

                Confirmation confirmation = new Confirmation { Content = vm, Title = title };
                this.OpenLoadListFromDbWindowRequest.Raise(confirmation);
                if (!confirmation.Confirmed)
                    return;

                // LoadListFromString clears the current list first, so the selected database list
                // replaces it.
                LoadListFromString(vm.TheSelectedExportList.ListData);

                ProjectController.SelectedWorkspace = selectedWorkspace;
            }
            catch (Exception)
            {
                ErrorMessageRequest.Raise(new Notification { Title = "Error", Content = "Failed to load table list from the database." });
            }
        }

        /// <summary>
        /// THis API serializes the tokens to JSON the way the export xml does.
        /// </summary>
        /// <returns></returns>
        protected string SerializeAllTokensToJson()
        {
            // Built exactly as SaveList(string) builds the file, so the JSON mirrors the .axl
            // layout.
            XElement xml = new XElement("tokens");
            foreach (ListItemVM item in AllItems)
            {
                Token token = item.Token;
                xml.Add(token.ToXML());
            }

            // The XElement is copied into an XmlDocument through a reader because
            // JsonConvert.SerializeXmlNode takes an XmlNode; the root tokens element becomes the
            // top JSON property.
            var xmlDoc = new XmlDocument();
            using (var xmlReader = xml.CreateReader())
            {
                xmlDoc.Load(xmlReader);
            }

            return JsonConvert.SerializeXmlNode(xmlDoc);
        }

        private void RemoveTables(IList selection)
        {
            var exportTable = ProjectController.GetProject().ExportTable;

            // A null selection removes every item from both lists.
            if (selection == null)
            {
                AllItems.Clear();

                if (exportTable != null && exportTable.Tokens != null)
                    exportTable.Tokens.Clear();
            }
            else
            {
                // This names the same collection as AllItems, so the loop removes items from the
                // live list.
                ObservableCollection<ListItemVM> allItemsCopy = AllItems;
                // Walking backwards lets RemoveAt run without shifting indices not yet visited.
                // For example, with items 0 to 3 where 1 and 3 are selected, i=3 is removed, 2 is
                // kept and 1 is removed, leaving the former items 0 and 2.
                for (int i = allItemsCopy.Count - 1; i >= 0; --i)
                {
                    ListItemVM item = allItemsCopy[i];
                    // For a non-null selection, each item's IsSelected flag decides, not the
                    // contents of the passed list.
                    if (item.IsSelected)
                    {
                        allItemsCopy.RemoveAt(i);
                        if (exportTable != null && exportTable.Tokens != null)
                            exportTable.Tokens.Remove(item.Token);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the direction applied, or null when no comparer was available and nothing
        /// changed.
        /// </summary>
        public ListSortDirection? Sort(string propertyName)
        {
            // The ListCollectionView is empty and serves only to build a comparer from a
            // SortDescription; that comparer then sorts the real items by the named property.
            var coll = new ListCollectionView(new ObservableCollection<ListItemVM>());
            coll.SortDescriptions.Clear();
            ListSortDirection dir = ListSortDirection.Ascending;
            // The same property twice in a row flips Ascending to Descending, and a third call
            // goes back to Ascending; any new property starts at Ascending. For example, Name,
            // Name, Name, Type gives Ascending, Descending, Ascending, Ascending.
            if (_lastSortedProperty == propertyName)
            {
                if (_lastSortDirection == ListSortDirection.Ascending)
                    dir = ListSortDirection.Descending;
            }
            _lastSortDirection = dir;
            _lastSortedProperty = propertyName;

            coll.SortDescriptions.Add(new SortDescription(propertyName, dir));
            coll.Refresh();
            var comparer = coll.Comparer;
            if (comparer != null)
            {
                var list = this.AllItems.ToList();
                list.Sort(comparer.Compare);

                // AllItems is cleared and refilled rather than replaced, so bindings to the
                // collection stay in place.
                this.AllItems.Clear();
                list.ForEach(this.AllItems.Add);

                // ExportTable.Tokens is rebuilt in the new order so that saving, loading and
                // export see the sorted list; without an export table, only the visible list is
                // sorted.
                var exportTable = ProjectController.GetProject().ExportTable;
                if (exportTable == null || exportTable.Tokens == null)
                    return _lastSortDirection;
                exportTable.Tokens.Clear();
                foreach (var listItemVm in list)
                {
                    exportTable.Tokens.Add(listItemVm.Token);
                }
                return _lastSortDirection;
            }
            return null;
        }

        /// <summary>
        /// Removes the given items from both lists; items is copied first so that removing from
        /// AllItems does not disturb the enumeration if items is a view of that collection.
        /// </summary>
        public void DeleteItems(IEnumerable items)
        {
            var exportTable = ProjectController.GetProject().ExportTable;
            foreach (ListItemVM item in items.Cast<ListItemVM>().ToList())
            {
                this.AllItems.Remove(item);
                exportTable.Tokens.Remove(item.Token);
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Adds the exportable flag to the base list item; InitializeItems and both DropTarget
        /// overloads create items here, and the drop paths keep only items that have the flag set.
        /// </summary>
        protected override ListItemVM CreateListItem(Token token, Project project)
        {
            var listItem = base.CreateListItem(token, project);
            listItem.IsExportable = this.GetIsExportable(token);
            return listItem;
        }

        private bool GetIsExportable(int rpid)
        {
            // RP ids that XEngine identifies as graphs are not exportable; every other id is.
            return !ReserveServices.XEngine.IsIDForGraph(rpid);
        }

        private bool GetIsExportable(Token token)
        {
            // RP tokens are judged by id and view references by view type name against the list
            // below; any other token type is not exportable.
            if (token is RPToken)
            {
                return this.GetIsExportable(((RPToken)token).Id);
            }
            if (token is ViewReference)
            {
                // The match is on the exact type name, so a view type that is not named here is
                // rejected.
                string value = ((ViewReference)token).ViewType.Name;
                switch (value)
                {
                    case "CashFlowView":
                    case "CorrMatrixView":
                    case "CorrMatrixWithDoFView":
                    case "DeterministicView":
                    case "ExposureView":
                    case "IncrementalsView":
                    case "KateView":
                    case "MeanIncrementalsView":
                    case "ModelWeightsView":
                    case "RunOffView":
                    case "StandardView":
                    case "SummaryDeterministicView":
                    case "SummaryResultsByModView":
                    case "UltClaimsAndLossesView":
                    case "UltimateView":
                    case "UserSelCorrMatrixView":
                    case "PercentTriangleWithTotalsView":
                    case "TriangleWithTotalsView":
                    case "CumulativeTriangleView":
                    case "LinkRatioTriangleView":
                    case "ReadOnlyTriangleView":
                    case "OutlierView":
                    case "ResidualsHeatMap":
                    case "ResidualView":
                    case "TriangleView":
                    case "TriangleViewDecimal":
                    case "HeteroView":
                    case "AggregationAssumptions":
                    case "GlmModelFitDiagnosticsView":
                    case "GlmFittedIncrementalsView":
                    case "GlmActualVsExpectedView":
                    case "HeteroAdjustedResidualsView":
                    case "FittedIncrementalsView":
                    case "ActualVsExpectedView":
                    case "FitStatisticsView":
                        return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// Stored in the AllItemsProperty dependency property and cast back on each read; it is the
        /// list that the commands, sorting and moves all work on.
        /// </summary>
        public ObservableCollection<ListItemVM> AllItems
        {
            get { return (ObservableCollection<ListItemVM>)GetValue(AllItemsProperty); }
            set { SetValue(AllItemsProperty, value); }
        }

        /// <summary>
        /// Returns the new selected index, or the same index when the item is already at the top;
        /// the item is deselected before the move. For example, MoveUp(2) moves item 2 to position
        /// 1 and returns 1, while MoveUp(0) returns 0 and changes nothing.
        /// </summary>
        public int MoveUp(int selectedIndex)
        {
            if (selectedIndex > 0)
            {
                AllItems[selectedIndex].IsSelected = false;
                AllItems.Move(selectedIndex, selectedIndex - 1);

                UpdateTokens(selectedIndex, selectedIndex - 1);

                // A manual move ends the sorted order, so the next Sort on any property starts
                // ascending.
                _lastSortedProperty = null;
                return selectedIndex - 1;
            }
            return selectedIndex;
        }

        /// <summary>
        /// Moves only when a next item exists: with 4 items, MoveDown(3) returns 3 unchanged, and
        /// MoveDown(-1) also leaves the list as it is.
        /// </summary>
        public int MoveDown(int selectedIndex)
        {
            if (selectedIndex >= 0 && selectedIndex < AllItems.Count - 1)
            {
                AllItems[selectedIndex].IsSelected = false;
                AllItems.Move(selectedIndex, selectedIndex + 1);

                UpdateTokens(selectedIndex, selectedIndex + 1);

                _lastSortedProperty = null;
                return selectedIndex + 1;
            }
            return selectedIndex;
        }

        /// <summary>
        /// Copies the tokens at both moved positions from AllItems into ExportTable.Tokens, which
        /// keeps the two lists in the same order after an adjacent move. For example, after
        /// AllItems.Move(2, 1), positions 1 and 2 hold swapped items, and both token slots are
        /// rewritten to match.
        /// </summary>
        private void UpdateTokens(int i1, int i2)
        {
            ExportTable exportTable = ProjectController.GetProject().ExportTable;
            if (exportTable == null || exportTable.Tokens == null)
                return;
            // Each index is checked against the token count so that a shorter token list is not
            // indexed past its end.
            if (i1 < exportTable.Tokens.Count)
                exportTable.Tokens[i1] = AllItems[i1].Token;
            if (i2 < exportTable.Tokens.Count)
                exportTable.Tokens[i2] = AllItems[i2].Token;
        }


        /// <summary>
        /// Lazily yields one exportable per list item for a segment: RP tokens become deterministic
        /// exportables named after the item, and view references outside the aggregation data path
        /// become stochastic exportables carrying their export ids. Aggregation views are left to
        /// ExportAggregationTables.
        /// </summary>
        private IEnumerable<Exportable> Export(Segment segment)
        {
            foreach (ListItemVM item in AllItems)
            {
                Token token = item.Token;
                if (token is RPToken)
                {
                    int id = ((RPToken)token).Id;
                    var exportable = new DeterministicExportable(segment, item.Name, id, DeterministicInputViewMode.NotApplicable);
                    yield return exportable;
                }
                else if (token is ViewReference)
                {
                    var viewRef = token as IViewReference;
                    // A DataPath containing Aggregation marks a table that belongs to the
                    // aggregation rather than to a segment.
                    if (!viewRef.DataPath.Contains("Aggregation"))
                    {
                        var exportable = new StochasticExportable(segment, GetExportIDs(viewRef, segment).ToArray());
                        yield return exportable;
                    }
                }
            }
        }

        /// <summary>
        /// Yields one stochastic exportable with a null segment for each aggregation view in the
        /// list, so ExportSelectedSegments adds these once however many segments are selected.
        /// </summary>
        private IEnumerable<Exportable> ExportAggregationTables()
        {
            foreach (ListItemVM item in AllItems)
            {
                Token token = item.Token;
                if (token is ViewReference)
                {
                    var viewRef = token as IViewReference;
                    if (viewRef.DataPath.Contains("Aggregation"))
                    {
                        var exportable = new StochasticExportable(null, GetExportIDs(viewRef, null).ToArray());
                        yield return exportable;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a view reference to the data object types to export. Aggregation assumption,
        /// correlation and aggregation result views get fixed sets, matched by view type name and
        /// item name; otherwise the DataPath is resolved against the segment and the resulting
        /// object supplies its own export id.
        /// </summary>
        private IEnumerable<eDataObjectType> GetExportIDs(IViewReference viewRef, Segment segment)
        {
            // AggregationAssumptions always yields eight types: MLE and pairwise, for paid and
            // incurred, each prior and after.
            if (viewRef.ViewType.Name == "AggregationAssumptions")
            {
                yield return eDataObjectType.Aggregation_Assumptions_MLE_PaidPrior;
                yield return eDataObjectType.Aggregation_Assumptions_PairWise_PaidPrior;
                yield return eDataObjectType.Aggregation_Assumptions_MLE_PaidAfter;
                yield return eDataObjectType.Aggregation_Assumptions_PairWise_PaidAfter;
                yield return eDataObjectType.Aggregation_Assumptions_MLE_IncdPrior;
                yield return eDataObjectType.Aggregation_Assumptions_PairWise_IncdPrior;
                yield return eDataObjectType.Aggregation_Assumptions_MLE_IncdAfter;
                yield return eDataObjectType.Aggregation_Assumptions_PairWise_IncdAfter;
            }
            else if (viewRef.ViewType.Name == "UserSelCorrMatrixView")
                yield return eDataObjectType.Aggregation_Assumptions_User_Selected_Correlation;
            else if (viewRef.ViewType.Name == "CorrMatrixView")
                yield return eDataObjectType.Aggregation_Assumptions_Rank_Correlation;
            else if (viewRef.ViewType.Name == "UserSelCorrMatrixView")
                yield return eDataObjectType.Aggregation_Cash_Flow;
            else if (viewRef.DataPath.Contains("Aggregation") && viewRef.Name == "Unpaid" &&
                viewRef.ViewType.Name == "StandardView")
                yield return eDataObjectType.Aggregation_Unpaid;
            else if (viewRef.DataPath.Contains("Aggregation") && viewRef.Name == "Cashflow" &&
                viewRef.ViewType.Name == "CashFlowView")
                yield return eDataObjectType.Aggregation_Cash_Flow;
            else if (viewRef.DataPath.Contains("Aggregation") && viewRef.Name == "CDR" &&
                viewRef.ViewType.Name == "TriangleWithTotalsView")
                yield return eDataObjectType.Aggregation_CDR;
            else if (viewRef.DataPath.Contains("Aggregation") && viewRef.Name == "Run-off" &&
                viewRef.ViewType.Name == "RunOffView")
                yield return eDataObjectType.Aggregation_RunOff;
            else if (viewRef.DataPath.Contains("Aggregation") && viewRef.Name == "Loss Ratios" &&
                viewRef.ViewType.Name == "PercentTriangleWithTotalsView")
                yield return eDataObjectType.Aggregation_Loss_Ratios;
            else if (viewRef.DataPath.Contains("Aggregation") && viewRef.Name == "Incrementals" &&
                viewRef.ViewType.Name == "IncrementalsView")
                yield return eDataObjectType.Aggregation_Mean_Incrementals;
            else
            {
                // For segment tables, the DataPath is applied to the segment through a WPF binding
                // on the node's DataSource property; after SetBinding, the node's DataSource holds
                // the object that the path resolves to.
                var binding = new Binding
                {
                    Source = segment,
                    Path = new PropertyPath(viewRef.DataPath)
                };
                var node = new Node
                {
                    DataSource = segment,
                    Title = viewRef.Name
                };
                BindingOperations.SetBinding(node, Node.DataSourceProperty, binding);
                // A VMBase supplies one export id, a classification data set titled Tail Factor
                // supplies three tables, and a residual graph data set titled Heteroscedasticity
                // supplies its Hetero table; anything else yields no id, which leaves the
                // exportable with an empty id list.
                var data = node.DataSource as VMBase;
                if (data != null)
                {
                    yield return data.GetObjectExportID();
                }
                else if (node.DataSource is IClassificationDataSet)
                {
                    var data1 = (IClassificationDataSet)node.DataSource;
                    if (data1.CompositeTitle == "Tail Factor")
                    {
                        yield return data1.TailFactorsTable.GetObjectExportID();
                        yield return data1.ExtrapolationTable.GetObjectExportID();
                        yield return data1.StandardDeviationTable.GetObjectExportID();
                    }
                }
                else if (node.DataSource is IResidualGraphDataSet)
                {
                    var data1 = (IResidualGraphDataSet)node.DataSource;
                    if (data1.CompositeTitle == "Heteroscedasticity")
                    {
                        yield return data1.Hetero.GetObjectExportID();
                    }
                }
            }
        }
    }
}
