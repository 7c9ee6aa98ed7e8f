/*
 * Checks CalculationCore's development labels, link ratios, volume-weighted averages,
 * decumulation, trend indices and distribution percentiles against hand-worked values on the 3x3
 * triangle from Triangle. Each test builds its own core through Triangle.Core, so no core state
 * carries from one test to another. Array results go through AssertClose, which compares cell by
 * cell to nine decimal places and is also imported by the other test classes.
 */
using System;
using Xunit;
using static Belnevan.Client.BIL.BusinessLogic.Tests.Triangle;

namespace Belnevan.Client.BIL.BusinessLogic.Tests
{
    /// <summary>The entry 031 calls (Structure.LiveCalculations), on the small triangle.</summary>
    public class CalculationCoreTests
    {
        [Fact]
        public void DevelopmentAgesAndLabels()
        {
            var core = Core();
            // Three development periods of 12 months give ages 12, 24 and 36, and each age label
            // pairs an age with the next one, the last with ultimate.
            Assert.Equal(new[] { 12, 24, 36 }, core.DevAgeProcessor());
            Assert.Equal(new[] { "12-24", "24-36", "36-ult." }, core.DevAgeToAgeProcessor());
            // One label per exposure year 2010 to 2012 in the given format, followed by a Total
            // label.
            Assert.Equal(new[] { "2010", "2011", "2012", "Total" }, core.ExpDateTotProcessor("yyyy"));
            // From the date 2012-12-15 and a count of 2, the expected labels are the next two year
            // ends, 2013-12-31 and 2014-12-31, and then Total.
            Assert.Equal(new[] { "2013-12-31", "2014-12-31", "Total" }, core.ExpdateExtrapWTotalProcessor("{0:yyyy-MM-dd}", new DateTime(2012, 12, 15), 2));
            // The trailing space in "Selected " is part of the expected label, and the comparison
            // is exact.
            Assert.Equal(new[] { "All Periods", "Selected ", "CDF to Ult." }, core.VolWtdLabelsProcessor());
        }

        [Fact]
        public void LinkRatios()
        {
            // 150/100 = 1.5, 165/150 = 1.1 and 310/200 = 1.55; 2011 has no 36-month value, so it
            // has no second ratio, and 2012 has a single cell, so it has no row at all.
            var expected = new[,] { { 1.5, 1.1 }, { 1.55, NaN } };
            AssertClose(expected, Core().LinkRatiosProcessor(PaidCum));
            // Incremental input is cumulated first.
            AssertClose(expected, Core().LinkRatiosProcessor(PaidIncr, true));
        }

        [Fact]
        public void VolumeWeightedAveragesToUltimateAndForTheRatioTable()
        {
            // (150+310)/(100+200) = 1.5333, 165/150 = 1.1, no tail.
            AssertClose(new[] { 460.0 / 300 * 1.1, 1.1, 1.0 }, Core().AveLinkRatioProcessor(PaidCum));
            // With the incremental flag the expected result is the two plain volume-weighted
            // ratios, not the three cumulative-to-ultimate values of the cumulative call above.
            AssertClose(new[] { 460.0 / 300, 1.1 }, Core().AveLinkRatioProcessor(PaidIncr, true));
            // Every row of the matrix has the tail factor last.
            var matrix = Core().VolWtdMatrixProcessor(PaidCum, 1.05);
            // One row per exposure that has a ratio; each row repeats the all-period averages and
            // ends with the 1.05 tail passed in.
            AssertClose(new[,] { { 460.0 / 300, 1.1, 1.05 }, { 460.0 / 300, 1.1, 1.05 } }, matrix);
        }

        [Fact]
        public void Decumulate()
        {
            // Decumulating must give back PaidIncr, and the NaN cells stay where they are.
            AssertClose(PaidIncr, Core().DeCum_Tri(PaidCum));
        }

        [Fact]
        public void TrendIndex()
        {
            // The last rate compounds over half a period, each earlier one over a full period.
            AssertClose(new[] { 1.1610551680699333, 1.030377509393765 }, Core().TrendIndexProcessor(new[] { 0.12, 0.06 }));
        }

        /// <summary>
        /// In the normal rows the bounds are 1.1 minus and plus 1.95996 × 0.11, which gives
        /// 0.884404 and 1.315596; with "none" the factor comes back unchanged.
        /// </summary>
        [Theory]
        [InlineData("lognormal", CalculationCore.PercentilType.Left, 0.9001678532232339)]
        [InlineData("lognormal", CalculationCore.PercentilType.Right, 1.3308848985113664)]
        [InlineData("normal", CalculationCore.PercentilType.LOWER, 0.8844039617005942)]
        [InlineData("normal", CalculationCore.PercentilType.UPPER, 1.315596038299406)]
        [InlineData("none", CalculationCore.PercentilType.UPPER, 1.1)]
        public void TailFactorPercentiles(string dist, CalculationCore.PercentilType type, double expected)
        {
            // The last argument of Assert.Equal is a precision of 9 decimal places.
            Assert.Equal(expected, Core().TFDistPercentileProcessor(type, 1.1, 0.11, 0.025, 0.975, dist), 9);
        }

        /// <summary>
        /// In the gamma row the lower bound is expected to equal the a priori 0.65 itself, even
        /// though the CV is 0.2.
        /// </summary>
        [Theory]
        [InlineData("lognormal", 0.43233745365925136)]
        [InlineData("gamma", 0.65)]
        public void AprioriPercentiles(string dist, double expectedFirst)
        {
            // A NaN a priori stays NaN; a zero CV gives the a priori itself.
            var lower = Core().DistPercentileProcessor(CalculationCore.PercentilType.LOWER, new[] { 0.65, NaN, 0.7 }, new[] { 0.2, 0.2, 0 }, 0.025, 0.975, dist);
            AssertClose(new[] { expectedFirst, NaN, 0.7 }, lower);
        }

        /// <summary>
        /// Rank and every dimension length are checked first, so the two enumerators, which walk
        /// multi-dimensional arrays in row-major order, pair up matching cells.
        /// </summary>
        internal static void AssertClose(Array expected, Array actual)
        {
            Assert.Equal(expected.Rank, actual.Rank);
            for (int d = 0; d < expected.Rank; d++)
                Assert.Equal(expected.GetLength(d), actual.GetLength(d));
            var e = expected.GetEnumerator();
            var a = actual.GetEnumerator();
            // Each element is unboxed as double, so both arrays must hold doubles; an int array
            // would fail the cast.
            while (e.MoveNext() && a.MoveNext())
                Assert.Equal((double)e.Current, (double)a.Current, 9);
        }
    }
}
