using System;
using Prirebex.Model.Interface;

namespace Belnevan.Client.Common.Interfaces
{
    /// <summary>
    /// Period settings and processors used by the calculation engine.
    /// </summary>
    public interface ICalculationEngineCore
    {
        #region Properties

        /// <summary>
        /// Number of Development Periods.
        /// </summary>
        Int32 NDev { get; set; }

        /// <summary>
        /// Number of Exposure Periods
        /// </summary>
        Int32 NExp { get; set; }

        /// <summary>
        /// Length of Development Months
        /// </summary>
        Int32 NLDev { get; set; }

        /// <summary>
        /// Length of Exposure Months
        /// </summary>
        Int32 NLExp { get; set; }

        /// <summary>
        /// Time Step in Months
        /// </summary>
        Int32 NLIntDev { get; set; }

        /// <summary>
        /// No. months per exposure
        /// </summary>
        Int32 NFExpPerMo { get; set; }

        /// <summary>
        /// No. month/year per exposure
        /// </summary>
        Int32 NFExpPerYr { get; set; }

        /// <summary>
        /// Time Step in Months for Calendar
        /// </summary>
        Int32 NLIntCal { get; set; }

        /// <summary>
        /// Month of Accident Date
        /// </summary>
        Int32 NAccntDate_Mo { get; set; }

        /// <summary>
        /// Year of Accident Date
        /// </summary>
        Int32 NAccntDate_Yr { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Reports whether the period structure has changed.
        /// </summary>
        Boolean StructureChanged();
        String[] PercColHeaderProcessor(Double[] percentiles);
        /// <summary>
        /// incTotal adds a total label after the dates for the given length.
        /// </summary>
        String[] ExpdateExtrapWTotalProcessor(String dateFormat, DateTime date, Int32 length, Boolean incTotal = true);
        String[] DevAgeToAgeProcessor();
        Int32[] DevAgeProcessor();
        String[] ExpDateTotProcessor(String dateFormat);
        DateTime[] ExpDateProcessor();
        /// <summary>
        /// NaN values are skipped unless CalculateIncludingNaNs is set.
        /// </summary>
        Double Sum(Double[] data, Boolean CalculateIncludingNaNs = false);
        /// <summary>
        /// IsIncremental says the triangle holds incremental rather than cumulative values.
        /// </summary>
        Double[] AveLinkRatioProcessor(Double[,] PaidLossTri, Boolean IsIncremental);
        /// <summary>
        /// Converts a cumulative triangle to incremental values by differencing adjacent
        /// development periods.
        /// </summary>
        Double[,] DeCum_Tri(Double[,] CumTri);
        Int32[] DevAgeIncrProcessor(Int32 NumberDevPeriods);
        Double[] DistPercentileProcessor(PercentilType PercentileType, Double[] Method_PaidBF_aPrioriLossRatios, Double[] Method_PaidBF_CV, Double Method_PaidBF_EnableRadioDist_Lower, Double Method_PaidBF_EnableRadioDist_Upper, String Dist);
        /// <summary>
        /// Rows are exposure periods and columns are development periods; set IsIncremental for an
        /// incremental input triangle.
        /// </summary>
        Double[,] LinkRatiosProcessor(Double[,] PaidLossTri, Boolean IsIncremental = false);
        Double TFDistPercentileProcessor(PercentilType PercentileType, Double Paid_TFMean, Double Paid_TFStDev, Double Method_PaidBF_EnableRatioDist_Lower, Double Method_PaidBF_EnableRatioDist_Upper, String Paid_TFDist);
        /// <summary>
        /// Takes a cumulative paid triangle and a mean value.
        /// </summary>
        Double[,] VolWtdMatrixProcessor(Double[,] Paid_CumTri, Double Paid_TFMean);
        String[] VolWtdLabelsProcessor();
        /// <summary>
        /// Builds an index series from trend rates.
        /// </summary>
        Double[] TrendIndexProcessor(Double[] Trend);

        #endregion
    }
}
