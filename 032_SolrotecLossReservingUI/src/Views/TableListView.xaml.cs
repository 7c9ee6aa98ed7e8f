using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Belnevan.Client.Common;
using CommonServiceLocator;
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
    /// open does (the composite manager builds the view, the project controller keeps the window).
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

        private async void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = ListView.SelectedItem as RPListItemVM;
            var controller = ServiceLocator.Current.GetInstance<ProjectController>();
            var segment = controller.ProjectVM?.CurrentLOB;
            if (item?.Token == null || segment == null)
                return;

            await controller.OpenWindow(segment, item.Token, async (seg, token) =>
            {
                var view = await ((CompositeManager.CompositeManager)CompositeManager.CompositeManager.Instance).CreateWindow(token, seg);
                if (view == null)
                    return null;
                var window = ServiceLocator.Current.GetInstance<IDockingWindowFactory>().Create(view);
                window.Token = token;
                window.DataTitle = token.Name;
                window.CompositeManager = CompositeManager.CompositeManager.Instance;
                return (Window)window;
            });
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
