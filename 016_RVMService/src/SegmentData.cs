/*
 * Holds one segment's inputs: name strings, several cumulative triangles, per-row exposure and
 * premium columns, and period settings. The constructor builds a default segment from one
 * triangle, which becomes the paid triangle, and sizes every other array from that triangle's
 * shape, filling them with NaN through FillNaN.
 */
using System;

namespace RVMService
{
    public struct SegmentData
    {
        #region Naming and Identification
        public string SegmentName;
        public string LobName;
        #endregion

        #region Data Sources
        public double[][] Paid_CumTri;
        public double[][] Incd_CumTri;
        public double[][] Cclm_CumTri;
        public double[][] Rclm_CumTri;
        public double[][] Oclm_CumTri;

        public double[][] UltLoss;
        public double[][] UltClm;
        #endregion

        #region Exposure Data
        public double[][] WrittenExposures;
        public double[][] EarnedExposures;
        public double[][] UltExposures;
        public double[][] WrittenPremiums;
        public double[][] EarnedPremiums;
        public double[][] UltPremiums;
        #endregion

        #region Period Metadata
        public double LenDevlPeriods;
        public double LenExpoPeriods;
        public double LenInitDevlPeriod;
        public double LenLastCalPeriod;

        public string ExposureType;
        public double FirstExposurePeriodEndMonth;
        public double FirstExposurePeriodYear;

        public string AsOfDate;
        #endregion

        /// <summary>
        /// Default initialization for the SegmentData object.  
        /// </summary>
        /// <param name="ct">The loss triangle being used</param>
        public SegmentData(double[][] ct)
        {
            this.SegmentName = "Segment 1";
            this.LobName = "LOB0001";

            // Width is the number of rows, and height is the length of the first row only. A null
            // or empty ct throws here, and ToInt16 throws OverflowException for sizes above 32767.
            // For example, a 10-row ct whose first row has 10 entries gives width 10 and height
            // 10.
            int width = System.Convert.ToInt16(ct.GetLength(0));
            int height = System.Convert.ToInt16(ct[0].GetLength(0));

            // The caller's array itself is stored, not a copy, so later changes to ct show up
            // here.
            this.Paid_CumTri = ct;
            // Triangles that are not supplied start as NaN matrices with the same width-by-height
            // shape as the paid triangle.
            this.Incd_CumTri = FillNaN.Size(width, height);

            this.Cclm_CumTri = FillNaN.Size(width, height);
            this.Rclm_CumTri = FillNaN.Size(width, height);
            this.Oclm_CumTri = FillNaN.Size(width, height);
            // Per-row values are width-by-1 NaN columns, one single-element array per row of ct.
            this.UltClm = FillNaN.Size(width, 1);
            this.UltLoss = FillNaN.Size(width, 1);

            this.EarnedExposures = FillNaN.Size(width, 1);
            this.WrittenExposures = FillNaN.Size(width, 1);
            this.UltExposures = FillNaN.Size(width, 1);
            this.WrittenPremiums = FillNaN.Size(width, 1);
            this.EarnedPremiums = FillNaN.Size(width, 1);
            this.UltPremiums = FillNaN.Size(width, 1);

            this.LenDevlPeriods = 12;
            this.LenExpoPeriods = 12;
            this.LenInitDevlPeriod = 12;
            this.LenLastCalPeriod = 12;

            this.ExposureType = "Accident Period";
            this.FirstExposurePeriodEndMonth = 12;
            this.FirstExposurePeriodYear = 2000;

            this.AsOfDate = "12/2011";
        }

    }
}
