/*
 * Exports a method model's grid, read through a MethodViewModel that shares this object's display
 * settings. Row 0 and column 0 are headers. With E extra rows, rows 1 to RowCount-E-1 hold data.
 * When totals are shown, row RowCount-E is the total row, and the rows after it are post-total
 * rows. Example: RowCount 12, E 3 and totals on give data rows 1 to 8, total row 9 and post-total
 * rows 10 and 11. With totals off, rows 9 to 11 are all post-total rows. The methods below repeat
 * this arithmetic on their own, so a change to the layout must be applied to each of them.
 */
using System;
using System.Runtime.CompilerServices;
using Prirebex.Model.Interface;
using CommonServiceLocator;
using Solrotec.LossReserving.UI.ViewModel.Export;
using Solrotec.LossReserving.UI.ViewModel.ExcelBuilder;
using Prirebex.Model;
using Prirebex.ViewModel;

namespace Solrotec.LossReserving.UI.ViewModel.Export.ReservePro
{
    public class ExportMethodViewModel : ExportViewModel
    {
        private IMethodModel MethodModel
        {
            get;
            set;
        }

        public MethodViewModel MethodViewModel
        {
            get;
            set;
        }

        public ExportMethodViewModel(Segment segmentOwner, IMethodModel methodModel)
            : base(segmentOwner)
        {
            MethodModel = methodModel;
            // The base constructor has already run, so DisplaySettings is populated when it is
            // passed to the view model here.
            MethodViewModel = new MethodViewModel(methodModel)
            {
                DisplaySettings = this.DisplaySettings
            };
            SetColumnHeadersPart();
            SetRowHeadersPart();
        }

        /// <summary>
        /// Renders as the method object type instead of the input type used by the base.
        /// </summary>
        public override bool RenderToExcel()
        {
            RenderToExcel(eDataObjectType.ReservePro_Method);
            return true;
        }

        protected override string GetExportTitle()
        {
            return MethodViewModel.Title;
        }

        public override string GetRangeExportTitle()
        {
             return MethodViewModel.ShortName;
        }

        public override string TopLeftCorner
        {
            get
            {
                CellData data = new CellData();
                MethodViewModel.GetCellInfo(0, 0, ref data);
                return data.GetStringValue();
            }
        }

        public override double[,] CloneDataPart()
        {
            // Drops every extra row, including the total row, so only the data block is cloned.
            int methodViewModelRowCount = MethodViewModel.RowCount - this.NumberOfExtraRows();
            double[,] clone = new double[methodViewModelRowCount - 1, MethodViewModel.ColumnCount - 1];
            for (int i = 1; i < methodViewModelRowCount; i++)
            {
                for (int j = 1; j < MethodViewModel.ColumnCount; j++)
                {
                    clone[i - 1, j - 1] = double.NaN;
                    CellData data = new CellData();
                    MethodViewModel.GetCellInfo(i, j, ref data);
                    if (data.ValueType == CellValueType.Numeric)
                    {
                        double value = data.GetNumericValue();
                        clone[i - 1, j - 1] = value; 
                    }
                }
            }
            return clone;
        }

        /// <summary>
        /// Returns null when there are no post-total rows, unlike the base default of an empty
        /// array, so callers must check for null. The row count is E minus one when totals are on,
        /// matching the rows from GetPostTotalData_RowsOffset to the end of the grid.
        /// </summary>
        public override double[,] ClonePostTotalDataPart()
        {
            int totalrows = MethodViewModel.RowCount;
            int postTotalrows = NumberOfExtraRows();
            if (HasTotals())
            {
                postTotalrows--;
            }
            if (!HasPostTotalData())
            {
                return null;
            }
            double[,] clone = new double[postTotalrows, MethodViewModel.ColumnCount - 1];
            // Start row of the post-total block: skips the data rows and, when present, the total
            // row. Example: 12 rows, E 3 and totals on start at row 10.
            int methodViewModelRowCount = MethodViewModel.RowCount - this.NumberOfExtraRows();
            if (HasTotals())
            {
                methodViewModelRowCount++;
            }
            for (int i =0; (i + methodViewModelRowCount) < totalrows; i++)
            {
                for (int j = 1; j < MethodViewModel.ColumnCount; j++)
                {
                    clone[i, j - 1] = double.NaN;
                    CellData data = new CellData();
                    MethodViewModel.GetCellInfo(i + methodViewModelRowCount, j, ref data);
                    if (data.ValueType == CellValueType.Numeric)
                    {
                        double value = data.GetNumericValue();
                        clone[i, j - 1] = value;
                    }
                }
            }
            return clone;
        }

