/*
 * Exports ultimate claims and ultimate losses as two columns from an UltimateClaimsAndLosses
 * object under one MEF contract. It adds a Total row header and a totals row taken from Col1Total
 * and Col2Total.
 */
using Prirebex.Model;
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("UltimateClaimsAndLosses", typeof(ExcelPartsBuilder))]    
    public class EB_UltimateClaimsAndLosses : ExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            UltimateClaimsAndLosses tbl = _novusObject as UltimateClaimsAndLosses;
            this.Title = this.SetupTitle();
            this.SetupTableName();
            this.TopLeft = new string[] { tbl.TopLeftCorner };
            this.ColumnHeaders = new string[] { "Ultimate Claims", "Ultimate Losses" };
            // The row headers get one extra entry, Total; for example, three period headers become
            // four, covering the data rows plus the totals row.
            string[] temp = new string[tbl.RowHeaderPart.Length + 1];
            tbl.RowHeaderPart.CopyTo(temp, 0);
            temp[temp.Length - 1] = "Total";
            this.SetupRowHeaders(temp);

            // The row count comes from Col1Data alone, and Col2Data is read at the same indexes.
            this.Data = new double[tbl.Col1Data.Length,2];
            for (int rowIndex = 0; rowIndex < tbl.Col1Data.Length; rowIndex++)
            {
                this.Data[rowIndex, 0] = tbl.Col1Data[rowIndex];
                this.Data[rowIndex, 1] = tbl.Col2Data[rowIndex];
            }
                        
            this.DataTotals = new double[] { tbl.Col1Total, tbl.Col2Total };
            this.GetNaNInfinity_OnDataPartCells(this.Data);
            this.GetNaNInfinity_OnDataTotalsPartCells();
            this.SetupRowsOffsetWithDataTotals();
        }
    }
}
