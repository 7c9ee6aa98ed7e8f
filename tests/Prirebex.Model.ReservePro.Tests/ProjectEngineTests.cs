/*
 * These tests open engine projects through XEngine, wrap each in a SegmentModel over a mocked
 * IProjectModel, and check what the segment reads and writes through the engine. The areas covered
 * are table values, library objects added while projects are open, default factor selections,
 * calculated segments, trend indices, all-prior rows and cell notes. XEngine keeps the open
 * projects in one static list and finds them by tag and "Net". Each test therefore opens its
 * segments in using blocks, and disposing a segment takes its project out of that list, as the
 * first test asserts. Tests that change the library delete what they add before they end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Belnevan.Client.Common;
using Moq;
using Prirebex.Model.Interface;
using Prirebex.Model.SegmentMath;
using ReserveProEngine;
using Solrotec.ReservePro.ObjectModel;
using Solrotec.ReservePro.Services;
using Xunit;

// XEngine keeps the open projects in one static list.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prirebex.Model.ReservePro.Tests
{
    /// <summary>
    /// Segments over engine projects (037's Project and XEngine, with the engine stand-in under
    /// them), as the desktop program opens them.
    /// </summary>
    public class ProjectEngineTests
    {
        /// <summary>
        /// Full id of the table the segment opens as GetInput(16). The first test writes a cell
        /// through 16 and reads it back from the engine through this id.
        /// </summary>
        private const int Triangle = 101000016;

        /// <summary>
        /// Minimal loose mock: PropertyObservable never fires, so the segment sees no property
        /// changes, and every member not set up returns Moq's default. Callers use Mock.Get on the
        /// result to add setups to this same mock.
        /// </summary>
        internal static IProjectModel ProjectModel()
        {
            var model = new Mock<IProjectModel>();
            model.Setup(m => m.PropertyObservable).Returns(Observable.Never<string>());
            model.Setup(m => m.ExposureType).Returns(ExposurePeriodType.All.First());
            return model.Object;
        }

        /// <summary>Five annual exposure periods ending 2015 to 2019, five annual ages.</summary>
        internal static SegmentModel NewSegment(string tag)
        {
            // SelectProject looks projects up by tag, so the tag is set before the segment wraps
            // the project.
            var project = XEngine.Create(5, 12, 2015, 12, 5, 12, 12, 12, false);
            project.Tag = tag;
            return new SegmentModel(project, ProjectModel());
        }

        [Fact]
        public void Segment_keeps_its_inputs_in_the_project_binary_and_stops_at_method_results()
        {
            using (var segment = NewSegment("a"))
            {
                // Cumulative values 100 and 150 in row 0 give an incremental value of 150 - 100 =
                // 50 at age 1, read from the same table.
                var triangle = segment.GetInput(16);
                triangle.Cumulative.SetValue(0, 0, 100);
                triangle.Cumulative.SetValue(0, 1, 150);
                Assert.Equal(50, triangle.Incremental.GetValue(0, 1));

                // The engine project behind the segment; its binary carries the cells just
                // written.
                var project = XEngine.SelectProject("a", "Net");
                // The copy loaded under tag "b" joins the static list, so SelectProject returns
                // that same instance, and it leaves the list when disposed.
                using (var copy = XEngine.LoadProjectFromBinary("b", project.GetBinary()))
                {
                    Assert.Same(copy, XEngine.SelectProject("b", "Net"));
                    Assert.Equal(150, copy.GetCumulativeData(Triangle)[0, 1]);
                }

                // A method whose only column refers to the Triangle input.
                var method = XEngine.AddNewMethod(new MethodDefinition
                {
                    Id = 501, Name = "Chain ladder", ShortName = "CL", MethodType = 1, UltimateIndex = 0,
                    Columns = new List<ColumnDefinition> { new ColumnDefinition { Id = 1, Name = "Ultimate", Formula = new[] { new FormulaToken("Paid", Triangle, DataObjectCategory.Inputs) } } },
                });
                var columns = segment.GetMethod(method.Id).Columns;
                Assert.Equal("Ultimate", columns[0].Title);
                // The column's title comes through, but reading a method result throws
                // EngineUnavailableException.
                Assert.Throws<EngineUnavailableException>(() => columns[0].GetValue(0));
            }
            // Once the segment is disposed, project "a" is no longer found.
            Assert.Null(XEngine.SelectProject("a", "Net"));
        }

        [Fact]
        public void Library_changes_reach_every_open_project_and_a_used_table_is_not_deleted()
        {
            using (var a = NewSegment("a"))
            using (var b = NewSegment("b"))
            {
                // Both segments are already open when the input and exhibit are added, and each
                // project then has catalogue entry 501.
                var claims = XEngine.AddNewInput(501, "Claims", "CLM", ValueShape.Triangle, DisplayType.Fixed, 0, null, false);
                var exhibit = XEngine.AddNewExhibit(501, "Claims development", "CLD", DisplayType.Fixed, 3, true,
                    new[] { new FormulaToken("Claims", claims.Id, DataObjectCategory.Inputs) }, ExhibitType.Development);
                foreach (var tag in new[] { "a", "b" })
                {
                    Assert.NotNull(XEngine.SelectProject(tag, "Net").GetCatalogEntry(501, DataObjectType.Input));
                }

                var input = b.GetInput(claims.Id);
                input.Cumulative.SetValue(0, 0, 100);
                input.Cumulative.SetValue(0, 1, 125);
                // In segment b, 100 then 125 at ages 0 and 1 give a development factor of 125 /
                // 100 = 1.25, compared to ten decimals.
                Assert.Equal(1.25, b.GetExhibit(exhibit.Id).GetValue(0, 0), 10);

                // The exhibit still uses the input, so deleting the input throws. The count of 2
                // for the exhibit matches the two open segments a and b.
                var error = Assert.Throws<DependencyException>(() => XEngine.DeleteObject(claims.Id, null));
                Assert.Equal(2, error.Details[exhibit.Id].Count);
                Assert.True(error.UniformSegments);

                // With the exhibit deleted first, the input can go too; both calls return 0, and
                // the input is then gone from segment a as well.
                Assert.Equal(0, XEngine.DeleteObject(exhibit.Id, null));
                Assert.Equal(0, XEngine.DeleteObject(claims.Id, null));
                Assert.Null(a.GetInput(claims.Id));
            }
        }

        /// <summary>
        /// The known part of a 4 x 4 triangle: row r (2016 + r) has 4 - r cumulative values.
        /// </summary>
        private static readonly int[][] Paid = { new[] { 100, 150, 180, 190 }, new[] { 200, 280, 322 }, new[] { 120, 180 }, new[] { 150 } };

        /// <summary>
        /// Index 0 is the simple average and index 1 the volume-weighted one; VolumeWeighted
        /// selects index 1.
        /// </summary>
        private static readonly StatOptions Averages = new StatOptions { Stats = new List<StatItem>
        {
            new StatItem { StatType = StatTypeEnum.Average, Weight = StatWeightEnum.None },
            new StatItem { StatType = StatTypeEnum.Average, Weight = StatWeightEnum.Volume },
        } };

        /// <summary>A project model whose exhibits have simple (0) and volume-weighted (1) averages of all periods.</summary>
        internal static Mock<IProjectModel> AveragesModel()
        {
            // Mock.Get recovers the mock behind ProjectModel(), so the statistics setup is added
            // beside the PropertyObservable and ExposureType setups.
            var model = Mock.Get(ProjectModel());
            model.Setup(m => m.GetExhibitTypesStatistics(It.IsAny<ExhibitType>())).Returns(Averages);
            return model;
        }

        /// <summary>The library's user triangle "Paid" and its development exhibit; returns the exhibit's id.</summary>
        internal static int AddPaidDevelopment()
        {
            // Gives the engine the same two averages that AveragesModel reports for the exhibit.
            XEngine.SetStatOptions(Averages);
            var paid = XEngine.AddNewInput(501, "Paid", "PD", ValueShape.Triangle, DisplayType.Fixed, 0, null, false);
            return XEngine.AddNewExhibit(501, "Paid development", "PDD", DisplayType.Fixed, 3, true,
                new[] { new FormulaToken("Paid", paid.Id, DataObjectCategory.Inputs) }, ExhibitType.Development).Id;
        }

        /// <summary>Four annual exposure periods ending 2016 to 2019 at four annual ages.</summary>
        internal static SegmentModel Segment4x4(string tag, IProjectModel model)
        {
            var project = XEngine.Create(4, 12, 2016, 12, 4, 12, 12, 12, false);
            project.Tag = tag;
            return new SegmentModel(project, model);
        }

        private static void FillPaid(ISegmentModel segment)
        {
            // The Paid table added by AddPaidDevelopment. Only the known cells are written, and
            // the rest of the 4 x 4 table is left as it was.
            var triangle = segment.GetInput(101000501).Cumulative;
            for (int r = 0; r < Paid.Length; r++)
                for (int c = 0; c < Paid[r].Length; c++)
                    triangle.SetValue(r, c, Paid[r][c]);
        }

        /// <summary>
        /// Selects statistics row 1, the volume-weighted average. The test expects the tail, which
        /// has no average, to default to 1.0. All three selected factors (about 1.452, 1.167 and
        /// 1.056) lie between Floor 1.0 and Ceiling 2.0.
        /// </summary>
        private static readonly ExhibitDefaultSelections VolumeWeighted = new ExhibitDefaultSelections
        {
            Selected = new ExhibitReference(ExhibitBlockType.StatisticFactors, 1), Value = 1.0, Floor = 1.0, Ceiling = 2.0,
        };

        [Fact]
        public async Task Default_selections_give_one_factor_per_development_age_through_the_engine()
        {
            using (var segment = Segment4x4("a", AveragesModel().Object))
            {
                var id = AddPaidDevelopment();
                FillPaid(segment);
                // The selections are applied asynchronously, so the exhibit is read only after
                // this completes.
                await segment.ApplyExhibitSelections(new[] { Tuple.Create(id, VolumeWeighted) });

                // 2016's factors 150/100, 180/150, 190/180, none to the tail; simple averages of
                // (1.5, 1.4, 1.5), (1.2, 1.15) and 190/180.
                var exhibit = segment.GetExhibit(id);
                // Row 0 (2016) of the factor triangle, one value per age column 0 to 3.
                var factors = Enumerable.Range(0, 4).Select(c => exhibit.GetValue(ExhibitBlockType.Triangle, 0, c).Value);
                Assert.Equal(new[] { 1.5, 1.2, 190 / 180.0, double.NaN }, factors, new RoundedComparer());
                var simple = Enumerable.Range(0, 4).Select(c => exhibit.GetValue(ExhibitBlockType.StatisticFactors, 0, c).Value);
                Assert.Equal(new[] { 4.4 / 3, 1.175, 190 / 180.0, double.NaN }, simple, new RoundedComparer());
                // Volume-weighted 610/420, 502/430, 190/180 are selected; the tail column has no
                // average and defaults to 1.0.
                Assert.Equal(4, exhibit.Selected.GetCount());
                // Volume weights: column 0 is (150 + 280 + 180) / (100 + 200 + 120) = 610 / 420
                // and column 1 is (180 + 322) / (150 + 280) = 502 / 430. Column 2 has only 2016's
                // 190 / 180.
                var selected = Enumerable.Range(0, 3).Select(c => exhibit.Selected.GetValue(c));
                Assert.Equal(new[] { 610 / 420.0, 502 / 430.0, 190 / 180.0 }, selected, new RoundedComparer());
                // Column 3 is checked through its default rather than GetValue.
                Assert.Equal(1.0, exhibit.Selected.GetDefault(3).Value);
            }
        }

        [Fact]
        public async Task A_calculated_segment_takes_an_exhibit_rule_over_every_development_age()
        {
            // Id under which the mocked project model hands out the source segment.
            var a = Guid.NewGuid();
            var model = AveragesModel();
            using (var source = Segment4x4("a", model.Object))
            {
                var id = AddPaidDevelopment();
                FillPaid(source);
                await source.ApplyExhibitSelections(new[] { Tuple.Create(id, VolumeWeighted) });
                // The tail selection is set by hand, so the calculated segment must also carry a
                // value that no default gives.
                source.GetExhibit(id).Selected.SetValue(3, 1.02);
                // The calculation engine looks its sources up through the model, so the source
                // must be reachable by this guid.
                model.Setup(m => m.GetSegment(a)).Returns(source);
                // Each definition gets a real SegmentCalculationEngine over the same model, so the
                // lookup above is used.
                model.Setup(m => m.GetCalculationEngine(It.IsAny<CalculatedSegmentDefinition>())).Returns((CalculatedSegmentDefinition d) => new SegmentCalculationEngine(model.Object, d));

                // Created after the user tables, the calculated segment has them too.
                using (var calculated = Segment4x4("c", model.Object))
                {
                    var definition = new CalculatedSegmentDefinition();
                    // One source, added: the calculated exhibit's selections should equal the
                    // source's, including the hand-set 1.02.
                    definition.SetTableRule(new CatalogItemReference(id, "Paid development", "PDD", DataObjectType.Exhibit), new SourceSegmentReference { SegmentGuid = a, Operation = SegmentOperation.Add });
                    calculated.CalculatedSegmentDefinition = definition;

                    Assert.True(calculated.Calculate());
                    var selected = Enumerable.Range(0, 4).Select(c => calculated.GetExhibit(id).Selected.GetValue(c));
                    Assert.Equal(new[] { 610 / 420.0, 502 / 430.0, 190 / 180.0, 1.02 }, selected, new RoundedComparer());
                }
            }
        }

        [Fact]
        public void A_calculated_segment_without_summary_reports_takes_an_ultimate_rule()
        {
            // The input read and written as a single column in this test.
            const int ultimate = 101000025;
            var a = Guid.NewGuid();
            var model = Mock.Get(ProjectModel());
            using (var source = Segment4x4("a", model.Object))
            {
                // Rows 0 to 3 get 1000 to 1003 in column 0, so each row's result can be told
                // apart.
                var column = source.GetInput(ultimate).Cumulative;
                for (int r = 0; r < 4; r++)
                    column.SetValue(r, 0, 1000 + r);
                model.Setup(m => m.GetSegment(a)).Returns(source);
                model.Setup(m => m.GetCalculationEngine(It.IsAny<CalculatedSegmentDefinition>())).Returns((CalculatedSegmentDefinition d) => new SegmentCalculationEngine(model.Object, d));

                using (var calculated = Segment4x4("c", model.Object))
                {
                    var definition = new CalculatedSegmentDefinition();
                    // With one added source and no exhibit involved, the rule alone should copy
                    // the column.
                    definition.SetTableRule(new CatalogItemReference(ultimate, "Table 25", "25", DataObjectType.Input), new SourceSegmentReference { SegmentGuid = a, Operation = SegmentOperation.Add });
                    calculated.CalculatedSegmentDefinition = definition;

                    Assert.True(calculated.Calculate());
                    var values = Enumerable.Range(0, 4).Select(r => calculated.GetInput(ultimate).Cumulative.GetValue(r, 0));
                    Assert.Equal(new[] { 1000.0, 1001, 1002, 1003 }, values);
                }
            }
        }

        private class RoundedComparer : IEqualityComparer<double>
        {
            /// <summary>
            /// NaN matches only NaN; any other pair matches when the two values lie within 1e-9.
            /// </summary>
            public bool Equals(double x, double y) => double.IsNaN(x) ? double.IsNaN(y) : Math.Abs(x - y) < 1e-9;
            /// <summary>
            /// A constant hash leaves the decision to Equals, so the tolerance is not undone by
            /// differing hashes.
            /// </summary>
            public int GetHashCode(double obj) => 0;
        }

        [Fact]
        public void A_trend_index_writes_its_cumulated_factors_along_the_diagonals_up_to_the_cut_off()
        {
            var model = Mock.Get(ProjectModel());
            // The segment asks the model for an input's shape, and every id here answers
            // TrendIndex.
            model.Setup(m => m.GetInputShape(It.IsAny<int>())).Returns(ValueShape.TrendIndex);
            // Built by hand instead of with NewSegment, because this segment needs the model set
            // up above.
            var project = XEngine.Create(5, 12, 2015, 12, 5, 12, 12, 12, false);
            project.Tag = "a";
            using (var segment = new SegmentModel(project, model.Object))
            {
                var trend = XEngine.AddNewInput(502, "Trend", "TRD", ValueShape.TrendIndex, DisplayType.Fixed, 3, null, false);
                // Five factors of 0.1, base diagonal 4, cut-off after column 2.
                segment.InitializeTrendIndex(trend.Id, new TrendIndexConfig { Factors = Enumerable.Repeat(0.1, 5).ToArray(), DiagonalIndex = 4, CutOffIndex = 2 });

                // Diagonal d (row + column) holds the factors cumulated from the base diagonal 4 back
                // to d; columns past the cut-off and cells beyond the latest diagonal are blank.
                var table = segment.GetInput(trend.Id).Incremental;
                // Each diagonal back from 4 multiplies by 1.1: diagonal 3 is 1.1, diagonal 2 is
                // 1.21, diagonal 1 is 1.331 and diagonal 0 is 1.4641. For example, cell (1, 1) is
                // on diagonal 2 and holds 1.21, (0, 3) is past the cut-off and is NaN, and (3, 2)
                // is on diagonal 5, beyond the latest, and is NaN.
                var cumulated = new[] { 1.4641, 1.331, 1.21, 1.1, 1.0 };
                for (int r = 0; r < 5; r++)
                    for (int c = 0; c < 5; c++)
                        Assert.Equal(c <= 2 && r + c <= 4 ? cumulated[r + c] : double.NaN, table.GetValue(r, c), 10);
            }
        }

        [Fact]
        public void The_catalogue_items_answer_to_the_ReservePro_type_names_the_segment_filters_by()
        {
            // Only the open project is needed, so the segment is not kept in a variable.
            using (NewSegment("a"))
            {
                var leaves = XEngine.SelectProject("a", "Net").GetCatalogRoot().TraverseLeafs().ToList();
                Assert.Contains(leaves, ci => ci.Id == Triangle && ci.DataObjectType == DataObjectType.ReservePro_InputVM);
            }
        }

        [Fact]
        public void An_all_prior_row_moves_the_values_and_the_cell_notes_down()
        {
            using (var segment = NewSegment("a"))
            {
                var triangle = segment.GetInput(16);
                // Row 4 is the latest period (2019); its value and note are expected to move down
                // one row.
                triangle.Cumulative.SetValue(4, 0, 70);
                triangle.InsertOrUpdateCellNote(4, 0, "latest");

                // The first call adds the row and returns true. The call repeated below returns
                // false once the axis already has an all-prior row.
                Assert.True(segment.AppendAllPriorRow(false));

                Assert.Equal(6, segment.ExposureAxis.Count);
                Assert.True(segment.ExposureAxis.HasAllPrior);
                Assert.Equal(70, triangle.Cumulative.GetValue(5, 0));
                Assert.Equal("latest", triangle.GetCellNote(5, 0));
                Assert.False(segment.AppendAllPriorRow(false));
            }
        }

        [Fact]
        public void Cell_notes_saved_by_one_segment_load_into_another_through_the_filter()
        {
            string json;
            using (var source = NewSegment("a"))
            {
                source.GetInput(16).InsertOrUpdateCellNote(1, 2, "checked");
                source.GetInput(23).InsertOrUpdateCellNote(3, 0, "override");
                // The JSON is taken before disposal, so the notes outlive the source project.
                json = source.SaveDeterministicCellNotes();
            }
            using (var target = NewSegment("b"))
            {
                // The filter accepts only Triangle, the full id of table 16, so table 23's note is
                // skipped.
                target.LoadDeterministicCellNotes(json, id => id == Triangle);
                Assert.Equal("checked", target.GetInput(16).GetCellNote(1, 2));
                Assert.False(target.GetInput(23).HasCellNote(3, 0));

                // A null filter lets every table's notes through.
                target.LoadDeterministicCellNotes(json, null);
                Assert.Equal("override", target.GetInput(23).GetCellNote(3, 0));
            }
        }
    }
}
