/*
 * Lays out the Bornhuetter-Ferguson model options as a six-column grid. SetDataParts copies six
 * per-row series from the BFInputTable into Data, flags NaN or infinite cells, and then marks the
 * editable cells before it sets the row offsets. The editable cells must be marked after the copy,
 * because their flags are sized from Data.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("ODP_Bootstrap_Model_Options_Bornhuetter_Ferguson_Paid", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_ModelOptionsBFTables : ExcelPartsBuilder
    {
        #region Methods
        protected override void SetDataParts()
        {
            BFInputTable tbl = _novusObject as BFInputTable;

            this.Title = SetupTitle();
            SetupTableName();

            this.TopLeft = new string[] { tbl.TopLeftCorner };

            this.ColumnHeaders = tbl.ColumnHeaders;

            SetupRowHeaders(tbl.RowHeaderPart);

            ModelOptionsBFTable_DataPart(tbl);
            GetNaNInfinity_OnDataPartCells(Data);

            ModelOptionsTables_UserInputCells();

            SetupRowsOffset();
        }

        private void ModelOptionsBFTable_DataPart(BFInputTable tbl)
        {
            // The row count comes from aPrioriLossRatios, so the other five arrays must be at
            // least that long.
            this.Data = (double[,])Array.CreateInstance(typeof(double), tbl.aPrioriLossRatios.GetLength(0), 6);
            for (int i = 0; i < tbl.aPrioriLossRatios.GetLength(0); i++)
            {
                // Column order: a priori loss ratio, CV, Mack loss ratio, Mack CV, lower
                // percentile, upper percentile.
                this.Data[i, 0] = tbl.aPrioriLossRatios[i];
                this.Data[i, 1] = tbl.CV[i];
                this.Data[i, 2] = tbl.MackLR[i];
                this.Data[i, 3] = tbl.MackCV[i];
                this.Data[i, 4] = tbl.PERCENTILE_LOWER[i];
                this.Data[i, 5] = tbl.PERCENTILE_UPPER[i];
            }
        }

        private void ModelOptionsTables_UserInputCells()
        {
            //this view contains cells that are editable - these are the first two columns
            this.IsDataPartForUserInput = true;
            this.IsDataCellForUserInput = (bool[,])Array.CreateInstance(typeof(bool), this.Data.GetLength(0), this.Data.GetLength(1));
            for (int i = 0; i < this.Data.GetLength(0); i++)
            {
                // The bound is 6 - 4 = 2, so only columns 0 and 1 become editable.
                for (int j = 0; j < this.Data.GetLength(1) - 4; j++)
                {
                    this.IsDataCellForUserInput[i, j] = true;
                }
            }
        }

        #endregion Methods
	}


}
