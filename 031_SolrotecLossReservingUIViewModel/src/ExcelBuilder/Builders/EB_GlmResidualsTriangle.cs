/*
 * Exports a residuals triangle from a Triangle object under four MEF contract names. SetDataParts
 * copies the triangle's corner, row headers and a clone of its data grid into the builder. It
 * derives the column headers from ExpLen in steps of 12. It then fills every data cell with the
 * one format the triangle reports, falling back to N when that format is null or empty.
 */
using Prirebex.Model;
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Glm_Pearson_Residuals", typeof(ExcelPartsBuilder))]
    [Export("Glm_Deviance_Residuals", typeof(ExcelPartsBuilder))]
    [Export("Paid_Loss_HeteroAdjustedResidualsTriangle", typeof(ExcelPartsBuilder))]
    [Export("Incd_Loss_HeteroAdjustedResidualsTriangle", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_GlmResidualsTriangle : ExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            Triangle tri = _novusObject as Triangle;
            this.Title = this.SetupTitle();
            this.SetupTableName();
            this.TopLeft = new string[] { tri.TopLeftCorner };
            this.SetGlmPearsonResidualsTriangle_ColumnHeaders(tri);
            this.SetupRowHeaders(tri.RowHeaderPart);
            // Cloning gives the builder its own array, so writes to this.Data never reach
            // tri.DataPart.
            this.Data = (double[,])tri.DataPart.Clone();
            this.GetNaNInfinity_OnDataPartCells(this.Data);
            this.SetupRowsOffset();
            this.SetDataCellFormats();
        }

        /// <summary>
        /// One header per data column: with ExpLen 12 and four columns the headers are 12, 24, 36,
        /// 48.
        /// </summary>
        private void SetGlmPearsonResidualsTriangle_ColumnHeaders(Triangle tri)
        {
            int expLen = tri.ExpLen;
            this.ColumnHeaders = (string[])Array.CreateInstance(typeof(string), tri.DataPart.GetLength(1));
            for (int colIndex = 0; colIndex < tri.DataPart.GetLength(1); colIndex++)
            {
                this.ColumnHeaders.SetValue(expLen.ToString(), colIndex);
                expLen += 12;
            }
        }

        private void SetDataCellFormats()
        {
            Triangle tri = _novusObject as Triangle;
            string format = tri.GetDataFormat();
            if (String.IsNullOrEmpty(format))
            {
                format = "N";
            }
            // The grid takes its rows from RowHeaderPart and its columns from ColHdr, not from
            // DataPart.
            string[,] formats =
                (string[,])Array.CreateInstance(typeof(string), tri.RowHeaderPart.GetLength(0), tri.ColHdr.GetLength(0));
            for (int rowIndex = 0; rowIndex < formats.GetLength(0); rowIndex++)
            {
                for (int colIndex = 0; colIndex < formats.GetLength(1); colIndex++)
                {
                    formats[rowIndex, colIndex] = format;
                }
            }
            this.DataCellFormats = formats;
        }
    }
}
