/*
 * A user control created anew for each import under the name "LoadExportListFromDbControl", whose
 * grid selection is kept in step with the current item of its source's collection view in both
 * directions.
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Syncfusion.Windows.ComponentModel;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Tools;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    [Export("LoadExportListFromDbControl", typeof(UserControl))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class LoadExportListFromDbControl
    {
        public LoadExportListFromDbControl()
        {
            InitializeComponent();

            // Each new source clears the old selection and, if it is a collection view, moves the
            // grid's selection whenever that view's current item moves.
            Datagrid1.ItemsSourceChanged += (s, e) =>
            {
                Datagrid1.SelectedItem = null;

                ICollectionView view = Datagrid1.ItemsSource as ICollectionView;
                if (view != null)
                {
                    view.CurrentChanged += (s1, e1) =>
                    {
                        Datagrid1.SelectedItem = view.CurrentItem;
                    };
                }
            };

            Datagrid1.SelectedItems.CollectionChanged += (s, e) =>
            {
                // The default view of the source is used so that a source that is not a collection
                // view still gets its current item moved.
                ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(Datagrid1.ItemsSource);
                // With several rows selected, SelectedItem is only one of them, and that row
                // becomes the current item.
                if (view != null) view.MoveCurrentTo(Datagrid1.SelectedItem);
            };
        }
    }
}
