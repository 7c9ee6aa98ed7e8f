/*
 * Builds a single-row table of nine tail factor values for the two ODP bootstrap tail factor
 * exports. ColData1 to ColData9 fill the one data row in order. The columns at indices 0, 1, 4, 5
 * and 8 are flagged for user input. Every cell is formatted "N" except index 4, which uses "N0".
 * The input flags are sized from Data, so SetTailFactorsTable_DataPart must run before
 * SetTailFactorsTable_UserInputCells.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    #region Export / import

    [Export("ODP_Bootstrap_Paid_Loss_Tail_Factors", typeof(ExcelPartsBuilder))]
    [Export("ODP_Bootstrap_Incd_Loss_Tail_Factors", typeof(ExcelPartsBuilder))]

    #endregion Export / import

    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_TailFactorsTable : ExcelPartsBuilder
    {
        #region Override ExcelPartsBuilder

        /// <summary>
        /// Builds Excel Parts for Tail Factors Table
        /// </summary>
        protected override void SetDataParts()
        {
            TailFactorsTable tbl = _novusObject as TailFactorsTable;

            Title = SetupTitle();
            SetupTableName();
            TopLeft = new string[] { tbl.TopLeftCorner };
            ColumnHeaders = tbl.ColumnHeaders;
            // A single row header in a 1 by 1 array, matching the one data row.
            RowHeaders = new string[,] { { tbl.RowHdrPart } };
            SetTailFactorsTable_DataPart(tbl);
            SetTailFactorsTable_UserInputCells();
            GetNaNInfinity_OnDataPartCells(Data);
            SetupRowsOffset();
            SetDataCellFormats();
        }
        #endregion Override ExcelPartsBuilder

        #region Tail Factors Table Builder

        /// <summary>
        /// Sets data part for Tail Factors Table
        /// </summary>
        /// <param name="tbl">Tail Factors Table</param>
        private void SetTailFactorsTable_DataPart(TailFactorsTable tbl)
        {
            // The shape is fixed at 1 by 9, and the column headers are taken as given without
            // being checked against this width.
            Data = (double[,])Array.CreateInstance(typeof(Double), 1, 9);
            Data[0, 0] = tbl.ColData1;
            Data[0, 1] = tbl.ColData2;
            Data[0, 2] = tbl.ColData3;
            Data[0, 3] = tbl.ColData4;
            Data[0, 4] = tbl.ColData5;
            Data[0, 5] = tbl.ColData6;
            Data[0, 6] = tbl.ColData7;
            Data[0, 7] = tbl.ColData8;
            Data[0, 8] = tbl.ColData9;
        }
        /// <summary>
        /// Sets columns for Excel to input to highlighted data
        /// </summary>
        private void SetTailFactorsTable_UserInputCells()
        {
            IsDataPartForUserInput = true;
            // A new bool array starts all false, so only the five cells set below are editable.
            IsDataCellForUserInput = (bool[,])Array.CreateInstance(typeof(bool), Data.GetLength(0), Data.GetLength(1));

            IsDataCellForUserInput[0, 0] = true;
            IsDataCellForUserInput[0, 1] = true;
            IsDataCellForUserInput[0, 4] = true;
            IsDataCellForUserInput[0, 5] = true;
            IsDataCellForUserInput[0, 8] = true;
        }
        /// <summary>
        /// Set Cell Formats for Tail Factors Table
        /// </summary>
        private void SetDataCellFormats()
        {
            TailFactorsTable tbl = _novusObject as TailFactorsTable;

            // The grid is fixed at nine columns to match the data row.
            string[,] cellFormat = (string[,])Array.CreateInstance(typeof(string), 1, 9);

            for (int i = 0; i < cellFormat.GetLength(1); i++)
            {
                cellFormat[0, i] = "N";
            }
            // Overrides the fifth column (index 4) after the loop has set every cell to "N".
            cellFormat[0, 4] = "N0";
            DataCellFormats = cellFormat;
        }
        #endregion

    }
}
