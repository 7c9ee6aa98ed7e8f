/*
 * Builds the summary of results by model. The three data blocks of a SummaryResultsByModel object
 * are laid side by side in one grid, and its three total arrays are joined into one totals row in
 * the same order. Column headers are refreshed on the object with UpdateColumnHeaders before they
 * are read. The first block is formatted "N0" and the second and third "P", for both the data
 * cells and the totals row. The format helpers compute block boundaries from the same DataPart
 * widths as the data builder. They also size their grids from Data, so the data part must be built
 * first.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Summary_Of_Results_By_Model", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_SummaryResultsByModelTable : ExcelPartsBuilder
    {
        #region Override ExcelPartsBuilder

        /// <summary>
        /// Builds Excel Parts for Summary Results By Model Table
        /// </summary>
        protected override void SetDataParts()
        {
            SummaryResultsByModel tbl = _novusObject as SummaryResultsByModel;

            Title = SetupTitle();
            SetupTableName();
            TopLeft = new string[] { tbl.TopLeftCorner };
            // Called before ColumnHeaders is read, so the builder takes the headers as that method
            // leaves them.
            tbl.UpdateColumnHeaders();
            ColumnHeaders = tbl.ColumnHeaders;
            SetupRowHeaders(tbl.RowHdrPart);
            SetSummaryResultsByModelTable_DataPart(tbl);
            GetNaNInfinity_OnDataPartCells(Data);
            SetSummaryResultsByModelTable_DataTotals(tbl);
            GetNaNInfinity_OnDataTotalsPartCells();
            SetupRowsOffsetWithDataTotals();
            SetDataCellFormats();
            SetTotalDataCellFormats();
        }

        #endregion

        #region Summary Results By Model Table Builder

        /// <summary>
        /// Sets Data Part for Summary Results By Model Table
        /// </summary>
        /// <param name="tbl">Summary Results By Model Table</param>
        private void SetSummaryResultsByModelTable_DataPart(SummaryResultsByModel tbl)
        {
            // These are the block widths; their sums give each block's starting column in Data.
            int col0Len = tbl.DataPart_1.GetLength(1);
            int col1Len = tbl.DataPart_2.GetLength(1);
            int col2Len = tbl.DataPart_3.GetLength(1);

            // Rows come from DataPart_1 only. Example: widths 2, 3 and 3 make 8 columns, and Data
            // column 5 reads DataPart_3 column 0.
            Data = (Double[,])Array.CreateInstance(typeof(Double), tbl.DataPart_1.GetLength(0), col0Len + col1Len + col2Len);
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < Data.GetLength(1); j++)
                {
                    if (j < col0Len)
                    {
                        Data[i, j] = tbl.DataPart_1[i, j];
                    }
                    else if (j < col0Len + col1Len)
                    {
                        Data[i, j] = tbl.DataPart_2[i, j - col0Len];
                    }
                    else if (j < col0Len + col1Len + col2Len)
                    {
                        Data[i, j] = tbl.DataPart_3[i, j - (col0Len + col1Len)];
                    }
                }
            }
        }
        /// <summary>
        /// Sets Data Totals for Summary Results By Model Table
        /// </summary>
        /// <param name="tbl">Summary Results By Model Table</param>
        private void SetSummaryResultsByModelTable_DataTotals(SummaryResultsByModel tbl)
        {
            // The lengths of the three total arrays, which are joined in the same block order as
            // the data.
            int col0Len = tbl.DataPartTotal_1.GetLength(0);
            int col1Len = tbl.DataPartTotal_2.GetLength(0);
            int col2Len = tbl.DataPartTotal_3.GetLength(0);

            // Example: totals of length 2, 3 and 3 give 8 entries; index 2 reads
            // DataPartTotal_2[0] and index 5 reads DataPartTotal_3[0].
            DataTotals = (double[])Array.CreateInstance(typeof(Double), col0Len + col1Len + col2Len);
            for (int i = 0; i < DataTotals.GetLength(0); i++)
            {
                if (i < col0Len)
                {
                    DataTotals[i] = tbl.DataPartTotal_1[i];
                }
                else if (i < col0Len + col1Len)
                {
                    DataTotals[i] = tbl.DataPartTotal_2[i - col0Len];
                }
                else if (i < col0Len + col1Len + col2Len)
                {
                    DataTotals[i] = tbl.DataPartTotal_3[i - (col0Len + col1Len)];
                }
            }
        }
        /// <summary>
        /// Sets Cell Formats for Summary Results By Model Table
        /// </summary>
        private void SetDataCellFormats()
        {
            SummaryResultsByModel tbl = _novusObject as SummaryResultsByModel;

            // The grid is sized from Data, so the data part must exist before this runs.
            string[,] cellFormat =
                (string[,])Array.CreateInstance(typeof(string), Data.GetLength(0), Data.GetLength(1));

            int a, b;

            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < tbl.DataPart_1.GetLength(1); j++)
                {
                    cellFormat[i, j] = "N0";
                }
            }
            // The second block as a half-open range; with widths 2, 3 and 3 that is columns 2 to
            // 4.
            a = tbl.DataPart_1.GetLength(1);
            b = tbl.DataPart_1.GetLength(1) + tbl.DataPart_2.GetLength(1);

            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = a; j < b; j++)
                {
                    cellFormat[i, j] = "P";
                }
            }

            // The third block, columns 5 to 7 in the example, also takes "P".
            a = tbl.DataPart_1.GetLength(1) + tbl.DataPart_2.GetLength(1);
            b = tbl.DataPart_1.GetLength(1) + tbl.DataPart_2.GetLength(1) + tbl.DataPart_3.GetLength(1);

            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = a; j < b; j++)
                {
                    cellFormat[i, j] = "P";
                }
            }
            DataCellFormats = cellFormat;
        }
        /// <summary>
        /// Sets Total Cell Formats for Summary Results By Model Table
        /// </summary>
        private void SetTotalDataCellFormats()
        {
            SummaryResultsByModel tbl = _novusObject as SummaryResultsByModel;

            // One row as wide as Data, so the totals formats follow the data column count, which
            // equals the summed block widths.
            string[,] cellFormat = (string[,])Array.CreateInstance(typeof(string), 1, Data.GetLength(1));

            int a, b;

            for (int i = 0; i < tbl.DataPart_1.GetLength(1); i++)
            {
                cellFormat[0, i] = "N0";
            }
            a = tbl.DataPart_1.GetLength(1);
            b = tbl.DataPart_1.GetLength(1) + tbl.DataPart_2.GetLength(1);
            for (int j = a; j < b; j++)
            {
                cellFormat[0, j] = "P";
            }

            a = tbl.DataPart_1.GetLength(1) + tbl.DataPart_2.GetLength(1);
            b = tbl.DataPart_1.GetLength(1) + tbl.DataPart_2.GetLength(1) + tbl.DataPart_3.GetLength(1);

            // This loop stops at the row's width, which equals the summed block widths, so it
            // covers the same columns as the third block.
            for (int j = a; j < cellFormat.GetLength(1); j++)
            {
                cellFormat[0, j] = "P";
            }

            TotalDataCellFormats = cellFormat;
        }

        #endregion

    }
}
