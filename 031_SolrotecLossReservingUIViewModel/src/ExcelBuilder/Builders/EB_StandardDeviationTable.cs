/*
 * Produces the age-to-age factor table for the two ODP bootstrap standard deviation exports. It is
 * a two-row grid: the first row comes from DataPart1 and the second from DataPart2. The grid sits
 * under stringified column headers and two row headers taken from RowHdrPart. SetDataParts fills
 * the inherited parts in a set order, and both the title and the table name get an age-to-age
 * suffix on top of their base values. Formats are one "N" per cell, sized from the column header
 * count.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    #region Export / import

    [Export("ODP_Bootstrap_Paid_Loss_Standard_Deviation", typeof(ExcelPartsBuilder))]
    [Export("ODP_Bootstrap_Incd_Loss_Standard_Deviation", typeof(ExcelPartsBuilder))]

    #endregion Export / import

    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_StandardDeviationTable : ExcelPartsBuilder
    {
        #region Override ExcelPartsBuilder

        /// <summary>
        /// Builds Excel Parts for Standard Deviation Table
        /// </summary>
        protected override void SetDataParts()
        {
            // tbl is null if _novusObject is another type, and every member read below would then
            // throw.
            StandardDeviationTable tbl = _novusObject as StandardDeviationTable;

            Title = SetupTitle() + " Age-to-Age Factors";
            SetupTableName();

            // This line must follow SetupTableName, since it extends the name already in
            // TableName[0] rather than setting one.
            TableName[0] += "_Age_to_Age_Factors";

            TopLeft = new string[] { tbl.TopLeftCorner };
            SetStandardDeviationTable_ColumnHeaders(tbl);
            // Exactly two row headers are read, so RowHdrPart needs at least two entries; any
            // entries past the second are ignored.
            RowHeaders = new string[,] { { tbl.RowHdrPart[0] }, { tbl.RowHdrPart[1] } };
            SetStandardDeviationTable_DataPart(tbl);
            GetNaNInfinity_OnDataPartCells(Data);
            SetupRowsOffset();
            SetDataCellFormats();
        }

        #endregion Override ExcelPartsBuilder

        #region Standard Deviation Table Builder

        /// <summary>
        /// Sets column headers for Standard Deviation Table
        /// </summary>
        /// <param name="tbl">Standard Deviation Table</param>
        private void SetStandardDeviationTable_ColumnHeaders(StandardDeviationTable tbl)
        {
            ColumnHeaders = (string[])Array.CreateInstance(typeof(string), tbl.ColumnHdrPart.GetLength(0));
            for (int i = 0; i < tbl.ColumnHdrPart.GetLength(0); i++)
            {
                // Each header element goes through ToString, so it becomes text whatever its
                // element type.
                ColumnHeaders.SetValue(tbl.ColumnHdrPart[i].ToString(), i);
            }
        }
        /// <summary>
        /// Sets data part for Standard Deviation Table
        /// </summary>
        /// <param name="tbl">Standard Deviation Table</param>
        private void SetStandardDeviationTable_DataPart(StandardDeviationTable tbl)
        {
            // The column count comes from DataPart1, and DataPart2 is read with the same index, so
            // it needs at least as many entries.
            Data = (double[,])Array.CreateInstance(typeof(Double), 2, tbl.DataPart1.GetLength(0));

            for (int i = 0; i < Data.GetLength(0); i++)
            {
                for (int j = 0; j < Data.GetLength(1); j++)
                {
                    // In a two-row array, row 0 is the lower bound and row 1 the upper bound, so
                    // the first row takes DataPart1 and the second takes DataPart2.
                    if (i == Data.GetLowerBound(0))
                    {
                        Data[i, j] = tbl.DataPart1[j];
                    }
                    if (i == Data.GetUpperBound(0))
                    {
                        Data[i, j] = tbl.DataPart2[j];
                    }
                }
            }
        }
        /// <summary>
        /// Sets cell format for Standard Deviation Table
        /// </summary>
        private void SetDataCellFormats()
        {
            StandardDeviationTable tbl = _novusObject as StandardDeviationTable;

            // The width comes from ColumnHdrPart rather than DataPart1, so the two need the same
            // length for the formats to line up with Data.
            string[,] cellFormat =
                (string[,])Array.CreateInstance(typeof(string), 2, tbl.ColumnHdrPart.GetLength(0));

            for (int i = 0; i < cellFormat.GetLength(0); i++)
            {
                for (int j = 0; j < cellFormat.GetLength(1); j++)
                {
                    cellFormat[i, j] = "N";
                }
            }
            DataCellFormats = cellFormat;
        }
        #endregion
    }
}
