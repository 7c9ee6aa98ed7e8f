/*
 * Turns an UnpaidTable into the arrays an ExcelPartsBuilder lays out: a title, headers, a copied
 * data block, a totals row, and a post-data block that stacks percentile rows above TVar rows.
 * SetDataParts runs the steps in a fixed order. The data and post-data arrays are filled first,
 * because the row offsets read the data row count and the format builders read the sizes of both
 * arrays. NaN cells are flagged rather than written, and each block gets a grid of .NET number
 * format strings: "N0" for whole numbers with group separators and "P" for percentages.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    /// <summary>
    /// The same builder is registered under each listed contract name; NonShared gives every import
    /// its own instance, which matters because the builder stores the table state it fills.
    /// </summary>
    [Export("PaidCL_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("IncdCL_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("PaidBF_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("IncdBF_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("PaidCC_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("IncdCC_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("Summary_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Severity_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Severity_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Severity_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Severity_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_Unpaid", typeof(ExcelPartsBuilder))]
    [Export("Mack_PU_Unpaid_Table", typeof(ExcelPartsBuilder))]
    [Export("Mack_PTH_Unpaid_Table", typeof(ExcelPartsBuilder))]
    [Export("PaidGL_Unpaid", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_UnpaidTable : ExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            UnpaidTable tbl = _novusObject as UnpaidTable;
            Title = SetupTitle();
            SetupTableName();
            TopLeft = new string[] { tbl.TopLeftCorner };
            ColumnHeaders = tbl.ColumnHeaderPart;

            SetupRowHeaders(tbl.RowHdrPart);
            // Cloned so that the builder's Data is a separate array from the table's DataPart.
            Data = (double[,])tbl.DataPart.Clone();
            GetNaNInfinity_OnDataPartCells(Data);

            SetUnpaidTable_DataTotalsPart(tbl);
            GetNaNInfinity_OnDataTotalsPartCells();

            SetUnpaidTable_PostDataPart(tbl);

            // Must follow the data and post-data steps, because the totals row offset is computed
            // from Data's row count.
            SetUnpaidTable_RowsOffset();

            SetDataCellFormats();
            SetTotalDataCellFormats();
            SetPostDataCellFormats();
        }

        /// <summary>
        /// Concatenates the three totals arrays into one row. Positions below DataPartTotal_1's
        /// length copy from it, position 2 takes DataPartTotal_2[0], and later positions read
        /// DataPartTotal_3 at index i - 3; with lengths 2, 1 and 3, the row is t1[0], t1[1], t2[0],
        /// t3[0], t3[1], t3[2].
        /// </summary>
        private void SetUnpaidTable_DataTotalsPart(UnpaidTable tbl)
        {
            int tablen = tbl.DataPartTotal_1.GetLength(0) + tbl.DataPartTotal_2.GetLength(0) + tbl.DataPartTotal_3.GetLength(0);
            DataTotals = (double[])Array.CreateInstance(typeof(double), tablen);
            for (int i = 0; i < DataTotals.GetLength(0); i++)
            {
                if (i < tbl.DataPartTotal_1.GetLength(0))
                {
                    DataTotals[i] = tbl.DataPartTotal_1[i];
                }
                else if (i == 2)
                {
                    DataTotals[i] = tbl.DataPartTotal_2[0];
                }
                else
                {
                    DataTotals[i] = tbl.DataPartTotal_3[i - 3];
                }
            }
        }

        /// <summary>
        /// PostData holds the percentile rows followed by the TVar rows, with as many columns as
        /// the three percentile parts have together. Every cell starts at 0 and is then either
        /// filled or flagged in IsPostDataCellNaNInfinity.
        /// </summary>
        private void SetUnpaidTable_PostDataPart(UnpaidTable tbl)
        {
            int rowlen = tbl.DataPartPerc_1.GetLength(0) + tbl.DataPartTVar.GetLength(0);
            int collen = tbl.DataPartPerc_1.GetLength(1) + tbl.DataPartPerc_2.GetLength(1) + tbl.DataPartPerc_3.GetLength(1);
            PostData = (double[,])Array.CreateInstance(typeof(double), rowlen, collen);
            CanPostDataPartHaveNaNInfinity = true;
            IsPostDataCellNaNInfinity = (bool[,])Array.CreateInstance(typeof(bool), rowlen, collen);

            double[,] datapartperc_3 = (double[,])tbl.DataPartPerc_3.Clone();
            int percrows = tbl.DataPartPerc_1.GetLength(0);
            for (int i = 0; i < PostData.GetLength(0); i++)
            {
                for (int j = 0; j < PostData.GetLength(1); j++)
                {
                    if (i < percrows)
                    {
                        FillupPercentilesColumns(tbl, datapartperc_3, i, j);
                    }
                    else
                    {
                        FillupTvarColumns(tbl, i, j);
                    }
                }
            }
        }

        /// <summary>
        /// Column layout of a percentile row: the DataPartPerc_1 columns first, column 2 from the
        /// single DataPartPerc_2 column, then DataPartPerc_3 from column 3. A NaN in DataPartPerc_3
        /// is flagged and its cell stays 0. The final check flags NaN copied from the other two
        /// parts, since double.CompareTo treats NaN as equal to NaN.
        /// </summary>
        private void FillupPercentilesColumns(UnpaidTable tbl, double[,] datapartperc_3, int row, int col)
        {
            if (col < tbl.DataPartPerc_1.GetLength(1))
            {
                PostData[row, col] = tbl.DataPartPerc_1[row, col];
            }
            else if (col == 2)
            {
                PostData[row, col] = tbl.DataPartPerc_2[row, 0];
            }
            else if (datapartperc_3[row, col - 3].CompareTo(double.NaN) == 0)
            {
                IsPostDataCellNaNInfinity[row, col] = true;
            }
            else
            {
                PostData[row, col] = datapartperc_3[row, col - 3];
            }
            if (PostData[row, col].CompareTo(double.NaN) == 0)
            {
                IsPostDataCellNaNInfinity[row, col] = true;
            }
        }

        /// <summary>
        /// TVar rows leave columns 0 to 4 at 0 and flagged, and fill from column 5; the offsets map
        /// PostData row 3, column 5 to DataPartTVar[0, 0].
        /// </summary>
        private void FillupTvarColumns(UnpaidTable tbl, int row, int col)
        {
            if (col < 5)
            {
                IsPostDataCellNaNInfinity[row, col] = true;
            }
            else
            {
                PostData[row, col] = tbl.DataPartTVar[row - 3, col - 5];
            }
            if (PostData[row, col].CompareTo(double.NaN) == 0)
            {
                IsPostDataCellNaNInfinity[row, col] = true;
            }
        }

        /// <summary>
        /// Example: SegmentInfoLength 3 and 10 data rows give the title on row 4, the top-left and
        /// column headers on row 5, row headers and data from row 6, totals on row 16 and post data
        /// from row 17.
        /// </summary>
        private void SetUnpaidTable_RowsOffset()
        {
            SegmentInfoOffset = 1;
            TitleRowOffset = SegmentInfoOffset + SegmentInfoLength;
            TopLeftRowOffset = TitleRowOffset + 1;
            ColumnHeadersRowOffset = TitleRowOffset + 1;
            RowHeadersRowOffset = TopLeftRowOffset + 1;
            DataRowOffset = ColumnHeadersRowOffset + 1;
            DataTotalsRowOffset = DataRowOffset + Data.GetLength(0);
            PostDataRowOffset = DataTotalsRowOffset + 1;
        }

        /// <summary>
        /// Data columns are formatted in three bands set by the widths of DataPart1, DataPart2 and
        /// DataPart3: "N0", then "P", then "N0" again.
        /// </summary>
        private void SetDataCellFormats()
        {
            UnpaidTable tbl = this._novusObject as UnpaidTable;
            string[,] frmt = (string[,])Array.CreateInstance(typeof(string), Data.GetLength(0), Data.GetLength(1));
            //set number format
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < tbl.DataPart1.GetLength(1); j++)
                {
                    frmt[i, j] = "N0";
                }
            }
            int a = tbl.DataPart1.GetLength(1);
            int b = tbl.DataPart1.GetLength(1) + tbl.DataPart2.GetLength(1);
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = a; j < b; j++)
                {
                    frmt[i, j] = "P";
                }
            }
            a = tbl.DataPart1.GetLength(1) + tbl.DataPart2.GetLength(1);
            b = tbl.DataPart1.GetLength(1) + tbl.DataPart2.GetLength(1) + tbl.DataPart3.GetLength(1);
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = a; j < b; j++)
                {
                    frmt[i, j] = "N0";
                }
            }
            DataCellFormats = frmt;
        }

        private void SetTotalDataCellFormats()
        {
            // Three format rows are built; the first, which the totals row reads, uses "N0", "P"
            // and "N0" across the three total groups.
            UnpaidTable tbl = this._novusObject as UnpaidTable;
            int p1 = tbl.DataPartTotal_1.GetLength(0);
            int p2 = p1 + tbl.DataPartTotal_2.GetLength(0);
            string[,] frmt = (string[,])Array.CreateInstance(typeof(string), 3, Data.GetLength(1));
            for (int i = 0; i < frmt.GetLength(1); i++)
            {
                frmt[0, i] = (i >= p1 && i < p2) ? "P" : "N0";
            }
            for (int i = 0; i < frmt.GetLength(1); i++)
            {
                frmt[1, i] = "P";
            }
            for (int i = 0; i < frmt.GetLength(1); i++)
            {
                frmt[2, i] = "N0";
            }
            TotalDataCellFormats = frmt;
        }

        /// <summary>
        /// Percentile rows use the same three bands, set by the widths of the percentile parts. The
        /// spacer rows that follow the first percentile block get "N0" in every column, and any row
        /// not covered stays null.
        /// </summary>
        private void SetPostDataCellFormats()
        {
            UnpaidTable tbl = this._novusObject as UnpaidTable;

            string[,] frmt = (string[,])Array.CreateInstance(typeof(string), PostData.GetLength(0), PostData.GetLength(1));
            //set data format
            for (int i = 0; i < tbl.DataPartPerc_1.GetLength(0); i++)
            {
                for (int j = 0; j < tbl.DataPartPerc_1.GetLength(1); j++)
                {
                    frmt[i, j] = "N0";
                }
            }
            int a = tbl.DataPartPerc_1.GetLength(1);
            int b = tbl.DataPartPerc_1.GetLength(1) + tbl.DataPartPerc_2.GetLength(1);
            for (int i = 0; i < tbl.DataPartPerc_2.GetLength(0); i++)
            {
                for (int j = a; j < b; j++)
                {
                    frmt[i, j] = "P";
                }
            }
            a = tbl.DataPartPerc_1.GetLength(1) + tbl.DataPartPerc_2.GetLength(1);
            b = tbl.DataPartPerc_1.GetLength(1) + tbl.DataPartPerc_2.GetLength(1) + tbl.DataPartPerc_3.GetLength(1);
            for (int i = 0; i < tbl.DataPartPerc_3.GetLength(0); i++)
            {
                for (int j = a; j < b; j++)
                {
                    frmt[i, j] = "N0";
                }
            }

            int a1 = tbl.DataPartPerc_1.GetLength(0);
            int b1 = tbl.DataPartPerc_1.GetLength(0) + tbl.DataPartSpacer.GetLength(0);
            for (int i = a1; i < b1; i++)
            {
                for (int j = 0; j < frmt.GetLength(1); j++)
                {
                    frmt[i, j] = "N0";
                }
            }
            PostDataCellFormats = frmt;
        }
    }
}
