using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Belnevan.Client.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// The collections tree of the main window (region MainNavigationFolderRegion): the folders
    /// and collections of the project's navigation. Selecting a node has the folder view model show
    /// its tables (TableListView) and its preview (CollectionPreviewBC). The controller's
    /// collection-set loads refresh this same view model. Double-click and the menu open, edit,
    /// copy and make collections as the collection library does.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NewNavigationBar : UserControl
    {
        [ImportingConstructor]
        public NewNavigationBar(FolderCollectionViewModel viewModel, ProjectController projectController)
        {
            InitializeComponent();
            DataContext = viewModel;
            projectController.FolderCollectionViewModel = viewModel;
            IsVisibleChanged += (s, e) =>
            {
                if (IsVisible)
                    LoadProjectFolders();
            };
        }

        private FolderCollectionViewModel ViewModel => (FolderCollectionViewModel)DataContext;

        /// <summary>
        /// Shows the navigation tree of the open project; a tree already shown is kept.
        /// </summary>
        private void LoadProjectFolders()
        {
            var navigation = ObjectManager.Instance.FindObjectFromExportID(eDataObjectType.Navigation) as ViewModel.VM.Navigation;
            if (navigation != null && ViewModel.SourceData != navigation.NavigationRoot)
            {
                ViewModel.SourceData = navigation.NavigationRoot;
            }
        }

        private void FolderTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var node = e.NewValue as NavNodeElement;
            if (node != null && ViewModel.SelectItemCommand != null && ViewModel.SelectItemCommand.CanExecute(node))
            {
                ViewModel.SelectItemCommand.Execute(node);
            }
        }
    }
}
