/*
 * Supplies the folder tree of collection nodes and the commands a navigation pane binds to, and
 * sends each selection to the main list and preview regions. On construction it copies the
 * service's "Data" tree into a root node and wires the selection and collection commands.
 * Assigning SourceData, directly or through LoadSystemCollectionFolders, fills Items with that
 * source's licensed direct children and refills it as those children change. Every selection path
 * ends in DoNavigate, which waits until no drag is active and the left mouse button is up, then
 * sets both regions' context and navigates them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.ReservePro.Service;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;
using CommonServiceLocator;
using Prism.Commands;
using Prism.Regions;

namespace Solrotec.LossReserving.UI.ViewModel.Navigation
{
    /// <summary>
    /// MEF gives each importer its own instance, so the command set and the built "Data" tree are
    /// not shared between panes.
    /// </summary>
    [Export(typeof(FolderCollectionViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class FolderCollectionViewModel : DependencyObject, IRegionManagerAware
    {
        /// <summary>
        /// Stays null when the parameterless constructor is used, and IsLicensed then lets every
        /// child through.
        /// </summary>
        private readonly ILicenseService _licenseService;
        /// <summary>
        /// Root of the copied "Data" tree; ResyncSelectedItem collapses the shell's preview pane
        /// only when the node it is given is this root.
        /// </summary>
        private NavNodeElement _dataNode;
        private NavNodeElement _sourceData;
        private IRegionManager _regionManager;

        /// <summary>
        /// Leaves every command, the license service and the region manager unset, so only
        /// SourceData and Items work on such an instance.
        /// </summary>
        public FolderCollectionViewModel() { }

        [ImportingConstructor]
        public FolderCollectionViewModel(INavigationService navigationService, IShellVM shellVM, ILicenseService licenseService, IRegionManager regionManager)
        {
            _regionManager = regionManager;
            _licenseService = licenseService;
            SelectItemCommand = new DelegateCommand<INavigationElement>((element) =>
            {
                DoNavigate(element);
            });

            SelectItemOnLoadCommand = new DelegateCommand<INavigationElement>((element) =>
            {
                if (element != null)
                {
                    DoNavigateOnLoad(element);
                }
            });

            // Navigates to the deepest selected visible node under the given node, or with a null
            // element when none is selected.
            ResyncSelectedItem = new DelegateCommand<NavNodeElement>((node) =>
            {
                var selectedItem = GetSelectedChildItem(node);
                DoNavigate(selectedItem);
                shellVM.IsPreviewPaneCollapsed = node == _dataNode;
            });

            // A tree's collections open, and are made, edited and copied, in the collection windows
            // of the composite manager. The system library's own nodes stay as shipped.
            OpenCollectionCommand = new DelegateCommand<NavNodeElement>(
                node => CompositeManager.LaunchCompositeView(node.Id, node.Name, node.ParentFolderNames), IsCollection);
            EditCollectionCommand = new DelegateCommand<NavNodeElement>(
                node => CompositeManager.LaunchCompositeEditor(node.Id, node, node.Name), node => IsCollection(node) && !node.IsSystemCollectionNode);
            NewCollectionCommand = new DelegateCommand<NavNodeElement>(
                node => CompositeManager.LaunchCompositeEditorNew("New Collection", TargetFolder(node)), node => TargetFolder(node) != null);
            CopyCollectionCommand = new DelegateCommand<NavNodeElement>(CopyCollection, node => IsCollection(node) && TargetFolder(node) != null);

            // The copy is made once here, so later changes to the service's tree are not reflected
            // in _dataNode.
            _dataNode = new NavNodeElement { Name = "Data" };
            foreach (var element in navigationService.GetNavigationTree("Data"))
            {
                _dataNode.Children.Add(GetDataNode(element));
            }
        }

        //binding commands

        public ICommand SelectItemCommand { get; private set; }
        public ICommand SelectItemOnLoadCommand { get; private set; }
        public ICommand ResyncSelectedItem { get; private set; }
        public ICommand OpenCollectionCommand { get; private set; }
        public ICommand EditCollectionCommand { get; private set; }
        public ICommand NewCollectionCommand { get; private set; }
        public ICommand CopyCollectionCommand { get; private set; }

        /// <summary>
        /// Resolved through the service locator on every use, not cached.
        /// </summary>
        private static ICompositeManager CompositeManager => ServiceLocator.Current.GetInstance<ICompositeManager>();

        /// <summary>
        /// A null node yields false, so the open, edit and copy commands are disabled when nothing
        /// is passed.
        /// </summary>
        private static bool IsCollection(NavNodeElement node) => node?.NodeType == NavNodeElement.ItemType.COLLECTION;

        /// <summary>
        /// The project folder a new or copied collection goes in: the folder selected, or the one
        /// holding the collection selected; the top of the project's tree for the system library,
        /// which is not saved with the project.
        /// </summary>
        private static NavNodeElement TargetFolder(NavNodeElement node)
        {
            if (node == null || node.IsSystemNode)
                return (ObjectManager.Instance.FindObjectFromExportID(eDataObjectType.Navigation) as VM.Navigation)?.NavigationRoot;
            return node.IsLeaf ? node.Parent : node;
        }

        /// <summary>
        /// The copy, a collection of the project, is listed in the target folder; nothing is
        /// listed when the collection is unknown (id 0).
        /// </summary>
        private static void CopyCollection(NavNodeElement node)
        {
            var name = "Copy of " + node.Name;
            var id = CompositeManager.CopyCollection(name, node.Id);
            if (id != 0)
                TargetFolder(node).CreateCollection(id.ToString(CultureInfo.InvariantCulture), name);
        }

        /// <summary>
        /// Setting the source rebuilds Items from its direct children, keeping only licensed ones,
        /// and again whenever those children change (a collection made or copied at the top);
        /// null gives an empty list.
        /// </summary>
        public NavNodeElement SourceData
        {
            get => _sourceData;
            set
            {
                // Detaching from the old source first keeps a replaced tree's changes from
                // rewriting Items.
                if (_sourceData != null)
                    _sourceData.Children.CollectionChanged -= OnSourceChildrenChanged;
                _sourceData = value;
                if (_sourceData != null)
                    _sourceData.Children.CollectionChanged += OnSourceChildrenChanged;
                // Rebuilds Items at once for the new value, since no change event fires on
                // assignment.
                OnSourceChildrenChanged(null, null);
            }
        }

        private void OnSourceChildrenChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A new list is assigned each time rather than edited in place, so the dependency
            // property raises its change and bindings refresh.
            Items = _sourceData == null ?
                new List<NavNodeElement>() :
                _sourceData.Children.Where(IsLicensed).ToList();
        }

        private bool IsLicensed(NavNodeElement el)
        {
            // Children whose LicenseContext is null or empty are always shown; only the rest are
            // checked with the service.
            if (_licenseService == null) return true;
            var license = el.LicenseContext;
            if (string.IsNullOrEmpty(license)) return true;
            return _licenseService.IsLicensed(license);
        }

        /// <summary>
        /// Precondition: the element must be a NavNodeElement, because it is cast to reach its
        /// parents.
        /// </summary>
        private void DoNavigateOnLoad(INavigationElement element)
        {
            if (element != null)
            {
                NavNodeElement parent = ((NavNodeElement)element).Parent;
                // Climbs while each ancestor is expanded or selected and navigates on reaching the
                // top or a nameless node; e.g. a leaf under an expanded folder whose parent has an
                // empty name navigates, but a collapsed, unselected folder on the way stops the
                // climb without navigating.
                while (parent != null && (parent.IsExpanded || parent.IsSelected))
                {
                    parent = parent.Parent;
                    if (parent == null || string.IsNullOrEmpty(parent.Name))
                    {
                        DoNavigate(element);
                    }
                }
            }
        }

        private void DoNavigate(INavigationElement element)
        {
            // Polls instead of navigating at once, so a click that begins a drag does not switch
            // the regions mid-drag.
            var timer = new DispatcherTimer();
            timer.Tick += (s, e) =>
            {
                // A null element passes straight to the mouse check and still navigates, setting
                // both contexts to null.
                if (element == null || !element.IsDragging)
                {
                    if (Mouse.LeftButton == MouseButtonState.Released)
                    {
                        // Stopped only when the navigation runs, so the timer keeps ticking for as
                        // long as a drag or a held button continues.
                        timer.Stop();

                        // Both regions get the same element as context before their views are
                        // requested.
                        IRegionManager regionManager = RegionManager;
                        regionManager.Regions["MainNavigationListViewRegion"].Context = element;
                        regionManager.Regions["MainNavigationPreviewRegion"].Context = element;
                        regionManager.RequestNavigate("MainNavigationListViewRegion", new Uri("TableListView", UriKind.Relative));
                        regionManager.RequestNavigate("MainNavigationPreviewRegion", new Uri("CollectionPreviewBC", UriKind.Relative));
                    }
                }
            };
            // 1000 ticks is a tenth of a millisecond, so the check effectively runs on every
            // dispatcher pass.
            timer.Interval = new TimeSpan(1000);
            timer.Start();
        }

        /// <summary>
        /// Copies the element and all its descendants recursively into new NavNodeElement nodes
        /// holding only Name, Id, Children and, for leaves, NodeType.
        /// </summary>
        private NavNodeElement GetDataNode(INavigationElement element)
        {
            var node = new NavNodeElement
            {
                Name = element.Name,
                Id = element.Id
            };

            int i = 0;
            foreach (var child in element.Children)
            {
                node.Children.Add(GetDataNode(child));
                i++;
            }

            // A childless element becomes an OBJECT leaf, except one named "User Defined", which
            // keeps its default type even while empty.
            if (i == 0 && element.Name != "User Defined")
            {
                node.NodeType = NavNodeElement.ItemType.OBJECT;
            }

            return node;
        }

        /// <summary>
        /// Depth-first in VisibleChildren order, checking a child's descendants before the child
        /// itself, so the deepest selected node in the first selected branch wins.
        /// </summary>
        private NavNodeElement GetSelectedChildItem(NavNodeElement element)
        {
            foreach (var child in element.VisibleChildren)
            {
                var selectedChild = GetSelectedChildItem(child);
                if (selectedChild != null)
                {
                    return selectedChild;
                }

                if (child.IsSelected)
                {
                    return child;
                }
            }

            return null;
        }

        public void LoadSystemCollectionFolders()
        {
            // When no navigation object is found, SourceData and Items are left as they were.
            var nav = Solrotec.LossReserving.UI.ViewModel.ObjectManager.Instance.FindObjectFromExportID(eDataObjectType.SystemNavigation) as VM.Navigation;

            if (nav != null)
            {
                SourceData = nav.NavigationRoot;
            }
        }

        public IEnumerable<NavNodeElement> Items
        {
            get { return (IEnumerable<NavNodeElement>)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public bool IsSystemCollection
        {
            get { return (bool)GetValue(IsSystemCollectionProperty); }
            set { SetValue(IsSystemCollectionProperty, value); }
        }

        /// <summary>
        /// Null until SourceData is first assigned; after that it always holds a list, empty when
        /// the source is null.
        /// </summary>
        public static readonly DependencyProperty ItemsProperty =
           DependencyProperty.Register("Items", typeof(IEnumerable<NavNodeElement>), typeof(FolderCollectionViewModel), new PropertyMetadata(null));

        public static readonly DependencyProperty IsSystemCollectionProperty =
            DependencyProperty.Register("IsSystemCollection", typeof(bool), typeof(FolderCollectionViewModel), new PropertyMetadata(false));

        public IRegionManager RegionManager { get => _regionManager; set => _regionManager = value; }
    }
}
