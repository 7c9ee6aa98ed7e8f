/*
 * Keeps the interim-projects grid and its collection view pointing at the same item in both
 * directions. When the view's current item changes, the grid's selected item follows. When the
 * grid's selection changes, the view's current item is moved to the grid's selected item.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Solrotec.LossReserving.UI.ViewModel;
using System.Windows;
using System.Collections.Specialized;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for SelectInterimProjectsControl.xaml
    /// </summary>
    [Export("SelectInterimProjectsControl", typeof(UserControl))]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class SelectInterimProjectsControl
    {
        public SelectInterimProjectsControl()
        {
            InitializeComponent();
       

            // Runs on every ItemsSource change, so each new source that is an ICollectionView gets
            // its own CurrentChanged handler.
            this.SelectInterimProjectsGrid.ItemsSourceChanged += (object s, Syncfusion.Windows.ComponentModel.SyncfusionRoutedEventArgs e) =>
            {
                // A plain collection fails this cast, so no current-to-selection handler is
                // attached for it.
                var view = this.SelectInterimProjectsGrid.ItemsSource as System.ComponentModel.ICollectionView;
                if (view == null) return;
                view.CurrentChanged += (object s1, System.EventArgs e1) =>
                {
                    this.SelectInterimProjectsGrid.SelectedItem = view.CurrentItem;
                };
            };
            // This direction does not depend on the cast above. It looks up the default view on
            // every selection change.
            this.SelectInterimProjectsGrid.SelectedItems.CollectionChanged += (object s, NotifyCollectionChangedEventArgs e) =>
            {
                // GetDefaultView returns null when ItemsSource is null, and the null check then
                // skips the move.
                var view = CollectionViewSource.GetDefaultView(this.SelectInterimProjectsGrid.ItemsSource);
                if (view != null) view.MoveCurrentTo(this.SelectInterimProjectsGrid.SelectedItem);
            };
        }
    }
}
