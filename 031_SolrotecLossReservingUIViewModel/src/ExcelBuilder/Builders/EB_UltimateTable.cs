/*
 * Exports an UltimatesTable under eight MEF contract names as a data grid plus a totals row, both
 * cloned from the table. SetDataParts copies the headers and arrays, then builds one format grid
 * for the data and a one-row grid for the totals. Both format builders split the columns into
 * three consecutive sections, sized by the widths of DataPart1, DataPart2 and DataPart3. The first
 * and third sections get N and the middle one gets P.
 */
using Prirebex.Model;
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Hayne_BQ_Severity_Ultimate", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_Ultimate", typeof(ExcelPartsBuilder))]

    [Export("Hayne_CC_Severity_Ultimate", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_Ultimate", typeof(ExcelPartsBuilder))]

    [Export("Hayne_CL_Severity_Ultimate", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_Ultimate", typeof(ExcelPartsBuilder))]

    [Export("Hayne_HC_Severity_Ultimate", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_Ultimate", typeof(ExcelPartsBuilder))]

    public class EB_UltimateTable : ExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            UltimatesTable tbl = _novusObject as UltimatesTable;
            this.Title = this.SetupTitle();
            this.SetupTableName();
            this.TopLeft = new string[] { tbl.TopLeftCorner };
            this.ColumnHeaders = tbl.ColumnHeaderPart;
            this.SetupRowHeaders(tbl.RowHdrPart);
            // The grid and the totals vector are both cloned, so the builder's arrays are
            // independent of the table's.
            this.Data = (double[,])tbl.DataPart.Clone();
            this.DataTotals = (double[])tbl.DataPartTotal.Clone();
            this.GetNaNInfinity_OnDataPartCells(this.Data);
            this.GetNaNInfinity_OnDataTotalsPartCells();
            // The format steps run after Data is set because they size their grids from this.Data.
            this.SetupRowsOffsetWithDataTotals();
            this.SetDataCellFormats();
            this.SetTotalDataCellFormats();
        }

        private void SetDataCellFormats()
        {
            UltimatesTable tbl = _novusObject as UltimatesTable;
            // The grid shape comes from this.Data, while the section bounds come from the three
            // part widths. Example: with widths 2, 1 and 3, columns 0-1 get N, column 2 gets P and
            // columns 3-5 get N.
            string[,] formats =
                (string[,])Array.CreateInstance(typeof(string), this.Data.GetLength(0), this.Data.GetLength(1));
            for (int rowIndex = 0; rowIndex < this.Data.GetLength(0); rowIndex++)
            {
                for (int colIndex = 0; colIndex < tbl.DataPart1.GetLength(1); colIndex++)
                {
                    formats[rowIndex, colIndex] = "N";
                }
            }

            // Set section 2 to P
            int startingPoint = tbl.DataPart1.GetLength(1);
            // The end bound is exclusive, so section 2 covers indexes from DataPart1's width up to
            // one less than the sum of the DataPart1 and DataPart2 widths.
            int endingPoint = tbl.DataPart1.GetLength(1) + tbl.DataPart2.GetLength(1);
            
            for (int rowIndex = 0; rowIndex < this.Data.GetLength(0); rowIndex++)
            {
                for (int colIndex = startingPoint; colIndex < endingPoint; colIndex++)
                {
                    formats[rowIndex, colIndex] = "P";
                }
            }

            // Set section 3 to N
            startingPoint = (tbl.DataPart1.GetLength(1) + tbl.DataPart2.GetLength(1));
            // Section 3 starts where section 2 ended and runs for DataPart3's width.
            endingPoint = (tbl.DataPart1.GetLength(1) + tbl.DataPart2.GetLength(1) + tbl.DataPart3.GetLength(1));

            for (int rowIndex = 0; rowIndex < this.Data.GetLength(0); rowIndex++)
            {
                for (int colIndex = startingPoint; colIndex < endingPoint; colIndex++)
                {
                    formats[rowIndex, colIndex] = "N";
                }
            }
            this.DataCellFormats = formats;
        }

        private void SetTotalDataCellFormats()
        {
            UltimatesTable tbl = _novusObject as UltimatesTable;
            // A single row as wide as Data, filled with the same three-section pattern as the data
            // grid.
            string[,] formats =
                (string[,])Array.CreateInstance(typeof(string), 1, this.Data.GetLength(1));

            for (int colIndex = 0; colIndex < tbl.DataPart1.GetLength(1); colIndex++)
            {
                formats[0, colIndex] = "N";
            }

            // Set section 2 to P
            int startingPoint = tbl.DataPart1.GetLength(1);
            int endingPoint = tbl.DataPart1.GetLength(1) + tbl.DataPart2.GetLength(1);

            for (int colIndex = startingPoint; colIndex < endingPoint; colIndex++)
            {
                formats[0, colIndex] = "P";
            }

            // Set section 3 to N
            startingPoint = (tbl.DataPart1.GetLength(1) + tbl.DataPart2.GetLength(1));
            endingPoint = (tbl.DataPart1.GetLength(1) + tbl.DataPart2.GetLength(1) + tbl.DataPart3.GetLength(1));

            for (int colIndex = startingPoint; colIndex < endingPoint; colIndex++)
            {
                formats[0, colIndex] = "N";
            }

            // Kept separate from DataCellFormats so the totals row carries its own row of formats.
            this.TotalDataCellFormats = formats;
        }
    }


}
