/*
 * Builds the Excel parts for a cash-flow table whose data arrives as three side-by-side blocks.
 * SetDataParts casts _novusObject to CashFlow and sets the headings. It joins DataPart_1, _2 and
 * _3 column-wise into one Data matrix, and joins DataPartTotal_1, _2 and _3 end to end into one
 * DataTotals array. Each block keeps its own number format: the first and third use "N0" and the
 * middle one uses "P". The format methods re-read the block widths from the CashFlow object, so
 * those widths must match the columns placed in Data.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("PaidCL_Cash_Flow", typeof(ExcelPartsBuilder))]
    [Export("IncdCL_Cash_Flow", typeof(ExcelPartsBuilder))]
    [Export("PaidBF_Cash_Flow", typeof(ExcelPartsBuilder))]
    [Export("IncdBF_Cash_Flow", typeof(ExcelPartsBuilder))]
    [Export("PaidCC_Cash_Flow", typeof(ExcelPartsBuilder))]
    [Export("IncdCC_Cash_Flow", typeof(ExcelPartsBuilder))]
    [Export("Summary_Cash_Flow", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_Cash_Flow", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Severity_CashFlow", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_CashFlow", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Severity_CashFlow", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_CashFlow", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Severity_CashFlow", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_CashFlow", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Severity_CashFlow", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_CashFlow", typeof(ExcelPartsBuilder))]
    [Export("Mack_PU_Cashflow", typeof(ExcelPartsBuilder))]
    [Export("Mack_PTH_Cashflow", typeof(ExcelPartsBuilder))]
    [Export("PaidGL_Cash_Flow", typeof(ExcelPartsBuilder))]
    public class EB_CashFlowTable : ExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            var novus = _novusObject as CashFlow;

            Title = SetupTitle();
            SetupTableName();

            TopLeft = new string[] { novus.TopLeftCorner };
            ColumnHeaders = novus.ColumnHeaderPart;
            SetupRowHeaders(novus.RowHdrPart);

            SetCashFlowTable_DataPart(novus);
            GetNaNInfinity_OnDataPartCells(Data);
            SetCashFlowTable_DataTotals(novus);
            GetNaNInfinity_OnDataTotalsPartCells();

            SetupRowsOffsetWithDataTotals();

            //data cell formats
            SetDataCellFormats();
            SetTotalDataCellFormats();
        }

        private void SetCashFlowTable_DataPart(CashFlow tbl)
        {
            // Block widths set both the width of Data and where each block starts. For example,
            // widths 4, 4 and 2 give 10 columns, with block 2 at columns 4 to 7 and block 3 at
            // columns 8 and 9.
            int firstLen = tbl.DataPart_1.GetLength(1);
            int secondLen = tbl.DataPart_2.GetLength(1);
            int thirdLen = tbl.DataPart_3.GetLength(1);
            // The row count comes from DataPart_1 only. DataPart_2 and DataPart_3 are read with
            // the same row index, so each needs at least as many rows or the copy throws
            // IndexOutOfRangeException.
            Data = (double[,])Array.CreateInstance(typeof(double), tbl.DataPart_1.GetLength(0), firstLen + secondLen + thirdLen);
            //Data Part          
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < Data.GetLength(1); j++)
                {
                    // Column j is mapped back into its source block by subtracting the widths of
                    // the blocks before it. With widths 4, 4 and 2, j = 9 reads DataPart_3[i, 1].
                    if (j < firstLen) Data[i, j] = tbl.DataPart_1[i, j];
                    else if (j < firstLen + secondLen) Data[i, j] = tbl.DataPart_2[i, j - firstLen];
                    else if (j < firstLen + secondLen + thirdLen) Data[i, j] = tbl.DataPart_3[i, j - (firstLen + secondLen)];
                }
            }
        }
        private void SetCashFlowTable_DataTotals(CashFlow tbl)
        {
            // Totals are joined the same way, so lengths 4, 4 and 2 give a 10-entry DataTotals.
            int firstLen = tbl.DataPartTotal_1.GetLength(0);
            int secondLen = tbl.DataPartTotal_2.GetLength(0);
            int thirdLen = tbl.DataPartTotal_3.GetLength(0);
            DataTotals = (double[])Array.CreateInstance(typeof(double), firstLen + secondLen + thirdLen);
            //Data Totals
            for (int j = 0; j < DataTotals.GetLength(0); j++)
            {
                // With lengths 4, 4 and 2, index j = 5 falls in the second range and reads
                // DataPartTotal_2[1].
                if (j < firstLen) DataTotals[j] = tbl.DataPartTotal_1[j];
                else if (j < firstLen + secondLen) DataTotals[j] = tbl.DataPartTotal_2[j - firstLen];
                else if (j < firstLen + secondLen + thirdLen) DataTotals[j] = tbl.DataPartTotal_3[j - (firstLen + secondLen)];
            }
        }

        private void SetDataCellFormats()
        {
            var novus = _novusObject as CashFlow;

            string[,] dataCellFormats = (string[,])Array.CreateInstance(typeof(string), Data.GetLength(0), Data.GetLength(1));

            //column format      
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                // Columns of the first block are shown as whole numbers with N0.
                for (int j = 0; j < novus.DataPart_1.GetLength(1); j++)
                {
                    dataCellFormats[i, j] = "N0";
                }
            }

            int startLen = novus.DataPart_1.GetLength(1);
            int endLen = novus.DataPart_1.GetLength(1) + novus.DataPart_2.GetLength(1);
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = startLen; j < endLen; j++)
                {
                    // The middle block is formatted as percentages.
                    dataCellFormats[i, j] = "P";
                }
            }

            startLen = novus.DataPart_1.GetLength(1) + novus.DataPart_2.GetLength(1);
            endLen = novus.DataPart_1.GetLength(1) + novus.DataPart_2.GetLength(1) + novus.DataPart_3.GetLength(1);
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = startLen; j < endLen; j++)
                {
                    // The third block returns to N0.
                    dataCellFormats[i, j] = "N0";
                }
            }

            DataCellFormats = dataCellFormats;

        }
        private void SetTotalDataCellFormats()
        {
            var novus = _novusObject as CashFlow;

            // The totals format row is as wide as Data, not DataTotals. The two line up only when
            // each totals block is as long as its data block is wide.
            string[,] dataCellFormats = (string[,])Array.CreateInstance(typeof(string), 1, Data.GetLength(1));
            for (int j = 0; j < novus.DataPart_1.GetLength(1); j++)
            {
                dataCellFormats[0, j] = "N0";
            }

            int startLen = novus.DataPart_1.GetLength(1);
            int endLen = novus.DataPart_1.GetLength(1) + novus.DataPart_2.GetLength(1);
            for (int j = startLen; j < endLen; j++)
            {
                // This uses the same P range as the data cells, so totals under the middle block
                // also show as percentages.
                dataCellFormats[0, j] = "P";
            }

            startLen = novus.DataPart_1.GetLength(1) + novus.DataPart_2.GetLength(1);
            endLen = novus.DataPart_1.GetLength(1) + novus.DataPart_2.GetLength(1) + novus.DataPart_3.GetLength(1);
            for (int j = startLen; j < endLen; j++)
            {
                dataCellFormats[0, j] = "N0";
            }

            TotalDataCellFormats = dataCellFormats;
        }
    }
}
