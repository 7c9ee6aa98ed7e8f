/*
 * Turns a StandardPearsonResidualsTriangle into Excel parts for several residual exports, all
 * served by this one class. SetDataParts copies the triangle's data grid and takes the corner text
 * and row headers from the object. Column headers are generated rather than read: they count up
 * from ExpLen in steps of 12, one per data column. Formats are all "N", over a grid sized from the
 * row header and ColHdr counts.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    #region Export / import

    [Export("Paid_Loss_Residual", typeof(ExcelPartsBuilder))]
    [Export("Incd_Loss_Residual", typeof(ExcelPartsBuilder))]

    [Export("Hayne_BQ_Severity_Residuals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_BQ_Frequency_Residuals", typeof(ExcelPartsBuilder))]

    [Export("Hayne_CC_Severity_Residuals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CC_Frequency_Residuals", typeof(ExcelPartsBuilder))]

    [Export("Hayne_CL_Severity_Residuals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_CL_Frequency_Residuals", typeof(ExcelPartsBuilder))]

    [Export("Hayne_HC_Severity_Residuals", typeof(ExcelPartsBuilder))]
    [Export("Hayne_HC_Frequency_Residuals", typeof(ExcelPartsBuilder))]

    [Export("Mack_Diagnostics_Residual_Table", typeof(ExcelPartsBuilder))]


    #endregion Export / import

    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_StandardPearsonResidualsTriangle : ExcelPartsBuilder
    {
        #region Override ExcelPartsBuilder

        /// <summary>
        /// Builds Excel Parts for Standard Pearson Residuals Triangle
        /// </summary>
        protected override void SetDataParts()
        {
            StandardPearsonResidualsTriangle tri = _novusObject as StandardPearsonResidualsTriangle;

            Title = SetupTitle();
            SetupTableName();
            TopLeft = new string[] { tri.TopLeftCorner };
            SetStandardPearsonResidualsTriangle_ColumnHeaders(tri);
            SetupRowHeaders(tri.RowHeaderPart);
            // Clone gives Data its own array of doubles, so later edits to Data leave tri.DataPart
            // untouched.
            Data = (Double[,])tri.DataPart.Clone();
            GetNaNInfinity_OnDataPartCells(Data);
            SetupRowsOffset();
            SetDataCellFormats();
        }

        #endregion Override ExcelPartsBuilder

        #region Standard Pearson Residuals Triangle Builder

        /// <summary>
        /// Sets Column headers for Standard Pearson Residuals Triangle
        /// </summary>
        /// <param name="tri">Standard Pearson Residuals Triangle</param>
        private void SetStandardPearsonResidualsTriangle_ColumnHeaders(StandardPearsonResidualsTriangle tri)
        {
            // ExpLen is the first header value, and each later column adds 12. Example: ExpLen 12
            // with 4 data columns gives "12", "24", "36", "48".
            int expLen = tri.ExpLen;
            // There is one header per DataPart column, so the headers match the data width.
            ColumnHeaders = (string[])Array.CreateInstance(typeof(string), tri.DataPart.GetLength(1));
            for (int i = 0; i < tri.DataPart.GetLength(1); i++)
            {
                ColumnHeaders.SetValue(expLen.ToString(), i);
                expLen += 12;
            }
        }
        /// <summary>
        /// Sets Cell Formats for Standard Pearson Residuals Triangle
        /// </summary>
        private void SetDataCellFormats()
        {
            StandardPearsonResidualsTriangle tri = _novusObject as StandardPearsonResidualsTriangle;

            // Rows come from RowHeaderPart and columns from ColHdr, not from DataPart, so those
            // counts must match the data grid for the formats to line up.
            string[,] cellFormat =
                (string[,])Array.CreateInstance(typeof(string), tri.RowHeaderPart.GetLength(0), tri.ColHdr.GetLength(0));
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
