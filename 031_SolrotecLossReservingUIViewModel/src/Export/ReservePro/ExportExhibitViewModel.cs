/*
 * Turns a ReservePro exhibit into the header, value, format and flag arrays used for Excel export.
 * An ExhibitViewModel wraps the exhibit as a cell grid whose row 0 and column 0 hold headers and
 * whose data starts at (1,1). Every array built here drops that header row and column, so grid
 * cell (r, c) lands at index [r-1, c-1]. The constructor fills the column and row header parts up
 * front, and GetInterpolatedAgesRowIndex searches the stored row headers. The other methods read
 * the grid again each time they are called.
 */
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using System;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Export.ReservePro
{
    public class ExportExhibitViewModel : ExportViewModel
    {
        private IExhibitModel ExhibitModel { get; set; }

        private ExhibitViewModel ExhibitViewModel { get; set; }

        /// <summary>
        /// Headers are computed here once, so later changes to the exhibit do not reach
        /// ColumnHeaderPart or RowHeaderPart.
        /// </summary>
        public ExportExhibitViewModel(Segment segmentOwner, IExhibitModel exhibitModel) : base(segmentOwner)
        {
            this.ExhibitModel = exhibitModel;
            this.ExhibitViewModel = new ExhibitViewModel(exhibitModel);
            this.SetColumnHeadersPart();
            this.SetRowHeadersPart();
        }

        public override bool RenderToExcel()
        {
            this.RenderToExcel(eDataObjectType.ReservePro_Exhibit);
            return true;
        }

        protected override string GetExportTitle()
        {
            return this.ExhibitViewModel.Title;
        }

        public override string GetRangeExportTitle()
        {
            return this.ExhibitViewModel.ShortName;
        }

        /// <summary>
        /// Reads the corner cell (0,0) as a string whatever its value type.
        /// </summary>
        public override string TopLeftCorner
        {
            get
            {
                CellData cellData = new CellData();
                this.ExhibitViewModel.GetCellInfo(0, 0, ref cellData);
                return cellData.GetStringValue();
            }
        }

        /// <summary>
        /// The grid needs at least one row and one column, because the array sizes are RowCount-1
        /// and ColumnCount-1. For example, a grid with RowCount 4 and ColumnCount 3 gives a 3x2
        /// array, and grid cell (2,1) fills result[1,0].
        /// </summary>
        public override double[,] CloneDataPart()
        {
            double[,] result = new double[this.ExhibitViewModel.RowCount - 1, this.ExhibitViewModel.ColumnCount - 1];
            for (int row = 1; row < this.ExhibitViewModel.RowCount; row++)
            {
                for (int col = 1; col < this.ExhibitViewModel.ColumnCount; col++)
                {
                    // Cells that are not variant-typed, such as text or dates, stay NaN, so
                    // non-numeric cells remain distinguishable from zero.
                    result[row - 1, col - 1] = double.NaN;

                    var cellData = new CellData();
                    this.ExhibitViewModel.GetCellInfo(row, col, ref cellData);

                    if (cellData.ValueType == CellValueType.CellValueTypeVariant)
                    {
                        double value = cellData.GetNumericValue();

                        result[row - 1, col - 1] = value;
                    }
                }
            }
            return result;
        }

        private void SetColumnHeadersPart()
        {
            // Each header starts as an empty string and is replaced only for string or date cells;
            // any other type stays empty.
            object[] columnHeaders = new object[this.ExhibitViewModel.ColumnCount - 1];
            for (int col = 1; col < this.ExhibitViewModel.ColumnCount; col++)
            {
                columnHeaders[col - 1] = string.Empty;

                CellData cellData = new CellData();
                this.ExhibitViewModel.GetCellInfo(0, col, ref cellData);

                if (cellData.ValueType == CellValueType.CellValueTypeString)
                {
                    string value = cellData.GetStringValue();
                    columnHeaders[col - 1] = value;
                }
                else if (cellData.ValueType == CellValueType.CellValueTypeDate)
                {
                    DateTime date = cellData.GetDateValue();
                    columnHeaders[col - 1] = FormatDate(date);
                }
            }
            ColumnHeaderPart = columnHeaders;
        }

        private void SetRowHeadersPart()
        {
            string[] rowHeaders = new string[this.ExhibitViewModel.RowCount - 1];
            for (int row = 1; row < this.ExhibitViewModel.RowCount; row++)
            {
                rowHeaders[row - 1] = string.Empty;

                CellData cellData = new CellData();
                this.ExhibitViewModel.GetCellInfo(row, 0, ref cellData);

                // Row headers test for a date before a string, the reverse of the column order,
                // but the outcome is the same because the two types exclude each other.
                if (cellData.ValueType == CellValueType.CellValueTypeDate)
                {
                    DateTime date = cellData.GetDateValue();
                    rowHeaders[row - 1] = FormatDate(date);
                }
                else if (cellData.ValueType == CellValueType.CellValueTypeString)
                {
                    string value = cellData.GetStringValue();
                    rowHeaders[row - 1] = value;
                }
            }
            RowHeaderPart = rowHeaders;
        }

        public override string[,] GetCellFormatForExcel()
        {
            // CloneDataPart walks the whole grid again to supply each cell's value, which
            // MakeFormatForExportToExcel receives along with its display type and decimal setting.
            double[,] cloneData = CloneDataPart();
            string[,] cellFormats = new string[cloneData.GetLength(0), cloneData.GetLength(1)];
            for (int row = 0; row < cloneData.GetLength(0); row++)
            {
                for (int col = 0; col < cloneData.GetLength(1); col++)
                {
                    var cellData = new CellData();
                    this.ExhibitViewModel.GetCellInfo(row + 1, col + 1, ref cellData);
                    var cellFormat = MakeFormatForExportToExcel(cellData.GetDisplayType(), cellData.ShowDecimals(), cloneData[row, col]);
                    cellFormats[row, col] = cellFormat;

                }
            }

            return cellFormats;
        }

        /// <summary>
        /// Returns an index into RowHeaderPart, which is one less than the grid row. It uses an
        /// exact, case-sensitive match and returns -1 when the headers are unset or no row matches.
        /// </summary>
        public override int GetInterpolatedAgesRowIndex()
        {
            if (RowHeaderPart == null)
            {
                return -1;
            }

            int i = 0;
            foreach (string header in RowHeaderPart)
            {
                if (header == "Interpolated Ages")
                {
                    return i;
                }
                i++;
            }
            return -1;
        }

        public override string[] GetInterpolatedAges()
        {
            if (GetInterpolatedAgesRowIndex() == -1)
            {
                return new string[0];
            }

            // Labels come from the model's development axis, one per column, not from the grid row
            // found above.
            string[] retVal = new string[this.ExhibitModel.DevelopmentAxis.Count];
            for (int j = 0; j < this.ExhibitModel.DevelopmentAxis.Count; j++)
            {
                retVal[j] = this.ExhibitModel.GetInterpolatedColumnLabel(j);
            }
            return retVal;
        }

        public override bool[,] GetExcludedFactors()
        {
            // The array is sized from the model's exposure and development axes rather than the
            // grid. The loop therefore assumes grid rows 1..ExposureAxis.Count and columns
            // 1..DevelopmentAxis.Count exist.
            bool[,] retVal = new bool[this.ExhibitModel.ExposureAxis.Count, this.ExhibitModel.DevelopmentAxis.Count];
            for (int row = 1; row <= this.ExhibitModel.ExposureAxis.Count; row++)
            {
                for (int col = 1; col <= this.ExhibitModel.DevelopmentAxis.Count; col++)
                {
                    CellData pCellData = new CellData();
                    this.ExhibitViewModel.GetCellInfo(row, col, ref pCellData);
                    if (pCellData.IsExcluded)
                    {
                        retVal[row - 1, col - 1] = true;
                    }
                }
            }
            return retVal;
        }

        public override bool[,] GetSelected()
        {

            // The array is sized from the grid like CloneDataPart. A cell is true only when its
            // highlight is CellHighlightManual; every other highlight stays false.
            bool[,] retVal = new bool[this.ExhibitViewModel.RowCount - 1, this.ExhibitViewModel.ColumnCount - 1];
            for (int row = 1; row < this.ExhibitViewModel.RowCount; row++)
            {
                for (int col = 1; col < this.ExhibitViewModel.ColumnCount; col++)
                {
                    CellData pCellData = new CellData();
                    this.ExhibitViewModel.GetCellInfo(row, col, ref pCellData);
                    if (pCellData.Highlight == CellHighlight.CellHighlightManual)
                    {
                        retVal[row - 1, col - 1] = true;
                    }
                }
            }
            return retVal;
        }
    }
}
