/*
 * Builds a two-row Excel table from an ExtrapolationTable. It takes the top-left cell, column
 * headers and row headers as given and stacks Row1Data over Row2Data into Data. It uses the base
 * SetupRowsOffset with no totals row and formats every data cell as N.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [PartCreationPolicy(CreationPolicy.NonShared)] //User can generate multiple tables
    [Export("ODP_Bootstrap_Paid_Loss_Extrapolation", typeof(ExcelPartsBuilder))] //Table can be download multiple times     
    [Export("ODP_Bootstrap_Incd_Loss_Extrapolation", typeof(ExcelPartsBuilder))]
    public class EB_ExtrapolationTable : ExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            var novus = _novusObject as ExtrapolationTable;

            Title = SetupTitle();
            SetupTableName();

            TopLeft = novus.TopLeft;
            ColumnHeaders = novus.ColumnHeaders;
            RowHeaders = novus.RowHeaders;

            SetExtrapolationTable_DataPart(novus);
            GetNaNInfinity_OnDataPartCells(Data);

            SetupRowsOffset();

            //data cell formats
            SetDataCellFormats();
        }

        private void SetExtrapolationTable_DataPart(ExtrapolationTable tbl)
        {
            // Data has 2 rows and one column per Row1Data entry. Row2Data is read with the same
            // index, so it needs at least as many entries.
            Data = (double[,])Array.CreateInstance(typeof(double), 2, tbl.Row1Data.GetLength(0));
            //Data Part          
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < Data.GetLength(1); j++)
                {
                    // The lower bound of dimension 0 is 0 and the upper bound is 1, so row 0 gets
                    // Row1Data and row 1 gets Row2Data.
                    if (i == Data.GetLowerBound(0)) Data[i, j] = tbl.Row1Data[j];
                    if (i == Data.GetUpperBound(0)) Data[i, j] = tbl.Row2Data[j];
                }
            }
        }

        private void SetDataCellFormats()
        {
            var novus = _novusObject as ExtrapolationTable;

            // The format width comes from ColumnHeaders, not Data, so the two must be the same
            // length for every data cell to get a format.
            string[,] dataCellFormats = (string[,])Array.CreateInstance(typeof(string), 2, novus.ColumnHeaders.GetLength(0));

            //column format     
            for (int i = 0; i < dataCellFormats.GetLength(0); i++)
            {
                for (int j = 0; j < dataCellFormats.GetLength(1); j++)
                {
                    dataCellFormats[i, j] = "N";
                }
            }
            DataCellFormats = dataCellFormats;
        }
    }
}
