/*
 * Drives the exhibit view model against mocks from ExhibitFixture and checks what each command
 * writes to the model. Grid cells passed to commands are built with Cells from flat (row, column)
 * pairs. The tests expect grid row 2 to be triangle row 1 of the Development1 block, grid row 5 to
 * be row 0 of the Selected block, and grid column n to be model column n - 1. Each test builds a
 * fresh fixture, sets up mock return values before or between calls, and then verifies calls on
 * the mocks. Dialogs are answered by handlers on the interaction requests, and results are read
 * right after Execute, so the tests rely on each request being raised before Execute returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;
using Prirebex.ViewModel.Interactions;
using Prism.Interactivity.InteractionRequest;
using Xunit;
using static ExhibitFixture;

public class ExhibitViewModelTests
{
    [Fact]
    public void Override_copies_a_ratio_into_Selected_and_default_links_and_unlinks_it()
    {
        var f = new ExhibitFixture();
        var vm = f.Create();
        var cell = Cells(2, 3); // triangle row 1, column 2: 2.2
        // The link SetDefault is expected to store for this cell: block Development1, row 1.
        var reference = new ExhibitReference(ExhibitBlockType.Development1, 1);

        Assert.True(vm.SetOverrideCommand.CanExecute(cell));
        vm.SetOverrideCommand.Execute(cell);
        // Override copies the ratio shown in the triangle cell into column 2 of the Selected row;
        // the tolerance allows for floating-point rounding of 2.2.
        f.Selected.Verify(s => s.SetValue(2, It.Is<double>(v => Math.Abs(v - 2.2) < 1e-12)));

        vm.SetDefaultCommand.Execute(cell);
        f.Selected.Verify(s => s.SetReference(2, reference));

        // ClearDefault is offered only while the Selected column holds a reference, so it is
        // refused until GetReference(2) is set up to return one.
        Assert.False(vm.ClearDefaultCommand.CanExecute(cell));
        f.Selected.Setup(s => s.GetReference(2)).Returns(reference);
        Assert.True(vm.ClearDefaultCommand.CanExecute(cell));
        vm.ClearDefaultCommand.Execute(cell);
        f.Selected.Verify(s => s.SetReference(2, null));
        // Each of the three commands ends one model update, so EndUpdate is expected exactly three
        // times.
        f.Model.Verify(m => m.EndUpdate(), Times.Exactly(3));
    }

    [Fact]
    public void Smoothing_adds_a_range_over_the_selected_ratios_and_clears_it()
    {
        var f = new ExhibitFixture();
        var vm = f.Create();
        // Three ratios on grid row 2, columns 1 to 3, which should become a Linear range on
        // triangle row 1 covering model columns 0 to 2.
        var cells = Cells(2, 1, 2, 2, 2, 3);

        Assert.True(vm.SetSmoothingLinearCommand.CanExecute(cells));
        vm.SetSmoothingLinearCommand.Execute(cells);
        f.Model.Verify(m => m.AddSmoothingRanges(It.Is<ExhibitSmoothingRange>(r =>
            r.SmoothingType == ExhibitSmoothingType.Linear && r.BlockType == ExhibitBlockType.Development1 &&
            r.Row == 1 && r.StartingColumn == 0 && r.EndingColumn == 2)));

        var range = new ExhibitSmoothingRange { BlockType = ExhibitBlockType.Development1, Row = 1, StartingColumn = 0, EndingColumn = 2 };
        f.Ranges.Add(range);
        // GetSmoothingRange returns the range for any column from 0 to 2 inclusive, so both
        // cleared cells (model columns 0 and 1) resolve to the same range.
        f.Model.Setup(m => m.GetSmoothingRange(1, It.IsInRange(0, 2, Moq.Range.Inclusive), ExhibitBlockType.Development1)).Returns(range);
        Assert.True(vm.ClearSmoothingCommand.CanExecute(Cells(2, 1, 2, 2)));
        vm.ClearSmoothingCommand.Execute(Cells(2, 1, 2, 2));
        // Although two selected cells lie in the range, RemoveSmoothingRanges must receive it only
        // once.
        f.Model.Verify(m => m.RemoveSmoothingRanges(It.Is<IEnumerable<ExhibitSmoothingRange>>(l => l.Single() == range)));
    }

    [Theory]
    [InlineData("2,1 2,3", false)]      // not contiguous
    [InlineData("2,1 3,2", false)]      // two rows
    [InlineData("2,1", false)]          // a single ratio
    [InlineData("2,3 2,4", false)]      // ends at the last development column
    [InlineData("5,1 5,2", false)]      // not triangle ratios
    [InlineData("2,1 2,2", true)]       // overlaps a range on the same row
    public void Smoothing_is_refused_for_a_selection_that_cannot_form_a_new_range(string selection, bool existingRange)
    {
        var f = new ExhibitFixture();
        // The range on row 1 over columns 1 to 2 overlaps model column 1 of the last case's
        // selection.
        if (existingRange)
            f.Ranges.Add(new ExhibitSmoothingRange { BlockType = ExhibitBlockType.Development1, Row = 1, StartingColumn = 1, EndingColumn = 2 });
        var vm = f.Create();
        // Splitting on both space and comma turns "2,1 2,3" into the flat list 2, 1, 2, 3 that
        // Cells expects.
        var cells = Cells(selection.Split(' ', ',').Select(int.Parse).ToArray());

        // Both smoothing kinds are expected to follow the same selection rules.
        Assert.False(vm.SetSmoothingLinearCommand.CanExecute(cells));
        Assert.False(vm.SetSmoothingExponentialCommand.CanExecute(cells));
    }

    [Fact]
    public void Exclude_and_include_change_only_the_selected_triangle_ratios()
    {
        var f = new ExhibitFixture();
        var vm = f.Create();
        // The selection mixes two triangle ratios on grid row 2 with cells at (5,1) and (0,1)
        // outside the triangle; only the first two may be touched.
        vm.NotifySelectionChanged(Cells(2, 1, 2, 2, 5, 1, 0, 1));

        // Include is refused while none of the selected ratios is excluded, and nothing is set up
        // as excluded yet.
        Assert.False(vm.IncludeElementsCommand.CanExecute(null));
        Assert.True(vm.ExcludeElementsCommand.CanExecute(null));
        vm.ExcludeElementsCommand.Execute(null);
        f.Model.Verify(m => m.SetExcluded(1, 0, true));
        f.Model.Verify(m => m.SetExcluded(1, 1, true));
        // Exactly two SetExcluded calls show that the cells outside the triangle are skipped.
        f.Model.Verify(m => m.SetExcluded(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<bool>()), Times.Exactly(2));

        // One selected ratio reported as excluded is enough to enable Include.
        f.Model.Setup(m => m.GetExcluded(1, 1)).Returns(true);
        Assert.True(vm.IncludeElementsCommand.CanExecute(null));
        vm.IncludeElementsCommand.Execute(null);
        f.Model.Verify(m => m.SetExcluded(1, 1, false));

        // A selected ratio inside a smoothing range makes Exclude unavailable for the whole
        // selection.
        f.Model.Setup(m => m.IsInASmoothingRange(ExhibitBlockType.Development1, 1, 0)).Returns(true);
        Assert.False(vm.ExcludeElementsCommand.CanExecute(null));
    }

    [Fact]
    public void Heat_map_ranks_each_ratio_between_its_column_minimum_median_and_maximum()
    {
        var f = new ExhibitFixture();
        var vm = f.Create();
        // Reads the background palette index that GetCellInfo assigns to the cell at grid row n,
        // column 1.
        Func<int, int?> background = row =>
        {
            var cell = new CellData();
            vm.GetCellInfo(row, 1, ref cell);
            return cell.BackgroundIndex;
        };
        // With the heat map off, no background index is set.
        Assert.Null(background(1));

        vm.ShowHeatMap = true;
        // The test expects rows 1 to 3 of column 1 to rank as the minimum, median and maximum,
        // which map to palette indices 0, 127 and 254.
        Assert.Equal(new int?[] { 0, 127, 254 }, new[] { background(1), background(2), background(3) });
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Factor_limits_dialog_shows_the_limits_and_writes_back_what_it_confirms(bool confirm)
    {
        var f = new ExhibitFixture();
        // NaN stands for an unset limit, so the model starts with a floor of 1.05, no ceiling and
        // no default factor.
        f.Model.SetupProperty(m => m.Floor, 1.05);
        f.Model.SetupProperty(m => m.Ceiling, double.NaN);
        f.Model.SetupProperty(m => m.DefaultFactor, double.NaN);
        var vm = f.Create();
        ((IInteractionRequest)vm.AdjustLimitsRequest).Raised += (s, e) =>
        {
            var limits = (ExhibitLimitsViewModel)e.Context.Content;
            // The dialog opens with HasFloor set, HasCeiling cleared because the ceiling is NaN,
            // FillBlanks off, and Value 1.0 since no default factor is stored.
            Assert.True(limits.HasFloor && limits.Floor == 1.05 && !limits.HasCeiling && !limits.FillBlanks && limits.Value == 1.0);
            limits.HasCeiling = true;
            limits.Ceiling = 2.5;
            limits.FillBlanks = true;
            ((Confirmation)e.Context).Confirmed = confirm;
        };

        Assert.True(vm.SetLimitsCommand.CanExecute(null));
        vm.SetLimitsCommand.Execute(null);

        // Confirming writes the new ceiling 2.5 and, because FillBlanks was ticked, the dialog's
        // Value 1.0 as the default factor; cancelling leaves both NaN.
        Assert.Equal(confirm ? 2.5 : double.NaN, f.Model.Object.Ceiling);
        Assert.Equal(confirm ? 1.0 : double.NaN, f.Model.Object.DefaultFactor);
        // The untouched floor keeps 1.05 whether or not the dialog is confirmed.
        Assert.Equal(1.05, f.Model.Object.Floor);
        // Only a confirmed dialog opens and ends a model update.
        f.Model.Verify(m => m.EndUpdate(), Times.Exactly(confirm ? 1 : 0));
    }

    /// <summary>
    /// Cases: a fill value below the floor, a fill value above the ceiling, FillBlanks with no
    /// value, a ceiling below the floor, and nothing set, which yields no error.
    /// </summary>
    [Theory]
    [InlineData(true, 1.1, 1.2, double.NaN, "Value", "Must be greater than MIN")]
    [InlineData(true, 2.0, double.NaN, 1.5, "Value", "Must be less than MAX")]
    [InlineData(true, double.NaN, double.NaN, double.NaN, "Value", "Must have value")]
    [InlineData(false, double.NaN, 1.2, 1.1, "Ceiling", "Must be greater than MIN")]
    [InlineData(false, double.NaN, double.NaN, double.NaN, "Value", null)]
    public void Factor_limits_are_checked_against_each_other(bool fill, double value, double floor, double ceiling, string property, string error)
    {
        // A NaN floor or ceiling means its checkbox is cleared; in the fourth case the ceiling 1.1
        // below the floor 1.2 puts "Must be greater than MIN" on Ceiling.
        var limits = new ExhibitLimitsViewModel
        {
            FillBlanks = fill, Value = value,
            HasFloor = !double.IsNaN(floor), Floor = floor,
            HasCeiling = !double.IsNaN(ceiling), Ceiling = ceiling,
        };
        // At most one error is expected per property, and null means none.
        Assert.Equal(error, limits.GetErrors(property).Cast<string>().SingleOrDefault());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Footnote_edit_is_saved_to_the_segment_when_confirmed(bool confirm)
    {
        var f = new ExhibitFixture();
        f.Model.SetupGet(m => m.Footnote).Returns("Old note");
        var vm = f.Create();
        ((IInteractionRequest)vm.OpenFootnoteRequest).Raised += (s, e) =>
        {
            // The footnote dialog starts with the segment's current text and the global flag set.
            var footnote = (OpenFootnote)e.Context;
            Assert.Equal("Old note", footnote.Footnote);
            Assert.True(footnote.IsGlobal);
            footnote.Footnote = "New note";
            footnote.IsGlobal = false;
            footnote.Confirmed = confirm;
        };

        vm.OpenFootnoteCommand.Execute(null);

        // Only a confirmed dialog saves, passing the edited text and the cleared global flag to
        // the segment.
        f.Segment.Verify(s => s.SetFootnote(1042, "New note", false), Times.Exactly(confirm ? 1 : 0));
    }

    [Theory]
    [InlineData(2, ExhibitBlockType.Development1, 1)]
    [InlineData(5, ExhibitBlockType.Selected, 0)]
    public void Cell_note_is_deleted_from_the_block_that_holds_the_cell(int gridRow, ExhibitBlockType block, int modelRow)
    {
        var f = new ExhibitFixture();
        // Cell notes are kept per block, so the store expected to change depends on the block that
        // the grid row falls in.
        var notes = block == ExhibitBlockType.Selected ? f.SelectedNotes : f.TriangleNotes;
        var vm = f.Create();
        var cell = Cells(gridRow, 3);

        // Delete is refused until the store reports a note at the cell's model row and column 2.
        Assert.False(vm.DeleteCellNoteCommand.CanExecute(cell));
        notes.Setup(n => n.HasCellNote(modelRow, 2)).Returns(true);
        Assert.True(vm.DeleteCellNoteCommand.CanExecute(cell));
        vm.DeleteCellNoteCommand.Execute(cell);
        notes.Verify(n => n.DeleteCellNote(modelRow, 2));
    }

    [Fact]
    public void Table_formula_selection_offers_the_source_segments_and_sets_the_chosen_one()
    {
        var f = new ExhibitFixture();
        Guid a = Guid.NewGuid(), b = Guid.NewGuid();
        // The calculated segment is Gross minus Ceded.
        var calc = new CalculatedSegmentDefinition();
        calc.AddSegment(new SourceSegmentReference { SegmentGuid = a, Operation = SegmentOperation.Add });
        calc.AddSegment(new SourceSegmentReference { SegmentGuid = b, Operation = SegmentOperation.Subtract });
        f.Segment.SetupGet(s => s.CalculatedSegmentDefinition).Returns(calc);
        var project = new Mock<IProjectModel>();
        project.Setup(p => p.GetSegment(a)).Returns(Mock.Of<ISegmentModel>(s => s.Name == "Gross"));
        project.Setup(p => p.GetSegment(b)).Returns(Mock.Of<ISegmentModel>(s => s.Name == "Ceded"));
        f.Segment.SetupGet(s => s.Owner).Returns(project.Object);
        f.Model.SetupProperty(m => m.SourceSegment, null);
        var vm = f.Create();
        ((IInteractionRequest)vm.SelectSegmentFormulaRequest).Raised += (s, e) =>
        {
            var choice = (TableFormulaSelectionViewModel)e.Context.Content;
            // The formula string quotes each source name and writes its operation between them;
            // the first operand's Add is not written.
            Assert.Equal("\"Gross\" - \"Ceded\"", choice.SegmentFormulaString);
            // Options are None, the whole segment formula, then one per source segment in
            // definition order; None starts selected because SourceSegment is null.
            Assert.Equal(new[] { "None", "Segment formula", "Gross", "Ceded" }, choice.TableFormulaOptions.Select(o => o.Label));
            Assert.True(choice.TableFormulaOptions[0].Selected);
            choice.TableFormulaOptions[0].Selected = false;
            choice.TableFormulaOptions[3].Selected = true;
            ((Confirmation)e.Context).Confirmed = true;
        };

        Assert.True(vm.ChangeSegmentFormulaCommand.CanExecute(null));
        vm.ChangeSegmentFormulaCommand.Execute(null);

        // Choosing Ceded stores a reference to it with operation Add, not the Subtract it has in
        // the formula.
        Assert.Equal(new SourceSegmentReference { SegmentGuid = b, Operation = SegmentOperation.Add }, f.Model.Object.SourceSegment);
    }
}
