/*
 * A navigation tree view whose view model arrives through MEF and is stored as its DataContext;
 * setting NodeName makes the view model load the matching tree. Choosing a tree node refills the
 * inherited table list with one RPListItemVM per leaf of that node. This happens when the user
 * selects it, when it is found by path, when it is set through the property, or when the first or
 * last item is chosen. SetFilter and ClearFilter pass the filter to each top-level element and
 * then raise change notifications for NodeCount and ShowCounter, which have no backing fields and
 * are worked out on each read.
 */
using Solrotec.ReservePro.Navigation.ViewModel;
using Solrotec.ReservePro.Service.Domain;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Controls.Navigation;
using Solrotec.LossReserving.UI.ViewModel.Navigation;
using ListItemVM = Solrotec.LossReserving.UI.ViewModel.Navigation.ListItemVM;
using Prism.Events;
using Belnevan.Client.Common;
using Solrotec.ReservePro.Navigation.ViewModelInterface;

namespace Solrotec.ReservePro.Navigation.View
{
    /// <summary>
    /// NavigationObjects.xaml 的交互逻辑
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class NavigationObjects : TableNavigationControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for NodeName.
        /// </summary>
        private string _navObjectType;

        [ImportingConstructor]
        public NavigationObjects(INavigationObjectsVM viewModel, IEventAggregator eventAggregator)
        {
            InitializeComponent();
            // Storing the view model as DataContext lets the XAML bindings resolve against it.
            this.ViewModel = viewModel;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public INavigationObjectsVM ViewModel
        {
            // Reads the view model back from DataContext, so both always refer to the same object.
            get { return (NavigationObjectsVM)DataContext; }
            private set { this.DataContext = value; }
        }

        public string NodeName
        {
            get { return _navObjectType; }
            set
            {
                // The tree reloads only when the name really changes; setting the same name again
                // does nothing.
                if (_navObjectType != value)
                {
                    _navObjectType = value;
                    this.ViewModel.LoadNavigationTree(_navObjectType);
                }
            }
        }

        public int NodeCount
        {
            get
            {
                // Adds up ChildrenCount over the top-level nodes, for example roots with 3 and 4
                // children give 7; an empty tree gives 0.
                return this.ViewModel.NavObjectTree.Select(n => n.ChildrenCount).Sum();
            }
        }

        public bool ShowCounter
        {
            // True only while a search string is set and something is counted, for example filter
            // "a" with NodeCount 0 gives false.
            get { return !string.IsNullOrEmpty(this.SearchString) && NodeCount > 0; }
        }

        public string SearchString { get; set; }

        public void SetFilter(string filter)
        {
            this.SearchString = filter;
            foreach (INavigationElement item in this.ViewModel.NavObjectTree)
            {
                item.SetFilter(filter);
            }
            // These properties are computed, so bindings learn of the new values only through
            // these notifications.
            OnPropertyChanged(nameof(NodeCount));
            OnPropertyChanged(nameof(ShowCounter));
        }

        public void ClearFilter()
        {
            // Setting SearchString to null makes ShowCounter false once the notifications are
            // raised.
            SearchString = null;
            foreach (INavigationElement item in this.ViewModel.NavObjectTree)
            {
                item.ClearFilter();
            }
            OnPropertyChanged(nameof(NodeCount));
            OnPropertyChanged(nameof(ShowCounter));
        }

        public void SelectLastTreeItem()
        {
            // The guard avoids indexing at -1 when the tree is empty.
            if (TreeView.Items.Count > 0)
            {
                TreeView.SelectedTreeItem = TreeView.Items[TreeView.Items.Count - 1];
            }
        }

        public void SelectFirstTreeItem()
        {
            if (TreeView.Items.Count > 0)
            {
                TreeView.SelectedTreeItem = TreeView.Items[0];
            }
        }

        public void SelectTreeItem(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            
            // The delegate is declared before it is assigned so the lambda can call itself. It
            // returns false once the path is found, which stops the search, and true to keep
            // looking. The search is depth-first: it checks each item's own path and then searches
            // its NonLeafNodes before it moves on to the next sibling.
            Func<IEnumerable<NavigationTree>, bool> select = null;
            select = items =>
            {
                // A null or empty level counts as "not found here", so the search goes on to the
                // next sibling.
                if (items == null || items.Count() == 0)
                {
                    return true;
                }

                foreach (var item in items)
                {
                    if (item.Path == path)
                    {
                        if(item.Parent != null)
                        {
                            // Only the direct parent is expanded; any higher ancestors are left as
                            // they are.
                            item.Parent.IsExpanded = true;
                        }
                        // Clearing the selection first makes the next assignment a change even
                        // when the item was already selected.
                        this.TreeView.SelectedTreeItem = null;
                        this.TreeView.SelectedTreeItem = item;
                        UpdateTableList(item.LeafNodes.Select(n => new RPListItemVM(n)));
                        return false;
                    }
                    else if (!select(item.NonLeafNodes))
                    {
                        return false;
                    }
                }
                return true;
            };
            // Every top-level source item must be a NavigationTree, or Cast throws when the
            // sequence is enumerated.
            var treeItems = this.TreeView.Items.SourceCollection.Cast<NavigationTree>();
            select(treeItems);
        }

        public object SelectedTreeItem
        {
            get
            {
                return this.TreeView.SelectedTreeItem;
            }
            set
            {
                // The setter expects a NavigationTree. It expands the parent, selects the item and
                // fills the table with that item's leaves.
                NavigationTree treeItem = value as NavigationTree;
                if(treeItem.Parent != null)
                {
                    treeItem.Parent.IsExpanded = true;
                }
                this.TreeView.SelectedTreeItem = value;
                UpdateTableList(treeItem.LeafNodes.Select(n => new RPListItemVM(n)));
            }
        }

        private void OnTreeItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null or non-tree new value gives null here, which leaves the table list empty.
            var node = e.NewValue as NavigationTree;
            UpdateTableList(node?.LeafNodes.Select(n => new RPListItemVM(n)));
        }

        protected virtual void OnPropertyChanged([CallerMemberName]string propertyName = null)
        {
            // CallerMemberName fills in the name when this is called from inside a property; the
            // filter methods pass names explicitly.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
