using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    /// <summary>
    /// Deterministic summary: the model columns plus one trailing user-input column, with a totals
    /// row.
    /// </summary>
    [Export("Summary_Deterministic_Calculations", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_SummaryDeterministicTable : ExcelPartsBuilder
    {
        #region Override ExcelPartsBuilder

        /// <summary>
        /// Builds Excel Parts for Summary Deterministic Table
        /// </summary>
        protected override void SetDataParts()
        {
            SummaryDeterministicTable tbl = _novusObject as SummaryDeterministicTable;

            Title = SetupTitle();
            SetupTableName();
            TopLeft = new string[] { tbl.TopLeftCorner };
            ColumnHeaders = tbl.ColHdrPart;
            SetupRowHeaders(tbl.RowHdrPart);

            // Called before Data exists, so the grid is sized from tbl.DataPart, not from Data.
            SetSummaryDeterministicTable_UserInputCells(tbl);

            SetSummaryDeterministicTable_DataPart(tbl);
            GetNaNInfinity_OnDataPartCells(Data);
            SetSummaryDeterministicTable_DataTotals(tbl);
            GetNaNInfinity_OnDataTotalsPartCells();

            SetupRowsOffsetWithDataTotals();
            SetDataCellFormats();
            SetTotalDataCellFormats();
        }

        #endregion

        #region Summary Deterministic Table Builder

        /// <summary>
        /// Set user input cells in data part for Summary Deterministic Table
        /// </summary>
        /// <param name="tbl">Summary Deterministic Table</param>
        private void SetSummaryDeterministicTable_UserInputCells(SummaryDeterministicTable tbl)
        {
            IsDataPartForUserInput = true;
            // Rank of the one-dimensional DataPartSelected is 1, so this adds one column, matching
            // the extra column in Data.
            IsDataCellForUserInput = (bool[,])Array.CreateInstance(typeof(bool), tbl.DataPart.GetLength(0), tbl.DataPart.GetLength(1) + tbl.DataPartSelected.Rank);

            // Add input provided column
            int lastCol = IsDataCellForUserInput.GetLength(1) - 1;
            for (int i = 0; i < IsDataCellForUserInput.GetLength(0); i++)
            {
                // Only the trailing selected column is editable; all model columns stay false.
                IsDataCellForUserInput[i, lastCol] = true;
            }
        }
        /// <summary>
        /// Sets data part for Summary Deterministic Table
        /// </summary>
        /// <param name="tbl">Summary Deterministic Table</param>
        private void SetSummaryDeterministicTable_DataPart(SummaryDeterministicTable tbl)
        {
            // One extra column at the end for the selected values.
            Data = (Double[,])Array.CreateInstance(typeof(Double),
                tbl.DataPart.GetLength(0), tbl.DataPart.GetLength(1) + 1);
            int i = 0;
            for (; i < tbl.DataPart.GetLength(0); i++)
            {
                int j = 0;
                for (; j < tbl.DataPart.GetLength(1); j++)
                {
                    Data[i, j] = tbl.DataPart[i, j];
                }
            }
            // Add data of Input provided column
            int k = Data.GetLength(1) - 1;
            i = 0;
            // Rows past the end of DataPartSelected keep the default 0 in the last column.
            for (; i < tbl.DataPartSelected.GetLength(0); i++)
            {
                Data[i, k] = tbl.DataPartSelected[i];
            }
        }
        /// <summary>
        /// Sets Data Totals for Summary Deterministic Table
        /// </summary>
        /// <param name="tbl">Summary Deterministic Table</param>
        private void SetSummaryDeterministicTable_DataTotals(SummaryDeterministicTable tbl)
        {
            // The model totals come first, then the selected total in the last slot, in step with
            // the columns of Data.
            DataTotals = (double[])Array.CreateInstance(typeof(Double), tbl.DataPartTotal.GetLength(0) + 1);
            for (int i = 0; i < tbl.DataPartTotal.GetLength(0); i++)
            {
                DataTotals[i] = tbl.DataPartTotal[i];
            }
            DataTotals[tbl.DataPartTotal.GetLength(0)] = tbl.DataPartSelectedTotal;
        }
        /// <summary>
        /// Sets Data Cell formats for Summary Deterministic Table
        /// </summary>
        private void SetDataCellFormats()
        {
            // Initialize all to N0
            string[,] cellFormat = (string[,])Array.CreateInstance(typeof(string), Data.GetLength(0), Data.GetLength(1));
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < Data.GetLength(1); j++)
                {
                    cellFormat[i, j] = "N0";
                }
            }
            DataCellFormats = cellFormat;
        }
        /// <summary>
        /// Sets Total Data Cell formats for Summary Deterministic Table
        /// </summary>
        private void SetTotalDataCellFormats()
        {
            // One row of formats, with one entry for each total, including the selected total.
            string[,] cellFormat = (string[,])Array.CreateInstance(typeof(string), 1, DataTotals.GetLength(0));
            for (int i = 0; i < DataTotals.GetLength(0); i++)
            {
                cellFormat[0, i] = "N0";
            }
            TotalDataCellFormats = cellFormat;
        }
        #endregion

    }
}
