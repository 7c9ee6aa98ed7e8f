/*
 * Shows a method definition's columns in a Syncfusion grid turned on its side: each grid column
 * from 1 upward is one ColumnDefinitionVM, each row is one of its settings, and grid column 0
 * holds static row labels. InitGrid runs on every DataContext change, writes the labels, and fills
 * one grid column per view model column through DisplayColumns and DisplayColumn. UpdateGrid then
 * refreshes the column numbers, ultimate flags, names and formula status, and paints or clears the
 * highlight on one column. Edits come back through the grid's current-cell events, which write to
 * the selected column's view model and call UpdateGrid again. The insert and delete buttons run
 * view model commands and then insert or remove the matching grid column, with grid column index
 * equal to view model index plus one throughout.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Media;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Controls.Grid;
using Solrotec.LossReserving.UI.ViewModel.VM;
using Solrotec.LossReserving.UI.ViewModel;
using Belnevan.Client.Common;
using Syncfusion.Windows.Controls.Grid;
using Syncfusion.Windows.ComponentModel;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// Interaction logic for ColumnDefinitionTableControl.xaml
    /// </summary>
    public partial class ColumnDefinitionTableControl : UserControl
    {
        /// <summary>
        /// Set while UpdateGrid rewrites cells, so gridControl_CurrentCellChanged ignores any
        /// change raised during those writes instead of pushing it back into the view model.
        /// </summary>
        private bool _updating;

        /// <summary>
        /// Background brushes that UpdateGrid paints on every row of one grid column to mark it as
        /// the selected column or to clear that mark.
        /// </summary>
        SolidColorBrush _selectedHeaderBrush;
        SolidColorBrush _unselectedHeaderBrush;

        /// <summary>
        /// Grid row numbers, one per setting. They must match the order of the label array in
        /// InitGrid, because row r of column 0 gets cellBindings[r]; for example "Header" is the
        /// fourth label, so HeaderRowIndex is 3.
        /// </summary>
        const int ColNumberRowIndex = 0;
        const int IsUltimateRowIndex = 1;
        const int NameRowIndex = 2;
        const int HeaderRowIndex = 3;
        const int DisplayRowIndex = 4;
        const int DecimalsRowIndex = 5;
        const int TotalsRowIndex = 6;
        const int AverageRowIndex = 7;
        const int LinearRowIndex = 8;
        const int ExpCurveRowIndex = 9;
        const int HideColumnRowIndex = 10;
        const int FormulaValidRowIndex = 11;

        /// <summary>
        /// Text for the formula row, paired with the green or red brush chosen by
        /// GetIsFormulaValidBrush for the same flag.
        /// </summary>
        const string FormulaIsOk = "OK";
        const string FormulaIsNotOk = "Not OK";

        readonly SolidColorBrush _greenBrush;
        readonly SolidColorBrush _redBrush;

        /// <summary>
        /// Each brush is created once here and the same instance is returned for every cell that
        /// uses it, so refreshing the grid does not create new brushes.
        /// </summary>
        public ColumnDefinitionTableControl()
        {
            InitializeComponent();

            Color color1 = (Color)ColorConverter.ConvertFromString("#603399FF");
            _selectedHeaderBrush = new SolidColorBrush(color1);

            Color color2 = (Color)ColorConverter.ConvertFromString("#FFFFFFFF");
            _unselectedHeaderBrush = new SolidColorBrush(color2);

            _greenBrush = new SolidColorBrush(Colors.Green);
            _redBrush = new SolidColorBrush(Colors.Red);
        }

        /// <summary>
        /// Casts DataContext directly, so a DataContext of any other type throws
        /// InvalidCastException, while a null DataContext yields null, which most methods below
        /// check for.
        /// </summary>
        public MethodDefinitionVM MethodDefinitionVM { get { return (MethodDefinitionVM)DataContext; } }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // A new DataContext means a new method definition, so the whole grid is rebuilt;
            // InitGrid resets ColumnCount to 1 before adding the new columns.
            if (e.Property == FrameworkElement.DataContextProperty)
            {
                InitGrid();
            }
        }

        /// <summary>
        /// LostFocus bubbles up from any element inside the control. When it comes from a TextBox
        /// in this grid and the current cell is still editing, the edit is ended so the typed value
        /// is committed rather than left in the editor.
        /// </summary>
        protected void OnGridLostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null && IsInsideGrid(textBox))
            {
                var cell = gridControl.CurrentCell;
                if (cell != null && cell.IsEditing)
                {
                    cell.EndEdit();
                }
            }
        }

        /// <summary>
        /// Walks up the logical tree from o and returns true as soon as gridControl is found,
        /// including when o is the grid itself; an object that is not a DependencyObject returns
        /// false at once.
        /// </summary>
        bool IsInsideGrid(object o)
        {
            for (DependencyObject p = o as DependencyObject; p != null; p = LogicalTreeHelper.GetParent(p))
            {
                if (p == gridControl)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps at most one ultimate column. Setting true first clears every column, then sets the
        /// one at index (zero-based view model index); setting false clears only that column. For
        /// example, with column 1 ultimate, SetIsUltimate(2, true) leaves only column 2 ultimate.
        /// </summary>
        void SetIsUltimate(int index, bool value)
        {
            if (value)
            {
                foreach (var col in MethodDefinitionVM.Columns)
                {
                    col.IsUltimate = false;
                }
            }
            MethodDefinitionVM.Columns[index].IsUltimate = value;
        }

        string GetIsFormulaValidMessage(bool isValid)
        {
            return isValid ? FormulaIsOk : FormulaIsNotOk;
        }

        SolidColorBrush GetIsFormulaValidBrush(bool isValid)
        {
            return isValid ? _greenBrush : _redBrush;
        }

        #region Button Handlers
        /// <summary>
        /// Clears the highlight on the old selection, runs the view model's insert command, then
        /// inserts a grid column where the selection now points and fills it from the selected
        /// column.
        /// </summary>
        private void InsertBeforeButton_Click(object sender, RoutedEventArgs e)
        {
            // Update bId
            int bId = MethodDefinitionVM.SelectedColumnIndex + 1;
            // Grid column of the selection before the command is SelectedColumnIndex + 1; painting
            // it unselected stops it staying highlighted after the insert shifts columns.
            UpdateGrid(bId, false);

            // Update Interface
            MethodDefinitionVM.InsertBefore.Execute(null);
            // Read after the command has run, so the view model decides where the new column sits
            // and the grid follows it.
            int index = MethodDefinitionVM.SelectedColumnIndex + 1;
            // Any active cell is deactivated before the column layout changes, so no cell stays
            // active while columns shift around it.
            if (gridControl.CurrentCell != null)
            {
                gridControl.CurrentCell.Deactivate();
            }
            ((GridControlBase)gridControl).Model.InsertColumns(index, 1);

            // Update the newly inserted Column
            DisplayColumn(index, MethodDefinitionVM.SelectedColumn);

            // Update aId
            UpdateGrid(index, true);

            // Puts the current cell on the column-number row of the newly inserted column.
            gridControl.CurrentCell.MoveTo(0, index);
        }

        /// <summary>
        /// Same sequence as InsertBeforeButton_Click; only the view model command differs, and it
        /// decides which side of the old selection the new column goes.
        /// </summary>
        private void InsertAfterButton_Click(object sender, RoutedEventArgs e)
        {
            // Update bId
            int bId = MethodDefinitionVM.SelectedColumnIndex + 1;
            // Clears the highlight on the column that was selected before the insert.
            UpdateGrid(bId, false);

            // Update Interface
            MethodDefinitionVM.InsertAfter.Execute(null);
            // Grid position of the new column, taken from the selection the command leaves behind.
            int index = MethodDefinitionVM.SelectedColumnIndex + 1;
            // Deactivated before InsertColumns, as in the insert-before handler.
            if (gridControl.CurrentCell != null)
            {
                gridControl.CurrentCell.Deactivate();
            }

            ((GridControlBase)gridControl).Model.InsertColumns(index, 1);
            // Fills every row of the new grid column from the newly selected view model column.
            DisplayColumn(index, MethodDefinitionVM.SelectedColumn);
                       
            // Update aId
            UpdateGrid(index, true);

            // Moves the current cell onto the new column's number row.
            gridControl.CurrentCell.MoveTo(0, index);
        }

        /// <summary>
        /// Removes the selected column from the view model and the matching grid column, then
        /// highlights whatever the view model selects next.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Update bId
            int bId = MethodDefinitionVM.SelectedColumnIndex + 1;
            // Runs before the empty check, so with no selection (index -1) bId is 0 and this
            // paints the label column unselected.
            UpdateGrid(bId, false);

            // SelectedColumnIndex of -1 means no column is selected, so there is nothing to
            // delete.
            if (MethodDefinitionVM.SelectedColumnIndex < 0)
            {
                return;
            }

            // Update Interface
            if (gridControl.CurrentCell != null)
            {
                // The current cell is deactivated before its column can be removed.
                gridControl.CurrentCell.Deactivate();
            }
            // The grid column removed is bId, captured before the command, because after deletion
            // the selection points at a different column.
            MethodDefinitionVM.Delete.Execute(null);
            ((GridControlBase)gridControl).Model.RemoveColumns(bId, 1);

            // Update aId
            int aId = MethodDefinitionVM.SelectedColumnIndex + 1;
            // aId is the grid column of the selection the view model keeps after deleting.
            UpdateGrid(aId, true);

            // Places the current cell on the number row of the newly selected column.
            gridControl.CurrentCell.MoveTo(0, aId);
        }
        #endregion

        /// <summary>
        /// Resets the grid to a single label column with one row per setting, sets grid options,
        /// then adds the data columns through DisplayColumns and highlights grid column 1, the
        /// first view model column.
        /// </summary>
        public void InitGrid()
        {
            string[] cellBindings = { "Column No", "Column is Ultimate", "Name", "Header", "Display", "Decimals", "Totals",
                                      "Average", "Linear Trend", "Exp Curve", "Hide Column", "Formula",
            };

            // No built-in header rows or columns are used, so row 0 and column 0 are ordinary
            // cells and the row constants index the grid directly.
            gridControl.Model.HeaderRows = 0;
            gridControl.Model.HeaderColumns = 0;
            gridControl.Model.ColumnCount = 1;
            gridControl.Model.RowCount = cellBindings.Length;

            // Other Grid Attributes
            gridControl.Model.Options.AllowSelection = GridSelectionFlags.None;
            // Cells enter edit mode only on double click; tab moves between cells like a
            // spreadsheet, and the last column stretches to fill the width.
            gridControl.Model.Options.ActivateCurrentCellBehavior = GridCellActivateAction.DblClickOnCell;
            gridControl.Model.Options.ColumnSizer = GridControlLengthUnitType.AutoFillLastColumn;
            gridControl.Model.Options.ExcelLikeTabNavigation = true;

            // Set the row headers - Row header widths don't seem to set right, so col0 is the row headers
            for (int r = 0; r < cellBindings.Length; r++)
            {
                gridControl.Model[r, 0].CellValue = cellBindings[r];
                gridControl.Model[r, 0].CellType = "Static";
                gridControl.Model[r, 0].VerticalAlignment = System.Windows.VerticalAlignment.Center;
            }
            // Fixed width for the label column.
            gridControl.ColumnWidths[0] = 120;

            // Hide the ultimate row for advanced method definitions
            if (MethodDefinitionVM != null && MethodDefinitionVM.CurrentObjectType == Prirebex.Model.DataObjectType.FunctionMethodDefinition)
            {
                // A zero height hides the row without removing it, so every later row keeps the
                // index its constant names.
                gridControl.RowHeights[1] = 0;
            }
            DisplayColumns();
            // Highlights grid column 1; when there are no columns UpdateGrid skips the highlight
            // and returns after refitting rows.
            UpdateGrid(1, true);
        }

        /// <summary>
        /// Does nothing for a null or empty column list. Otherwise inserts one grid column per view
        /// model column after the label column and fills each with DisplayColumn, so view model
        /// index k lands in grid column k + 1.
        /// </summary>
        private void DisplayColumns()
        {
            if (MethodDefinitionVM == null || MethodDefinitionVM.Columns == null || MethodDefinitionVM.Columns.Count == 0)
                return;

            gridControl.Model.InsertColumns(1, MethodDefinitionVM.Columns.Count);

            int ci = 1;
            foreach (ColumnDefinitionVM p in MethodDefinitionVM.Columns)
            {
                DisplayColumn(ci, p);
                ci++;
            }

            // Resize and invalidate
            gridControl.Model.ResizeRowsToFit(GridRangeInfo.Rows(HeaderRowIndex, HeaderRowIndex), GridResizeToFitOptions.NoAutoShrink);
            gridControl.InvalidateMeasure();
            gridControl.InvalidateArrange();

            // Starts with the current cell on the number row of the first data column.
            gridControl.CurrentCell.MoveTo(0, 1);
        }

        /// <summary>
        /// Writes all twelve setting cells of grid column index from cd and sets each cell's type
        /// and template. The number written here is "(index)"; UpdateGrid later replaces it with a
        /// count that skips hidden columns.
        /// </summary>
        private void DisplayColumn(int index, ColumnDefinitionVM cd)
        {
            // Column Number
            string strColNumber = "(" + index.ToString() + ")";
            // Column-number cells are static, so they cannot be edited.
            gridControl.Model[ColNumberRowIndex, index].CellValue = strColNumber;
            gridControl.Model[ColNumberRowIndex, index].CellType = "Static";
            gridControl.Model[ColNumberRowIndex, index].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            gridControl.Model[ColNumberRowIndex, index].VerticalAlignment = System.Windows.VerticalAlignment.Center;

            // Is Ultimate Column
            bool isUltimate = cd.IsUltimate;
            // The ultimate cell holds a bool drawn with the RadioButtonTemplate resource for both
            // display and editing; gridControl_CurrentCellChanged reads the edited value back.
            gridControl.Model[IsUltimateRowIndex, index].CellValue = isUltimate;
            gridControl.Model[IsUltimateRowIndex, index].CellType = "DataBoundTemplate";
            gridControl.Model[IsUltimateRowIndex, index].CellItemTemplateKey = "RadioButtonTemplate";
            gridControl.Model[IsUltimateRowIndex, index].CellEditTemplateKey = "RadioButtonTemplate";
            gridControl.Model[IsUltimateRowIndex, index].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            gridControl.Model[IsUltimateRowIndex, index].VerticalAlignment = System.Windows.VerticalAlignment.Center;

            // Repeats the InitGrid rule so a column added later still leaves the ultimate row
            // hidden for function method definitions.
            if (MethodDefinitionVM != null && MethodDefinitionVM.CurrentObjectType == Prirebex.Model.DataObjectType.FunctionMethodDefinition)
            {
                gridControl.RowHeights[1] = 0;
            }

            // Column Name
            string name = cd.Name;
            // Name edits are read back in OnCurrentCellEditingComplete.
            gridControl.Model[NameRowIndex, index].CellValue = name;
            gridControl.Model[NameRowIndex, index].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            gridControl.Model[NameRowIndex, index].VerticalAlignment = System.Windows.VerticalAlignment.Center;
            gridControl.Model[NameRowIndex, index].TextTrimming = System.Windows.TextTrimming.None;

            // Column Header
            string header = cd.Header;
            // Wrapping plus AcceptsReturn allows headers of several lines; rows are refit to them
            // in DisplayColumns and UpdateGrid.
            gridControl.Model[HeaderRowIndex, index].CellValue = header;
            gridControl.Model[HeaderRowIndex, index].TextWrapping = System.Windows.TextWrapping.Wrap;
            gridControl.Model[HeaderRowIndex, index].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            gridControl.Model[HeaderRowIndex, index].VerticalAlignment = System.Windows.VerticalAlignment.Center;
            gridControl.Model[HeaderRowIndex, index].AcceptsReturn = true;

            // Display Types - number, currency or percent
            string displayValue = cd.DisplayType.ToString();
            // The DisplayType value Fixed is shown as "Number"; gridControl_CurrentCellChanged
            // maps "Number" back to Fixed, and the other choices must match enum names exactly so
            // Enum.Parse accepts them.
            if (displayValue == "Fixed")
            {
                displayValue = "Number";
            }
            // Exclusive drop-down style limits the cell to the listed choices, so only these three
            // strings can come back.
            GridStyleInfo gsi = gridControl.Model[DisplayRowIndex, index];
            gsi.CellType = "ComboBox";
            gsi.ChoiceList = new System.Collections.Specialized.StringCollection() { "Number", "Currency", "Percent" };
            gsi.DropDownStyle = GridDropDownStyle.Exclusive;
            gridControl.Model[DisplayRowIndex, index].CellValue = displayValue;
            gridControl.Model[DisplayRowIndex, index].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            gridControl.Model[DisplayRowIndex, index].VerticalAlignment = System.Windows.VerticalAlignment.Center;
            gridControl.Model[DisplayRowIndex, index].StaysOpenOnEdit = true;

            // Decimals
            MakeCheckboxCell(DecimalsRowIndex, index, cd.DisplayDecimals);
            
            // Totals - None, Sum or Formula
            string totalsType = cd.TotalingType.ToString();
            // Choices must equal the TotalingType enum names, because
            // gridControl_CurrentCellChanged parses the selected text straight back into that
            // enum.
            gsi = gridControl.Model[TotalsRowIndex, index];
            gsi.CellType = "ComboBox";
            gsi.ChoiceList = new System.Collections.Specialized.StringCollection() { "None", "Sum", "Formula" };
            gsi.DropDownStyle = GridDropDownStyle.Exclusive;
            gridControl.Model[TotalsRowIndex, index].CellValue = totalsType;
            gridControl.Model[TotalsRowIndex, index].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            gridControl.Model[TotalsRowIndex, index].VerticalAlignment = System.Windows.VerticalAlignment.Center;
            gridControl.Model[TotalsRowIndex, index].StaysOpenOnEdit = true;

            // Average
            MakeCheckboxCell(AverageRowIndex, index, cd.IncludeAverage);
            // LinearTrend
            MakeCheckboxCell(LinearRowIndex, index, cd.IncludeLTrend);
            // Exponential
            MakeCheckboxCell(ExpCurveRowIndex, index, cd.IncludeExpCurve);
            // HideColumn
            MakeCheckboxCell(HideColumnRowIndex, index, cd.IsHidden);

            // Formula validity
            gridControl.Model[FormulaValidRowIndex, index].CellValue = GetIsFormulaValidMessage(cd.IsValid);
            // Formula status is static text coloured green or red from cd.IsValid.
            gridControl.Model[FormulaValidRowIndex, index].CellType = "Static";
            gridControl.Model[FormulaValidRowIndex, index].Foreground = GetIsFormulaValidBrush(cd.IsValid);
            gridControl.Model[FormulaValidRowIndex, index].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            gridControl.Model[FormulaValidRowIndex, index].VerticalAlignment = System.Windows.VerticalAlignment.Center;
        }

        /// <summary>
        /// Makes a centred two-state check box holding value; with IsThreeState off the cell shows
        /// checked or unchecked only.
        /// </summary>
        void MakeCheckboxCell(int row, int column, bool value)
        {
            gridControl.Model[row, column].CellValue = value;
            gridControl.Model[row, column].CellType = "CheckBox";
            gridControl.Model[row, column].IsThreeState = false;
            gridControl.Model[row, column].HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            gridControl.Model[row, column].VerticalAlignment = System.Windows.VerticalAlignment.Center;
        }

        /// <summary>
        /// Rewrites the formula status text and colour for every column, mapping view model index i
        /// to grid column i + 1.
        /// </summary>
        private void UpdateIsFormulaValidRow()
        {
            if (MethodDefinitionVM == null)
                return;

            for (int i = 0; i < MethodDefinitionVM.Columns.Count; ++i)
            {
                var cd = MethodDefinitionVM.Columns[i];
                gridControl.Model[FormulaValidRowIndex, i + 1].CellValue = GetIsFormulaValidMessage(cd.IsValid);
                gridControl.Model[FormulaValidRowIndex, i + 1].Foreground = GetIsFormulaValidBrush(cd.IsValid);
            }

            gridControl.Model.InvalidateCell(GridRangeInfo.Rows(FormulaValidRowIndex, MethodDefinitionVM.Columns.Count));
        }

        /// <summary>
        /// Installed on the view model by UpdateGrid as a callback; refreshes the formula status of
        /// only the selected column with the given flag, and does nothing when no column is
        /// selected.
        /// </summary>
        private void UpdateIsFormulaValidColumn(bool isValid)
        {
            if (MethodDefinitionVM == null)
                return;

            int index = MethodDefinitionVM.SelectedColumnIndex;
            if (index == -1)
                return;

            gridControl.Model[FormulaValidRowIndex, index + 1].CellValue = GetIsFormulaValidMessage(isValid);
            gridControl.Model[FormulaValidRowIndex, index + 1].Foreground = GetIsFormulaValidBrush(isValid);
            gridControl.Model.InvalidateCell(GridRangeInfo.Cell(FormulaValidRowIndex, index + 1));
        }

        /// <summary>
        /// col is a grid column index (data columns start at 1) and isSelectedColumn picks the
        /// highlight or the plain brush for it. Syncs ultimate flags, names and numbers for every
        /// column while _updating is set, then paints col, refits the header row, may move the
        /// current cell, and rewrites the formula row.
        /// </summary>
        public void UpdateGrid(int col, bool isSelectedColumn)
        {
            _updating = true;

            if (MethodDefinitionVM == null)
            {
                return;
            }
            
            // Hooks UpdateIsFormulaValidColumn into the view model so formula validity for the
            // selected column can be pushed to the grid.
            if (MethodDefinitionVM.UpdateColumnDefinitionsGridCallBack == null)
            {
                MethodDefinitionVM.UpdateColumnDefinitionsGridForColumnCallBack = UpdateIsFormulaValidColumn;
            }
            
            if (MethodDefinitionVM.UpdateColumnDefinitionsGridForColumnCallBack == null)
            {
                MethodDefinitionVM.UpdateColumnDefinitionsGridForColumnCallBack = UpdateIsFormulaValidColumn;
            }

            if (MethodDefinitionVM.Columns != null)
            {
                int i = 1;
                int n = 1;
                foreach (ColumnDefinitionVM cd in MethodDefinitionVM.Columns)
                {
                    bool value = cd.IsUltimate;

                    // IsUltimate
                    if (gridControl.Model[IsUltimateRowIndex, i] != null && gridControl.Model[IsUltimateRowIndex, i].CellValue != null && gridControl.Model[IsUltimateRowIndex, i].CellValue is bool && (bool)gridControl.Model[IsUltimateRowIndex, i].CellValue != value)
                    {
                        gridControl.Model[IsUltimateRowIndex, i].CellValue = value;
                        gridControl.Model.InvalidateCell(GridRangeInfo.Rows(IsUltimateRowIndex, i));
                    }

                    // Hidden columns show "(Hidden)" and do not advance the count; for example
                    // visible, hidden, visible gives "(1)", "(Hidden)", "(2)".
                    string colNumber = string.Empty;
                    if (cd.IsHidden)
                    {
                        colNumber = "(Hidden)";
                    }
                    else
                    {
                        colNumber = "(" + n.ToString() + ")";
                        n++;
                    }

                    // Name
                    gridControl.Model[2, i].CellValue = cd.Name;
                    // Rows 2 and 0 here are the name row and the column-number row.
                    gridControl.Model.InvalidateCell(GridRangeInfo.Rows(2, i));

                    // ColNumber
                    gridControl.Model[0, i].CellValue = colNumber;
                    gridControl.Model.InvalidateCell(GridRangeInfo.Rows(0, i));

                    // Increment Index
                    i++;
                }
            }

            // Cleared before the highlight and MoveTo below, so a current-cell change raised by
            // them is handled by gridControl_CurrentCellChanged as usual.
            _updating = false;
            
            // Paints every row of grid column col, including the number row, with the chosen
            // brush.
            if (MethodDefinitionVM.Columns.Count > 0)
            {
                for (int i = 0; i < gridControl.Model.RowCount; ++i)
                {
                    if (isSelectedColumn)
                    {
                        gridControl.Model[i, col].Background = _selectedHeaderBrush;
                    }
                    else
                    {
                        gridControl.Model[i, col].Background = _unselectedHeaderBrush;
                    }
                    gridControl.Model.InvalidateCell(GridRangeInfo.Rows(i, col));
                }
            }

            // Names or headers may have changed, so the header row is refit and layout
            // invalidated.
            gridControl.Model.ResizeRowsToFit(GridRangeInfo.Rows(HeaderRowIndex, HeaderRowIndex), GridResizeToFitOptions.NoAutoShrink);
            gridControl.InvalidateMeasure();
            gridControl.InvalidateArrange();
            
            if (MethodDefinitionVM.Columns.Count == 0)
            {
                return;
            }

            // Cell index is offset by 1
            if (isSelectedColumn)
            {
                // Moves the current cell to the number row of col only when it sits on the label
                // column or on no row; otherwise the current cell is left where it is.
                if (gridControl.CurrentCell.ColumnIndex < 1 || gridControl.CurrentCell.RowIndex < 0)
                {
                    gridControl.CurrentCell.MoveTo(0, col);
                }
            }

            // Validate Formulas
            for (int i = 0; i < MethodDefinitionVM.Columns.Count; ++i)
            {
                // Rewrites the formula status from every column's IsValid.
                var cd = MethodDefinitionVM.Columns[i];

                gridControl.Model[FormulaValidRowIndex, i + 1].CellValue = GetIsFormulaValidMessage(cd.IsValid);
                gridControl.Model[FormulaValidRowIndex, i + 1].Foreground = GetIsFormulaValidBrush(cd.IsValid);
                
                gridControl.Model.InvalidateCell(GridRangeInfo.Rows(FormulaValidRowIndex, i));
            }
        }

        /// <summary>
        /// Handles the text rows, name and header, once an edit is committed; the other rows are
        /// handled in gridControl_CurrentCellChanged. Works on the view model's selected column and
        /// does nothing without one.
        /// </summary>
        private void OnCurrentCellEditingComplete(object sender, SyncfusionRoutedEventArgs args)
        {
            var column = MethodDefinitionVM?.SelectedColumn;
            if (column == null) return;

            var rowColIndex = gridControl.CurrentCell.CellRowColumnIndex;
            var gridStyleInfo = gridControl.Model[rowColIndex.RowIndex, rowColIndex.ColumnIndex];
            int colIndex = rowColIndex.ColumnIndex;
            switch (rowColIndex.RowIndex)
            {
                case NameRowIndex: // name may have changed
                    // A null cell value becomes an empty string.
                    var newName = gridStyleInfo.CellValue?.ToString() ?? string.Empty;
                    // A rename runs only when the text changed: it updates the model, refreshes
                    // the grid, sets CheckColumns and asks the view model to update formulas for
                    // the new name, identified by the column's Id.
                    if (column.Name != newName)
                    {
                        MethodDefinitionVM.SelectedColumn.Name = newName;
                        UpdateGrid(colIndex, true);
                        MethodDefinitionVM.CheckColumns = true;
                        MethodDefinitionVM.UpdateFormulasDueToColumnNameChange(newName, column.Id);
                    }
                    break;
                case HeaderRowIndex: // header may have changed
                    // The header is written back even when unchanged, followed by a refresh.
                    var newHeader = gridStyleInfo.CellValue?.ToString() ?? string.Empty;
                    column.Header = newHeader;
                    UpdateGrid(colIndex, true);
                    break;
            }
        }

        /// <summary>
        /// Handles the non-text rows: reads the renderer's ControlValue for the current cell,
        /// writes it into the selected column, then calls UpdateGrid. Skipped while UpdateGrid
        /// itself is rewriting cells.
        /// </summary>
        private void gridControl_CurrentCellChanged(object sender, SyncfusionRoutedEventArgs args)
        {
            if (_updating) return;

            // Grid column 0 is the label column and maps to -1, meaning no selection.
            MethodDefinitionVM.SelectedColumnIndex = gridControl.CurrentCell.ColumnIndex - 1;

            if (MethodDefinitionVM.SelectedColumnIndex == -1)
            {
                return;
            }

            int rowIndex = gridControl.CurrentCell.RowIndex;
            int colIndex = gridControl.CurrentCell.ColumnIndex;
            var gridCurrentCell = gridControl.CurrentCell;
            var selectedColIndex = MethodDefinitionVM.SelectedColumnIndex;
            var col = MethodDefinitionVM.Columns[selectedColIndex];

            switch (rowIndex)
            {
                case IsUltimateRowIndex: // is Ultimate
                    // A null control value counts as false; SetIsUltimate clears every other
                    // column, and UpdateGrid then redraws all ultimate cells to match.
                    bool? newIsUltimate = gridCurrentCell.Renderer.ControlValue != null ? (bool)gridCurrentCell.Renderer.ControlValue : false;
                    SetIsUltimate(selectedColIndex, newIsUltimate ?? false);
                    UpdateGrid(colIndex, true);
                    break;
                case DisplayRowIndex: // display type
                    // "Number" maps back to the Fixed enum member; any other text must be a
                    // DisplayType name or Enum.Parse throws.
                    string displayType = (string)gridCurrentCell.Renderer.ControlValue;
                    if (displayType == "Number")
                    {
                        displayType = "Fixed";
                    }

                    Prirebex.Model.Interface.DisplayType deType = (Prirebex.Model.Interface.DisplayType)Enum.Parse(typeof(Prirebex.Model.Interface.DisplayType), displayType);
                    col.DisplayType = deType;

                    UpdateGrid(colIndex, true);

                    // Moves to the number row and back again, ending with the current cell on the
                    // same display cell.
                    var gcc = gridControl.CurrentCell;
                    gcc.MoveTo(0, colIndex);
                    gcc.MoveTo(DisplayRowIndex, colIndex);
                    break;
                case DecimalsRowIndex: // display decimals
                    // A null control value counts as false.
                    bool? newDecimals = gridCurrentCell.Renderer.ControlValue != null ? (bool)gridCurrentCell.Renderer.ControlValue : false;
                    col.DisplayDecimals = newDecimals ?? false;

                    UpdateGrid(colIndex, true);
                    break;
                case TotalsRowIndex:
                    string totalingType = (string)gridCurrentCell.Renderer.ControlValue;

                    // The selected text is parsed straight into TotalingType, so the choice list
                    // must use the enum's names.
                    Belnevan.Client.Common.TotalingType type = (Belnevan.Client.Common.TotalingType)Enum.Parse(typeof(Belnevan.Client.Common.TotalingType), totalingType);
                    col.TotalingType = type;

                    UpdateGrid(colIndex, true);

                    // Same move away and back as for the display row, leaving the current cell on
                    // the totals cell.
                    var gcc2 = gridControl.CurrentCell;
                    gcc2.MoveTo(0, colIndex);
                    gcc2.MoveTo(TotalsRowIndex, colIndex);
                    break;
                case AverageRowIndex:
                    var includeAverage = gridCurrentCell.Renderer.ControlValue;
                    // Check box rows below all treat a null control value as false.
                    col.IncludeAverage = (includeAverage != null) ? (bool)includeAverage : false;
                    UpdateGrid(colIndex, true);
                    break;
                case LinearRowIndex:
                    var includeLTrend = gridCurrentCell.Renderer.ControlValue;
                    col.IncludeLTrend = (includeLTrend != null) ? (bool)includeLTrend : false;
                    UpdateGrid(colIndex, true);
                    break;
                case ExpCurveRowIndex:
                    var includeExpCurve = gridCurrentCell.Renderer.ControlValue;
                    col.IncludeExpCurve = (includeExpCurve != null) ? (bool)includeExpCurve : false;
                    UpdateGrid(colIndex, true);
                    break;
                case HideColumnRowIndex: // hidden column
                    var isHidden = gridCurrentCell.Renderer.ControlValue;
                    // Hiding a column changes the numbering that UpdateGrid writes into the number
                    // row.
                    col.IsHidden = (isHidden != null) ? (bool)isHidden : false;

                    UpdateGrid(colIndex, true);
                    break;
            }
        }

        /// <summary>
        /// Clears the highlight on the column the current cell is leaving;
        /// gridControl_CurrentCellActivated highlights the column it lands on.
        /// </summary>
        private void gridControl_CurrentCellDeactivated(object sender, GridCurrentCellDeactivatedEventArgs args)
        {
            UpdateGrid(((GridCellEventArgs)args).CellRowColumnIndex.ColumnIndex, false);
        }

        private void gridControl_CurrentCellActivating(object sender, GridCurrentCellActivatingEventArgs args)
        {
            // Cancelling activation keeps the current cell off the label column.
            if (args.CellRowColumnIndex.ColumnIndex == 0)
            {
                args.Cancel = true; // Don't set current cell in header
            }
        }

        /// <summary>
        /// Maps the grid column to a view model index: -1 with no columns, 0 when the grid column
        /// is 0, otherwise colIndex - 1 (grid column 3 gives index 2). Then highlights the column.
        /// </summary>
        private void gridControl_CurrentCellActivated(object sender, SyncfusionRoutedEventArgs args)
        {
            int colIndex = gridControl.CurrentCell.ColumnIndex;

            if (MethodDefinitionVM.Columns.Count == 0)
            {
                MethodDefinitionVM.SelectedColumnIndex = -1;
            }
            else if (colIndex - 1 < 0 && MethodDefinitionVM.Columns.Count > 0)
            {
                MethodDefinitionVM.SelectedColumnIndex = 0;
            }
            else
            {
                MethodDefinitionVM.SelectedColumnIndex = colIndex - 1;
            }

            if (MethodDefinitionVM.Columns.Count == 0)
            {
                return;
            }

            UpdateGrid(colIndex, true);
        }

        /// <summary>
        /// Cancels keys that would leave the data area: Left or Shift+Tab from column 1, Right or
        /// plain Tab from the last column, Up from row 0 and Down from the last row.
        /// </summary>
        private void gridControl_CurrentCellPreviewKeyDown(object sender, GridCellKeyEventArgs args)
        {
            int rowIndex = gridControl.CurrentCell.RowIndex;
            int colIndex = gridControl.CurrentCell.ColumnIndex;

            if (args.Key == Key.Left && colIndex == 1)
            {
                args.Cancel = true;
            }

            if (args.Key == Key.Tab)
            {
                if (args.KeyEventArgs.KeyboardDevice.IsKeyDown(Key.LeftShift) || args.KeyEventArgs.KeyboardDevice.IsKeyDown(Key.RightShift))
                {
                    if (colIndex == 1)
                    {
                        args.Cancel = true;
                    }
                }
            }

            if (args.Key == Key.Right && colIndex == gridControl.Model.ColumnCount - 1)
            {
                args.Cancel = true;
            }

            if (args.Key == Key.Tab && (!args.KeyEventArgs.KeyboardDevice.IsKeyDown(Key.LeftShift) && !args.KeyEventArgs.KeyboardDevice.IsKeyDown(Key.RightShift)) && colIndex == gridControl.Model.ColumnCount - 1)
            {
                args.Cancel = true;
            }

            if (args.Key == Key.Up && rowIndex <= 0)
            {
                args.Cancel = true;
            }

            if (args.Key == Key.Down && rowIndex == gridControl.Model.RowCount - 1)
            {
                args.Cancel = true;
            }

            if (args.Cancel)
            {
                return;
            }

            // On the ultimate row, the default key handling is cancelled and the grid's
            // MoveCurrentCellWithArrowKey moves the current cell with the same key event.
            if (args.Key == Key.Tab || args.Key == Key.Left || args.Key == Key.Right || args.Key == Key.Up || args.Key == Key.Down)
            {
                if (rowIndex == IsUltimateRowIndex)
                {
                    args.Cancel = true;
                    gridControl.MoveCurrentCellWithArrowKey(args.KeyEventArgs);
                }
            }
            
        }
    }
}
