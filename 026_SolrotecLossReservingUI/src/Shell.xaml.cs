using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using LicenseManager;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Common.Events;
using static Solrotec.LossReserving.UI.Common.Global;
using Solrotec.LossReserving.UI.Controls.FloatingWindow;
using Solrotec.LossReserving.UI.Infrastructure;
using Solrotec.LossReserving.UI.Views;
using Solrotec.LossReserving.UI.Views.Printing;
using Solrotec.LossReserving.UI.Views.RibbonHelper;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration;
using Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.ViewModels;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.Printing;
using Solrotec.Prism.Interfaces;
using Solrotec.ReservePro.Navigation.ViewModelInterface;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Events;
using Belnevan.Client.Common.Interfaces;
using Prism.Events;
using Prism.Regions;
using Syncfusion.Windows.Tools.Controls;
using MessageBox = System.Windows.MessageBox;

namespace Solrotec.LossReserving.UI
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export("Shell", typeof(Window))]
    public partial class Shell : RibbonWindow, IAbstractDesktop
    {
        public static readonly DependencyProperty ProjectProperty =
            DependencyProperty.Register("Project", typeof(object), typeof(Shell), new PropertyMetadata(null, OnProjectChanged));

        IEventAggregator _eventAggregator;
        StorageHelper _storageHelper;

        private readonly NavigationSourceChangedEvent navigationSourceChangedEvent;

        private readonly NavigationSwitchEvent _navSwitchEvent;

        ObjectDataProvider _viewModelProvider;

        [ImportingConstructor]
        public Shell(ShellVM viewModel, IEventAggregator eventAggregator)
        {
            AboutTabItemHelper = new BackstageTabItemHelper() { Header = "About Arius", IconSource = "/Solrotec.LossReserving.UI.Views;component/Images/file_about.ico"  };
            RecentTabItemHelper = new BackstageTabItemHelper() { Header = "Recent", IconSource = "/Solrotec.LossReserving.UI.Views;component/Images/file_recent.ico" };
            NewTabItemHelper = new BackstageTabItemHelper() { Header = "New", IconSource = "/Solrotec.LossReserving.UI;component/Assets/Icons/file_new.ico" }; 

            Loaded += OnLoaded;
            InitializeComponent();
            Height = Math.Min(768, SystemParameters.MaximizedPrimaryScreenHeight - 20);
            Width = Math.Min(1024, SystemParameters.MaximizedPrimaryScreenWidth - 20);

            RecentMenuItem.DataContext = this;
            AboutMenuItem.DataContext = this;

            _eventAggregator = eventAggregator;
            VM = viewModel;
            // The program's shared interaction request (ErrorHandler.Report, 010's MessageBox):
            // a confirmation asks Yes/No, anything else is shown as a message.
            VM.NovusInteractionRequest.Raised += (sender, e) =>
            {
                var notification = e.Context as Belnevan.Client.Common.Interaction.Notification;
                var text = notification != null ? notification.Content?.ToString() : e.Context?.ToString();
                var title = notification?.Title ?? "Arius";
                if (e.Context is Belnevan.Client.Common.Interaction.Confirmation confirmation)
                    confirmation.Confirmed = MessageBox.Show(this, text, title, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
                else
                    MessageBox.Show(this, text, title);
            };

            var projectController = ProjectController;
            var b = new Binding { Path = new PropertyPath("ProjectVM"), Source = projectController };
            SetBinding(ProjectProperty, b);

            PropertyChangedEventManager.AddHandler(projectController, MatlabVersionChanged, "MatlabVersion");
            UpdateMatlabVersion();

            navigationSourceChangedEvent = eventAggregator.GetEvent<NavigationSourceChangedEvent>();
            _navSwitchEvent = eventAggregator.GetEvent<NavigationSwitchEvent>();
            _storageHelper = new StorageHelper
            {
                RecentProjects = projectController.RecentProjects,
                RecentFolders = projectController.RecentFolders
            };

            this._storageHelper.SetupIsolatedStorage();
            this._storageHelper.ReadRecentProjects();
            this._storageHelper.ReadRecentFolders();

            MyRibbon.ShowBackStage();
            PeerWindows = new List<Window>();
        }

        public Action<ProjectController> OpenAction { get; internal set; }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (OpenAction == null)
                return;

            Dispatcher.InvokeAsync(() =>
                {
                    OpenAction(ProjectController);
                    _viewModelProvider?.Refresh();
                }, DispatcherPriority.Normal);
        }

        ProjectController ProjectController => ((ObjectDataProvider)FindResource("ProjectController")).Data as ProjectController;

        bool _isClosing;
        public bool IsClosing { get { return _isClosing; } private set { _isClosing = value; } }

        public ProjectViewModel Project { get { return (ProjectViewModel)GetValue(ProjectProperty); } set { SetValue(ProjectProperty, value); } }

        static void OnProjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Shell shell = (Shell)d;
            shell.OnProjectChanged(e);

            if (!shell.IsClosing)
            {
                shell.MyRibbon.ShowBackStage();
                if (e.NewValue == null)
                {
                    shell.MyRibbon.BackStage.SelectedIndex = shell.RibbonBackStage.Items.IndexOf(shell.RecentMenuItem);
                    shell.HomeTab.IsChecked = false;
                    shell.MyRibbon.ShowBackStage();
                }
                else
                {
                    shell.MyRibbon.BackStage.SelectedIndex = shell.RibbonBackStage.Items.IndexOf(shell.AboutMenuItem);
                    shell.HomeTab.IsChecked = true;
                    shell.MyRibbon.HideBackStage();
                }
            }
        }        

        protected virtual void OnProjectChanged(DependencyPropertyChangedEventArgs e)
        {
            Desktop.CloseAllWindows();
            _viewModelProvider?.Refresh();
            DisabledMask.Fill = (e.NewValue == null ? Brushes.Black : null);
            FireNavigationSourceChangedEvent(e.NewValue as INavigationSource);
        }

        void FireNavigationSourceChangedEvent(INavigationSource project)
        {
            var projectVM = project as ProjectViewModel;
            if (projectVM?.ObjectDefinitionManager is ObjectDefinitionManager objDefMgr)
            {
                navigationSourceChangedEvent.Publish((INavigationSource)objDefMgr);
            }
            else
            {
                navigationSourceChangedEvent.Publish(project);
            }
        }

        public void NotifyNavigationChanged()
        {
            FireNavigationSourceChangedEvent(Project);
        }

        public ShellVM VM
        {
            get { return (ShellVM)DataContext; }
            private set { DataContext = value; }
        }

        readonly Lazy<INavigationObjectsVM> LazyNavObjectsVM = new Lazy<INavigationObjectsVM>(() => ServiceLocator.Current.GetInstance<INavigationObjectsVM>());

        private void MatlabVersionChanged(object sender, PropertyChangedEventArgs e)
        {
            if (CheckAccess())
            {
                UpdateMatlabVersion();
                return;
            }
            Dispatcher.InvokeAsync(UpdateMatlabVersion);
        }

        private void UpdateMatlabVersion()
        {
            var textBody = (Belnevan.Client.Common.Version.GetVersion()).Replace("_CALCENGINEVERSION_", ProjectController.MatlabVersion);
            InfoBox.Selection.Load(new MemoryStream(Encoding.Default.GetBytes(textBody)), DataFormats.Rtf);
        }

        void Accordion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var accordion = (Accordion)sender;
            var navigator = NavigationManager.GetNavigator(accordion);
            if (e.AddedItems.Cast<AccordionItem>().FirstOrDefault()?.Content is ISupportSelectedNode target)
                target.UpdatePrimarySelectedNode();
        }

        public void ConfigureContainer(CompositionContainer container)
        {
            AttributedModelServices.ComposeExportedValue(container, "Container", container);
            AttributedModelServices.ComposeExportedValue(container, (IFloatingWindowHost)Desktop);
            AttributedModelServices.ComposeExportedValue(container, "UIDispatcher", Dispatcher);
            _viewModelProvider = FindResource("ViewModel") as ObjectDataProvider;
            AttributedModelServices.ComposeExportedValue(container, "ViewModelProvider", _viewModelProvider);
            AttributedModelServices.ComposeExportedValue(container, "NavigationTree", FindResource("NavigationTree") as Node);
            AttributedModelServices.ComposeExportedValue(container, "ErrorsNode", FindResource("ErrorsNode") as Node);
            AttributedModelServices.ComposeExportedValue(container, "DataNode", FindResource("DataNode") as Node);
            AttributedModelServices.ComposeExportedValue(container, "ModelsNode", FindResource("ModelsNode") as Node);
            AttributedModelServices.ComposeExportedValue(container, FindResource("Navigator") as INavigator);
            AttributedModelServices.ComposeExportedValue(container, "MainWindow", (Window)this);
            AttributedModelServices.ComposeExportedValue(container, (IObjectDefinitionManager)new ObjectDefinitionManager(null, null, null));
            AttributedModelServices.ComposeExportedValue(container, App.LicenseManager);
            AttributedModelServices.ComposeExportedValue(container, "IsFromAutomation", false);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            TaskManager.Shutdown();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            IsClosing = true;
            // the following business logic cannot wait for an async operation (disk access to XML) to finish.we have to pump messages from the dispatcher w/o returning
            // to shell's Closing event. 
            ProjectController controller = ServiceLocator.Current.GetInstance<Solrotec.LossReserving.UI.ViewModel.ProjectController>();
            var frame = new DispatcherFrame();
            DispatcherExtension.BeginInvoke(Dispatcher, new Action(async () =>
            {
                if (!(await controller.CanShutdown()))
                {
                    e.Cancel = true;
                    IsClosing = false;
                }
                frame.Continue = false;
            }));

            Dispatcher.PushFrame(frame);
            _storageHelper.WriteRecentProjects();
            _storageHelper.WriteRecentFolders();

            base.OnClosing(e);
        }

        private void RichTextContents_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dynamic source = (e.Source);
                System.Diagnostics.Process.Start(source.NavigateUri.ToString());
                e.Handled = true;
            }
            catch (Exception)
            {
                ErrorHandler.Log("Could not navigate to requested help site - please check RTF file for valid link", "RichTextContents_Click");
            }
        }
        private void BackStageCommandButton_Click(object sender, RoutedEventArgs e)
        {
            HideRibbonBackStage(null);
        }

        void HideRibbonBackStage(object parameter)
        {
            MyRibbon.HideBackStage();
        }

        private void RibbonWindow_StateChanged(object sender, EventArgs e)
        {
            if (WindowState == WindowState.Minimized)
            {
                foreach (Window window in Application.Current.Windows)
                    if (window is IDockingWindow || window is ICloseableWindow)
                    {
                        window.WindowState = WindowState.Minimized;
                    }
            }
        }

        private void ExportToExcelButtonClick(object sender, RoutedEventArgs e)
        {
            MyRibbon.HideBackStage();

            foreach (Window window in Application.Current.Windows)
                if (window is ExportWindow)
                {
                    window.WindowState = WindowState.Normal;
                    window.Activate();
                    return;
                }

            new ExportWindow
            {
                VM = ServiceLocator.Current.GetInstance<TableListViewModelForExport>(),
                Owner = this
            }.Show();
        }

        private void ShowCollectionLibraryButton_Click(object sender, RoutedEventArgs e)
        {
            var rm = ServiceLocator.Current.GetInstance<IRegionManager>();
            var regionName = RegionManager.GetRegionName(this);
            var region = rm.Regions[regionName];
            string viewname = "CollectionLibrary";
            ProjectController?.Telemetry?.TrackEvent("AriusDesktop.Collection Library");

            var view = region.GetView(viewname);
            if (null == view)
            {
                view = RegisteredViewFactories.
                       Where(r => r.Metadata.ViewName == viewname).
                       Single().
                       Value.
                       CreateView();
                var scoped_region_manager = region.Add(view, viewname, true);
                ViewContainer.SetRegionManager((DependencyObject)view, scoped_region_manager);
            }
            else
            {
                region.Activate(view);
            }
        }

        [ImportMany(AllowRecomposition = true)]
        public Lazy<IViewFactory, IViewFactoryRegistration>[] RegisteredViewFactories { get; set; }

        public ICollection<Window> PeerWindows { get; private set; }
        public Window CreatePeer()
        {
            return new PeerWindow();
        }


        private void InvokeGC(object sender, ExecutedRoutedEventArgs e)
        {
            GC.GetTotalMemory(true);
        }

        private void PrintToPdfButtonClick(object sender, RoutedEventArgs e)
        {
            MyRibbon.HideBackStage();

            foreach (Window window in Application.Current.Windows)
                if (window is PrintToFileWindow)
                {
                    window.WindowState = WindowState.Normal;
                    window.Activate();
                    return;
                }

            new PrintToFileWindow
            {
                DataContext = ServiceLocator.Current.GetInstance<PrintingToFileViewModel>(),
                Owner = this
            }.Show();
        }

        private void StochasticSettings_Click(object sender, RoutedEventArgs e)
        {
            // The dialog edits the open project's settings.
            if (Project != null)
                NovusCommands.ShowDialog.Execute(typeof(Views.ProjectSettings));
        }

        private void DeterministicSettings_Click(object sender, RoutedEventArgs e)
        {
            // The dialog edits the open project's statistics, interpolation and factor libraries.
            if (Project != null)
                new DeterministicSettings { DataContext = new ViewModel.ReservePro.DeterministicSettingsVM(), Owner = this }.ShowDialog();
        }

        /// <summary>
        /// The dialog edits the open project's number and date display settings in place; Cancel
        /// restores them.
        /// </summary>
        private void DisplaySettings_Click(object sender, RoutedEventArgs e)
        {
            if (Project == null)
                return;
            var settings = Project.Settings.DisplaySettings;
            settings.BeginEdit();
            if (new Views.Dialogs.DisplaySettings { DataContext = settings, Owner = this }.ShowDialog() == true)
                settings.EndEdit();
            else
                settings.CancelEdit();
        }

        private void TableLibraryButton_Click(object sender, RoutedEventArgs e) => ShowLibraryWindow<TableLibraryWindow>();

        private void CompilationLibraryButton_Click(object sender, RoutedEventArgs e) => ShowLibraryWindow<CompilationLibraryWindow>();

        /// <summary>
        /// A library window only hides when closed: the one of this kind is shown again, else MEF
        /// creates it (CompilationLibraryWindow derives from TableLibraryWindow, hence the exact type).
        /// </summary>
        private void ShowLibraryWindow<T>() where T : TableLibraryWindow
        {
            var window = Application.Current.Windows.OfType<T>().FirstOrDefault(w => w.GetType() == typeof(T));
            if (window == null)
            {
                window = ServiceLocator.Current.GetInstance<T>();
                window.Owner = this;
            }
            window.Show();
            window.WindowState = WindowState.Normal;
            window.Activate();
        }

        private void RecentProject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (((ListBox)sender).SelectedItem is RecentProjectVM recent)
            {
                MyRibbon.HideBackStage();
                ProjectController.OpenProject(Path.Combine(recent.ProjectPath, recent.ProjectName));
            }
        }

        private void OpenProjectButtonClick(object sender, RoutedEventArgs e)
        {
            var fileName = Utilities.GetQualifiedLoadFilename();
            if (fileName.Length > 0)
            {
                MyRibbon.HideBackStage();
                ProjectController.OpenProject(fileName);
            }
        }

        private void SaveProjectButtonClick(object sender, RoutedEventArgs e)
        {
            // A project with no file of its own yet (an enterprise one) is saved as a new file.
            SaveProjectTo(Project.CurrentProject?.FilePath ?? Utilities.GetQualifiedSaveFilename(Project.Settings.ProjectName));
        }

        private void SaveProjectAsButtonClick(object sender, RoutedEventArgs e)
        {
            SaveProjectTo(Utilities.GetQualifiedSaveFilename(Project.Settings.ProjectName));
        }

        private async void SaveProjectTo(string fileName)
        {
            if (fileName.Length == 0)
                return;

            MyRibbon.HideBackStage();
            try
            {
                ProjectController.SaveProject(fileName);
            }
            catch (Exception exception)
            {
                // A read-only file (the demo projects) is refused by the save.
                await ProjectController.RaiseErrorMessageAsync("The project could not be saved to '" + fileName + "': " + exception.Message);
            }
        }

        private async void CloseProjectButtonClick(object sender, RoutedEventArgs e)
        {
            if (await ProjectController.CanCloseProject())
                ProjectController.CloseProject();
        }

        private void MyRibbon_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void EnableSystemTableEditing_Executed(object sender, ExecutedRoutedEventArgs e)
        {
#if TEST
            SaveProjectCollectionLibraryAsASystemCollectionLibrary();
#endif
        }

        private void SaveProjectCollectionLibraryAsASystemCollectionLibrary()
        {
            try
            {
                var systemComposites = ObjectManager.Instance.FindObjectFromExportID((eDataObjectType)(int)NovusConstants.eSystemCompositesID.SystemCompositesView) as CompositeVMData;
                if (systemComposites == null)
                {
                    return;
                }

                var userComposites = ObjectManager.Instance.FindObjectFromExportID((eDataObjectType)(int)epmExtendedObjectTypes.UserComposites) as CompositeVMData;

                var nf = new NovusFileImpl("arius");

                var compositesUsedInProject = new List<Composite>();
                BuildListOfComposites(compositesUsedInProject, Project.ProjectNavNodes.NavigationRoot,
                    systemComposites.AllComposites,
                    userComposites == null ? new List<Composite>() : userComposites.AllComposites);

                // Re-index composites with negative ids to positive ids following the current maximum
                int maxPositiveId = compositesUsedInProject.Select(c => c.CompositeID).Concat(new[] { 0 }).Max() + 1;
                List<Composite> userOnlyComposites = compositesUsedInProject.Where(c => c.CompositeID < 0).ToList();
                if (userOnlyComposites.ToList().Count > 0)
                {
                    var negToPos = new Dictionary<int, int>();
                    foreach (Composite composite in userOnlyComposites)
                    {
                        negToPos.Add(composite.CompositeID, maxPositiveId);
                        composite.CompositeID = maxPositiveId;
                        maxPositiveId++;
                    }
                    CorrectChildIds(Project.ProjectNavNodes.NavigationRoot, negToPos);
                }

                systemComposites.AllComposites = compositesUsedInProject;

                systemComposites.Serialize(nf);
                Project.ProjectNavNodes.Serialize(nf);

                var memoryStream = new MemoryStream();
                nf.WriteAll(memoryStream);
                memoryStream.Position = 0;

                var xmlDoc = new XmlDocument();
                xmlDoc.Load(memoryStream);

                // Change the first element to type System_Composite_Views
                // and the last element to type SystemNavigation.
                var novusFile = xmlDoc.ChildNodes.OfType<XmlElement>().Single();
                var viewsNode = novusFile.ChildNodes.OfType<XmlElement>().First();
                viewsNode.Attributes["eDataObjectType"].Value = "System_Composite_Views";

                var systemNavNode = novusFile.ChildNodes.OfType<XmlElement>().Last();
                systemNavNode.Attributes["eDataObjectType"].Value = "SystemNavigation";

                var firstChildAsElement = systemNavNode.ChildNodes.OfType<XmlElement>().First();
                RemoveUnwantedInfoFromElement(firstChildAsElement);

                xmlDoc.Save(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "SystemCollections.xml"));
                MessageBox.Show("Collection library file SystemCollections.xml was saved to your Documents folder", "Arius");
            }
            catch (Exception exception)
            {
                MessageBox.Show("Cannot save the collection library file: " + exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private static void BuildListOfComposites(ICollection<Composite> clist, NavNodeElement node, IReadOnlyCollection<Composite> system,
            IReadOnlyCollection<Composite> user)
        {
            if (node.Id > 0)
            {
                Composite composite = null;
                if (user.Count > 0)
                {
                    composite = user.SingleOrDefault(x => x.CompositeID == node.Id);
                }

                if (composite != null)
                {
                    clist.Add(composite);
                    return;
                }

                if (system.Count > 0)
                {
                    composite = system.SingleOrDefault(x => x.CompositeID == node.Id);
                }

                if (composite != null)
                {
                    clist.Add(composite);
                    return;
                }

                throw new Exception("error: Composite ID not found...");
            }
            else if (node.Id < 0)
            {
                var composite = user.Single(x => x.CompositeID == node.Id);
                if (composite != null)
                {
                    clist.Add(composite);
                }
                return;
            }
            else
            {
                foreach (NavNodeElement child in node.Children)
                {
                    BuildListOfComposites(clist, child, system, user);
                }
            }
        }

        private static void CorrectChildIds(NavNodeElement node, Dictionary<int, int> negToPos)
        {
            foreach (NavNodeElement child in node.Children)
            {
                if (child.Id == 0)
                {
                    CorrectChildIds(child, negToPos);
                }
                else if (child.Id < 0)
                {
                    int positive = negToPos[child.Id];
                    child.Id = positive;
                }
            }
        }

        private static void RemoveUnwantedInfoFromElement(XmlElement element)
        {
            element.RemoveChild(element.ChildNodes.OfType<XmlElement>().First(x => x.GetAttribute("Name") == "IsSystemLink"));
            element.RemoveChild(element.ChildNodes.OfType<XmlElement>().First(x => x.GetAttribute("Name") == "IsSelected"));
            element.RemoveChild(element.ChildNodes.OfType<XmlElement>().First(x => x.GetAttribute("Name") == "IsExpanded"));

            int numChildren = int.Parse(element.ChildNodes.OfType<XmlElement>().First(x => x.GetAttribute("Name") == "NumberChildren").InnerText);

            for (int i = 0; i < numChildren; i++)
            {
                var label = "Child_" + i.ToString();
                RemoveUnwantedInfoFromElement(element.ChildNodes.OfType<XmlElement>().First(x => x.GetAttribute("Name") == label));
            }
        }
       
        public BackstageTabItemHelper AboutTabItemHelper { get; private set; }
        
        public BackstageTabItemHelper RecentTabItemHelper { get; private set; }
        public BackstageTabItemHelper NewTabItemHelper { get; private set; }
        

        private void MyRibbon_OnTabPanelItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Ideally, the Ribbon TabItem Click event should be used, but it is not present in Syncfusion control ¯\_(ツ)_/¯. 'Selector' only get triggered if the selected item is changed.
            
            if (MyRibbon.Items[MyRibbon.SelectedIndex] == EnterpriseTab)
            {
                // Once the enterprise tab is clicked, try to initialize Arius connection.
                // This should be non-blocking call to the main thread.
                Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(async () =>
                {
                    await Task.Delay(100);
                    try
                    {
                        await ProjectController.InitializeZentaBexIntegration();
                    }
                    catch (UnauthorizedAccessException exception)
                    {
                        // No Enterprise licence entry: told as the controller tells its other enterprise errors.
                        await ProjectController.RaiseErrorMessageAsync(exception.Message);
                    }
                }));
            }
            else if (MyRibbon.Items[MyRibbon.SelectedIndex] == DataTab)
            {
                var edm = ProjectController.Edm;
                if (edm != null)
                {
                    if (!edm.IsConnected)
                    {
                        edm.Refresh().ConfigureAwait(false); // intentionally not awaited
                    }
                }
            }
        }

        private void ExportExtractTableListButtonClick(object sender, RoutedEventArgs e)
        {
            MyRibbon.HideBackStage();

            foreach (Window window in Application.Current.Windows)
                if (window is ExportExtractTableListWindow)
                {
                    window.WindowState = WindowState.Normal;
                    window.Activate();
                    return;
                }

            new ExportExtractTableListWindow
            {
                ViewModel = ServiceLocator.Current.GetInstance<TableListViewModelForExtractTableListExport>(),
                Owner = this
            }.Show();
        }
    }
}
