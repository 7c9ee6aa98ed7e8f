/*
 * Lets the user browse the open project's table library and compilations, and create, edit, copy,
 * delete or convert user-defined table and method definitions through modal dialogs. The
 * constructor wires every command. On Loaded, SetupNavigation puts the list view into a Prism
 * region and builds the navigation groups on the dispatcher. Selection in the list view flows into
 * IsSelected, which the UDO handlers read before acting. After a dialog commits, SelectTreeItem
 * refreshes the navigation tree, publishes the definition manager as a navigation source, switches
 * to the matching group and reselects the new or edited item. Project services come from the
 * service locator on each access, and closing only hides the window until CleanUp sets Replace.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Prirebex.ViewModel;
using Solrotec.LossReserving.Services;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.Controls.Navigation;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Compilation;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.Templates;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.ReservePro.Navigation.View;
using Solrotec.ReservePro.Service.Domain;
using Solrotec.ReservePro.Services;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Events;
using Belnevan.Client.Common.Interfaces;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using DelegateCommand = global::Prism.Commands.DelegateCommand;
using IEventAggregator = Prism.Events.IEventAggregator;
using IRegionManager = Prism.Regions.IRegionManager;
using MessageBox = System.Windows.MessageBox;
using MessageBoxResult = System.Windows.MessageBoxResult;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for TableLibraryWindow.xaml
    /// </summary>
    [System.ComponentModel.Composition.Export(typeof(TableLibraryWindow))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class TableLibraryWindow : Window, ICloseableWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Import and export work on a whole definition library file; the path comes back from the
        /// PickFile request, and the work runs off the UI thread behind a spinner.
        /// </summary>
        public ICommand ImportTablesCommand {get; private set;}
        public ICommand ExportTablesCommand {get; private set;}
        /// <summary>
        /// Raised with a Confirmation whose Content is a PickFileOptions; once Raise returns, the
        /// callers read Confirmed and then treat Content as the chosen path string.
        /// </summary>
        public InteractionRequest<Confirmation> PickFile {get; private set;}
        /// <summary>
        /// Raised by ConfirmTemplateDiscrepancies with either a plain Notification (import stopped)
        /// or a Confirmation (user may proceed), carrying a TemplateImportPreviewVm as content.
        /// </summary>
        public InteractionRequest<Notification> ConfirmTemplatePreviewRequest {get; private set;}
        public InteractionRequest<Notification> TemplateExceptionNotification {get; private set;}
        /// <summary>
        /// Generic error channel: import, export and dependency export raise it with the exception
        /// or a message when their work fails.
        /// </summary>
        public InteractionRequest<Notification> ReportErrorRequest {get; private set;}
        /// <summary>
        /// Raised only after an import has been merged and the project notified.
        /// </summary>
        public InteractionRequest<Notification> UdoLibraryLoadedConfirmationRequest { get; private set; }
        public ICommand ExportDependenciesCommand { get; private set; }
       
        /// <summary>
        /// Same folder that the import and export pickers open in.
        /// </summary>
        public string TemplatesFolder
        {
            get { return ProjectSettings.DefaultTemplateFolder; }
        }
        /// <summary>
        /// Looked up through ProjectViewModel on every access, so it follows whichever project is
        /// currently open; null when no controller or project view model is available.
        /// </summary>
        private IObjectDefinitionManager DefinitionManager
        {

            get { return ProjectViewModel?.ObjectDefinitionManager; }
        }
        public ICommand NewObjectCommand { get; private set; }

        public ICommand NewCompilationCommand {get; private set;}

        public ICommand EditCompilationCommand {get; private set;}

        public ICommand RunCompilationCommand {get; private set;}

        public ICommand DeleteCompilationCommand {get; private set;}

        public ICommand ReorderCompilationsCommand {get; private set;}

        public ICommand RunAllCompilationsCommand {get; private set;}

        public ICommand ShowCompilationOptionsCommand {get; private set;}
        
        public ICommand SearchCommand {get; private set;}
        public ICommand ClearSearchCommand {get; private set;}
        /// <summary>
        /// These three are resolved through the service locator on each read rather than cached.
        /// Only ProjectViewModel guards against a missing controller; the other two return whatever
        /// GetInstance gives.
        /// </summary>
        private ReservePro.Service.INavigationService NavigationService { get { return CommonServiceLocator.ServiceLocator.Current.GetInstance<ReservePro.Service.INavigationService>(); } }
        private ProjectController ProjectController { get { return CommonServiceLocator.ServiceLocator.Current.GetInstance<ProjectController>(); } }
        private ProjectViewModel ProjectViewModel { get { return CommonServiceLocator.ServiceLocator.Current.GetInstance<ProjectController>()?.ProjectVM; } }

        private string _searchString;
        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged; Search reads it
        /// as the filter text.
        /// </summary>
        public string SearchString
        {
            get { return _searchString; }
            set
            {
                _searchString = value;
                OnPropertyChanged("SearchString");
            }
        }

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no subscriber.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (sender, ex) => { };
        /// <summary>
        /// Lower bound that the NameWidth setter clamps to.
        /// </summary>
        private const double _MIN_NAME_WIDTH = 100;
        public TableLibraryWindow()
        {
            // The region manager is attached to the window before InitializeComponent, so regions
            // declared in the XAML resolve to this window's own manager; SetupNavigation later
            // looks its region up here.
            global::Prism.Regions.RegionManager.SetRegionManager(this, _regionManager = new global::Prism.Regions.RegionManager());
            // Created before InitializeComponent so bindings to NavNodeItems find a collection; it
            // is filled later by InitNavigationTree.
            NavNodeItems = new ObservableCollection<object>();
            InitializeComponent();
            // The list view exists from construction but joins the region only in SetupNavigation,
            // when the window has loaded.
            listView = new TableLibraryListView();
            // A failed license lookup is swallowed and leaves _licenseService null, which
            // InitNavigationTree treats as every feature being licensed.
            try
            {
                _licenseService = CommonServiceLocator.ServiceLocator.Current.GetInstance<ILicenseService>();
            }
            catch
            {
            }
            // The XAML binds to this window's own commands and properties.
            DataContext = this;

            NewObjectCommand = new global::Prism.Commands.DelegateCommand<object>(CreateNewUserDataObject);
            NewCompilationCommand = new DelegateCommand(CreateNewCompilation);
            // Edit, run and delete act on the compilation selected in CompilationListBox.
            EditCompilationCommand = new global::Prism.Commands.DelegateCommand<CompilationModel>(EditCompilation, c => c != null);
            // The async lambda becomes an async void execute handler, so the command returns
            // before the compilation run finishes.
            RunCompilationCommand = new global::Prism.Commands.DelegateCommand<CompilationModel>(async _ => await RunCompilation(_), c => c != null);
            DeleteCompilationCommand = new global::Prism.Commands.DelegateCommand<CompilationModel>(DeleteCompilation, c => c != null);
            // Reorder and run-all take the command parameter but do not use it; they always act on
            // the project's whole compilation collection.
            ReorderCompilationsCommand = new global::Prism.Commands.DelegateCommand<object>(ReorderCompilations);
            RunAllCompilationsCommand = new global::Prism.Commands.DelegateCommand<object>(async _ => await RunAllCompilations(_));
            ShowCompilationOptionsCommand = new DelegateCommand(ShowCompilationOptions);

            // All four can-execute functions return true, so these buttons stay enabled whatever
            // is selected; each handler checks IsSelected itself and shows a message when the
            // selection does not qualify.
            _editUserDefinedObjectCommand = new DelegateCommand( EditUserDefinedObject, CanEditUserDefinedObject );
            _deleteUserDefinedObjectCommand = new DelegateCommand( DeleteUserDefinedObject, CanDeleteUserDefinedObject );
            _replicateUserDefinedObjectCommand = new DelegateCommand(ReplicateUserDefinedObject, CanReplicateUserDefinedObject );
            _convertColumnUdoToFormulaDrivenAssumptionUdoCommand = new DelegateCommand( ConvertToFormulaDrivenAssumptionUdo, CanBeConvertedToFormulaDrivenAssumptionUdo );

            ImportTablesCommand = new DelegateCommand(ImportTables);
            ExportTablesCommand = new DelegateCommand(ExportTables);
            PickFile = new InteractionRequest<Confirmation>();
            ConfirmTemplatePreviewRequest = new InteractionRequest<Notification>();
            TemplateExceptionNotification = new InteractionRequest<Notification>();
            ReportErrorRequest = new InteractionRequest<Notification>();
            UdoLibraryLoadedConfirmationRequest = new InteractionRequest<Notification>();

            // The event is fetched once and kept in navigationSourceChangedEvent for
            // FireNavigationSourceChangedEvent.
            var eventAggregator = CommonServiceLocator.ServiceLocator.Current.GetInstance<IEventAggregator>();
            navigationSourceChangedEvent = eventAggregator.GetEvent<NavigationSourceChangedEvent>();
            ExportDependenciesCommand = new DelegateCommand( ExportDependencies);
            // Both search commands can always execute; an empty or null SearchString is passed on
            // to the groups unchanged.
            SearchCommand = new DelegateCommand(Search, CanSearch);
            ClearSearchCommand = new DelegateCommand(ClearSearch, CanClearSearch);
        }

        /// <summary>
        /// When true, InitNavigationTree builds only the Aggregation Results group; otherwise it
        /// builds Data plus the licensed deterministic and stochastic groups.
        /// </summary>
        public bool IsCompilationWindow { get; protected set; }

        /// <summary>
        /// The open project's compilations, listed in the Compilation Library.
        /// </summary>
        public CompilationCollection Compilations => ProjectViewModel?.Compilations;

        /// <summary>
        /// The dialog edits a fresh view model; changes reach the project only when the dialog
        /// returns true, and a cancel discards the view model.
        /// </summary>
        private void CreateNewCompilation()
        {
            var dialog = new Views.Dialogs.CreateEditCompilationDialog();
            var vm = new CompilationCreateEditVM(ProjectViewModel);
            dialog.DataContext = vm;
            if (dialog.ShowDialog() == true)
            {
                vm.CommitChanges();
            }
        }

        private void EditCompilation(CompilationModel compilation)
        {
            var dialog = new Views.Dialogs.CreateEditCompilationDialog();
            var vm = new CompilationCreateEditVM(ProjectViewModel, compilation);
            dialog.DataContext = vm;
            // As with creation, CommitChanges runs only on OK.
            if (dialog.ShowDialog() == true)
            {
                vm.CommitChanges();
                // The list shows the compilation's name, which raises no change.
                System.Windows.Data.CollectionViewSource.GetDefaultView(ProjectViewModel.Compilations).Refresh();
            }
        }

        /// <summary>
        /// Awaits the compilation's own run against the current project view model; no result is
        /// inspected here.
        /// </summary>
        private async System.Threading.Tasks.Task RunCompilation(CompilationModel compilation)
        {
            await compilation.Run(ProjectViewModel);
        }

        /// <summary>
        /// No confirmation is asked before deleting. Failure comes back as an out message: null or
        /// empty means success, anything else is shown in an error box.
        /// </summary>
        private void DeleteCompilation(CompilationModel compilation)
        {
            string error;
            compilation.Delete(out error);
            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void ReorderCompilations(object parameter)
        {
            var dialog = new Views.Dialogs.ReorderCompilationsDialog();
            // The dialog is given the live collection, but the new order is applied through
            // Reorder only when it returns true.
            var compilations = ProjectViewModel.Compilations;
            dialog.Compilations = compilations;
            if (dialog.ShowDialog() == true)
            {
                compilations.Reorder(dialog.GetCompilationsWithNewOrder());
            }
        }

        /// <summary>
        /// Runs every compilation in the collection through its RunAll, awaited as one task.
        /// </summary>
        private async System.Threading.Tasks.Task RunAllCompilations(object parameter)
        {
            await ProjectViewModel.Compilations.RunAll(ProjectViewModel);
        }

        private void ShowCompilationOptions()
        {
            // The options view model reads from and validates against the project's compilation
            // collection.
            var vm = new CompilationOptionsVM(ProjectViewModel.Compilations);
            
            var dialog = new Views.Dialogs.CompilationOptionsDialog {DataContext = vm};
            if (dialog.ShowDialog() == true)
            {
                // OK is enabled only while the text is valid (a whole number from 0 to 255). The
                // value is stored only when the dialog returns true.
                this.ProjectViewModel.Compilations.NumExtrapolationPeriods = int.Parse(vm.NumExtrapolationPeriods);
            }
        }

        /// <summary>
        /// Filled by MEF only when the window is composed by the container; the import and export
        /// methods use it for their spinners and wait dialog.
        /// </summary>
        [Import] private IDialogService DialogService { get; set; }

        // Keep this specific widths so we can manipulate multiple widths at the same time if needed
        private double _nameWidth = _MIN_NAME_WIDTH;
        /// <summary>
        /// Clamped on set: assigning 60 stores 100, assigning 150 stores 150. No change
        /// notification is raised.
        /// </summary>
        public double NameWidth
        {
            get { return _nameWidth; }
            set  { _nameWidth = value < _MIN_NAME_WIDTH ? _MIN_NAME_WIDTH : value; }
        }
        private object _isSelected;
        /// <summary>
        /// Picker filter for the import and export dialogs: the definition library extension first,
        /// then all files.
        /// </summary>
        private const string LibraryFileFilter = "Arius UDO Definition Libraries|*.udodef|All Files|*.*";
        private readonly NavigationSourceChangedEvent navigationSourceChangedEvent;

        /// <summary>
        /// Holds the list view item itself, not a flag. Setting it raises change for the two
        /// derived Has... properties as well, so bindings to them reevaluate on every selection
        /// change.
        /// </summary>
        public object IsSelected
        {
            get { 
            return _isSelected; }
            set {                 
                _isSelected = value;
                OnPropertyChanged( "IsSelected" );
                OnPropertyChanged("HasUserDefinedObjectSelected");
                OnPropertyChanged("HasObjectSelected");
            }
        }

        /// <summary>
        /// True when the selection is a list item whose RPID the engine reports as user defined, or
        /// when the global switch allowing system-table edits is on.
        /// </summary>
        public bool HasUserDefinedObjectSelected
        {
            get 
            {
                return IsSelected != null  ? IsUserDefinedObject() : false;
            }
        }
        /// <summary>
        /// Follows the selected item's CanBeReplicated flag; false when nothing or a non-list item
        /// is selected.
        /// </summary>
        public bool HasObjectSelected
        {
            get 
            {

                var item = IsSelected as RPListItemVM;
                return item != null ? item.CanBeReplicated : false;
            }
        }

        /// <summary>
        /// With exactly one added item it becomes IsSelected; with several added at once IsSelected
        /// keeps its previous value; when nothing is added (only removals) the selection is
        /// cleared.
        /// </summary>
        private void SecondaryNavigationControl_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            if( e.AddedItems.Count > 0 )
            {
                if( e.AddedItems.Count == 1 )
                    IsSelected = e.AddedItems[0];
            }
            else
                IsSelected = null;
        }

        /// <summary>
        /// Navigation groups in the order InitNavigationTree added them; Search and ClearSearch
        /// walk this list.
        /// </summary>
        public ObservableCollection<object> NavNodeItems { get; private set; }
        
        /// <summary>
        /// Holds the active navigation group; every change runs OnSelectedNavNodeChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedNavNodeProperty
            = DependencyProperty.Register("SelectedNavNode", typeof(object), typeof(TableLibraryWindow),
                                         new PropertyMetadata(null, OnSelectedNavNodeChanged));

        private static void OnSelectedNavNodeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TableLibraryWindow)d).OnSelectedNavNodeChanged(e);
        }

        /// <summary>
        /// Only NavigationObjects groups are handled; other group views are ignored. A group with
        /// no tree selection gets its first item, otherwise its current item (expected to be a
        /// NavigationTree) is selected again by its path.
        /// </summary>
        private void OnSelectedNavNodeChanged(DependencyPropertyChangedEventArgs e)
        {
            var nav = e.NewValue as NavigationObjects;
            if (nav != null)
            {
                if (nav.SelectedTreeItem == null)
                {
                    nav.SelectFirstTreeItem();
                }
                else
                {
                    nav.SelectTreeItem(((NavigationTree)nav.SelectedTreeItem).Path);
                }
            }
        }

        /// <summary>
        /// Set by InitNavigationTree for the initial group and by SelectUserDefinedTreeItem when
        /// switching groups; Search reads it to restore the tree selection.
        /// </summary>
        public object SelectedNavNode
        {
            get { return GetValue(SelectedNavNodeProperty); }
            set { SetValue(SelectedNavNodeProperty, value); }
        }

        /// <summary>
        /// Creates and positions the navigation UI.
        /// </summary>
        private void SetupNavigation()
        {
            // The region name must match the one declared in the window's XAML. The list view's
            // SelectionChanged is what feeds IsSelected.
            var region = _regionManager.Regions["TableWindowSecondaryNavigationListViewRegion"];
            region.Context = "ListView";
            region.Add(listView);
            listView.SelectionChanged += SecondaryNavigationControl_SelectionChanged;

            // Called without await: SetupNavigation returns at the first dispatcher hop, and the
            // remaining groups are added on later background passes.
            InitNavigationTree();

        }

        /// <summary>
        /// Builds the groups with ViewBuilder, then adds them one by one on the dispatcher. The
        /// first group (Data, or Aggregation Results in a compilation window) is marked selected,
        /// and after it is added its first tree item is selected.
        /// </summary>
        private async Task InitNavigationTree()
        {
            ViewBuilder builder = new ViewBuilder();


            DependencyObject datanode = null;
            if (!IsCompilationWindow)
            {
                // Data is always present in a non-compilation window, so it is the node
                // preselected there.
                var item = builder.Add<NavigationObjects>("Data", "Data");
                item.IsSelected = true;
                DependencyObject result = item;
                datanode = result;
                // Setting SelectedNavNode here, before the node is in NavNodeItems, already
                // triggers OnSelectedNavNodeChanged and its first-item selection.
                SelectedNavNode = result;

                // Each licensed block is added when no license service was found or the feature is
                // licensed. With only Stochastic licensed, the groups are Data, Models and ODP
                // Bootstrap Aggregation.
                if (_licenseService == null || _licenseService.IsLicensed("Deterministic"))
                {
                    builder.Add<NavigationObjects>("Exhibits", "Exhibits");
                    builder.Add<NavigationObjects>("Methods", "Methods");
                    builder.Add<NavigationObjects>("Reports", "Reports");
                }

                if (_licenseService == null || _licenseService.IsLicensed("Stochastic"))
                {
                    builder.Add<StochasticItemsView>("Models", "Models");
                    builder.Add<StochasticItemsView>("Aggregation", "ODP Bootstrap Aggregation");
                }
            }
            else
            {
                // Without a Stochastic license the compilation window gets no group at all,
                // datanode stays null and nothing is preselected.
                if (_licenseService == null || _licenseService.IsLicensed("Stochastic"))
                {
                    var agg = builder.Add<StochasticItemsView>("Aggregation Results", "Aggregation Results");
                    agg.IsSelected = true;
                    DependencyObject result = agg;
                    datanode = result;
                    SelectedNavNode = result;
                }
            }

            object[] items = builder.GetItems();

            // Each add is posted at Background priority and awaited, so higher-priority layout and
            // rendering can run between groups. The selection step for the data node is queued
            // after its add, at the same priority, so the node has had a chance to build its tree
            // before SelectFirstItem searches it.
            foreach (object item in items)
            {
                await this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background,
                    new Action(
                        () => { NavNodeItems.Add(item); }));
                if (item == datanode)
                {
                    await this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                    {
                        SelectFirstItem(datanode);
                    }));
                }
            }
        }

        private void SelectFirstItem(DependencyObject no)
        {
            // Looks for a TreeViewAdv among the node's visual descendants; if none is found or it
            // has no items, nothing is selected.
            var tvAdv = MyVisualTreeHelper.FindDescendant<Syncfusion.Windows.Tools.Controls.TreeViewAdv>(no);
            if (tvAdv != null && tvAdv.Items.Count>0)
            {
                tvAdv.SelectedTreeItem = tvAdv.Items[0];
            }
        }

        /// <summary>
        /// Creates navigation views through the service locator, gives each its names, and keeps
        /// them in the order of the Add calls.
        /// </summary>
        class ViewBuilder
        { 
            readonly List<object> _list = new List<object>();

            /// <summary>
            /// viewName falls back to name when empty. Add("Aggregation", "ODP Bootstrap
            /// Aggregation") passes both strings to an IDependOnViewName, and gives a
            /// NavigationObjects the NodeName "Aggregation".
            /// </summary>
            public T Add<T>(string name, string viewName = null, Action<T> action = null)
            {
                if (string.IsNullOrEmpty(viewName))
                {
                    viewName = name;
                }

                // Each call resolves a new or shared instance as the container decides; the item
                // is named, passed to the optional action, and then recorded.
                var item = CommonServiceLocator.ServiceLocator.Current.GetInstance<T>();
                item.DoIf((IDependOnViewName a) =>
                {
                    a.SetName(name, viewName);
                });
                item.DoIf((NavigationObjects a) =>
                    {
                        a.NodeName = name;
                    });
                    
                if (action != null)
                    action.Invoke(item);

                _list.Add(item);
                return item;
            }

            /// <summary>
            /// Returns a copy, so later Add calls do not change an array already handed out.
            /// </summary>
            public object[] GetItems()
            {
                return _list.ToArray();
            }
        }

        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
            SetupNavigation();
            // After the list view is in place, the current definition manager is published as a
            // navigation source so listeners rebuild their content.
            NotifyNavigationChanged();
        }

        private void Window_Unloaded( object sender, RoutedEventArgs e )
        {
            // Do nothing
        }

        /// <summary>
        /// The search is cleared on every close attempt. Unless Replace is set, the close is
        /// cancelled and the window is only hidden and restored to Normal state, so this instance
        /// can be shown again; CleanUp sets Replace so the next close really closes.
        /// </summary>
        private void Window_Closing( object sender, CancelEventArgs e )
        {
            this.ClearSearch();
            if( Replace == false )
            {
                this.Visibility = Visibility.Collapsed;    // hiding only
                WindowState = WindowState.Normal;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Null means every feature counts as licensed in InitNavigationTree.
        /// </summary>
        private        ILicenseService _licenseService;

        #region "ListView Navigation"
        private readonly   IRegionManager _regionManager;
        private        TableLibraryListView                  listView;
        #endregion

        #region Search Methods

        private bool CanSearch()
        {
           return true;
        }
        private bool CanClearSearch()
        {
            return true;
        }
        /// <summary>
        /// Remembers the active group and its tree node before filtering, applies SearchString to
        /// each NavigationObjects group (other group types are skipped), announces the collection
        /// change, then reselects the remembered node by path.
        /// </summary>
        private void Search()
        {
            var selectedGroup = SelectedNavNode as NavigationObjects;
            var node = selectedGroup?.SelectedTreeItem as NavigationTree;

            foreach (object nodeItem in NavNodeItems)
            {
                var item = nodeItem as NavigationObjects;
                item?.SetFilter(SearchString);
            }
            OnPropertyChanged("NavNodeItems");

            // Reselection only happens when a NavigationObjects group was active and its selected
            // tree item was a NavigationTree.
            if (selectedGroup != null && node != null)
            {
                selectedGroup.SelectTreeItem(node.Path);
            }
        }
        /// <summary>
        /// Mirrors Search, but first sets SearchString to null (raising its change) and removes
        /// each group's filter instead of setting one.
        /// </summary>
        private void ClearSearch()
        {
            var selectedGroup = SelectedNavNode as NavigationObjects;
            var node = selectedGroup?.SelectedTreeItem as NavigationTree;

            SearchString = null;

            foreach (object nodeItem in NavNodeItems)
            {
                var item = nodeItem as NavigationObjects;
                item?.ClearFilter();
            }
            OnPropertyChanged("NavNodeItems");

            if (selectedGroup != null && node != null)
            {
                selectedGroup.SelectTreeItem(node.Path);
            }
        }

        #endregion
        #region Selection Helper Methods
        /// <summary>
        /// Any selection that is not a list item is never user defined.
        /// </summary>
        private bool IsUserDefinedObject()
        {
            var item = IsSelected as RPListItemVM;
            if( item == null )
                return false;

            if( XEngine.IsUserDefined( item.RPID ) || Solrotec.LossReserving.UI.Common.Global.AllowEditSystemTables )
                return true;

            return false;
        }

        /// <summary>
        /// Maps the object type to a group bar position: Data 0, Exhibits 1, Methods 2, Reports 3.
        /// These positions assume the deterministic groups exist in the order InitNavigationTree
        /// adds them. Types not listed leave item null.
        /// </summary>
        private void SelectUserDefinedTreeItem(DataObjectType objectType)
        {
            NavigationObjects item = null;
            switch (objectType)
            {
                case DataObjectType.ArrayDescription:
                case DataObjectType.Formula:
                case DataObjectType.Triangle:
                case DataObjectType.Projection:
                    // Inputs (the editor's Triangle or Projection, ArrayDescription, Formula) live
                    // in the Data group. Any other type leaves item null.
                    item = Navigator.myGroupBar.Items[0] as NavigationObjects;     //Data
                    break;
                case DataObjectType.Exhibit:
                    item = Navigator.myGroupBar.Items[1] as NavigationObjects;     //Exhibits
                    break;
                case DataObjectType.Method:
                    item = Navigator.myGroupBar.Items[2] as NavigationObjects;     //Methods
                    break;
                case DataObjectType.ReportMethod:
                case DataObjectType.Report:
                    item = Navigator.myGroupBar.Items[3] as NavigationObjects;     //Reports
                    break;
            }

            // The header is switched only when the target differs from the current one: the old
            // header is deselected, the bar collapsed and the target made both the bar's header
            // and SelectedNavNode.
            var selectedHeader = Navigator.myGroupBar.SelectedHeader as TableNavigationControl;
            if (item != selectedHeader)
            {
                if (selectedHeader != null)
                {
                    selectedHeader.IsSelected = false;
                }

                Navigator.myGroupBar.IsCollapsed = true;
                Navigator.myGroupBar.SelectedHeader = item;
                SelectedNavNode = item;

                if (item != null)
                    item.IsSelected = true;
            }

            // With no target group there is nothing to select, even after the header was cleared
            // above.
            if (item == null)
                return;

            // The last tree item is chosen within the target group.
            item.SelectLastTreeItem();
        }

        /// <summary>
        /// The project's navigation tree is refreshed and republished first, so the new or edited
        /// object exists in the tree and list before its group and list row are selected.
        /// </summary>
        private void SelectTreeItem(int id, string name, string shortName, DataObjectType objectType)
        {
            NavigationService.RefreshNavigationTree(ProjectViewModel);
            NotifyNavigationChanged();

            SelectUserDefinedTreeItem(objectType);
            SelectListViewItem(listView, id, name, shortName, objectType);
        }

        private void SelectListViewItem(System.Windows.Controls.ListView view, int id, string name, string shortName, DataObjectType objectType)
        {
            // Queued at Background priority so it runs after the refresh has repopulated the list
            // view.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                view.Focus();
                // Cleared first, so when no row matches the list ends with nothing selected.
                view.SelectedItem = null;
                foreach (object item in view.Items)
                {
                    var rpItem = item as RPListItemVM;
                    if (rpItem != null)
                    {
                        // Rows match on ShortID, on the displayed name and on type. The displayed
                        // name is the short name when one is given, else the full name: a null
                        // shortName with name "Paid" compares rows against "Paid".
                        string sname = string.IsNullOrEmpty(shortName) ? name : shortName;
                        if (rpItem.ShortID == id && rpItem.Name == sname && rpItem.DataObjectType == objectType)
                        {
                            view.SelectedItem = rpItem;
                            break;
                        }
                    }
                }
            }));
        }
        #endregion
        #region Edit Methods

        /// <summary>
        /// Gets the command to be performed when editing the selected UDO.
        /// </summary>
        readonly   ICommand _editUserDefinedObjectCommand;
        public ICommand EditUserDefinedObjectCommand
        {
            get { return _editUserDefinedObjectCommand; }
        }

        /// <summary>
        /// Determines whether this instance [can edit user defined object].
        /// </summary>
        /// <returns></returns>
        private bool CanEditUserDefinedObject()
        {
            // Anythng  can be edited because determinitic and stochnastic Exhibit,Array are combined into a single group
            return true;
        }

        /// <summary>
        /// Edits the user defined object.
        /// </summary>
        private void EditUserDefinedObject()
        {
            // Focus moves to the list before the selection is read.
            if (listView != null)
            {
                listView.Focus();
            }

            var item = IsSelected as RPListItemVM;
            if (item == null || HasUserDefinedObjectSelected == false)
            {
                MessageBox.Show("Only user defined object tables can be edited.", "Arius");
                return;
            }

            bool? result = OpenEditor( item.RPID, item.DataObjectType );
            if( result == true )
            {
                // Reapplies the current filter after a committed edit, which also reselects the
                // remembered tree node.
                Search();
            }
        }

        /// <summary>
        /// Returns null when no definition manager is available, false when the editor cannot load
        /// the object, and otherwise the dialog's result. Methods, report methods and reports go to
        /// the method editor. Any mode other than Edit opens the compact copy dialog instead of the
        /// full editor.
        /// </summary>
        public bool? OpenEditor(int id, DataObjectType objType,
                        Belnevan.Client.Common.UdoEditMode editMode= Belnevan.Client.Common.UdoEditMode.Edit)
        {
            if (DefinitionManager == null)
            {
                Belnevan.Client.Common.MessageBox.Show("Segment is not selected", "");
                return null;
            }

            // A user report's list entry carries the catalogue's Report type.
            if (objType == DataObjectType.Method || objType == DataObjectType.ReportMethod || objType == DataObjectType.Report)
            {
                return OpenMethodEditor(id, objType, editMode);
            }

            // Exhibit, ColumnArray, ArrayDescription, ArraySchedule, Formula
            ExhibitType exhibitType = ExhibitType.None;
            // With no definition for this id, the editor opens with ExhibitType.None and as not
            // resizable.
            bool isResizable = false;
            // With no definition for this id, the editor opens with ExhibitType.None and as not
            // resizable.
            var tdef = DefinitionManager.GetTableDefinition(id);
            if( tdef != null )
            {
                isResizable = tdef.IsResizable;
                exhibitType = tdef.ExhibitType;
            }
            // Exhibits get the "Exhibit" label in the dialog title; every other table type is
            // shown as "Input".
            string type = objType == DataObjectType.Exhibit ? "Exhibit" : "Input";

            var vm = new UserInputDefinitionVM(DefinitionManager, objType, isResizable, exhibitType);
            //initialize the editor with current values
            if( vm.LoadExisting(id, objType) == false )
            {
                Belnevan.Client.Common.MessageBox.Show("Only arrays are supported for editing", "Arius");
                return false;
            }

			bool? result = null;
            if (editMode == Belnevan.Client.Common.UdoEditMode.Edit)
            {
               
                //box height is 56% of screen height in addition we add 33 pixels so there is extra space to show grid dependend on total number of rows in grid for array triangle
                var managedct = new ObjectDefinitionEditor();
                double dheight = 0;                 
                // On a 1080-pixel-high primary screen the editor is 1080 × 0.56 = 604.8 pixels
                // tall, or 637.8 for an ArrayDescription.
                if (objType == DataObjectType.ArrayDescription)
                {
                   dheight += 33;
                }
                result = new AriusDialog(false)
                {
                    SizeToContent = SizeToContent.Manual,
                    Title = "Edit " + type,
                    Content = managedct,
                    DataContext = vm,
                    Width = SystemParameters.PrimaryScreenWidth * 0.50,
                    Height = SystemParameters.PrimaryScreenHeight * 0.56 + dheight,
                    Owner = this
                }.ShowDialog();
            }
            else
			{
               

                // Copy mode: the view model is prepared to replicate this id, and the dialog is
                // half the screen wide and 210 high.
                vm.SetupReplication(id);
                var managedControl = new ObjectDefinitionReplicationEditor();

                var dialog = new AriusDialog(true)
                {
                    SizeToContent = SizeToContent.Manual,
                    Title = string.Format("Copy {0}", type),
                    Content = managedControl,
                    DataContext = vm,
                    Width = SystemParameters.PrimaryScreenWidth / 2,
                    Height = 210,
                    Owner = this
                };
                // Its opening size is also its minimum, so the copy dialog can grow but not
                // shrink.
                dialog.MinHeight = dialog.Height;
                dialog.MinWidth = dialog.Width;
                result = dialog.ShowDialog();
            }
            // On success the object named by the view model is selected, which in copy mode is the
            // new copy.
            if (result == true)
            {
                SelectTreeItem(vm.Id, vm.Name, vm.ShortName, vm.ObjectType);
            }

            return result;
        }

        private bool? OpenMethodEditor(int id, DataObjectType objectType, Belnevan.Client.Common.UdoEditMode editMode = Belnevan.Client.Common.UdoEditMode.Edit)
        {
            // The view model is told it is duplicating only in Duplicate mode. Its error and
            // commit events are routed to the project controller.
            var vm = new MethodDefinitionVM(DefinitionManager, objectType, DefinitionManager.GetMethodDefinition(id),
                editMode == Belnevan.Client.Common.UdoEditMode.Duplicate);
            vm.ErrorOccurred += ProjectController.ShowMessageBox;
            vm.ChangesCommitted += ProjectController.NotifyShellNavigationChanged;

            // In Edit mode the full method editor is shown, and ShowMethodEditor handles the
            // reselection on success.
            if (editMode == Belnevan.Client.Common.UdoEditMode.Edit)
            {
                vm.ObjectId = id;
                return ShowMethodEditor(vm, ShowMethodEditorMode.Edit);
            }
			else
			{
                // Any other mode opens the same compact 210-high copy dialog as table copies,
                // titled with the object type's enum name.
                vm.SetupReplication();

                var managedControl = new MethodDefinitionReplicationEditor();

                var dialog = new AriusDialog(true)
                {
                    SizeToContent = SizeToContent.Manual,
                    Title = string.Format("Copy {0}", objectType.ToString()),
                    Content = managedControl,
                    DataContext = vm,
                    Width = SystemParameters.PrimaryScreenWidth / 2,
                    Height = 210,
                    Owner = this
                };
                dialog.MinWidth = dialog.Width;
                dialog.MinHeight = dialog.Height;
                bool? result = dialog.ShowDialog();

                if (result.HasValue && result.Value)
                {
                    SelectTreeItem(vm.ObjectId, vm.Name, vm.ShortName, vm.CurrentObjectType);
                }

                // The data context is detached once the dialog has closed.
                dialog.DataContext = null;

                return result;
            }
        }
        #endregion

        #region Delete Methods

        /// <summary>
        /// Gets the command to be performed when deleting the selected UDO.
        /// </summary>
        readonly   ICommand _deleteUserDefinedObjectCommand;
        public ICommand DeleteUserDefinedObjectCommand
        {
            get { return _deleteUserDefinedObjectCommand; }
        }

        /// <summary>
        /// Determines whether this instance [can delete user defined object].
        /// </summary>
        /// <returns></returns>
        private bool CanDeleteUserDefinedObject()
        {
            return true;
        }

        /// <summary>
        /// True when any selected-ultimate reference of the method points to the given RPID; a null
        /// table never matches.
        /// </summary>
        protected bool UltimateMatchesTableId(IMethodModel table, int matchingTableId)
        {
            if (table == null)
                return false;
            return table.GetSelectedUltimatesReferences().Any(sur => sur.RPID == matchingTableId);
        }

        /// <summary>
        /// Finds the dependencies for the specified table id.
        /// Search all loaded segments for an ULT / PCU dependency on the specified input table
        /// or for an ULT_BF / ULT_PREM / PCU_Ult_BF dependency on the specified exhibit table.
        /// </summary>
        /// <param name="id">The id.</param>
        /// <returns></returns>
        protected Dictionary<int, IList<string>> FindDependencies(int id)
        {
            // Maps each method's catalogue RPID to the UIDs of the segments holding a dependent
            // copy. For example, method 2003 depending on the table in segments A and B yields
            // {2003: [A, B]}. Only tables already loaded in each segment are examined.
            var dependencies = new Dictionary<int, IList<string>>();

            foreach (var segment in ProjectViewModel?.OrderedSegments)
            {
                var methodsMatchingTableId = segment.Model.GetLoadedTables<IMethodModel>()
                                                    .Where(t => UltimateMatchesTableId(t, id));
                foreach (var table in methodsMatchingTableId)
                {
                    // The first hit for a method creates its list; later segments are appended, so
                    // one UID appears per segment that matched.
                    if (!dependencies.ContainsKey(table.CatalogRef.RPID))
                    {
                        dependencies.Add(table.CatalogRef.RPID, new List<string> { segment.UID });
                    }
                    else
                    {
                        dependencies[table.CatalogRef.RPID].Add(segment.UID);
                    }
                }
            }
            return dependencies;
        }

        /// <summary>
        /// Acts only on user inputs whose definition is an ArrayDescription with Formula shape. For
        /// each segment holding that input as a method model, it rewrites the summary report
        /// options with averages and weighted averages off and no included ultimates.
        /// </summary>
        protected void CleanUpFormulaDrivenAssumption(int id)
        {
            if (!XEngine.IsInput(id))
                return;
            var tdef = DefinitionManager.GetTableDefinition(id);
            if(tdef==null)
                return;
            if (tdef.TableType != DataObjectType.ArrayDescription)
                return;

            if (tdef.Shape != ValueShape.Formula)
                return;

            foreach (var segment in ProjectViewModel?.Segments)
            {
                // A null segment ends the whole loop, not just that iteration.
                if (segment == null)
                    return;

                var input = segment.GetInputModel(id) as IMethodModel;
                if (input != null)
                {
                    var table = input as IMethodModel;
                    var tableNotification = new Prirebex.ViewModel.Interactions.TableNotification(table.Segment, table.Segment.GetReference(table.CatalogRef.RPID));
                    var rootSegment = table.Segment.Owner;
                    var floorTables = DefinitionManager.GetAvailableFloorTables();
                    var catalogRef = table.Segment.GetReference(table.CatalogRef.RPID);
                    SummaryReportOptions options = table.Segment.GetSummaryReportOptions(catalogRef);
                    options.ShowAverage = false;
                    options.ShowWeightedAverage = false;
                    options.IncludedUltimates = new SelectedUltimate[0];
                    table.Segment.SetSummaryReportMethods(catalogRef, options, true);
                }
            }
        }
        /// <summary>
        /// Returns the dependencies that block deleting this object. Inputs are checked only when
        /// they are ArrayDescriptions with Formula or Triangle shape; methods are checked when a
        /// definition exists. Anything else gets an empty map.
        /// </summary>
        protected Dictionary<int, IList<string>> CheckIfCanDeleteFormulaDrivenAssumptionDependencies(int id)
        {
            // check to see if formula driven array is used in methods
            var dependencies = new Dictionary<int, IList<string>>();

            if (XEngine.IsInput(id))
            {
                var def = DefinitionManager.GetTableDefinition(id);
                if (def != null && def.TableType == DataObjectType.ArrayDescription &&
                        (def.Shape == ValueShape.Formula || def.Shape == ValueShape.Triangle))
                {
                    return FindDependencies(id);
                }
            }
            else if (XEngine.IsMethod(id))
            {
                var def = DefinitionManager.GetMethodDefinition(id);
                if (def!=null)    //method
                {
                    return FindDependencies(id);
                }
            }
            return dependencies;
        }
        private void DeleteUserDefinedObject()
        {
            // Refused unless a user-defined list item is selected; then the user confirms by name.
            var rpItem = IsSelected as RPListItemVM;
            if (rpItem == null || HasUserDefinedObjectSelected == false)
            {
                MessageBox.Show("Only user defined object tables can be deleted.", "Arius", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            MessageBoxResult result = MessageBox.Show("Do you wish to delete table '" + rpItem.Name + "'?", "Arius", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
                return;

            // The type is captured now because the selected item no longer exists after the
            // delete; the group is reselected with it at the end.
            DataObjectType objectType = rpItem.DataObjectType;

            // Dependencies are collected before the cleanup and the delete. A table that methods
            // depend on is refused, so the cleanup runs only without them; it is not undone if
            // DeleteObject throws for another reason.
            try
            {
                var  dependencies = CheckIfCanDeleteFormulaDrivenAssumptionDependencies(rpItem.RPID);
                if (dependencies.Count == 0)
                    CleanUpFormulaDrivenAssumption(rpItem.RPID);
                // The collected dependencies are passed to the definition manager with the delete;
                // a refusal is answered by the DependencyException handler below.
                DefinitionManager.DeleteObject( rpItem.RPID, dependencies );
                NotifyNavigationChanged();
            }
            catch (DependencyException ex)
            {
                result = MessageBox.Show("This table cannot be deleted because it is used by formulas in other tables.\r\n\r\nWould you like to see the list of the other tables?", 
                                            "Arius", MessageBoxButton.YesNo, MessageBoxImage.Question);
                if (result == MessageBoxResult.Yes)
                {
                    // Each dependency's project list is turned into segment titles; an empty or
                    // missing list is shown as "All segments".
                    var dialog = new Dependencies(rpItem, ex.UniformSegments, ex.Details.Select(kvp => new Tuple<int, IList<string>>(kvp.Key, LookupSegmentNames(kvp.Value))), 
                        DefinitionManager);
                    dialog.ShowDialog();
                }
            }

            // Runs whether the delete succeeded or was refused. The search is rerun only while a
            // search text is present.
            SelectUserDefinedTreeItem(objectType);
            // Reselect search item if in search
            if (!string.IsNullOrEmpty(SearchString))
                Search();

        }
        #endregion
        /// <summary>
        /// Determines whether this instance Can Be Converted To Formula Driven Assumption User Defined Object.
        /// </summary>
        /// <returns></returns>
        private bool CanBeConvertedToFormulaDrivenAssumptionUdo()
        {
            // Always enabled; ConvertToFormulaDrivenAssumptionUdo does its own selection check.
            return true;
        }

        readonly ICommand _convertColumnUdoToFormulaDrivenAssumptionUdoCommand;
        public ICommand ConvertColumnUdoToFormulaDrivenAssumptionUdoCommand
        {
            get { return _convertColumnUdoToFormulaDrivenAssumptionUdoCommand; }
        }
        /// <summary>
        /// Converts the column UDO into a formula driven assumption UDO.
        /// </summary>
		private void ConvertToFormulaDrivenAssumptionUdo()
        {
            // Converts a column array into a formula-driven assumption. Segments drop their cached
            // inputs, the definition converts, each segment creates the new assumption, and the
            // definition is rewritten with an empty formula list. Open windows showing the table
            // switch to a method view, and the change is published.
            var rpItem = IsSelected as RPListItemVM;
            if (rpItem == null || HasUserDefinedObjectSelected == false)
            {
                MessageBox.Show("Only user defined object column arrays can be converted to formula-driven assumption tables.", "Arius", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            // The definition is read before the prompt; its name and short name are reused through
            // the conversion so they stay the same.
            var tableDefinition = DefinitionManager.GetTableDefinition(rpItem.RPID);
            
            MessageBoxResult result = MessageBox.Show("Do you wish to convert column '" + rpItem.Name + "' to a formula-driven assumption table?", "Arius", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
            {
                return;
            }
            DataObjectType objectType = rpItem.DataObjectType;

            try
            {
                // Cached inputs are removed from every segment before the definition changes, and
                // the new assumption is created in each segment only after the conversion.
                foreach (var segment in ProjectViewModel.Segments)
                {
                    segment.RemoveFromInputsCache(rpItem.RPID);
                }

               
                DefinitionManager.ConvertToFormulaDrivenAssumptionUdo(rpItem.RPID, tableDefinition.Name, tableDefinition.ShortName);

                foreach (var segment in ProjectViewModel.Segments)
                {
                    segment.CreateAndInitializeFormulaDrivenAssumption(rpItem.RPID);
                }

                DefinitionManager.UpdateDefinition(rpItem.RPID, tableDefinition.Name, tableDefinition.ShortName,
                                        tableDefinition.DisplayType, tableDefinition.DisplayDecimals, new List<FormulaToken>(), false);

                foreach (var segment in ProjectViewModel.Segments)
                {
                    // Every open window for this table in each segment gets a new MethodView over
                    // the segment's input model, with totals shown as the definition manager
                    // decides for this id.
                    foreach (var item in ProjectController.GetWindowTokens(segment, rpItem.RPID))
                    {
                        var control = (Control)item.Value.Content;
                        var model = segment.GetInputModel(rpItem.RPID) as IMethodModel;
                        if( model != null )
                        {
                            bool displayTotals = segment.Owner.ObjectDefinitionManager.FdaDisplayTotals(rpItem.RPID);
                            model.DisplayTotals = displayTotals;
                            var vm = new MethodViewModel(model);
                            vm.DisplaySettings = segment.Owner.Settings.DisplaySettings;
                            var methodView = new MethodView(vm);
                            item.Value.Content = methodView;
                        }
                    }
                }

                // Listeners learn the converted id through this event before the navigation source
                // is republished.
                CommonServiceLocator.ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<ColumnArrayChangedIntoFdaEvent>().Publish(
                    new ColumnArrayChangedIntoFdaEventArgs()
                    {
                        Id = rpItem.RPID,
                    });
                NotifyNavigationChanged();
            }
            catch (DependencyException error)
            {
                // Only dependency failures are caught and shown; other exceptions leave the method
                // before the group reselection.
                var message = error.Message;
                MessageBox.Show(message, "Arius", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            SelectUserDefinedTreeItem(objectType);

        }
        /// <summary>
        /// Null or empty input means the object is used everywhere and yields the single "All
        /// segments" entry; otherwise each project becomes one display name, in order.
        /// </summary>
        private IList<string> LookupSegmentNames(IList<ReservePro.ObjectModel.Project> projects)
        {
            if (projects == null || projects.Count == 0)
                return AllSegments;

            return projects.Select(LookupSegmentName).ToArray();
        }

        private string LookupSegmentName(ReservePro.ObjectModel.Project p)
        {
            // Projects are matched by their Tag against segment UIDs; an unmatched project is
            // shown by its raw Tag.
            var segment = ProjectViewModel.Segments.FirstOrDefault(s => s.UID.Equals(p.Tag));

            return segment != null ? segment.Title : p.Tag;
        }

        private void FireNavigationSourceChangedEvent(INavigationSource project)
        {
            if (project != null)
                navigationSourceChangedEvent.Publish(project);
        }

        /// <summary>
        /// Notifies the navigation changed by firing the appropriate NavigationSourceChangedEvent.
        /// </summary>
        public void NotifyNavigationChanged()
        {
            // Publishes only when a controller exists and its project's definition manager is the
            // concrete ObjectDefinitionManager; that manager itself is the navigation source sent.
            var controller = CommonServiceLocator.ServiceLocator.Current.GetInstance<ProjectController>();
            if (controller == null)
                return;

            ProjectViewModel project = controller.ProjectVM;
            var definitionManager = project?.ObjectDefinitionManager as ObjectDefinitionManager;
            if (definitionManager == null)
                return;

            FireNavigationSourceChangedEvent(definitionManager);
        }

        #region Replicate Methods
        /// <summary>
        /// Gets the command to be performed when replicating the selected object.
        /// </summary>
        readonly   ICommand _replicateUserDefinedObjectCommand;
        public ICommand ReplicateUserDefinedObjectCommand
        {
            get { return _replicateUserDefinedObjectCommand; }
        }

        /// <summary>
        /// Determines whether this instance can replicate user defined object. 
        /// </summary>
        /// <returns></returns>
        private bool CanReplicateUserDefinedObject()
        {
            return true;
        }
        /// <summary>
        /// Copying needs only a list item, not a user-defined one; it opens the editor in Duplicate
        /// mode.
        /// </summary>
        private void ReplicateUserDefinedObject()
        {
            if (listView != null)
            {
                listView.Focus();
            }

            var item = IsSelected as RPListItemVM;
            if (item == null)
            {
                MessageBox.Show("A deterministic table must be selected before it is copied.", "Arius", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            bool? result = OpenEditor( item.RPID, item.DataObjectType, Belnevan.Client.Common.UdoEditMode.Duplicate);

            // After a successful copy the search is cleared.
            if( result == true )
            {
                ClearSearch();
            }
        }
        #endregion

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="name">The name.</param>
        protected void OnPropertyChanged( string name )
        {
            // PropertyChanged always has at least its initial empty handler, so this raises for
            // every call.
            if( PropertyChanged != null )
                PropertyChanged( this, new PropertyChangedEventArgs( name ) );
        }

        /// <summary>
        /// Handles the Click event of the EditUdoButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void EditUdoButton_Click( object sender, RoutedEventArgs e )
        {
            EditUserDefinedObject();
        }

        /// <summary>
        /// Handles the Click event of the DeleteUdoButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void DeleteUdoButton_Click( object sender, RoutedEventArgs e )
        {
            DeleteUserDefinedObject();
        }

        /// <summary>
        /// Handles the Click event of the ReplicateUdoButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void ReplicateUdoButton_Click( object sender, RoutedEventArgs e )
        {
            ReplicateUserDefinedObject();
        }

        /// <summary>Cleans up.</summary>
        public void CleanUp()
        {
            // The search is cleared, then Replace is set so the following Closing no longer
            // cancels, then the group bar is disposed.
            ClearSearch();

            Replace = true;

            Navigator.myGroupBar.Dispose();
        }

        /// <summary>Gets or sets a value indicating whether [replace on close].</summary>
        public bool Replace { get; set; }

        /// <summary>
        /// Opens a creation dialog for the type named by the parameter. The dropdown is closed
        /// first and the list focused.
        /// </summary>
        public void CreateNewUserDataObject(object objectTypeParam)
        {
            DropDownButton.IsDropDownOpen = false;
            if (listView != null)
            {
                listView.Focus();
            }

            if (DefinitionManager == null)
            {
                MessageBox.Show("Definition manager is not available", "Arius", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            DataObjectType objectType;
            // Parsing ignores case; a null parameter is parsed as "Triangle". A numeric string
            // also parses, and then lands in the switch by its numeric value.
            if (
                !Enum.TryParse(objectTypeParam == null ? "Triangle" : objectTypeParam.ToString(), true,
                    out objectType))
            {
                MessageBox.Show("Unsupported object type: " + objectTypeParam?.ToString(), "Arius",
                    MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Inputs and exhibits use the table editor, methods and report methods the method
            // editor, and every other parsed type gets an unsupported-type message.
            switch (objectType)
            {
                case DataObjectType.ArrayDescription:
                case DataObjectType.Exhibit:

                    // Exhibit, ColumnArray, ArrayDescription, ArraySchedule, Formula. A new input
                    // starts as a Triangle, the input type the editor creates and turns into a
                    // Projection by its shape.
                    var vm = new UserInputDefinitionVM(DefinitionManager, objectType == DataObjectType.ArrayDescription ? DataObjectType.Triangle : objectType);
                    string type = objectType == DataObjectType.Exhibit ? "Exhibit" : "Input";

                    //box height is 56 of screen height
                    var managedct = new ObjectDefinitionEditor();
                            // Height floor: 513 pixels, 540 for an input. On a 1080-pixel screen
                            // 0.56 × 1080 = 604.8 wins; on a 900-pixel screen 504 is below the
                            // floor, so 540 is used.
                            double dheight = 513;
                      if (objectType == DataObjectType.ArrayDescription)
                       {
                            dheight += 27;
                        }
 
                    var dialog = new AriusDialog(false)
                    {
                        SizeToContent = SizeToContent.Manual,
                        Title = "New " + type,
                        Content = managedct,
                        DataContext = vm,
                        Width = SystemParameters.PrimaryScreenWidth * 0.50,
                        Height = Math.Max(dheight, SystemParameters.PrimaryScreenHeight * 0.56),
                        MinHeight = dheight,
                        Owner = this
                    };
                    //need to redefine default widths based on Row width that is 75% of Dialog width
                    managedct.NameTb.Width = dialog.Width * 0.75;
                    managedct.ShortNameTb.Width = managedct.NameTb.Width;
                    managedct.IdTb.Width = managedct.ShortNameTb.Width;

                    // Inputs may leave the formula empty and choose an array type. Exhibits
                    // require a formula and offer currency and factor options.
                    switch (objectType)
                    {
                        case DataObjectType.ArrayDescription:
                            vm.IsFormulaOptional = true;
                            vm.ShowArrayType = true;
                            break;

                        case DataObjectType.Exhibit:
                            vm.HasFormula = true;
                            vm.ShowCurrencyOption = true;
                            vm.ShowFactorsOption = true;
                            break;
                    }

                    // On success the search is cleared before the new object is selected, so the
                    // filter cannot hide it.
                    var result = dialog.ShowDialog();
                    if (result == true)
                        ClearSearch();
                    if (result == true)
                    {
                        SelectTreeItem(vm.Id, vm.Name, vm.ShortName, vm.ObjectType);
                    }
                    break;
                    case DataObjectType.Method:
                case DataObjectType.ReportMethod:
                    OpenNewMethodDialog(objectType);
                    break;
                default:
                    MessageBox.Show("Unsupported object type: " + objectTypeParam);
                    break;
            }
        }

        /// <summary>
        /// Creation always goes through the full method editor in New mode.
        /// </summary>
        private void OpenNewMethodDialog(DataObjectType objType)
        {
            var vm = new MethodDefinitionVM(DefinitionManager, objType);
            ShowMethodEditor(vm, ShowMethodEditorMode.New);
        }

        enum ShowMethodEditorMode
        {
            New,
            Edit
        }

        /// <summary>
        /// Shows the full method editor for creating or editing. On OK the search is cleared and
        /// the object selected; the data context is detached after closing either way.
        /// </summary>
        private bool? ShowMethodEditor(MethodDefinitionVM methodDefinitionVm, ShowMethodEditorMode mode)
        {
            var managedControl = new MethodDefinitionEditor();

            var dialogTitle = mode == ShowMethodEditorMode.Edit ? "Edit {0}" : "New {0}";
            // Height floor: 689 pixels, 715 for a Method. On a 1080-pixel screen 0.78 × 1080 =
            // 842.4 is used instead.
            double dheight = 689; 
            if (methodDefinitionVm.CurrentObjectType == DataObjectType.Method)
            {
              dheight += 26;
            }
 
            var dialog = new AriusDialog(false)
            {
                SizeToContent = SizeToContent.Manual,
                Title = string.Format(dialogTitle, methodDefinitionVm.CurrentObjectType.ToString()),
                Content = managedControl,
                DataContext = methodDefinitionVm,
                Width = SystemParameters.PrimaryScreenWidth * 0.50,
                Height = Math.Max(dheight, SystemParameters.PrimaryScreenHeight * 0.78),
                MinHeight = dheight,
                Owner = this
            };


            // Name, short name and id boxes all take 75% of the dialog's width.
            managedControl.NameTb.Width = dialog.Width * 0.75;
            managedControl.ShortNameTb.Width = managedControl.NameTb.Width;
            managedControl.IdTb.Width = managedControl.ShortNameTb.Width;

            bool? result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                ClearSearch();
                SelectTreeItem(methodDefinitionVm.ObjectId, methodDefinitionVm.Name, methodDefinitionVm.ShortName, methodDefinitionVm.CurrentObjectType);
            }

            dialog.DataContext = null;

            return result;
        }


        /// <summary>
        /// Looks up the window registered as "MainWindow" and calls its NotifyNavigationChanged
        /// through dynamic binding, so the call is resolved only at run time.
        /// </summary>
        public static void NotifyShellNavigationChanged( object sender, EventArgs e )
        {
            dynamic view = CommonServiceLocator.ServiceLocator.Current.GetInstance< Window >( "MainWindow" );
            view.NotifyNavigationChanged();
        }

        /// <summary>
        /// Shows only the exception's message, titled "Error".
        /// </summary>
        public static void ShowMessageBox( object sender, System.IO.ErrorEventArgs e )
        {
            Belnevan.Client.Common.MessageBox.Show( e.GetException().Message, "Error" );
        }

        public RoutedEventHandler TableLibraryWindow_Loaded { get; set; }

        /// <summary>
        /// Any mouse-up on the menu closes the new-object dropdown.
        /// </summary>
        private void Menu_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.DropDownButton.IsDropDownOpen = false;
        }

        /// <summary>
        /// Import writes its completion status to this manager's current task and then closes that
        /// task.
        /// </summary>
        protected ITaskManager TaskManager
        {
            get { return Global.TaskManager; }
        }

        /// <summary>
        /// Async void: picks a file, imports and previews it off the UI thread, asks about any
        /// differences, then merges on the UI thread under a wait dialog. Any exception from these
        /// steps is shown through ReportErrorRequest.
        /// </summary>
        private async void ImportTables()
        {
            var context = new Confirmation
            {
                Content = new PickFileOptions
                {
                    Filter = LibraryFileFilter, StartingFolder = ProjectSettings.DefaultTemplateFolder
                }
            };
            PickFile.Raise(context);

            // A cancelled picker leaves the search and the definitions untouched.
            if (context.Confirmed == false)
                return;

            this.ClearSearch();
            try
            {
                ProjectController?.Telemetry?.TrackEvent("AriusDesktop.Import UDOs");

                IList<TableError> previewResult = null;
                TemplateProcessor processor = null;
                var templateFile = context.Content as string;
                using (await DialogService.StartSpinning())
                {
                    // The processor is built on a worker thread and used again after the await for
                    // the merge; previewResult and processor are set only there.
                    await Task.Run(() =>
                    {
                        processor = new TemplateProcessor(DefinitionManager);
                        processor.ImportTemplate(templateFile);
                        previewResult = processor.PreviewMerge(false);
                    });
                }

                // With differences, a decline returns before the merge, so the imported template
                // is never applied.
                if (previewResult.Count > 0 && !await ConfirmTemplateDiscrepancies(previewResult))
                    return;

                TaskManager.CurrentTask.Status = "'" + Path.GetFileName(templateFile) + "' successfully imported.";
                TaskManager.CurrentTask.Close();

                // The merge and the project notification happen inside the wait dialog on the
                // calling thread.
                using (var dialog = DialogService.ThreadedWaitDialog())
                {
                    processor.MergeTemplate(false);
                    ProjectViewModel.NotifyTableLibraryChanged(processor);
                }

                UdoLibraryLoadedConfirmationRequest.Raise(new Notification { Content = "UDO Definition Import Complete." });
            }
            catch (Exception ex)
            {
                ReportErrorRequest.Raise(new Notification
                {
                    Content = ex,
                    Title = "Cannot import UDO definition library: " + ex.Message
                });
            }
        }

        /// <summary>
        /// Sorts a copy of the entries, most severe first, and shows them. Only a confirmed
        /// Confirmation returns true, so a Notification (import stopped) always returns false.
        /// Needs at least one entry, because Max fails on an empty list.
        /// </summary>
        private async Task<bool> ConfirmTemplateDiscrepancies(IList<TableError> previewResult)
        {
            var errors = previewResult.ToArray();
            Array.Sort(errors, ErrorComparison);
            var vm = new TemplateImportPreviewVm(errors);

            string title = string.Empty;
            Notification dialog = null;
            // The most severe entry decides the dialog. Fatal or DataLoss gives a plain Notification
            // with only a Close button. Any lower severity gives a Confirmation the user can
            // accept.
            switch (errors.Max(c => c.Severity))
            {
                case TableErrorSeverity.DataLoss:
                case TableErrorSeverity.Fatal:
                    {
                        title = " User Defined Tables - Import Stopped";
                        vm.Message = "Import stopped." + Environment.NewLine
                                        + "Differences between the Arius file and the incoming definitions (noted below with red icons) "
                                        + "would result in data loss in the current file." + Environment.NewLine
                                        + "For your convenience you can save this list by clicking the button below.";
                        dialog = new Notification();
                        vm.OkButtonContent = "Close";
                        break;
                    }
                default:
                    {
                        title = "User Defined Tables - Definition Differences";
                        vm.Message = "A comparison of user defined tables between current Arius file and the incoming definitions is listed below. Noteworthy differences are identified." + Environment.NewLine
                            + "Click on Proceed With Import to continue importing the new tables. Select Cancel to stop the import and to review the respective tables before proceeding." + Environment.NewLine
                            + "For your convenience you can save this list by clicking the button below." + Environment.NewLine
                            + "You should consider saving the updated Arius file with a new name.";
                        dialog = new Confirmation();
                        vm.OkButtonContent = "Proceed With Import";
                        break;
                    }
            }

            if (dialog == null)
                return false;

            // The preview view model and title are attached just before raising; the request is
            // handled before Confirmed is read.
            dialog.Content = vm;
            dialog.Title = title;
            this.ConfirmTemplatePreviewRequest.Raise(dialog);
            return (dialog is Confirmation && ((Confirmation)dialog).Confirmed);
        }

        /// <summary>
        /// Severity is compared and negated, so a more severe x sorts before y; equal severities
        /// are then ordered by the original table's type, ascending.
        /// </summary>
        private int ErrorComparison(TableError x, TableError y)
        {
            int result = x.Severity.CompareTo(y.Severity);
            if (result != 0)
                return -result;

            return x.Original.DataObjectType.CompareTo(y.Original.DataObjectType);
        }

        /// <summary>
        /// Async void: the chosen path is written by a TemplateProcessor on a worker thread behind
        /// a spinner. Template errors get their own detailed notification; any other exception goes
        /// to ReportErrorRequest.
        /// </summary>
        private async void ExportTables()
        {
            var context = new Confirmation
            {
                Content = new PickFileOptions
                {
                    Filter = LibraryFileFilter, StartingFolder = ProjectSettings.DefaultTemplateFolder, IsSaving = true
                }
            };

            PickFile.Raise(context);

            if (context.Confirmed == false)
                return;

            this.ClearSearch();
            try
            {
                ProjectController?.Telemetry?.TrackEvent("AriusDesktop.Export UDOs");

                using (await DialogService.StartSpinning())
                {
                    await Task.Run(() =>
                    {
                        var templateProcessor = new TemplateProcessor(DefinitionManager);
                        templateProcessor.ExportTemplate(context.Content as string);
                    });
                }
            }
            catch (TemplateException ex)
            {
                TemplateExceptionNotification.Raise(new Notification { Content = new TemplateErrorVm(ex), Title = "Cannot save UDO definition library" });
            }
            catch (Exception ex)
            {
                ReportErrorRequest.Raise(new Notification { Content = ex, Title = "Cannot save UDO definition library: " + ex.Message });
            }
        }

        /// <summary>
        /// A left-button release over a tree column header is marked handled and its mouse capture
        /// released; the base handler still runs.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (System.Windows.Input.Mouse.DirectlyOver is Syncfusion.Windows.Tools.Controls.TreeViewColumnHeader)
            {
                e.Handled = true;
                System.Windows.Input.Mouse.DirectlyOver.ReleaseMouseCapture();  //Prevent unsorting.
            }

            base.OnPreviewMouseLeftButtonUp(e);
        }

        /// <summary>
        /// Writes every dependency in the project to a CSV file chosen by the user, starting in the
        /// data folder, then shows where it was saved; any failure is reported through
        /// ReportErrorRequest.
        /// </summary>
        private async void ExportDependencies()
        {
            var context = new Confirmation
            {
                Content = new PickFileOptions
                {
                    Filter = "CSV Files|*.csv", StartingFolder = Utilities.DataDir, IsSaving = true
                }
            };

            PickFile.Raise(context);

            if (context.Confirmed == false)
                return;

            string fileName = context.Content as string;
            try
            {
                ProjectController?.Telemetry?.TrackEvent("AriusDesktop.Export Dependencies");
                using (await DialogService.StartSpinning())
                {
                    await Task.Run(async () =>
                    {
                        // Each tuple holds the table, the dependent table or null, and the segment
                        // names where the dependency holds.
                        var dependencies = await ProjectViewModel.GetAllDependenciesForExport();
                        var csvBuilder = GetCsvBuilder(",");
                        var contents = new StringBuilder();
                        // Header row naming the seven columns in the order every data row uses.
                        contents.AppendLine(csvBuilder("DataType2", "TableID", "TableName", "Dep_TableID", "Dep_TableName", "Dep_DataType2", "Segment"));
                        foreach (var dependency in dependencies)
                        {
                            string dataType = CatalogItem.ToString(dependency.Item1.DataObjectType);
                            // Ids are written modulo 1000: an id of 2015 becomes "15".
                            string id = (dependency.Item1.Id % 1000).ToString();
                            string shortName = dependency.Item1.CatalogRef.ShortName;

                            // One row is written per segment name for a real dependency, so a
                            // dependency with no segment names produces no row. A table with no
                            // dependent gets one row with the four dependency columns blank.
                            if (dependency.Item2 != null)
                            {
                                string depId = (dependency.Item2.Id % 1000).ToString();
                                string depShortName = dependency.Item2.CatalogRef.ShortName;
                                string depDatatype = CatalogItem.ToString(dependency.Item2.DataObjectType);
                                foreach (string segmentName in dependency.Item3)
                                {
                                    contents.AppendLine(csvBuilder(dataType, id, shortName,
                                                                    depId, depShortName, depDatatype,
                                                                    segmentName));
                                }
                            }
                            else
                            {
                                contents.AppendLine(csvBuilder(dataType, id, shortName, string.Empty, string.Empty,
                                                                string.Empty, string.Empty));
                            }
                        }
                        string fileContents = contents.ToString();
                        // The whole text is built first and then written in one call, replacing
                        // any existing file at that path.
                        File.WriteAllText(fileName , fileContents);
                    });
                }

                Global.NotificationMessage("Trace Dependencies saved to " + fileName);
            }
            catch (Exception ex)
            {
                string message = "Trace dependencies were not saved: " + ex.Message;
                ReportErrorRequest.Raise(new Notification { Content = message, Title = "Error" });
            }
        }

        /// <summary>
        /// Lets the CSV builder be called with any number of fields, as csvBuilder(a, b, c).
        /// </summary>
        private delegate TResult ParamsFunc<T, TResult>(params T[] arg);

        /// <summary>
        /// Shown in the Dependencies dialog when a dependency applies to every segment.
        /// </summary>
        private static readonly string[] AllSegments = new string[] { "All segments" };

        private ParamsFunc<string, string> GetCsvBuilder(string separator)
        {
            // Fields are joined by the separator exactly as given: ("a", "b", "") becomes "a,b,".
            return items => string.Join(separator, items);
        }
    }
}
