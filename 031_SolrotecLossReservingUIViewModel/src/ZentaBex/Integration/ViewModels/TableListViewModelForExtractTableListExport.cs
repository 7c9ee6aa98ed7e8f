/*
 * View model for the list of tables picked for extract-table export. The UI list AllItems is kept
 * in step with the project's ExportExtractTable.Tokens: each add, remove, sort and move changes
 * both, so position i in one matches position i in the other. Items come in by drag-and-drop, from
 * an .axtbl XML file, or from a database list, and both DropTarget overloads filter them first.
 * The same token XML can be written to a file, or turned into JSON and stored through
 * ProjectController. File pickers, the database dialogs and error messages all go through Prism
 * interaction requests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using ZentaBex.DesktopIntegration.Dtos;
using Prirebex.Model;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels;
using Solrotec.LossReserving.UI.ViewModel.Export;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Belnevan.Client.Common;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Xml;
using Prism.Commands;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels
{
    /// <summary>
    /// NonShared creation gives each import its own instance, with its own list and sort state.
    /// </summary>
    [Export(typeof(TableListViewModelForExtractTableListExport))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class TableListViewModelForExtractTableListExport : TableListViewModel
    {
        /// <summary>
        /// Sort uses these two fields to flip direction when it is called again with the same
        /// property. MoveUp and MoveDown clear the property name, so the next sort starts ascending
        /// again.
        /// </summary>
        private string _lastSortedProperty;
        private ListSortDirection _lastSortDirection;
        /// <summary>
        /// Defaults to true. AllItems_CollectionChanged then keeps it equal to "list is empty".
        /// </summary>
        public static readonly DependencyProperty ShowUserGuideProperty =
            DependencyProperty.Register("ShowUserGuide", typeof(bool), typeof(TableListViewModelForExtractTableListExport), new UIPropertyMetadata(true));
        /// <summary>
        /// An exhibit passes IsExtractableTable through this set when its RPID modulo 100 is one of
        /// these values.
        /// </summary>
        private static int[] _allowedReports = { 3, 12, 21, 28, 56 };

        [ImportingConstructor]
        public TableListViewModelForExtractTableListExport(Lazy<ICompositeManager> lazyCompositeManager
            , [ImportMany]IEnumerable<Lazy<ISupportTokens>> tokenHandlers
            , [Import("MainWindow")]Window mainWindow
            , IDockingWindowFactory dockwinfactory
            , IEventAggregator eventAggregator, ProjectController controller)
            : base(lazyCompositeManager, tokenHandlers, mainWindow, dockwinfactory, eventAggregator)
        {
            // AllItems must exist before its CollectionChanged event is hooked and before
            // InitializeItems fills it. ProjectController must be set before InitializeItems reads
            // the project.
            this.AllItems = new ObservableCollection<ListItemVM>();
            this.ProjectController = controller;
            RemoveTablesCommand = new DelegateCommand<IList>(RemoveTables);
            SaveListCommand = new DelegateCommand(SaveList);
            LoadListCommand = new DelegateCommand(LoadList);
            SaveListToDbCommand = new DelegateCommand(SaveListToDb);
            LoadListFromDbCommand = new DelegateCommand(LoadListFromDb);
            // The handler is hooked to this first collection instance only. A collection assigned
            // later through the AllItems setter would not update ShowUserGuide.
            AllItems.CollectionChanged += AllItems_CollectionChanged;

            PickFile = new InteractionRequest<Confirmation>();
            OpenSaveListToDbWindowRequest = new InteractionRequest<Confirmation>();
            OpenLoadListFromDbWindowRequest = new InteractionRequest<Confirmation>();
            ErrorMessageRequest = new InteractionRequest<Notification>();

            // Rebuilds rows for tokens already stored on the project, without running them through
            // IsExtractableTable. Because the handler is already hooked, this also turns the guide
            // off when there are stored tokens.
            InitializeItems();
        }

        private void AllItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Runs on every add, remove, move and clear. So it also fires on each
            // Clear-then-refill that Sort and the load methods do.
            ShowUserGuide = AllItems.Count == 0;
        }

        #region Provided functionality

        /// <summary>
        /// The request goes out with PickFileOptions as Content. Afterwards the chosen path is read
        /// back from Content as a string, and that path becomes null if the view leaves anything
        /// else there.
        /// </summary>
        public InteractionRequest<Confirmation> PickFile { get; set; }

        public InteractionRequest<Confirmation> OpenSaveListToDbWindowRequest { get; set; }

        public InteractionRequest<Confirmation> OpenLoadListFromDbWindowRequest { get; set; }

        public InteractionRequest<Notification> ErrorMessageRequest { get; set; }

        public ICommand RemoveTablesCommand { get; private set; }

        public ICommand SaveListCommand { get; private set; }

        public ICommand LoadListCommand { get; private set; }
        public ICommand SaveListToDbCommand { get; private set; }

        public ICommand LoadListFromDbCommand { get; private set; }

        public ProjectController ProjectController { get; }

        private void InitializeItems()
        {
            // Every stored token gets a row, in stored order, which keeps both lists aligned from
            // the start.
            foreach (var item in this.ProjectController.GetProject().ExportExtractTable.Tokens)
            {
                AllItems.Add(CreateListItem(item, GetCurrentProject()));
            }
        }
        public bool ShowUserGuide
        {
            get { return (bool)GetValue(ShowUserGuideProperty); }
            set { SetValue(ShowUserGuideProperty, value); }
        }
        /// <summary>
        /// Development triangles, graph items and other reports always pass, and exhibits get their
        /// own test. ObjectType and ItemType are compared as ints, so the two enum types must agree
        /// numerically. An exhibit passes at once if some column formula starts with "Payout" and
        /// no formula starts with "MatrixTotal". Otherwise it is judged only by RPID % 100. For
        /// example, 1012 gives 12 and passes, while 1013 gives 13 and fails.
        /// </summary>
        private bool IsExtractableTable(ListItemVM item)
        {
            bool tokenAllowsExport = ((int)item.CatalogRef.ObjectType == (int)ItemType.DevelopmentTriangle
                                        || (int)item.CatalogRef.ObjectType == (int)ItemType.GraphItem
                                        || (int)item.CatalogRef.ObjectType == (int)ItemType.OtherReport);
            if ((int)item.CatalogRef.ObjectType == (int)ItemType.Exhibit)
            {
                var catalogItemReference = item.CatalogRef;
                // Only the first segment's report model is consulted. A null model or null Columns
                // skips the formula test and falls through to the RPID rule.
                var reportModel = this.ProjectController.ProjectVM.Segments[0]?.GetReportModel(catalogItemReference.RPID);
                if (reportModel?.Columns != null)
                {
                    if (reportModel.Columns.Any(c => c.Formula.Any(f => f.Internal.StartsWith("Payout"))))
                    {
                        if (!reportModel.Columns.Any(c => c.Formula.Any(f => f.Internal.StartsWith("MatrixTotal"))))
                        {
                            return true;
                        }
                    }
                }
                // Get the report type from the RPID
                int reportType = catalogItemReference.RPID % 100;
                // Check the report type
                tokenAllowsExport = _allowedReports.Contains(reportType);
            }
            return tokenAllowsExport;
        }

        /// <summary>
        /// Collects rows from three levels: the node itself if it is a collection, its child
        /// collections, and its grandchild collections. Anything deeper is not searched. A row is
        /// added only if it is exportable, its token's runtime type is exactly RPToken (subclasses
        /// are left out), and it passes IsExtractableTable. Duplicates are dropped in
        /// AddToExportables.
        /// </summary>
        public void DropTarget(NavNodeElement node)
        {
            List<ListItemVM> items = new List<ListItemVM>();
            var exportableProject = this.ProjectController.GetProject().ExportExtractTable;
            if (node.NodeType == NavNodeElement.ItemType.COLLECTION)
            {
                items.AddRange(GetCollectionItems(node, GetCurrentProject()));
            }
            node.Children.Where(n => n.NodeType == NavNodeElement.ItemType.COLLECTION).ToList()
                .ForEach(n => { items.AddRange(GetCollectionItems(n, GetCurrentProject())); });
            node.Children.SelectMany(n => n.Children).Where(n => n.NodeType == NavNodeElement.ItemType.COLLECTION).ToList()
                .ForEach(n => { items.AddRange(GetCollectionItems(n, GetCurrentProject())); });
            foreach (var itemVm in items.Where(n => n.IsExportable && n.Token.GetType() == typeof(RPToken) && IsExtractableTable(n)))
            {
                AddToExportables(exportableProject, itemVm.Token, itemVm);
            }
        }

        /// <summary>
        /// Single-token entry point, also used for every token read back by the load methods. It
        /// has no exact-type check, but IsExportable already needs the token to be an RPToken or a
        /// subclass of it.
        /// </summary>
        public void DropTarget(Token token)
        {
            var extractTable = this.ProjectController.GetProject().ExportExtractTable;
            var itemVm = CreateListItem(token, GetCurrentProject());
            if (itemVm.IsExportable && IsExtractableTable(itemVm))
            {
                AddToExportables(extractTable, token, itemVm);
            }
        }

        /// <summary>
        /// Duplicates are found with the token collection's Contains, so the token's equality rules
        /// decide what counts as the same table. Appending to both collections at the end keeps
        /// their positions aligned.
        /// </summary>
        private void AddToExportables(ExportExtractTable exportable, Token token, ListItemVM itemVm)
        {
            if (exportable.Tokens.Contains(token))
            {
                return;
            }

            AllItems.Add(itemVm);
            exportable.Tokens.Add(token);
        }

        /// <summary>
        /// The try/catch routes any failure to ErrorNotify. As an async void method, an escaped
        /// exception would not come back to the command that invoked it.
        /// </summary>
        private async void SaveList()
        {
            try
            {
                // Save mode, starting in the data folder, with the .axtbl filter and extension.
                var confirmation = new Confirmation() { Content = new PickFileOptions { StartingFolder = Utilities.DataDir, Filter = "Arius Extract Table List (*.axtbl)|*.axtbl", IsSaving = true, AddExtension = true, DefaultExtension = ".axtbl" } };
                this.PickFile.Raise(confirmation);
                if (!confirmation.Confirmed)
                {
                    return;
                }

                var filename = confirmation.Content as string;
                SaveList(filename);
            }
            catch (Exception ex)
            {
                // The user sees only this context text; ErrorNotify logs the exception details.
                this.ErrorNotify("Failed to Save Extract Table list to file.", ex);
            }
        }

        private async void LoadList()
        {
            try
            {
                // The same picker options as saving, but in open mode.
                var confirmation = new Confirmation() { Content = new PickFileOptions { StartingFolder = Utilities.DataDir, Filter = "Arius Extract Table List (*.axtbl)|*.axtbl", IsSaving = false, AddExtension = true, DefaultExtension = ".axtbl" } };
                this.PickFile.Raise(confirmation);
                if (!confirmation.Confirmed)
                {
                    return;
                }

                var fileName = confirmation.Content as string;
                LoadList(fileName);
            }
            catch (Exception ex)
            {
                this.ErrorNotify("Failed to Load Extract Table list from file.", ex);
            }
        }

        /// <summary>
        /// Writes a &lt;tokens&gt; root holding each row's token XML in current list order,
        /// replacing any existing file at that path.
        /// </summary>
        private void SaveList(string fileName)
        {
            XElement tokens = new XElement("tokens");
            foreach (var item in AllItems)
            {
                var token = item.Token;
                tokens.Add(token.ToXML());
            }

            tokens.Save(fileName, SaveOptions.OmitDuplicateNamespaces);
        }

        /// <summary>
        /// Both collections are cleared before the file is parsed. A file that fails to load
        /// therefore leaves the list empty. A root not named "tokens" adds nothing and raises no
        /// error. Tokens that FromXML cannot read, duplicates, and tokens that fail the DropTarget
        /// filters against the current project are skipped silently.
        /// </summary>
        private void LoadList(string fileName)
        {
            AllItems.Clear();
            this.ProjectController.GetProject().ExportExtractTable.Tokens.Clear();
            XElement xml = XDocument.Load(fileName).Root;
            if (xml == null)
            {
                throw new ArgumentException("Wrong file format");
            }

            if (xml.Name.LocalName == "tokens")
            {
                foreach (var node in xml.Elements())
                {
                    var item = Token.FromXML(node);
                    if (item != null)
                    {
                        this.DropTarget(item);
                    }
                }
            }
        }
        /// <summary>
        /// Reverses SerializeAllTokensToJson. Json.NET turns the JSON back into XML, which is
        /// parsed again as an XElement and then follows the same rules as LoadList, including
        /// clearing both lists first.
        /// </summary>
        private void LoadListFromString(string exportList)
        {
            AllItems.Clear();
            this.ProjectController.GetProject().ExportExtractTable.Tokens.Clear();
            XmlDocument xmlDocument = JsonConvert.DeserializeXmlNode(exportList);
            if (xmlDocument == null)
            {
                throw new ArgumentException("Wrong format");
            }
            XElement xml = XDocument.Parse(xmlDocument.OuterXml).Root;
            if (xml == null)
            {
                throw new ArgumentException("Wrong format");
            }

            if (xml.Name.LocalName == "tokens")
            {
                foreach (var node in xml.Elements())
                {
                    var item = Token.FromXML(node);
                    if (item != null)
                    {
                        this.DropTarget(item);
                    }
                }
            }
        }
        /// <summary>
        /// Integration is set up before the dialog opens. The current workspace is remembered and
        /// put back after a successful save because the dialog works with its own workspace choice.
        /// On cancel or on an exception, the line that puts it back is not reached.
        /// </summary>
        private async void SaveListToDb()
        {
            try
            {
                await this.ProjectController.InitializeZentaBexIntegration();

                var selectedWorkspace = this.ProjectController.SelectedWorkspace;

                var title = "Save Extract Table List";
                var saveExportListToDbViewModel = new SaveExportListToDbViewModel(ExportListType.ExtractTable, this.ProjectController);
                var confirmation = new Confirmation
                {
                    Content = saveExportListToDbViewModel,
                    Title = title,
                };
                this.OpenSaveListToDbWindowRequest.Raise(confirmation);
                if (!confirmation.Confirmed)
                {
                    return;
                }


                // Serialized before the branch, so both branches store identical data. An action
                // other than CreateNew or Overwrite saves nothing.
                string list = SerializeAllTokensToJson();
                if (saveExportListToDbViewModel.ExportListAction == ExportListAction.CreateNew)
                {
                    NewExportListDTO newExportListDTO = new NewExportListDTO
                    {
                        ListData = list,
                        ListName = saveExportListToDbViewModel.ExportListName,
                        ListType = Enum.GetName(typeof(ExportListType), ExportListType.ExtractTable),
                    };
                    // Targets the workspace picked in the dialog, not the one remembered above.
                    await this.ProjectController.CreateExportedList(saveExportListToDbViewModel.SelectedWorkspace.WorkspaceId,
                        newExportListDTO);
                }
                else if (saveExportListToDbViewModel.ExportListAction ==
                         ExportListAction.Overwrite)
                {
                    UpdateExportListDataDTO updateExportListDataDTO = new UpdateExportListDataDTO()
                    {
                        ListData = list,
                        ListName = saveExportListToDbViewModel.ExportListName,
                        ListType = Enum.GetName(typeof(ExportListType), ExportListType.ExtractTable),
                    };
                    await this.ProjectController.UpdateExportedListData(saveExportListToDbViewModel.SelectedWorkspace.WorkspaceId,
                        updateExportListDataDTO);
                }
                this.ProjectController.SelectedWorkspace = selectedWorkspace;

            }
            catch (Exception ex)
            {
                this.ErrorNotify("Failed to save Extract Table list to the database.", ex);
            }
        }
        /// <summary>
        /// Mirrors SaveListToDb: integration is set up first, the workspace is remembered, and it
        /// is put back only after a successful load.
        /// </summary>
        private async void LoadListFromDb()
        {
            try
            {
                await this.ProjectController.InitializeZentaBexIntegration();
                var selectedWorkspace = this.ProjectController.SelectedWorkspace;
                var title = "Load Extract Table List";
                var loadExportListFromDbViewModel = new LoadExportListFromDbViewModel(ExportListType.ExtractTable, this.ProjectController);

                var confirmation = new Confirmation
                {
                    Content = loadExportListFromDbViewModel,
                    Title = title,
                };
                this.OpenLoadListFromDbWindowRequest.Raise(confirmation);
                if (!confirmation.Confirmed)
                {
                    return;
                }

                // The chosen list's ListData is expected to be JSON in the form
                // SerializeAllTokensToJson writes.
                LoadListFromString(loadExportListFromDbViewModel.TheSelectedExportList.ListData);

                this.ProjectController.SelectedWorkspace = selectedWorkspace;

            }
            catch (Exception ex)
            {
                this.ErrorNotify("Failed to Load Extract Table list from the database.", ex);
            }
        }
        /// <summary>
        /// Builds the same &lt;tokens&gt; XML as the file save. That XML is copied into an
        /// XmlDocument through a reader, because Json.NET's SerializeXmlNode works on XmlNode
        /// rather than XElement. The result is a JSON object keyed by the root name "tokens".
        /// </summary>
        protected string SerializeAllTokensToJson()
        {
            XElement tokens = new XElement("tokens");
            foreach (var item in AllItems)
            {
                var token = item.Token;
                tokens.Add(token.ToXML());
            }
            #region serialize to tokens
            XmlDocument xmlDoc = new XmlDocument();
            using (var xmlReader = tokens.CreateReader())
            {
                xmlDoc.Load(xmlReader);
            }
            #endregion serialize to tokens
            return JsonConvert.SerializeXmlNode(xmlDoc);
        }

        /// <summary>
        /// Remove selected items, or all if selection is null
        /// </summary>
        /// <param name="selection"></param>
        private void RemoveTables(IList selection)
        {
            // RemoveTables(null) empties both lists. Otherwise only rows whose IsSelected is set
            // are removed, and each token goes from the project at the same time.
            var exportableProject = this.ProjectController.GetProject().ExportExtractTable;
            if (selection == null)
            {
                // Remove everything
                AllItems.Clear();
                exportableProject?.Tokens?.Clear();
            }
            else
            {
                // Go through the [AllItems] list in reverse order, removing items that
                // are selected.  We go in reverse order because we remove by ordinal
                // position.  If we reorder the items, the ordinal position for the
                // rest will change.
                for (int i = AllItems.Count - 1; i >= 0; i--)
                {
                    var item = AllItems[i];
                    if (!item.IsSelected) continue;
                    AllItems.RemoveAt(i);
                    // Remove drops the first token equal to this one.
                    exportableProject?.Tokens?.Remove(item.Token);
                }
            }
        }

        /// <summary>
        /// An empty ListCollectionView is built only to get WPF's comparer for one sort description
        /// on propertyName. Repeating the last property after an ascending sort gives descending;
        /// anything else gives ascending. For example, Sort("Name") three times goes ascending,
        /// descending, then ascending. The rows are sorted, both lists are rebuilt in that order,
        /// and the direction is returned. If no comparer is available it returns null, but the
        /// remembered property and direction are still updated.
        /// </summary>
        public ListSortDirection? Sort(string propertyName)
        {
            var view = new ListCollectionView(new ObservableCollection<ListItemVM>());
            view.SortDescriptions.Clear();

            var direction = ListSortDirection.Ascending;
            if (_lastSortedProperty == propertyName && _lastSortDirection == ListSortDirection.Ascending)
            {
                direction = ListSortDirection.Descending;
            }

            _lastSortDirection = direction;
            _lastSortedProperty = propertyName;

            view.SortDescriptions.Add(new SortDescription(propertyName, direction));

            view.Refresh();
            var comparer = view.Comparer;
            if (comparer != null)
            {
                var toSort = AllItems.ToList();

                toSort.Sort(comparer.Compare);

                // Clearing and re-adding raises a reset, then one add per row. So the
                // ShowUserGuide handler sees the list as briefly empty.
                AllItems.Clear();

                toSort.ForEach(AllItems.Add);

                //Re-order underlying Exportables List to match
                var exportable = this.ProjectController.GetProject().ExportExtractTable;
                if (exportable?.Tokens != null)
                {
                    exportable.Tokens.Clear();
                    foreach (var item in toSort)
                    {
                        exportable.Tokens.Add(item.Token);
                    }
                }
                return _lastSortDirection;
            }

            return null;
        }

        /// <summary>
        /// Removes the [ListItemVM] objects that were supplied from the UI, and deletes
        /// their corresponding token from the [ExportExtractTable.Tokens] list.
        /// </summary>
        /// <param name="items">The items to delete</param>
        public void DeleteItems(IEnumerable items)
        {
            var exportableProject = this.ProjectController.GetProject().ExportExtractTable;
            var selectedItems = items.Cast<ListItemVM>().ToList();
            foreach (var item in selectedItems)
            {
                AllItems.Remove(item);
                exportableProject.Tokens.Remove(item.Token);
            }
        }

        /// <summary>
        /// Keeps the base row and sets IsExportable: true only for an RPToken whose Id XEngine does
        /// not report as a graph ID.
        /// </summary>
        protected override ListItemVM CreateListItem(Token token, Project project)
        {
            var listItem = base.CreateListItem(token, project);
            listItem.IsExportable = GetIsExportable(token);
            return listItem;
        }

        private bool GetIsExportable(int rpid)
        {
            return !XEngine.IsIDForGraph(rpid);
        }

        private bool GetIsExportable(Token token)
        {
            var rpToken = token as RPToken;
            return rpToken != null && GetIsExportable(rpToken.Id);
        }

        /// <summary>
        /// Registered as IEnumerable&lt;ListItemVM&gt;, but the property below casts the value to
        /// ObservableCollection. Any value stored here must therefore be an ObservableCollection.
        /// </summary>
        public static readonly DependencyProperty AllItemsProperty =
            DependencyProperty.Register("AllItems", typeof(IEnumerable<ListItemVM>), typeof(TableListViewModelForExtractTableListExport), new PropertyMetadata(null));

        public ObservableCollection<ListItemVM> AllItems
        {
            get { return (ObservableCollection<ListItemVM>)GetValue(AllItemsProperty); }
            set { SetValue(AllItemsProperty, value); }
        }

        /// <summary>
        /// Index 0 or below comes back unchanged. Otherwise the row is deselected, moved up one
        /// place in both lists, and the sort memory is cleared. For example, index 3 swaps rows 3
        /// and 2 and returns 2.
        /// </summary>
        public int MoveUp(int selectedIndex)
        {
            if (selectedIndex <= 0)
                return selectedIndex;
            AllItems[selectedIndex].IsSelected = false;
            AllItems.Move(selectedIndex, selectedIndex - 1);
            UpdateTokens(selectedIndex, selectedIndex - 1);
            _lastSortedProperty = null;
            return selectedIndex - 1;
        }

        public int MoveDown(int selectedIndex)
        {
            // The last row, or any index past it, comes back unchanged.
            if (selectedIndex >= AllItems.Count - 1)
                return selectedIndex;
            AllItems[selectedIndex].IsSelected = false;
            AllItems.Move(selectedIndex, selectedIndex + 1);
            UpdateTokens(selectedIndex, selectedIndex + 1);
            _lastSortedProperty = null;
            return selectedIndex + 1;
        }

        /// <summary>
        /// Copies the tokens now at positions i1 and i2 in AllItems into the same positions in
        /// Tokens, which swaps them there. This relies on the two lists being aligned before the
        /// move. Bounds are checked against Tokens only.
        /// </summary>
        private void UpdateTokens(int i1, int i2)
        {
            var exportInfo = this.ProjectController.GetProject().ExportExtractTable;
            if (exportInfo?.Tokens == null)
                return;
            if (i1 < exportInfo.Tokens.Count)
                exportInfo.Tokens[i1] = AllItems[i1].Token;
            if (i2 < exportInfo.Tokens.Count)
                exportInfo.Tokens[i2] = AllItems[i2].Token;
        }

        /// <summary>
        /// The log gets the context together with the full exception text. The dialog shows the
        /// context only.
        /// </summary>
        private async void ErrorNotify(string context, Exception ex)
        {
            ErrorHandler.Log(string.Format("{0}: {1}", context, ex), nameof(ErrorNotify));
            this.ErrorMessageRequest.Raise(new Notification() { Title = "Error", Content = context });
        }

        #endregion

    }
}