        /// <summary>
        /// Loops column by column and reuses one CellData. A currency symbol is requested only for
        /// the first data row, so each currency column shows it once, at its top.
        /// </summary>
        public override string[,] GetCellFormatForExcel()
        {
            double[,] data = CloneDataPart();
            string[,] format = new string[data.GetLength(0), data.GetLength(1)];

            CellData cellData = new CellData();
            for (int j = 0; j < data.GetLength(1); j++)
            {
                for (int i = 0; i < data.GetLength(0); i++)
                {
                    MethodViewModel.GetCellInfo(i + 1, j + 1, ref cellData);
                    DisplayType displayType = cellData.GetDisplayType();
                    bool showDecimals = cellData.ShowDecimals();
                    bool showCurrencySymbol = displayType == DisplayType.Currency && i == 0;
                    string style = MakeFormatForExportToExcel(displayType, showDecimals, data[i, j], showCurrencySymbol); ;
                    format[i, j] = style;
                }
            }

            return format;
        }

        /// <summary>
        /// Formats the total row, with a currency symbol on every currency cell. When totals are
        /// off, the -1 from TotalRowIndex is passed on unchanged as the row index.
        /// </summary>
        public override string[] GetTotalCellFormatForExcel()
        {
            double[] data = this.CloneTotalPart();
            string[] format = new string[data.GetLength(0)];

            CellData cellData = new CellData();
            int totalRowIndex = TotalRowIndex();
            for (int i = 0; i < data.GetLength(0); i++)
            {
                MethodViewModel.GetCellInfo(totalRowIndex, i + 1, ref cellData);
                DisplayType displayType = cellData.GetDisplayType();
                bool showDecimals = cellData.ShowDecimals();
                bool showCurrencySymbol = displayType == DisplayType.Currency;
                string style = MakeFormatForExportToExcel(displayType, showDecimals, data[i], showCurrencySymbol);
                format[i] = style;
            }

            return format;
        }

        /// <summary>
        /// Both conditions are required: the model must offer the Total aggregate flag and also
        /// have totals display switched on.
        /// </summary>
        public bool HasTotals()
        {
            return (MethodModel.AvailableAggregates & Prirebex.Model.ReservePro.AggregateFunctions.Total) != 0 && MethodModel.DisplayTotals;
        }

        /// <summary>
        /// Without extra rows there is nothing after the data, and a single extra row with totals
        /// on is just the total row.
        /// </summary>
        public bool HasPostTotalData()
        {
            int extra = MethodViewModel.NumberOfExtraRows();
            if (extra == 0)
            {
                return false;
            }
            if (extra == 1 && HasTotals())
            {
                return false;
            }
            return true;
        }

        public int NumberOfExtraRows()
        {
            return MethodViewModel.NumberOfExtraRows();
        }

        /// <summary>
        /// The total row is the first row after the data block. Example: 12 rows and 3 extra rows
        /// give index 9, and -1 when totals are off.
        /// </summary>
        protected int TotalRowIndex()
        {
            if (!HasTotals())
            {
                return -1;
            }

            return MethodViewModel.RowCount - this.NumberOfExtraRows();
        }

        /// <summary>
        /// Returns an empty string when totals are off, when the header cell is not text, or when
        /// its text is null.
        /// </summary>
        public string GetTotalRowHeader()
        {
            if (!HasTotals())
            {
                return string.Empty;
            }
            CellData cellData = new CellData();
            MethodViewModel.GetCellInfo(TotalRowIndex(), 0, ref cellData);
            if (cellData.ValueType == CellValueType.Text)
            {
                string result = cellData.GetStringValue();
                if (result == null)
                {
                    return string.Empty;
                }
                return result;
            }
            return string.Empty;
        }

