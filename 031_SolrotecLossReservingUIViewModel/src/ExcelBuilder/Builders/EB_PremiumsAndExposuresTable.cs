/*
 * Builds Excel table parts for an ExposureTable. Three parallel column arrays are packed into a
 * three-column data grid, and the three column totals become the totals row. Every data cell is
 * flagged for user input. The headers and corner text come straight from the source object.
 * SetDataParts runs the steps in a fixed order, and the input flags are sized from Data, so the
 * data part has to be built before them.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Premiums_And_Exposures", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_PremiumsAndExposuresTable : ExcelPartsBuilder
    {
        #region Override AEB_Builder

        /// <summary>
        /// Builds Excel Parts for Premiums And Exposures Table
        /// </summary>
        protected override void SetDataParts()
        {
            // pTbl is null when _novusObject is another type, and the member reads below would
            // then throw.
            ExposureTable pTbl = _novusObject as ExposureTable;

            Title = SetupTitle();
            SetupTableName();
            TopLeft = new string[] { pTbl.TopLeftCorner };
            ColumnHeaders = pTbl.ColumnHeaders;
            SetupRowHeaders(pTbl.RowHeaders);
            SetPremiumsAndExposuresTable_DataPart(pTbl);
            GetNaNInfinity_OnDataPartCells(Data);
            SetPremiumsAndExposuresTable_Totals(pTbl);
            GetNaNInfinity_OnDataTotalsPartCells();
            SetPremiumsAndExposuresTable_UserInputCells();
            SetupRowsOffsetWithDataTotals();
        }
        #endregion

        #region Premiums And Exposures Table Builder

        /// <summary>
        /// Sets data part for Premiums And Exposures Table
        /// </summary>
        /// <param name="tbl">Premiums And Exposures Table</param>
        private void SetPremiumsAndExposuresTable_DataPart(ExposureTable tbl)
        {
            // The row count comes from Col1Data alone, and Col2Data and Col3Data are read with the
            // same i, so they need at least as many entries. Example: 12 values in Col1Data give a
            // 12 by 3 grid.
            Data = (double[,])Array.CreateInstance(typeof(Double), tbl.Col1Data.GetLength(0), 3);
            for (int i = 0; i < tbl.Col1Data.GetLength(0); i++)
            {
                Data[i, 0] = tbl.Col1Data[i];
                Data[i, 1] = tbl.Col2Data[i];
                Data[i, 2] = tbl.Col3Data[i];
            }
        }
        /// <summary>
        /// Sets data total part for Premiums And Exposures Table
        /// </summary>
        /// <param name="tbl">Premiums And Exposures Table</param>
        private void SetPremiumsAndExposuresTable_Totals(ExposureTable tbl)
        {
            // The totals follow the data column order: index 0 is Col1Total, 1 is Col2Total and 2
            // is Col3Total.
            DataTotals = (double[])Array.CreateInstance(typeof(Double), 3);
            DataTotals[0] = tbl.Col1Total;
            DataTotals[1] = tbl.Col2Total;
            DataTotals[2] = tbl.Col3Total;
        }
        /// <summary>
        /// Sets Excel Cells to input high lighted
        /// </summary>
        private void SetPremiumsAndExposuresTable_UserInputCells()
        {
            // Both the part-level flag and the per-cell grid are set, and here every cell in the
            // grid is true, so the whole data area is marked for input.
            IsDataPartForUserInput = true;
            IsDataCellForUserInput = (bool[,])Array.CreateInstance(typeof(bool), Data.GetLength(0), Data.GetLength(1));

            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < Data.GetLength(1); j++)
                {
                    IsDataCellForUserInput[i, j] = true;
                }
            }
        }
        #endregion
    }
}
