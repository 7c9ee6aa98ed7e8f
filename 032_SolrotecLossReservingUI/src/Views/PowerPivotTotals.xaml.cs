/*
 * Window that shows a pivot grid driven by a PowerPivotTotalsViewModel. The view model's
 * PivotEngine feeds the grid, and its Dimensions, Datasets and SelectedDataset are bound to the
 * schema designer. On load the view finds the busy indicator, switches it on whenever
 * SchemaChanging fires, forces deferred layout updates and selects the first dataset. The designer
 * is enabled only when DataLoaded reports at least one dataset. The export button saves the grid
 * to an .xlsx file and opens it.
 */
using Microsoft.Win32;
using Solrotec.LossReserving.UI.Controls;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Syncfusion.Windows.Controls.PivotGrid;
using Syncfusion.Windows.Controls.PivotGrid.Converter;
using Syncfusion.Windows.Tools.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Solrotec.LossReserving.UI.Views
{
    /// <summary>
    /// Interaction logic for PowerPivotTotals.xaml
    /// </summary>
    public partial class PowerPivotTotals
    {
        public PowerPivotTotals()
        {
            // InitializeComponent runs before the view model is created because pivotGrid1 and
            // pivotSchemaDesigner1 must exist before they are wired to it.
            InitializeComponent();

            VM = new PowerPivotTotalsViewModel();
            pivotGrid1.PivotEngine = VM.PivotEngine;

            pivotSchemaDesigner1.SetBinding(PivotTableBuilder.DimensionsProperty, new Binding
            {
                Path = new PropertyPath("Dimensions"),
                Source = VM
            });
            pivotSchemaDesigner1.SetBinding(PivotTableBuilder.DatasetsProperty, new Binding
            {
                Path = new PropertyPath("Datasets"),
                Source = VM
            });
            // Two-way binding, so a dataset picked in the designer flows back to the view model.
            pivotSchemaDesigner1.SetBinding(PivotTableBuilder.SelectedDatasetProperty, new Binding
            {
                Path = new PropertyPath("SelectedDataset"),
                Source = VM,
                Mode = BindingMode.TwoWay
            });

            Loaded += (s, e) =>
            {
                // The busy indicator can only be found once the visual tree is loaded; this view
                // only ever sets IsBusy to true.
                var busyindicator = MyVisualTreeHelper.FindDescendant<BusyIndicator>(this);
                //Set the busy indicator
                VM.SchemaChanging += (a, c) => { busyindicator.IsBusy = true; };

                //Can't revert back to layoutupdate from the menu. Therefore disabling this feature
                pivotSchemaDesigner1.DeferLayoutUpdateCheckBox.Visibility = Visibility.Hidden;
                pivotGrid1.DeferLayoutUpdate = true;

                // The first dataset, or null for an empty list, is selected and passes through the
                // two-way binding to the designer.
                if (VM.Datasets != null)
                    VM.SelectedDataset = VM.Datasets.FirstOrDefault();
            };

            //Disable the Option Menu until data is loaded
            VM.DataLoaded += (s, e) =>
            {
                // If Datasets is null, IsEnabled is left as it is.
                if (VM.Datasets != null)
                    pivotSchemaDesigner1.IsEnabled = VM.Datasets.Count > 0;
            };
        }

        #region Public Properties

        public PowerPivotTotalsViewModel VM
        {
            get
            {
                return (PowerPivotTotalsViewModel)DataContext;
            }
            set { DataContext = value; }
        }

        #endregion

        private void btnExporToExcel_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();

            saveDialog.DefaultExt = "xlsx";
            saveDialog.Filter = "Excel file (.xlsx)|*.xlsx";

            var success = saveDialog.ShowDialog();
            if (success == true)
            {
                // Export is cell by cell in Excel 2007 format. After a successful write the file
                // is opened with Process.Start, and a failure in either step is shown in a message
                // box.
                var converter = new GridExcelExport(pivotGrid1, Syncfusion.XlsIO.ExcelVersion.Excel2007);
                converter.ExportMode = ExportModes.Cell;
                var filename = saveDialog.FileName;

                try
                {
                    converter.Export(filename);
                    System.Diagnostics.Process.Start(filename);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

    }
}
