/*
 * Builds a ten-row, two-column fit-statistics table from a FitStatistics object, registered under
 * two MEF contract names so both exports resolve to this builder. SetDataParts fills the base
 * builder's title, names, headers and data in one pass. The ten rows come from fixed Paid*
 * properties and are paired by position with a ten-row format grid.
 */
using System;
using System.ComponentModel.Composition;

namespace Solrotec.LossReserving.UI.ViewModel.ExcelBuilder.Builders
{
    [Export("Paid_Loss_FitStatistics", typeof(ExcelPartsBuilder))]
    [Export("Incd_Loss_FitStatistics", typeof(ExcelPartsBuilder))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class EB_FitStatisticsTable : ExcelPartsBuilder
    {
        protected override void SetDataParts()
        {
            // The exported object must be a FitStatistics; otherwise tbl is null and the property
            // reads below throw NullReferenceException.
            FitStatistics tbl = _novusObject as FitStatistics;
            this.Title = this.SetupTitle();
            this.SetupTableName();
            this.TopLeft = new string[] { tbl.TopLeftCorner };
            this.ColumnHeaders = new string[] { tbl.TopMiddleCorner, tbl.TopRightCorner };
            this.SetupRowHeaders(tbl.RowHdrPart);
            this.Data = this.GetDataPart(tbl);
            this.GetNaNInfinity_OnDataPartCells(this.Data);
            this.DataCellFormats = this.GetDataCellFormats();
            this.SetupRowsOffset();
        }


        private double[,] GetDataPart(FitStatistics tbl)
        {
            // Column 0 holds each statistic's prior value and column 1 its after value; the row
            // order must match both RowHdrPart and the rows of GetDataCellFormats.
            double[,] data = new double[,]{
                                    {tbl.PaidNormDataPriorN, tbl.PaidNormDataAfterN},
                                    {tbl.PaidNormDataPriorPValue, tbl.PaidNormDataAfterPValue},
                                    {tbl.PaidNormDataPriorRSqr, tbl.PaidNormDataAfterRSqr},
                                    {tbl.PaidPriorMu, tbl.PaidAfterMu},
                                    {tbl.PaidPriorSigma, tbl.PaidAfterSigma},
                                    {tbl.PaidAICPrior, tbl.PaidAICAfter},
                                    {tbl.PaidBICPrior, tbl.PaidBICAfter},
                                    {tbl.PaidPriorRSS, tbl.PaidAfterRSS},
                                    {tbl.PaidDoF, tbl.PaidDoF2},
                                    {tbl.PaidScaleParameter, tbl.PaidScaleParameter2}
                                    };

            return data;
        }

        // Use specific format to each cell of data part
        private string[,] GetDataCellFormats()
        {
            string[,] fmt = new string[10, 2];
            int index = 0;

            // The lambda captures index, so each call writes one format into both columns of the
            // next row and moves on; an eleventh call would throw IndexOutOfRangeException.
            Action<string> SetFormat = (format) =>
            {
                fmt[index, 0] = format;
                fmt[index, 1] = format;
                index++;
            };

            // Row 0 (N) and row 8 (degrees of freedom) get N0, rows 1 and 2 (p-value and R
            // squared) get P, and the other rows get N.
            SetFormat("N0");
            SetFormat("P");
            SetFormat("P");
            SetFormat("N");
            SetFormat("N");
            SetFormat("N");
            SetFormat("N");
            SetFormat("N");
            SetFormat("N0");
            SetFormat("N");

            return fmt;
        }
    }
}
