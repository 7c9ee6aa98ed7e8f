using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// The system collection library (the view CollectionLibraryFactory makes): the folders and
    /// collections of the system navigation, shown and navigated as the collections tree is. A
    /// double-click opens a collection; its menu opens, edits and copies one or makes a new one
    /// (copies and new ones go in the project's tree); nodes drag onto the print and export lists.
    /// </summary>
    public partial class CollectionLibrary : UserControl
    {
        public CollectionLibrary()
        {
            InitializeComponent();
            var viewModel = ServiceLocator.Current.GetInstance<FolderCollectionViewModel>();
            viewModel.IsSystemCollection = true;
            viewModel.LoadSystemCollectionFolders();
            DataContext = viewModel;
        }

        private FolderCollectionViewModel ViewModel => (FolderCollectionViewModel)DataContext;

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
