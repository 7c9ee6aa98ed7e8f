/*
 * Checks the segment-level automation that applies default exhibit selections and fills blank
 * tables, driving Moq mocks of segments, exhibits and factor series. A rule names a source block
 * and row for the Selected and Interpolated series, with an optional backup reference. The
 * automation shifts statistic rows past seasonal averages and falls back to the backup where the
 * primary value is missing. It builds tail-factor curves before using a tail-factor backup, and
 * brackets the exhibit changes in one update. Blank filling goes to an input table, else to a
 * scalar, and skips locked tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Moq;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Xunit;

namespace Prirebex.Model.Tests
{
    public class SelectionAutomationTests
    {
        static Mock<IFactorSeries> Factors()
        {
            var factors = new Mock<IFactorSeries>();
            factors.Setup(f => f.GetCount()).Returns(3);
            return factors;
        }

        /// <summary>
        /// Exposes the exhibit under catalog id 5010, the id each rule in these tests targets.
        /// </summary>
        static Mock<ISegmentModel> SegmentWith(Mock<IExhibitModel> exhibit)
        {
            var segment = new Mock<ISegmentModel>();
            segment.Setup(s => s.GetExhibit(5010)).Returns(exhibit.Object);
            return segment;
        }

        [Fact]
        public async Task RulesPointFactorsAtTheirSourcesWithBackups()
        {
            var selected = Factors();
            var interpolated = Factors();
            var exhibit = new Mock<IExhibitModel>();
            exhibit.Setup(e => e.Selected).Returns(selected.Object);
            exhibit.Setup(e => e.Interpolated).Returns(interpolated.Object);
            // One seasonal average before the statistic moves its row by the adjustment.
            exhibit.Setup(e => e.GetExhibitTypesStatistics()).Returns(new List<StatItem>
                { new StatItem { StatType = StatTypeEnum.SeasonalAverage }, new StatItem { StatType = StatTypeEnum.Average } });
            exhibit.Setup(e => e.GetSeasonalAverageAdjustmentForDefaults()).Returns(3);
            // Row 5 of the statistic block is NaN in column 1 and 1.2 elsewhere, so only column 1
            // should need the backup.
            exhibit.Setup(e => e.GetValue(ExhibitBlockType.StatisticFactors, 5, It.IsAny<int>())).Returns((ExhibitBlockType b, int r, int c) => c == 1 ? double.NaN : 1.2);

            var backup = new ExhibitReference(ExhibitBlockType.HistoricalFactors, 0);
            var rule = new ExhibitDefaultSelections
            {
                Selected = new ExhibitReference(ExhibitBlockType.StatisticFactors, 2, true, backup),
                Interpolated = new ExhibitReference(ExhibitBlockType.TailFactor, (int)TFACurveType.Weibull),
                Value = 1.1, Floor = 1.0, Ceiling = 2.0,
                ClearManual = FactorType.ZscFactors,
            };
            // Row 2 plus the seasonal-average adjustment of 3 puts the primary reference on row 5.
            await SegmentWith(exhibit).Object.ApplyExhibitSelections(new[] { Tuple.Create(5010, rule) });

            var primary = new ExhibitReference(ExhibitBlockType.StatisticFactors, 5);
            // Each of the three columns receives the row-5 reference, including column 1.
            selected.Verify(f => f.SetReference(It.IsAny<int>(), primary), Times.Exactly(3));
            // Only column 1, whose row-5 value is NaN, also gets the backup; columns 0 and 2 never
            // do.
            selected.Verify(f => f.SetReference(1, backup), Times.Once);
            selected.Verify(f => f.SetReference(It.IsIn(0, 2), backup), Times.Never);
            selected.VerifySet(f => f.DefaultFactor = 1.1);
            selected.VerifySet(f => f.Ceiling = 2.0);
            // ClearManual on the Selected series resets its overrides with true; the Interpolated
            // series is never reset.
            selected.Verify(f => f.ResetOverrides(true), Times.Once);
            interpolated.Verify(f => f.ResetOverrides(It.IsAny<bool>()), Times.Never);
            // The TailFactor rule for Interpolated arrives on every column as a TailFactorCurve
            // reference with index 2.
            interpolated.Verify(f => f.SetReference(It.IsAny<int>(), new ExhibitReference(ExhibitBlockType.TailFactorCurve, 2)), Times.Exactly(3));
            // All changes sit inside one BeginUpdate/EndUpdate pair on the exhibit.
            exhibit.Verify(e => e.BeginUpdate(), Times.Once);
            exhibit.Verify(e => e.EndUpdate(), Times.Once);
        }

        [Fact]
        public async Task TailFactorBackupBuildsTheCurvesFirst()
        {
            var exhibit = new Mock<IExhibitModel>();
            exhibit.Setup(e => e.Selected).Returns(Factors().Object);
            exhibit.Setup(e => e.DevelopmentAxis).Returns(new DevelopmentAxis("Dev", 12, 12, 126));
            exhibit.Setup(e => e.GetPointsForTfa(It.IsAny<ExhibitReference>())).Returns(new[] { 0.9, 0.8, 0.95, double.NaN });
            List<TFACurveData> curves = null;
            exhibit.Setup(e => e.SetTailFactorAnalysis(It.IsAny<IEnumerable<TFACurveData>>(), It.IsAny<ExhibitReference>()))
                .Callback((IEnumerable<TFACurveData> c, ExhibitReference r) => curves = c.ToList());

            var rule = new ExhibitDefaultSelections
            {
                Selected = new ExhibitReference(ExhibitBlockType.StatisticsInterpolated, 1, true, new ExhibitReference(ExhibitBlockType.TailFactor, 0)),
            };
            await SegmentWith(exhibit).Object.ApplyExhibitSelections(new[] { Tuple.Create(5010, rule) });

            // The tail-factor analysis is built from the Statistics block at row 1, the
            // non-interpolated counterpart of the rule's StatisticsInterpolated source.
            exhibit.Verify(e => e.SetTailFactorAnalysis(It.IsAny<IEnumerable<TFACurveData>>(), new ExhibitReference(ExhibitBlockType.Statistics, 1)));
            // Curve types 0, 1 and 2 are created in that order, each enabled, fitting negatives,
            // and starting at age 1 with step 1.
            Assert.Equal(new[] { 0, 1, 2 }, curves.Select(c => (int)c.CurveType));
            Assert.All(curves, c => Assert.True(c.Enabled && c.FitNegative && c.InitialAge == 1.0 && c.AgeInc == 1.0));
        }

        [Fact]
        public async Task FillBlanksTriesInputThenScalarAndSkipsLockedTables()
        {
            var input = new Mock<IInputModel>();
            var blank = new Mock<IScalarModel>();
            blank.Setup(s => s.Value).Returns(double.NaN);
            var filled = new Mock<IScalarModel>();
            filled.Setup(s => s.Value).Returns(5.0);
            var segment = new Mock<ISegmentModel>();
            segment.Setup(s => s.GetInput(1)).Returns(input.Object);
            segment.Setup(s => s.GetScalar(2)).Returns(blank.Object);
            segment.Setup(s => s.GetScalar(3)).Returns(filled.Object);
            segment.Setup(s => s.IsLocked(4)).Returns(true);

            // Keys 2 and 3 have no input setup, so Moq returns null there and the call moves on to
            // the scalar.
            await segment.Object.FillBlanks(new Dictionary<int, FillBlankItem>
            {
                { 1, new FillBlankItem { Value = 0, AllCells = true } },
                { 2, new FillBlankItem { Value = 7 } },
                { 3, new FillBlankItem { Value = 7 } },
                { 4, new FillBlankItem { Value = 7, AllCells = true } },
            });

            // Key 1 has an input table, so the fill goes there with the item's value and AllCells
            // flag.
            input.Verify(i => i.FillBlanks(0, true), Times.Once);
            blank.Verify(s => s.SetValue(7), Times.Once);
            // The scalar already holding 5 is not blank, so it is left alone.
            filled.Verify(s => s.SetValue(It.IsAny<double>()), Times.Never);
            // Key 4 is locked, so its input is never even looked up.
            segment.Verify(s => s.GetInput(4), Times.Never);
        }
    }
}
