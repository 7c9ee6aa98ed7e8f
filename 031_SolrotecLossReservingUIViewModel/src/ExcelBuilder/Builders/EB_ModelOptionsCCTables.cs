/*
 * Builds an editable Excel table of Cape Cod model options with four columns per row: premium
 * index, trend, trend index and weights. The values come from parallel arrays on CCInputTable.
 * After Data is filled, every cell is flagged for user input except those in the trend index
 * column. Row offsets use the base SetupRowsOffset, and no totals or cell formats are set here.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    /// <summary>
    /// can use the same class for Pmt and Incd
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]

    [Export("ODP_Bootstrap_Model_Options_Cape_Cod_Paid", typeof(ExcelPartsBuilder))]
    [Export("ODP_Bootstrap_Model_Options_Cape_Cod_Incd", typeof(ExcelPartsBuilder))]
    public class EB_ModelOptionsCCTables : ExcelPartsBuilder
    {

        protected override void SetDataParts()
        {
            var novus = _novusObject as CCInputTable;

            Title = SetupTitle();
            SetupTableName();

            TopLeft = new string[] { novus.TopLeftCorner };
            ColumnHeaders = novus.ColumnHeaders;
            SetupRowHeaders(novus.RowHeaderPart);

            ModelOptionsCCTable_DataPart(novus);
            GetNaNInfinity_OnDataPartCells(Data);
            ModelOptionsTables_UserInputCells();

            SetupRowsOffset();

        }

        private void ModelOptionsCCTable_DataPart(CCInputTable tbl)
        {
            // The row count is taken from CC_PremiumIndx. CC_Trend, CC_TRENDINDX and CC_Weights
            // are read with the same index, so each needs at least as many entries.
            Data = (double[,])Array.CreateInstance(typeof(double), tbl.CC_PremiumIndx.GetLength(0), 4); //CC Premium columsn
            //Data Part          
            for (int i = 0; i < tbl.CC_PremiumIndx.GetLength(0); i++)
            {
                Data[i, 0] = tbl.CC_PremiumIndx[i];
                Data[i, 1] = tbl.CC_Trend[i];
                Data[i, 2] = tbl.CC_TRENDINDX[i];
                Data[i, 3] = tbl.CC_Weights[i];
            }
        }

        private void ModelOptionsTables_UserInputCells()
        {
            //Data cells
            IsDataPartForUserInput = true;
            // The flag array matches Data's shape, so it must be built after
            // ModelOptionsCCTable_DataPart has filled Data.
            IsDataCellForUserInput = (bool[,])Array.CreateInstance(typeof(bool), Data.GetLength(0), Data.GetLength(1));

            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < Data.GetLength(1); j++)
                {
                    IsDataCellForUserInput[i, j] = true;

                    // Column 2 holds CC_TRENDINDX, the only column left not editable. For example,
                    // a 5-row table has 15 input cells.
                    if (j == 2)//CCTrendIndex
                    {
                        IsDataCellForUserInput[i, j] = false;
                    }
                }
            }
        }
    }
}
