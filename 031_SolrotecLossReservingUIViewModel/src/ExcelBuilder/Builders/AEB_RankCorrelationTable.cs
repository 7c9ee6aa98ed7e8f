/*
 * Registers under one export name a builder that turns a RankCorrelation object into Excel table
 * parts. It sets a fixed table name and title, pads the column headers to at least eight, and adds
 * one row header per entry. The object's DataPart becomes the data grid, with a matching grid of
 * "N" formats. SetDataParts drives the work: it casts the shared _novusObject once and fills the
 * inherited parts in order, and each private helper writes one of them. NonShared creation gives
 * each import its own builder instance.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Aggregation_Assumptions_Rank_Correlation", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AEB_RankCorrelationTable : AggregationExcelPartsBuilder
    {
        #region Override AEB_Builder

        /// <summary>
        /// Builds Excel Parts for Rank Correlation from Simulated Reserves Table
        /// </summary>
        protected override void SetDataParts()
        {
            // as yields null when _novusObject is not a RankCorrelation, so the header calls below
            // would then throw a NullReferenceException.
            RankCorrelation tbl = _novusObject as RankCorrelation;


            TableName = new[] { "Rank Correlation of Simulated Results" };
            // The title is the base title followed by the table name, so TableName must be
            // assigned first.
            Title = SetupTitle() + TableName[0];

            TopLeft = new string[] { " " };
            SetRankCorrelationTable_ColumnHeaders(tbl);
            SetRankCorrelationTable_RowHeaders(tbl);
            // Data refers to the object's own array rather than a copy, because arrays are
            // reference types, so any later change to Data cells also shows in tbl.DataPart.
            Data = tbl.DataPart;
            GetNaNInfinity_OnDataPartCells(Data);
            SetupRowsOffset();
            SetDataCellFormats();
        }
        #endregion

        #region Rank Correlation from Simulated Reserves Table Builder

        /// <summary>
        /// Sets Columns headers for Rank Correlation Table
        /// </summary>
        /// <param name="tbl">Rank Correlation from Simulated Reserves Table</param>
        private void SetRankCorrelationTable_ColumnHeaders(RankCorrelation tbl)
        {
            // At least eight headers are produced: with 3 source headers nColHdrs is 8, and with
            // 10 it stays 10.
            int nColHdrs = (tbl.ColHdrPart.GetLength(0) < 8) ? 8 : tbl.ColHdrPart.GetLength(0);

            ColumnHeaders = (string[])Array.CreateInstance(typeof(string), nColHdrs);
            for (int i = 0; i < ColumnHeaders.GetLength(0); i++)
            {
                if (i < tbl.ColHdrPart.GetLength(0))
                {
                    ColumnHeaders.SetValue(tbl.ColHdrPart[i], i);
                }
                else
                {
                    // Slots past the source headers get a five-space string, so with 3 source
                    // headers, indices 3 to 7 hold these blank-looking entries.
                    ColumnHeaders.SetValue("     ", i);
                }
            }
        }
        /// <summary>
        /// Sets Row headers for Rank Correlation Table
        /// </summary>
        /// <param name="tbl">Rank Correlation from Simulated Reserves Table</param>
        private void SetRankCorrelationTable_RowHeaders(RankCorrelation tbl)
        {
            int i = 0;
            // A one-column 2D array with one row per entry in RowHdrPart; i tracks the row while
            // foreach walks the source.
            RowHeaders = (string[,])Array.CreateInstance(typeof(string), tbl.RowHdrPart.GetLength(0), 1);
            foreach (string hdr in tbl.RowHdrPart)
            {
                RowHeaders.SetValue(hdr, i++, 0);
            }
        }
        /// <summary>
        /// Sets Cell Formats for Rank Correlation Table
        /// </summary>
        private void SetDataCellFormats()
        {
            RankCorrelation tbl = _novusObject as RankCorrelation;

            // Initialize all to N
            string[,] cellFormat =
                (string[,])Array.CreateInstance(typeof(string), tbl.DataPart.GetLength(0), tbl.DataPart.GetLength(1));
            // The loops span the DataPart dimensions, so each format lines up cell for cell with
            // Data, which is that same array.
            for (int i = 0; i < tbl.DataPart.GetLength(0); i++)
            {
                for (int j = 0; j < tbl.DataPart.GetLength(1); j++)
                {
                    cellFormat[i, j] = "N";
                }
            }
            DataCellFormats = cellFormat;
        }
        #endregion
    }
}