        /// <summary>
        /// Unlike CloneDataPart, this does not check the value type. Every cell's numeric value
        /// overwrites the NaN preset.
        /// </summary>
        public double[] CloneTotalPart()
        {
            CellData cellData = new CellData();
            double[] clone = new double[MethodViewModel.ColumnCount - 1];
            int totalRow = TotalRowIndex();
            for (int i = 1; i < MethodViewModel.ColumnCount; i++)
            {
                clone[i - 1] = double.NaN;
                MethodViewModel.GetCellInfo(totalRow, i, ref cellData);
                double numericValue = cellData.GetNumericValue();
                clone[i-1] = numericValue;
            }
            return clone;
        }

        /// <summary>
        /// Same header rules as the input export, but one CellData is reused for every column.
        /// </summary>
        private void SetColumnHeadersPart()
        {
            CellData cellData = new CellData();
            object[] part = new object[MethodViewModel.ColumnCount - 1];
            for (int i = 1; i < MethodViewModel.ColumnCount; i++)
            {
                part[i - 1] = string.Empty;
                MethodViewModel.GetCellInfo(0, i, ref cellData);
                if (cellData.ValueType == CellValueType.Text)
                {
                    string stringValue = cellData.GetStringValue();
                    part[i - 1] = stringValue;
                }
                else if (cellData.ValueType == CellValueType.Date)
                {
                    DateTime dateTime = cellData.GetDateValue();
                    part[i - 1] = FormatDate(dateTime);
                }
            }
            ColumnHeaderPart = part;
        }

        /// <summary>
        /// Headers cover only the data block, so they line up with CloneDataPart.
        /// </summary>
        private void SetRowHeadersPart()
        {
            int rowCount = MethodViewModel.RowCount - this.NumberOfExtraRows();
            CellData cellData = new CellData();
            string[] part = new string[rowCount - 1];
            for (int i = 1; i < rowCount; i++)
            {
                part[i - 1] = string.Empty;
                MethodViewModel.GetCellInfo(i, 0, ref cellData);
                if (cellData.ValueType == CellValueType.Date)
                {
                    DateTime dateTime = cellData.GetDateValue();
                    part[i - 1] = FormatDate(dateTime);
                }
                else if (cellData.ValueType == CellValueType.Text)
                {
                    string stringValue = cellData.GetStringValue();
                    part[i - 1] = stringValue;
                }
            }
            RowHeaderPart = part;
        }

        /// <summary>
        /// Builds the post-total row headers with the same start row and count as
        /// ClonePostTotalDataPart, and formats dates as well as text.
        /// </summary>
        private void SetPostDataRowHeadersPart()
        {
             int rowCount = MethodViewModel.RowCount;
            int postTotalDataRows = NumberOfExtraRows();
            if (HasTotals())
            {
                postTotalDataRows--;
            }
            int methodViewModelRowCount = MethodViewModel.RowCount - this.NumberOfExtraRows();
            if (HasTotals()) 
            {
                methodViewModelRowCount++;
             }
            CellData cellData = new CellData();
            string[] part = new string[postTotalDataRows];
            for (int i = 0; i + methodViewModelRowCount < rowCount; i++)
            {
                part[i] = string.Empty;
                MethodViewModel.GetCellInfo(i + methodViewModelRowCount, 0, ref cellData);
                if (cellData.ValueType == CellValueType.Date)
                {
                    DateTime dateTime = cellData.GetDateValue();
                    part[i] = FormatDate(dateTime);
                }
                else if (cellData.ValueType == CellValueType.Text)
                {
                    string stringValue = cellData.GetStringValue();
                    part[i] = stringValue;
                }
            }
            PostTotalDataRowHeaderPart = part;
        }

