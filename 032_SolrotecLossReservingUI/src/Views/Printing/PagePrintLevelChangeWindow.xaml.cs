/*
 * Hosts a dialog in which a grid edits the print levels of a
 * PrintingPagePrintLevelChangeViewModel. The grid's selection and the current item of its
 * collection view follow each other both ways: moving the view's current item selects that row,
 * and selecting a row moves the view's current item. OK closes with a true DialogResult, and
 * unloading disposes the window's children.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using Solrotec.LossReserving.UI.ViewModel;
using Solrotec.LossReserving.UI.ViewModel.Printing;
using Solrotec.LossReserving.UI.Controls.Grid;
using Solrotec.LossReserving.UI.Common.Helpers;

namespace Solrotec.LossReserving.UI.Views.Printing
{
    /// <summary>
    /// Interaction logic for PagePrintLevelChangeWindow.xaml
    /// </summary>
    public partial class PagePrintLevelChangeWindow : Window
    {
        private List<PrintingLevelViewModel> _printLevelItems;

        /// <summary>
        /// The grid edits the view model's levels through PrintingLevelItems, whose current row the
        /// delete command removes.
        /// </summary>
        public PagePrintLevelChangeWindow(PrintingPagePrintLevelChangeViewModel viewModel)
        {
            InitializeComponent();
            Unloaded += OnUnloaded;

            _printLevelItems = viewModel.PrintingLevels;

            PrintLevelGrid.ModelLoaded += (s, e) =>
            {
                // Header text wraps instead of being trimmed, so long column titles stay readable,
                // centred with 10/3 margins.
                PrintLevelGrid.Model.HeaderStyle.TextWrapping = TextWrapping.Wrap;
                PrintLevelGrid.Model.HeaderStyle.TextTrimming = TextTrimming.None;
                PrintLevelGrid.Model.HeaderStyle.TextMargins = new Syncfusion.Windows.Controls.Cells.CellMarginsInfo(10, 3, 10, 3);
                PrintLevelGrid.Model.HeaderStyle.HorizontalAlignment = HorizontalAlignment.Center;
                PrintLevelGrid.Model.Options.CurrentCellBorder = Brushes.Black;
                PrintLevelGrid.Model.Options.CurrentCellBorderWidth = 1;

                // Header row 0 is resized after the style change so its height fits the wrapped
                // titles.
                PrintLevelGrid.Model.ResizeRowsToFit(Syncfusion.Windows.Controls.Grid.GridRangeInfo.Row(0));
            };

            PrintLevelGrid.ItemsSourceChanged += (s,e) =>
                {
                    var printLevelView = PrintLevelGrid.ItemsSource as System.ComponentModel.ICollectionView;
                    if (printLevelView == null)
                        return;

                    // A handler is attached to each collection view the grid receives, so the
                    // grid's selected item follows that view's current item.
                    printLevelView.CurrentChanged += (s1, e1) => 
                        { 
                            PrintLevelGrid.SelectedItem = printLevelView.CurrentItem; 
                        };
                };

            PrintLevelGrid.SelectedItems.CollectionChanged += (s, e) =>
                {
                    // This is the reverse direction: selecting a row makes it the current item of
                    // the source's default view, and nothing moves when there is no view.
                    var collectionView = CollectionViewSource.GetDefaultView(PrintLevelGrid.ItemsSource);
                    if (collectionView != null)
                        collectionView.MoveCurrentTo(PrintLevelGrid.SelectedItem);
                };

            // Set after the handlers, so they see the bound level view (a level just added
            // selects its row).
            this.DataContext = viewModel;
        }

        void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Disposal is queued at Background priority, so it runs after the unload has finished
            // rather than during it.
            this.Dispatcher.InvokeAsync(() => DisposeHelper.DisposeAllChildren(this), DispatcherPriority.Background);
        }

        /// <summary>
        /// The direct cast fails if DataContext holds any other type.
        /// </summary>
        public PrintingPagePrintLevelChangeViewModel ViewModel => (PrintingPagePrintLevelChangeViewModel)DataContext;

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // A true DialogResult tells the caller of ShowDialog that the edits were accepted.
            DialogResult = true;
            Close();
        }

    }
}
