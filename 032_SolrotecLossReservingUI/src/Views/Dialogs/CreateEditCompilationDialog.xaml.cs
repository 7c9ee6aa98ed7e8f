/*
 * Lets the user create or edit a compilation whose view model is the DataContext: two grids show
 * its weights and correlation matrix, and buttons pass file and column actions to the view model.
 * When the DataContext is set, the dialog subscribes to the view model's PropertyChanged and sizes
 * both grids. Cells are then fetched on demand through QueryCellInfo, and edits are parsed back
 * into the same arrays. A shared flag clears one grid's selection whenever the other changes. The
 * remove and edit buttons act on the first selected column range.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Solrotec.LossReserving.UI.ViewModel;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.Shared;

namespace Solrotec.LossReserving.UI.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for CreateEditCompilationDialog.xaml
    /// </summary>
    public partial class CreateEditCompilationDialog : ChromelessWindow
    {
        /// <summary>
        /// Set while this code is clearing a grid's selections, so the SelectionChanged raised by
        /// that clearing does not clear the other grid in turn.
        /// </summary>
        private bool isSelectionsChanging = false;

        public CreateEditCompilationDialog()
        {
            // Must run first, because the grids used by the next two calls are created here.
            InitializeComponent();
            SetupGridsSelectionManagement();
            SetupGridsData();
        }

        public string CompilationName => this.NameTextBox.Text;

        private void SetupGridsSelectionManagement()
        {
            // assert the consistency of the selected ranges between the datagrids
            this.WeightsDataGrid.SelectionChanged += (s, e) =>
            {
                // A new selection in the weights grid clears the correlation grid. The flag stops
                // that clearing from bouncing back and wiping the selection just made.
                if (!this.isSelectionsChanging)
                {
                    this.isSelectionsChanging = true;
                    this.CorrMatrixDataGrid.Model.Selections.Clear();
                    this.isSelectionsChanging = false;
                }
            };

            this.CorrMatrixDataGrid.SelectionChanged += (s, e) =>
            {
                if (!this.isSelectionsChanging)
                {
                    this.isSelectionsChanging = true;
                    this.WeightsDataGrid.Model.Selections.Clear();
                    this.isSelectionsChanging = false;
                }
            };
        }

        /// <summary>
        /// Null when the DataContext is missing or of another type; the grid handlers check for
        /// this.
        /// </summary>
        private CompilationCreateEditVM Compilation => this.DataContext as CompilationCreateEditVM;

        /// <summary>
        /// The grids show the view model's arrays with their headers in row and column 0: the
        /// weights (a row per exposure period; the premiums, then a column per input) and the
        /// correlation matrix (a row and a column per input). An edited cell is written into the
        /// array, which CommitChanges reads.
        /// </summary>
        private void SetupGridsData()
        {
            // The lambdas are evaluated on every cell query, so the grids always read the view
            // model's current arrays rather than ones captured at setup.
            ShowArray(this.WeightsDataGrid, c => c.Weights, c => c.RowHeaders, c => c.WeightColumnHeaders);
            ShowArray(this.CorrMatrixDataGrid, c => c.CorrelationMatrix, c => c.InputNames, c => c.InputNames);
            this.DataContextChanged += (s, e) =>
            {
                // Unsubscribing the previous view model stops its property changes from resizing
                // grids that now show another one.
                if (e.OldValue is INotifyPropertyChanged old)
                    old.PropertyChanged -= Compilation_PropertyChanged;
                if (e.NewValue is INotifyPropertyChanged vm)
                    vm.PropertyChanged += Compilation_PropertyChanged;
                // Sizes both grids to the new arrays, or to nothing when the new DataContext is
                // not a compilation view model.
                RefreshGrids();
            };
        }

        private void Compilation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two properties trigger a resize; changes to any other property leave the
            // grids as they are.
            if (e.PropertyName == nameof(CompilationCreateEditVM.Weights) || e.PropertyName == nameof(CompilationCreateEditVM.CorrelationMatrix))
                RefreshGrids();
        }

        private void RefreshGrids()
        {
            foreach (var (grid, values) in new[] { (this.WeightsDataGrid, this.Compilation?.Weights), (this.CorrMatrixDataGrid, this.Compilation?.CorrelationMatrix) })
            {
                // One extra row and column hold the headers; for example, a 3×4 weights array
                // gives 4 rows and 5 columns. A null array gives an empty grid.
                grid.Model.RowCount = values == null ? 0 : values.GetLength(0) + 1;
                grid.Model.ColumnCount = values == null ? 0 : values.GetLength(1) + 1;
                grid.InvalidateCells();
            }
        }

        private void ShowArray(UI.Controls.Grid.AriusGrid grid, Func<CompilationCreateEditVM, double[,]> values,
            Func<CompilationCreateEditVM, string[]> rowHeaders, Func<CompilationCreateEditVM, string[]> columnHeaders)
        {
            grid.Model.QueryCellInfo += (s, e) =>
            {
                var compilation = this.Compilation;
                // Shifting by one maps the header row and column to -1 and the first value to 0.
                int row = e.Cell.RowIndex - 1, column = e.Cell.ColumnIndex - 1;
                // Cells beyond the array, such as those left by counts not yet refreshed, are left
                // unfilled instead of throwing.
                if (compilation == null || row >= values(compilation).GetLength(0) || column >= values(compilation).GetLength(1))
                    return;
                // The corner cell (-1, -1) is blank, row -1 shows column headers and column -1
                // shows row headers.
                if (row < 0)
                    e.Style.CellValue = column < 0 ? string.Empty : columnHeaders(compilation)[column];
                else
                    e.Style.CellValue = column < 0 ? (object)rowHeaders(compilation)[row] : values(compilation)[row, column];
            };
            grid.Model.CommittedCellInfo += (s, e) =>
            {
                var compilation = this.Compilation;
                int row = e.Cell.RowIndex - 1, column = e.Cell.ColumnIndex - 1;
                // Edits to header cells and text that does not parse as a double are ignored. A
                // valid value is written into the view model's array in place.
                if (compilation != null && row >= 0 && column >= 0 && double.TryParse(Convert.ToString(e.Style.CellValue), out double value))
                    values(compilation)[row, column] = value;
            };
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            var compilation = (CompilationCreateEditVM)this.DataContext;

            // A non-empty message keeps the dialog open so the user can correct the input.
            var errorMessage = compilation.GetErrorMessage();

            if (!string.IsNullOrEmpty(errorMessage))
            {
                MessageBoxResult result = MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            else
            {
                // Setting DialogResult closes the window and returns true to the caller.
                this.DialogResult = true;
            }
        }

        private void AddModelButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog()
            {
                DefaultExt = ".csv",
                Filter = "Comma Delimited Files (.csv)|*.csv",
                Multiselect = true
            };

            if (dialog.ShowDialog() == true)
            {
                var compilation = this.DataContext as CompilationCreateEditVM;
                // All the selected files are passed in one call.
                compilation?.AddCSVFiles(dialog.FileNames);
            }
        }

        private void RemoveModelButton_Click(object sender, RoutedEventArgs e)
        {
            // Stays null when neither grid has a selected column range, so no error is shown in
            // that case.
            bool? removed = null;
            var compilation = (CompilationCreateEditVM)this.DataContext;
            // Removal through the weights grid is allowed only in weighted-average mode. In any
            // other mode a selection there counts as refused.
            DoForGridRange(this.WeightsDataGrid, (GridRangeInfo range) =>
            {
                if (compilation.CompilationType == CompilationType.WeightedAverage)
                {
                    removed = compilation?.RemoveCSVFiles(range.Left - 1, range.Right - 1);
                }
                else
                {
                    removed = false;
                }
            });

            // The correlation grid removes columns only in Sum mode; otherwise it leaves the
            // earlier outcome unchanged.
            DoForGridRange(this.CorrMatrixDataGrid, (GridRangeInfo range) =>
            {
                if (compilation.CompilationType == CompilationType.Sum)
                {
                    removed = compilation?.RemoveCSVFiles(range.Left - 1, range.Right - 1);
                }
            });

            // False means a removal was refused here or by the view model.
            if (removed == false)
            {
                MessageBoxResult result = MessageBox.Show("Cannot remove this column.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void EditCsvButton_Click(object sender, RoutedEventArgs e)
        {
            var compilation = (CompilationCreateEditVM)this.DataContext;

            if (compilation.CompilationType == CompilationType.WeightedAverage)
            {
                DoForGridRange(this.WeightsDataGrid, (GridRangeInfo range) =>
                {
                    // Only a single whole column can be edited; wider selections do nothing.
                    if (range.IsCols && range.Left == range.Right)
                    {
                        // data file columns start at index 2 in the weights table
                        int index = range.Left - 2;

                        // An index that maps to no file is reported by EditCSVFilePath.
                        EditCSVFilePath(compilation, index);
                    }
                });
            }
            else
            {
                DoForGridRange(this.CorrMatrixDataGrid, (GridRangeInfo range) =>
                {
                    if (range.IsCols && range.Left == range.Right)
                    {
                        // data file columns start at index 1 in the corr matrix table
                        int index = range.Left - 1;

                        EditCSVFilePath(compilation, index);
                    }
                });
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var compilation = (CompilationCreateEditVM)this.DataContext;

            // The correlation grid is shown only for Sum compilations.
            this.CorrMatrixDataGridContainer.Visibility =
                compilation.CompilationType == CompilationType.Sum
                ? Visibility.Visible
                : Visibility.Collapsed;

            compilation.SwitchCompilationType();

            // make sure the selections are cleared, too
            this.isSelectionsChanging = true;
            // The flag stops the cross-clearing handlers from reacting to these two clears.
            this.WeightsDataGrid.Model.Selections.Clear();
            this.CorrMatrixDataGrid.Model.Selections.Clear();
            this.isSelectionsChanging = false;
        }

        private void OutputIterationsTB_LostFocus(object sender, RoutedEventArgs e)
        {
            var compilation = (CompilationCreateEditVM)this.DataContext;
            // Reformats the entered iteration count when the text box loses focus.
            compilation.FormatOutputIterations();
        }

        static void EditCSVFilePath(CompilationCreateEditVM compilation, int index)
        {
            // A null path means the index maps to no data file, which leads to the error below.
            var csvFilePath = compilation.GetCSVFile(index);

            if (csvFilePath != null)
            {
                var dialog = new EditCsvFile();
                dialog.SetPath(csvFilePath);

                if (dialog.ShowDialog() == true)
                {
                    // The view model is updated only when the edit dialog is confirmed.
                    compilation.SetCSVFile(index, dialog.GetPath(), dialog.GetAbbreviatedName());
                }
            }
            else
            {
                MessageBoxResult result = MessageBox.Show("Can't edit this column", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        static void DoForGridRange(UI.Controls.Grid.AriusGrid grid, Action<GridRangeInfo> action)
        {
            // Only the first selected range is checked, and only a column range triggers the
            // action; cell or row selections are ignored.
            if (grid.Model.Selections.Ranges.Count > 0)
            {
                var range = grid.Model.Selections.Ranges[0];

                if (range.IsCols)
                {
                    action.Invoke(range);
                }
            }
        }
    }
}
