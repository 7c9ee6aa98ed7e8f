/*
 * Builds the Excel parts for a CDR table. SetDataParts casts the shared _novusObject to CDRTable
 * and sets the title, table name, top-left cell and headers. It then copies DataPart into Data and
 * DataPartTotal into DataTotals, calling the base GetNaNInfinity methods after each copy, and
 * finally sets row offsets and number formats. Both format methods size their arrays from Data and
 * DataTotals, so they must run after the copies. The class is exported under nine contract names
 * with NonShared creation, so MEF gives every import its own instance and the fields set here are
 * not shared between tables.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("PaidCL_CDR", typeof(ExcelPartsBuilder))]
    [Export("IncdCL_CDR", typeof(ExcelPartsBuilder))]
    [Export("PaidBF_CDR", typeof(ExcelPartsBuilder))]
    [Export("IncdBF_CDR", typeof(ExcelPartsBuilder))]
    [Export("PaidCC_CDR", typeof(ExcelPartsBuilder))]
    [Export("IncdCC_CDR", typeof(ExcelPartsBuilder))]
    [Export("Summary_CDR", typeof(ExcelPartsBuilder))]
    [Export("Aggregation_CDR", typeof(ExcelPartsBuilder))]
    [Export("Mack_PTH_CDR", typeof(ExcelPartsBuilder))]
    public class EB_CDRTable : ExcelPartsBuilder
    {

        protected override void SetDataParts()
        {
            // The as cast yields null if _novusObject is not a CDRTable, and the first member
            // access below would then throw NullReferenceException.
            var novus = _novusObject as CDRTable;

            Title = SetupTitle();
            SetupTableName();

            // TopLeft is an array, so the single corner string is wrapped in a one-element array.
            TopLeft = new string[] { novus.TopLeftCorner };
            ColumnHeaders = novus.ColumnHeaderPart;
            SetupRowHeaders(novus.RowHdrPart);

            SetCDRTable_DataPart(novus);
            GetNaNInfinity_OnDataPartCells(Data);
            SetCDRTable_DataTotals(novus);
            GetNaNInfinity_OnDataTotalsPartCells();

            // Runs only after both Data and DataTotals have been assigned.
            SetupRowsOffsetWithDataTotals();

            //data cell formats
            SetDataCellFormats();
            SetTotalDataCellFormats();
        }


        private void SetCDRTable_DataPart(CDRTable tbl)
        {
            // Data takes the same row and column counts as DataPart. For example, a 10x3 DataPart
            // gives a 10x3 Data. It is filled cell by cell, so later writes to Data do not touch
            // the source table.
            Data = (double[,])Array.CreateInstance(typeof(double), tbl.DataPart.GetLength(0), tbl.DataPart.GetLength(1));
            //Data Part          
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < Data.GetLength(1); j++)
                {
                    Data[i, j] = tbl.DataPart[i, j];
                }
            }
        }

        private void SetCDRTable_DataTotals(CDRTable tbl)
        {
            // DataTotals has one entry per element of DataPartTotal.
            DataTotals = (double[])Array.CreateInstance(typeof(double), tbl.DataPartTotal.GetLength(0));
            //Data Totals
            for (int j = 0; j < DataTotals.GetLength(0); j++)
            {
                DataTotals[j] = tbl.DataPartTotal[j];
            }
        }

        private void SetDataCellFormats()
        {
            string[,] dataCellFormats = (string[,])Array.CreateInstance(typeof(string), Data.GetLength(0), Data.GetLength(1));

            //column format      
            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < Data.GetLength(1); j++)
                {
                    dataCellFormats[i, j] = "N";
                }
            }
            DataCellFormats = dataCellFormats;
        }

        private void SetTotalDataCellFormats()
        {
            // The totals format array is one row as wide as DataTotals, so a 3-element DataTotals
            // gets a 1x3 array of "N".
            string[,] dataCellFormats = (string[,])Array.CreateInstance(typeof(string), 1, DataTotals.GetLength(0));
            for (int j = 0; j < DataTotals.GetLength(0); j++)
            {
                dataCellFormats[0, j] = "N";
            }
            TotalDataCellFormats = dataCellFormats;
        }

    }
}