        /// <summary>
        /// Comes from the model's catalog reference, not from the type passed to RenderToExcel.
        /// </summary>
        public DataObjectType ObjectType
        {
            get
            {
                return MethodModel.CatalogRef.ObjectType;
            }
        }

        /// <summary>
        /// Covers grid rows 1 to RowCount-1, or to RowCount-2 when totals are on, so its height
        /// differs from CloneDataPart when extra rows exist. With 12 rows and totals on, it covers
        /// rows 1 to 10.
        /// </summary>
        public override bool[,] GetSelected()
        {
            CellData cellData = new CellData();
            int methodViewModelRowCount = MethodViewModel.RowCount - 1;
            if (HasTotals())
            {
                methodViewModelRowCount--;
            }

            bool[,] clone = new bool[methodViewModelRowCount, MethodViewModel.ColumnCount - 1];
            for (int i = 1; i < (methodViewModelRowCount + 1); i++)
            {
                for (int j = 1; j < MethodViewModel.ColumnCount; j++)
                {
                    MethodViewModel.GetCellInfo(i, j, ref cellData);

                    clone[i - 1, j - 1] = (cellData.Highlight == CellHighlight.Selected);
                }
            }

            return clone;
        }

        /// <summary>
        /// Returns an empty array when no post-total rows exist. Only text headers are copied, and
        /// date cells stay empty here.
        /// </summary>
        public string[] GetPostTotalRowHeaders()
        { 
            int rowCount = MethodViewModel.RowCount;
            int postTotalDataRows = NumberOfExtraRows();
            if (HasTotals())
            {
                postTotalDataRows--;
            }
            if (postTotalDataRows <= 0)
            {
                return new string[0];
            }
            int methodViewModelRowCount = MethodViewModel.RowCount - this.NumberOfExtraRows();
            if (HasTotals())
            {
                methodViewModelRowCount++;
            }
            CellData cellData = new CellData();
            string[] clone = new string[postTotalDataRows];
            for (int i = 0; i + methodViewModelRowCount < rowCount; i++)
            {
                clone[i] = string.Empty;
                MethodViewModel.GetCellInfo(i + methodViewModelRowCount, 0, ref cellData);
                if (cellData.ValueType == CellValueType.Text)
                {
                    string stringValue = cellData.GetStringValue();
                    clone[i] = stringValue;
                }
            }

            return clone;
        }

        /// <summary>
        /// Grid row of the first post-total row, for placing that block after the totals.
        /// </summary>
        public int GetPostTotalData_RowsOffset()
        {
            int methodViewModelRowCount = MethodViewModel.RowCount - this.NumberOfExtraRows();
            if (HasTotals())
            {
                methodViewModelRowCount++;
            }
            return methodViewModelRowCount;
        }

        /// <summary>
        /// The data is cloned first and supplies both the array shape and the values. The method
        /// returns null under the same row-count test that makes ClonePostTotalDataPart return
        /// null, so the array is never null when it is read.
        /// </summary>
        public override string[,] GetPostDataCellFormatForExcel()
        {
            double[,] data = this.ClonePostTotalDataPart();
            int rowCount = MethodViewModel.RowCount;
            int postTotalDataRows = NumberOfExtraRows();
            if (HasTotals())
            {
                postTotalDataRows--;
            }
            if (postTotalDataRows <= 0)
            {
                return null;
            }
            int methodViewModelRowCount = MethodViewModel.RowCount - this.NumberOfExtraRows();
            if (HasTotals())
            {
                methodViewModelRowCount++;
            }
            string[,] format = new string[data.GetLength(0), data.GetLength(1)];
 
            for (int i = 0; i < data.GetLength(0); i++)
            {
                for (int j = 0; j < data.GetLength(1); j++)
                {
                    CellData cellData = new CellData();
                    MethodViewModel.GetCellInfo(i + methodViewModelRowCount, j + 1, ref cellData);
                    string style = MakeFormatForExportToExcel(cellData.GetDisplayType(), cellData.ShowDecimals(), data[i, j], false); ;
                    format[i, j] = style;
                }
            }

            return format;
        }
    }
}
