/*
 * Tests the table models over adapters with no engine: FakeInputAdapter, which holds a value array
 * and an optional write callback, Moq mocks, and the Fakes helpers for segments and methods.
 * Method adapters publish TableUpdate notices through a Subject, so a test can push a value or
 * dimension change and watch the model react. Every model gets a BlockCellNoteContainer, from
 * which the exhibit and selector tests read cell notes. The checks cover write-through to the
 * adapter, column rebuilds, ultimate selection with override and floor, feedback notes, legacy
 * notes, smoothing, tail blocks and comparison weights.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Moq;
using Prirebex.Model.Interface;
using Xunit;

namespace Prirebex.Model.ReservePro.Tests
{
    /// <summary>
    /// The table models over engine adapters, with the adapters faked (no engine).
    /// </summary>
    public class ModelTests
    {
        [Theory]
        [InlineData(101000016, true)]
        [InlineData(101000145, false)]
        public void Input_model_shows_the_adapter_incremental_and_cumulative_unless_forced_incremental(int id, bool hasCumulative)
        {
            // The adapter's cells are 10 * (r + 1) * (c + 1), so row 1 reads 20, 40, 60. For both
            // ids Incremental(1, 1) is 40 - 20 = 20.
            var adapter = new FakeInputAdapter(id, 2, 3, (r, c) => 10 * (r + 1) * (c + 1));
            var input = new InputModel(Fakes.Segment(2).Object, adapter, new BlockCellNoteContainer());

            Assert.Equal(20, input.Incremental.GetValue(1, 1));
            Assert.Equal(hasCumulative, input.Cumulative != null);
            if (hasCumulative)
            {
                // A cumulative write goes through to the adapter, and the incremental cell becomes
                // 75 - 40 = 35.
                input.Cumulative.SetValue(1, 2, 75);
                Assert.Equal(75, adapter.Values[1, 2]);
                Assert.Equal(35, input.Incremental.GetValue(1, 2));
            }
        }

        [Theory]
        [InlineData(DataObjectStatus.Input_Manual, true)]
        [InlineData(DataObjectStatus.Absent, false)]
        public void Scalar_model_sets_the_single_value_and_has_one_only_when_entered(DataObjectStatus status, bool hasValue)
        {
            // HasValue follows this status and not the value set: with Absent it stays false even
            // after SetValue.
            var adapter = new FakeInputAdapter(104000803, 1, 1) { Status = status };
            var scalar = new ScalarModel(Fakes.Segment(1).Object, adapter, new BlockCellNoteContainer());

            scalar.SetValue(1.5);

            Assert.Equal(1.5, scalar.Value);
            Assert.Equal(hasValue, scalar.HasValue);
        }

        [Fact]
        public void Method_model_keeps_its_columns_until_the_adapter_reports_a_new_dimension()
        {
            var updated = new Subject<TableUpdate>();
            var columns = new List<Func<int, double>> { x => x + 0.5 };
            var adapter = Fakes.Method(201000501, updated, x => x + 0.5);
            // ColumnCount is read through a lambda, so adding to the list changes the reported
            // count without a new setup.
            adapter.Setup(m => m.ColumnCount).Returns(() => columns.Count);
            var method = new MethodModel(Fakes.Segment(3).Object, adapter.Object, new BlockCellNoteContainer());

            // Column 0 reads x + 0.5, so row 2 gives 2.5.
            Assert.Equal(2.5, method.Columns[0].GetValue(2).Value);
            columns.Add(x => x);
            // A value update leaves the model's column set as it was.
            updated.OnNext(new TableUpdate(RpUpdateType.Value, 0, 0));
            Assert.Single(method.Columns);
            // Only a dimension or length update makes the model rebuild its columns and pick up
            // the second one.
            updated.OnNext(new TableUpdate(RpUpdateType.DimensionOrLength, 0, 0));
            Assert.Equal(2, method.Columns.Count);
        }

        [Fact]
        public void Method_column_as_input_is_one_column_table_named_after_the_method_unless_given_a_reference()
        {
            var method = new Mock<IMethodModel>();
            method.Setup(m => m.CatalogRef).Returns(new CatalogItemReference(201000501, "Method", "M", DataObjectType.Method));
            var series = new Mock<ISeriesModel>();
            series.Setup(s => s.GetCount()).Returns(3);
            // Row x reads 2x, so row 2 gives 4.0.
            series.Setup(s => s.GetValue(It.IsAny<int>())).Returns<int>(x => new DoubleValue(x * 2.0, false));

            var input = new MethodColumnToInputAdapter(method.Object, series.Object);
            var named = new MethodColumnToInputAdapter(method.Object, series.Object, catalogRef: new CatalogItemReference(101000023, "U", "U", DataObjectType.Input));

            // One table serves as both the cumulative and the incremental view, and it has as many
            // rows as the series.
            Assert.Same(input.Cumulative, input.Incremental);
            Assert.Equal(3, input.Cumulative.GetCount(0));
            Assert.Equal(4.0, input.Cumulative.GetValue(2, 0));
            // Without a reference the adapter takes the method's RPID; the named adapter keeps the
            // reference it was given.
            Assert.Equal(201000501, input.CatalogRef.RPID);
            Assert.Equal(101000023, named.CatalogRef.RPID);
        }

        private static UltimateAutoSelector Selector(FakeInputAdapter target, MethodModel source, ISegmentModel segment)
        {
            var targetModel = new InputModel(segment, target, new BlockCellNoteContainer());
            return new UltimateAutoSelector(source, targetModel, new BlockCellNoteContainer());
        }

        [Fact]
        public void Ultimate_takes_the_override_else_the_selected_column_but_not_below_the_floor()
        {
            var segment = Fakes.Segment(3);
            var target = new FakeInputAdapter(101000023, 3, 1);
            // The source column reads 100 + row, which gives 100, 101, 102.
            var source = new MethodModel(segment.Object, Fakes.Method(301003012, new Subject<TableUpdate>(), x => 100 + x).Object, new BlockCellNoteContainer());
            var selector = Selector(target, source, segment.Object);

            // Row 1 is overridden with 90 before selecting, so the target becomes 100, 90, 102.
            selector.Override.SetValue(1, 90);
            selector.SetSelectedSource(source.Columns[0]);
            Assert.Equal(new[] { 100.0, 90, 102 }, Enumerable.Range(0, 3).Select(r => target.Values[r, 0]));

            var floor = new InputModel(segment.Object, new FakeInputAdapter(101000027, 3, 1, (r, c) => 101.5), new BlockCellNoteContainer());
            // The floor of 101.5 raises row 0 from 100. Row 1 keeps its override of 90 although it
            // is below the floor, and row 2 at 102 is already above it.
            selector.SetFloor(floor, true);

            Assert.Equal(new[] { 101.5, 90, 102 }, Enumerable.Range(0, 3).Select(r => target.Values[r, 0]));
        }

        [Fact]
        public void Ultimate_fed_back_into_its_own_source_gets_a_feedback_note()
        {
            var segment = Fakes.Segment(2);
            var target = new FakeInputAdapter(101000023, 2, 1);
            var sourceUpdates = new Subject<TableUpdate>();
            // The method's column is the ultimate plus one, recalculated when the ultimate changes.
            var source = new MethodModel(segment.Object, Fakes.Method(301003012, sourceUpdates, x => target.Values[x, 0] + 1).Object, new BlockCellNoteContainer());
            // Each write to the target pushes a value update for that row to the source, whose
            // column reads target + 1. So the selector's own write changes the value it copied.
            target.Written = (r, c) => sourceUpdates.OnNext(new TableUpdate(RpUpdateType.Value, r, 0));
            var selector = Selector(target, source, segment.Object);
            // The override column is taken from the blank ultimate, so no row is overridden.
            Assert.True(double.IsNaN(selector.Override.GetValue(0)));
            // This is set after the selector was built, so the override column it took earlier
            // stays blank.
            target.Values[0, 0] = 0;

            // Selecting writes source row 0 (0 + 1 = 1) into the target, which changes the source
            // row it came from.
            selector.SetSelectedSource(source.Columns[0]);

            Assert.StartsWith("Feedback loop", selector.Target.GetCellNote(0));
        }

        [Fact]
        public void Exhibit_legacy_notes_go_to_the_block_of_their_factor_series()
        {
            IFactorSeriesAdapter Series(string note)
            {
                var series = new Mock<IFactorSeriesAdapter>();
                // Each series carries a single note, at row 0, column 1.
                series.Setup(f => f.GetCellNotes()).Returns(new[] { new KeyValuePair<CellIndexes, string>(new CellIndexes { Row = 0, Col = 1 }, note) });
                return series.Object;
            }
            var adapter = new Mock<IExhibitAdapter>();
            adapter.Setup(a => a.Updated).Returns(Observable.Never<TableUpdate>());
            adapter.Setup(a => a.CatalogRef).Returns(new CatalogItemReference(401000501, "Exhibit", "E", DataObjectType.Exhibit));
            adapter.Setup(a => a.GetCellNotes()).Returns(Enumerable.Empty<KeyValuePair<CellIndexes, string>>());
            adapter.Setup(a => a.Selected).Returns(Series("selected"));
            adapter.Setup(a => a.SelectedInterpolated).Returns(Series("interpolated"));
            var notes = new BlockCellNoteContainer();
            var exhibit = new ExhibitModel(Fakes.Segment(2).Object, adapter.Object, notes);

            // A note at (0, 1) on a series ends up at (1, 1) in the block named after the adapter
            // property that supplied that series.
            exhibit.LoadLegacyCellNotes();

            Assert.Equal("selected", notes.GetBlockContainer("Selected").GetCellNote(1, 1));
            Assert.Equal("interpolated", notes.GetBlockContainer("SelectedInterpolated").GetCellNote(1, 1));
        }

        // 003 makes Linear and Exponential ranges on the selected row. The model spreads a range's
        // product over its columns evenly (Linear) or in a geometric progression (Exponential);
        // either way the product stays.
        [Theory]
        [InlineData(ExhibitSmoothingType.Linear, 1.0)]
        [InlineData(ExhibitSmoothingType.Exponential, 1.0559)]
        public void Selected_row_smoothing_keeps_the_product_of_the_range(ExhibitSmoothingType type, double step)
        {
            var factors = new Mock<ISeriesModel>();
            // The factors 1.2, 1.1 and 1.05 multiply to 1.386, whose cube root is about 1.115.
            factors.Setup(f => f.GetValue(It.IsAny<int>())).Returns<int>(c => new[] { 1.2, 1.1, 1.05 }[c]);
            var axis = new Mock<IRelativeAxis>();
            axis.Setup(a => a.Count).Returns(3);
            var segment = Fakes.Segment(2);
            segment.Setup(s => s.DevelopmentAxis).Returns(axis.Object);
            segment.Setup(s => s.GetExternalFactors(It.IsAny<CatalogItemReference>())).Returns(new[] { factors.Object });
            var adapter = new Mock<IExhibitAdapter>();
            adapter.Setup(a => a.Updated).Returns(Observable.Never<TableUpdate>());
            adapter.Setup(a => a.CatalogRef).Returns(new CatalogItemReference(401000501, "Exhibit", "E", DataObjectType.Exhibit));
            adapter.Setup(a => a.GetCellNotes()).Returns(Enumerable.Empty<KeyValuePair<CellIndexes, string>>());
            adapter.Setup(a => a.Selected).Returns(Mock.Of<IFactorSeriesAdapter>());
            var exhibit = new ExhibitModel(segment.Object, adapter.Object, new BlockCellNoteContainer());
            for (var c = 0; c < 3; c++)
                exhibit.Selected.SetReference(c, new ExhibitReference(ExhibitBlockType.ExternalFactors, 0));

            exhibit.AddSmoothingRanges(new ExhibitSmoothingRange { BlockType = ExhibitBlockType.Selected, Row = -1, StartingColumn = 0, EndingColumn = 2, SmoothingType = type });

            var smoothed = Enumerable.Range(0, 3).Select(c => exhibit.Selected.GetDefault(c).Value).ToArray();
            Assert.Equal(1.2 * 1.1 * 1.05, smoothed[0] * smoothed[1] * smoothed[2], 6);
            // Linear gives a ratio of 1, so all three factors are about 1.115. Exponential keeps a
            // ratio q = 1.0559 between neighbours. Values a, a/q and a/q² multiply to (a/q)³, so
            // the middle factor is again about 1.115.
            Assert.Equal(step, smoothed[0] / smoothed[1], 4);
            Assert.Equal(step, smoothed[1] / smoothed[2], 4);
        }

        // The views and 005 ask for optional blocks by length; automation may point the selected
        // factors at a tail curve. Without a tail analysis the block has no rows and the curve
        // reference is refused.
        [Fact]
        public void Exhibit_without_tail_analysis_has_no_tail_rows_and_refuses_tail_curves()
        {
            var adapter = new Mock<IExhibitAdapter>();
            adapter.Setup(a => a.Updated).Returns(Observable.Never<TableUpdate>());
            adapter.Setup(a => a.CatalogRef).Returns(new CatalogItemReference(401000501, "Exhibit", "E", DataObjectType.Exhibit));
            adapter.Setup(a => a.Selected).Returns(Mock.Of<IFactorSeriesAdapter>());
            var exhibit = new ExhibitModel(Fakes.Segment(2).Object, adapter.Object, new BlockCellNoteContainer());

            // The adapter mock sets up no tail analysis, so the tail-factor block has length 0.
            Assert.Equal(0, exhibit.GetBlockLength(ExhibitBlockType.TailFactor));
            // The curve type, cast to int, is the index within the tail-curve block. With no tail
            // analysis the reference is refused and not kept.
            exhibit.Selected.SetReference(0, new ExhibitReference(ExhibitBlockType.TailFactorCurve, (int)TFACurveType.Weibull));
            Assert.Null(exhibit.Selected.GetReference(0));
        }

        // A comparison column keeps one weight per exposure period; a period inserted or
        // appended to the project shape gets its neighbour's weight at its own position.
        [Fact]
        public void Comparison_weights_stay_with_their_periods_when_a_period_is_inserted_or_appended()
        {
            var count = 4;
            var cumulative = new Mock<IDataTable>();
            // The count is read through a lambda, so setting count before each call gives the
            // table the length that the insert or append expects.
            cumulative.Setup(t => t.GetCount(0)).Returns(() => count);
            var method = new Mock<IInputModel>();
            method.Setup(m => m.CatalogRef).Returns(new CatalogItemReference(101000023, "U", "U", DataObjectType.Input));
            method.Setup(m => m.Updated).Returns(Observable.Never<TableUpdate>());
            method.Setup(m => m.Cumulative).Returns(cumulative.Object);
            // There is one weight per period: 4 weights for 4 rows.
            var source = new ComparisonSource(method.Object, null, new[] { 1.0, 2, 3, 4 }, null, 0);
            Assert.Equal(4, source.Weights.GetCurrentCount());

            count = 5;
            // Inserting at 2 copies the weight already at that position (3), giving 1, 2, 3, 3, 4.
            // The append then copies the last weight (4).
            source.InsertPeriod(2);
            count = 6;
            source.AppendPeriod();

            Assert.Equal(new[] { 1.0, 2, 3, 3, 4, 4 }, Enumerable.Range(0, 6).Select(i => (double)source.Weights.GetValue(i)));
        }
    }
}
