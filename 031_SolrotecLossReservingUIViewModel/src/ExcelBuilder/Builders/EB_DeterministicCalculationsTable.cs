/*
 * Builds the Excel parts for a deterministic calculations table. SetDataParts casts _novusObject
 * to DeterministicCalculations and sets the title, table name and headings. It copies DataPart
 * into Data and DataPartTotal into DataTotals, calling the base GetNaNInfinity methods after each,
 * then sets row offsets that include the totals row. Every data and total cell is formatted N0.
 * The format methods size their arrays from the source table rather than from Data and DataTotals;
 * the sizes match because both are straight copies.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export("PaidCL_Deterministic_Calculations", typeof(ExcelPartsBuilder))]
    [Export("IncdCL_Deterministic_Calculations", typeof(ExcelPartsBuilder))]
    [Export("PaidBF_Deterministic_Calculations", typeof(ExcelPartsBuilder))]
    [Export("IncdBF_Deterministic_Calculations", typeof(ExcelPartsBuilder))]
    [Export("PaidCC_Deterministic_Calculations", typeof(ExcelPartsBuilder))]
    [Export("IncdCC_Deterministic_Calculations", typeof(ExcelPartsBuilder))]
    [Export("PaidGL_Deterministic_Calculations", typeof(ExcelPartsBuilder))]
    public class EB_DeterministicCalculationsTable : ExcelPartsBuilder
    {

        protected override void SetDataParts()
        {
            // The as cast gives null for any other type, and the TopLeftCorner access below would
            // then throw NullReferenceException.
            var novus = _novusObject as DeterministicCalculations;

            Title = SetupTitle();
            SetupTableName();

            TopLeft = new string[] { novus.TopLeftCorner };
            ColumnHeaders = novus.ColumnHeaderPart;
            SetupRowHeaders(novus.RowHdrPart);

            SetDeterministicCalculationsTable_DataPart(novus);
            GetNaNInfinity_OnDataPartCells(Data);
            SetDeterministicCalculationsTable_DataTotals(novus);
            GetNaNInfinity_OnDataTotalsPartCells();

            // Runs only after Data and DataTotals are both assigned.
            SetupRowsOffsetWithDataTotals();

            //data cell formats
            SetDataCellFormats();
            SetTotalDataCellFormats();
        }


        private void SetDeterministicCalculationsTable_DataPart(DeterministicCalculations tbl)
        {
            // Data matches DataPart in shape and is filled cell by cell, so it does not share
            // storage with the source.
            Data = (double[,])Array.CreateInstance(typeof(double), tbl.DataPart.GetLength(0), tbl.DataPart.GetLength(1));
            //Data Part          
            for (int i = 0; i < tbl.DataPart.GetLength(0); i++)
            {
                for (int j = 0; j < tbl.DataPart.GetLength(1); j++)
                {
                    Data[i, j] = tbl.DataPart[i, j];
                }
            }
        }
        private void SetDeterministicCalculationsTable_DataTotals(DeterministicCalculations tbl)
        {
            // DataTotals gets one entry per element of DataPartTotal.
            DataTotals = (double[])Array.CreateInstance(typeof(double), tbl.DataPartTotal.GetLength(0));
            //Data Totals
            for (int j = 0; j < tbl.DataPartTotal.GetLength(0); j++)
            {
                DataTotals[j] = tbl.DataPartTotal[j];
            }
        }

        private void SetDataCellFormats()
        {
            var novus = _novusObject as DeterministicCalculations;

            // This array is sized from DataPart, which equals Data's shape because Data is a
            // cell-by-cell copy of it.
            string[,] dataCellFormats = (string[,])Array.CreateInstance(typeof(string), novus.DataPart.GetLength(0), novus.DataPart.GetLength(1));

            //column format      
            for (int i = 0; i < novus.DataPart.GetLength(0); i++)
            {
                for (int j = 0; j < novus.DataPart.GetLength(1); j++)
                {
                    dataCellFormats[i, j] = "N0";
                }
            }
            DataCellFormats = dataCellFormats;
        }

        private void SetTotalDataCellFormats()
        {
            var novus = _novusObject as DeterministicCalculations;

            // A single-row format array with one N0 entry per total. For example, 4 totals give a
            // 1x4 array.
            string[,] dataCellFormats = (string[,])Array.CreateInstance(typeof(string), 1, novus.DataPartTotal.GetLength(0));
            for (int j = 0; j < novus.DataPartTotal.GetLength(0); j++)
            {
                dataCellFormats[0, j] = "N0";
            }
            TotalDataCellFormats = dataCellFormats;
        }
    }
}
