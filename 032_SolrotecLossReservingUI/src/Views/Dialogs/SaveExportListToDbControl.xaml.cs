/*
 * Shows a grid whose selected row and the current item of its bound collection view follow each
 * other.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel.Composition;
using System.Windows;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.ComponentModel;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for SaveExportListToDbControl.xaml
    /// </summary>
    [Export("SaveExportListToDbControl", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SaveExportListToDbControl : UserControl
    {
        public SaveExportListToDbControl()
        {
            InitializeComponent();

            Datagrid1.ItemsSourceChanged += (s, e) => 
            {
                // Clearing the selection stops a row from the previous source from staying
                // selected.
                Datagrid1.SelectedItem = null;

                if (Datagrid1.ItemsSource is ICollectionView collectionView)
                {
                    // The handler is attached only when the source is a collection view. Otherwise
                    // only the selection-to-current direction below applies.
                    collectionView.CurrentChanged += (s1, e1) =>
                    {
                        Datagrid1.SelectedItem = collectionView.CurrentItem;
                    };
                }
            };
            ((ObservableCollection<object>)Datagrid1.SelectedItems).CollectionChanged += (s, e) => CollectionViewSource.GetDefaultView(Datagrid1.ItemsSource)?.MoveCurrentTo(Datagrid1.SelectedItem);
        }
    }
}
