/*
 * Checks the triangle classes the calculations build on, using Triangle's data and the ActiveDS of
 * a fresh core: cumulation, average link ratios, windowed averages, development factors, case
 * reserves and validity masks. F# matrices are turned into 2D arrays with MatrixModule.toArray2D
 * before AssertClose.
 */
using Belnevan.Client.BIL.BusinessLogic.UDF;
using Microsoft.FSharp.Math;
using Xunit;
using static Belnevan.Client.BIL.BusinessLogic.Tests.CalculationCoreTests;
using static Belnevan.Client.BIL.BusinessLogic.Tests.Triangle;

namespace Belnevan.Client.BIL.BusinessLogic.Tests
{
    /// <summary>The triangle functions the calculations build on, on the small triangle.</summary>
    public class TriangleFunctionTests
    {
        /// <summary>
        /// Built again on every access; false marks PaidCum as already cumulative, where the next
        /// test passes true for incremental input.
        /// </summary>
        private static LossTriangle Paid => new LossTriangle(PaidCum, false, Core().ActiveDS);

        [Fact]
        public void CumulateRestartsAfterAMissingCell()
        {
            AssertClose(PaidCum, new LossTriangle(PaidIncr, true, Core().ActiveDS).cumTArray);
            // The NaN breaks the running sum, so the 5 after it starts a new total instead of
            // adding to 30.
            var cum = Cumulate.cumulateTri(MatrixModule.ofArray2D(new[,] { { 10, 20, NaN, 5 } }));
            AssertClose(new[,] { { 10, 30, NaN, 5 } }, MatrixModule.toArray2D(cum));
        }

        [Fact]
        public void SimpleAndVolumeWeightedAverageLinkRatios()
        {
            // A null window uses every exposure. The 12-24 ratios 1.5 and 1.55 around the 1.5333
            // mean give sqrt((0.0333² + 0.0167²)/2) ≈ 0.02635, and the single 24-36 ratio gives 0.
            var all = new AverageLinkRatios(Paid, null, 1.05);
            // (1.5 + 1.55)/2 = 1.525; the 24-36 column has only 1.1; the tail 1.05 comes last.
            AssertClose(new[] { 1.525, 1.1, 1.05 }, all.SimpleAverage_Display);
            AssertClose(new[] { 460.0 / 300, 1.1, 1.05 }, all.VolumeWeightedAverage_Display);
            // Chained to ultimate: 1.5333 × 1.1 × 1.05 = 1.771, then 1.1 × 1.05 = 1.155, then the
            // tail 1.05.
            AssertClose(new[] { 1.771, 1.155, 1.05 }, all.VolumeWeightedAverageToUltimate);
            // Population standard deviation around the volume-weighted mean.
            AssertClose(new[] { 0.026352313834736543, 0 }, all.StandardDeviation_Display);

            // The latest exposure only: 310/200.
            var latest = new AverageLinkRatios(Paid, 1, 1.05);
            // With a window of 1, 12-24 uses only 310/200, while 24-36 still has only 165/150.
            AssertClose(new[] { 1.55, 1.1, 1.05 }, latest.SimpleAverage_Display);
            AssertClose(new[] { 1.55, 1.1, 1.05 }, latest.VolumeWeightedAverage_Display);
            // One row per window: window 0 matches the all-period averages above, and window 1
            // matches the latest-only averages.
            var windows = new VolWtdAverageLinkRatioMatrix(Paid, new[] { 0, 1 }, 1.05).VolumeWeightedAverage;
            AssertClose(new[,] { { 460.0 / 300, 1.1, 1.05 }, { 1.55, 1.1, 1.05 } }, windows);
        }

        [Theory]
        [InlineData(true, new[] { 1.5, 1.2 })]
        [InlineData(false, new[] { 1.89, 1.26 })]
        public void DevelopmentFactorsToUltimate(bool incremental, double[] selected)
        {
            // Incremental 1.5 and 1.2 chain to 1.5 × 1.2 × 1.05 = 1.89 and 1.2 × 1.05 = 1.26;
            // cumulative input divides back to 1.89/1.26 = 1.5 and 1.26/1.05 = 1.2, so both rows
            // expect the same pair.
            var ldfs = new LDFs(selected, incremental, 1.05);
            AssertClose(new[] { 1.89, 1.26, 1.05 }, ldfs.CumSelLdfsTest);
            AssertClose(new[] { 1.5, 1.2, 1.05 }, ldfs.IncrSelLdfsTest);
        }

        [Fact]
        public void CaseReserves()
        {
            var incurred = new LossTriangle(IncdCum, false, Core().ActiveDS);
            var cases = new CaseReserveTriangle(incurred, Paid);
            // Incurred minus paid: 150 − 100 = 50, 160 − 150 = 10, 165 − 165 = 0.
            AssertClose(new[,] { { 50, 10, 0 }, { 50, 10, NaN }, { 30, NaN, NaN } }, cases.CaseCumTri);
            // Next period's incremental over this period's case reserve.
            AssertClose(new[,] { { 1, 1.5 }, { 2.2, NaN }, { NaN, NaN } }, cases.RatioCaseToPrevPaid);
            // Next incremental incurred over this case reserve: (160 − 150)/50 = 0.2, (165 −
            // 160)/10 = 0.5, (320 − 250)/50 = 1.4.
            AssertClose(new[,] { { 0.2, 0.5 }, { 1.4, NaN }, { NaN, NaN } }, cases.RatioCaseToPrevIncd);
        }

        [Fact]
        public void ValidityMasks()
        {
            var masks = new IsValidTriangle(Core().ActiveDS);
            AssertClose(new[,] { { 1, 1, 1 }, { 1, 1, NaN }, { 1, NaN, NaN } }, MatrixModule.toArray2D(masks.IsValidTri));
            AssertClose(new[,] { { NaN, NaN, 1 }, { NaN, 1, NaN }, { 1, NaN, NaN } }, MatrixModule.toArray2D(masks.IsLatestDiag));
            // Cells hold 1 or NaN. IsLatestDiag marks the last known cell of each exposure, and
            // IsFactorMatrix marks the cells that have a value at the next age.
            AssertClose(new[,] { { 1, 1, NaN }, { 1, NaN, NaN }, { NaN, NaN, NaN } }, MatrixModule.toArray2D(masks.IsFactorMatrix));
        }
    }
}
