/*
 * Shared test data: three 3x3 loss triangles in exposure-by-age layout and a factory that returns
 * a CalculationCore set up for that shape.
 */
using Belnevan.Client.BIL.BusinessLogic;

namespace Belnevan.Client.BIL.BusinessLogic.Tests
{
    /// <summary>A 3x3 paid triangle: annual exposures 2010-2012, ages 12/24/36, as of Dec 2012.</summary>
    internal static class Triangle
    {
        public const double NaN = double.NaN;

        /// <summary>
        /// Row is the exposure year and column the age; NaN marks cells past the as-of date.
        /// </summary>
        public static readonly double[,] PaidCum = { { 100, 150, 165 }, { 200, 310, NaN }, { 300, NaN, NaN } };

        /// <summary>
        /// PaidCum differenced along each row: 150 − 100 = 50, 165 − 150 = 15, 310 − 200 = 110.
        /// </summary>
        public static readonly double[,] PaidIncr = { { 100, 50, 15 }, { 200, 110, NaN }, { 300, NaN, NaN } };

        public static readonly double[,] IncdCum = { { 150, 160, 165 }, { 250, 320, NaN }, { 330, NaN, NaN } };

        public static CalculationCore Core()
        {
            var core = new CalculationCore
            {
                NDev = 3, NExp = 3, NLDev = 12, NLExp = 12, NLIntDev = 12,
                NFExpPerMo = 12, NFExpPerYr = 2010, NLIntCal = 12, NAccntDate_Mo = 12, NAccntDate_Yr = 2012
            };
            // StructureChanged runs once, after every structure property has been set and before
            // the core is handed out.
            core.StructureChanged();
            return core;
        }
    }
}
