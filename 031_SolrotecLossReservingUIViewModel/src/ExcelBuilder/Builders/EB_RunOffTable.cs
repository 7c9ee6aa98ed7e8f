/*
 * One class serves many run-off tables: each Export attribute adds a contract name under which MEF
 * supplies an EB_RunOffTable, and NonShared gives each import a fresh instance. SetDataParts takes
 * a RunOff object and copies its headers. It stops if there are no row headers, then places
 * DataPart_1, DataPart_2 and DataPart_3 side by side in one grid. The format grid mirrors that
 * layout, with "N0" on the first and third blocks and "P" on the middle one. The data and format
 * helpers derive column boundaries from the same block widths, so they stay aligned.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    #region Export / import

    [Export("PaidCL_RunOff", typeof(ExcelPartsBuilder))]
    [Export("IncdCL_RunOff", typeof(ExcelPartsBuilder))]

    [Export("PaidBF_RunOff", typeof(ExcelPartsBuilder))]
    [Export("IncdBF_RunOff", typeof(ExcelPartsBuilder))]

    [Export("PaidCC_RunOff", typeof(ExcelPartsBuilder))]
    [Export("IncdCC_RunOff", typeof(ExcelPartsBuilder))]

    [Export("Summary_RunOff", typeof(ExcelPartsBuilder))]

    [Export("Aggregation_RunOff", typeof(ExcelPartsBuilder))]

    [Export("Hayne_BQ_Severity_RunOff", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_RunOff", typeof(ExcelPartsBuilder))]

    [Export("Hayne_CC_Severity_RunOff", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_RunOff", typeof(ExcelPartsBuilder))]

    [Export("Hayne_CL_Severity_RunOff", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_RunOff", typeof(ExcelPartsBuilder))]

    [Export("Hayne_HC_Severity_RunOff", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_RunOff", typeof(ExcelPartsBuilder))]
  
    [Export("Mack_PU_RunOff", typeof(ExcelPartsBuilder))]
    [Export("Mack_PTH_RunOff", typeof(ExcelPartsBuilder))]

    [Export("PaidGL_RunOff", typeof(ExcelPartsBuilder))]

    #endregion Export / import

    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_RunOffTable : ExcelPartsBuilder
    {
        #region Override ExcelPartsBuilder

        /// <summary>
        /// Builds Excel Parts for Run-Off Table
        /// </summary>
        protected override void SetDataParts()
        {
            RunOff tbl = _novusObject as RunOff;

            Title = SetupTitle();
            SetupTableName();
            TopLeft = new string[] { tbl.TopLeftCorner };
            ColumnHeaders = tbl.ColumnHeaderPart;
            SetupRowHeaders(tbl.RowHdrPart);

            // RowHeaders here is what SetupRowHeaders produced from RowHdrPart; an empty result
            // stops the build with a plain Exception before any data is copied.
            if (RowHeaders.GetLength(0) == 0)
            {
                throw new Exception("No data for Row headers");
            }

            SetRunOffTable_DataPart(tbl);
            GetNaNInfinity_OnDataPartCells(Data);
            SetupRowsOffset();
            SetDataCellFormats();
        }

        #endregion Override ExcelPartsBuilder

        #region Run-Off Table Builder

        /// <summary>
        /// Sets data part for Run-Off Table
        /// </summary>
        /// <param name="tbl">Run-Off Table</param>
        private void SetRunOffTable_DataPart(RunOff tbl)
        {
            // These are the widths of the three blocks; their running sums are the columns where
            // each block starts in Data.
            int col0Len = tbl.DataPart_1.GetLength(1);
            int col1Len = tbl.DataPart_2.GetLength(1);
            int col2Len = tbl.DataPart_3.GetLength(1);

            // The row count comes only from DataPart_1, so the other two blocks need at least that
            // many rows. Example: widths 3, 2 and 4 make 9 columns.
            Data = (double[,])Array.CreateInstance(typeof(Double), tbl.DataPart_1.GetLength(0), col0Len + col1Len + col2Len);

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
                        // Shifts back to the block's own column: with widths 3, 2 and 4, Data
                        // column 4 reads DataPart_2 column 1.
                        Data[i, j] = tbl.DataPart_2[i, j - col0Len];
                    }
                    else if (j < col0Len + col1Len + col2Len)
                    {
                        // In the same example, Data column 6 reads DataPart_3 column 1 (6 minus
                        // 5).
                        Data[i, j] = tbl.DataPart_3[i, j - (col0Len + col1Len)];
                    }
                }
            }
        }
        /// <summary>
        /// Sets data cell format for Run-Off Table
        /// </summary>
        private void SetDataCellFormats()
        {
            RunOff tbl = _novusObject as RunOff;

            // The grid is sized from Data, so SetRunOffTable_DataPart must already have run.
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
            // a and b bound the middle block as a half-open range; with widths 3, 2 and 4 that is
            // columns 3 and 4.
            a = tbl.DataPart_1.GetLength(1);
            b = tbl.DataPart_1.GetLength(1) + tbl.DataPart_2.GetLength(1);

            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = a; j < b; j++)
                {
                    cellFormat[i, j] = "P";
                }
            }

            // The third block, columns 5 to 8 in the same example, gets the same "N0" format as
            // the first.
            a = tbl.DataPart_1.GetLength(1) + tbl.DataPart_2.GetLength(1);
            b = tbl.DataPart_1.GetLength(1) + tbl.DataPart_2.GetLength(1) + tbl.DataPart_3.GetLength(1);

            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = a; j < b; j++)
                {
                    cellFormat[i, j] = "N0";
                }
            }
            DataCellFormats = cellFormat;
        }
        #endregion
    }
}
