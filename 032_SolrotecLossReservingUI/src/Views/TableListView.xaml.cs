using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Belnevan.Client.Common;
using Prism.Regions;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// The table list of the main window (region MainNavigationListViewRegion): the tables of the
    /// collection the collections tree selected (the region's context), one row each, in the
    /// collection's order. A double-click opens a table in its own window, as a collection cell's
    /// open does (OpenExternalWindowHelper).
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class TableListView : UserControl, INavigationAware
    {
        private readonly CollectionItems _items;

        [ImportingConstructor]
        public TableListView(Lazy<ICompositeManager> compositeManager)
        {
            InitializeComponent();
            _items = new CollectionItems(compositeManager);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var node = navigationContext.NavigationService.Region.Context as NavNodeElement;
            DataContext = _items.GetItems(node);
        }

        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ListView.SelectedItem as RPListItemVM;
            if (item?.Token != null)
                CompositeManager.OpenExternalWindowHelper.OpenExternal(item.Token);
        }

        /// <summary>
        /// The rows of a collection, made as the table lists make them.
        /// </summary>
        private class CollectionItems : TableListViewModel
        {
            public CollectionItems(Lazy<ICompositeManager> compositeManager)
                : base(compositeManager, Enumerable.Empty<Lazy<ISupportTokens>>(), null, null, null)
            {
            }

            public IEnumerable<ListItemVM> GetItems(NavNodeElement node)
            {
                return node == null ? Enumerable.Empty<ListItemVM>() : GetCollectionItems(node, GetCurrentProject());
            }
        }
    }
}
