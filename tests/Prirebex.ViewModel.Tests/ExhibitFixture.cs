/*
 * Builds the mocks that exhibit view-model tests run against: an exhibit model over a three-row,
 * four-column triangle, its segment, a Selected factor series and the note containers for the
 * triangle and Selected blocks. The constructor wires every setup. Create then builds the view
 * model over the mocked exhibit, and Cells turns flat row and column pairs into cell positions for
 * selections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Moq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.ViewModel;

/// <summary>
/// An exhibit over a 3 x 4 triangle (value r + 1 + c / 10 at row r, column c) with one Selected
/// row. Grid rows: 0 header, 1-3 triangle, 4 the Selected title, 5 Selected row 0; grid column 0
/// is the row header.
/// </summary>
class ExhibitFixture
{
    /// <summary>
    /// DefaultValue.Mock makes members without a setup return further mocks instead of null.
    /// </summary>
    public readonly Mock<IExhibitModel> Model = new Mock<IExhibitModel> { DefaultValue = DefaultValue.Mock };
    public readonly Mock<ISegmentModel> Segment = new Mock<ISegmentModel> { DefaultValue = DefaultValue.Mock };
    public readonly Mock<IFactorSeries> Selected = new Mock<IFactorSeries>();
    public readonly Mock<ICellNoteContainer> TriangleNotes = new Mock<ICellNoteContainer>();
    public readonly Mock<ICellNoteContainer> SelectedNotes = new Mock<ICellNoteContainer>();
    public readonly List<ExhibitSmoothingRange> Ranges = new List<ExhibitSmoothingRange>();
    /// <summary>
    /// Stays null until Create is called, which also returns it.
    /// </summary>
    public ExhibitViewModel ViewModel;

    public ExhibitFixture()
    {
        var exposure = new Mock<IAbsoluteAxis>();
        exposure.SetupGet(a => a.Count).Returns(3);
        exposure.SetupGet(a => a.PeriodLength).Returns(12);
        var development = new Mock<IRelativeAxis>();
        development.SetupGet(a => a.Count).Returns(4);
        development.SetupGet(a => a.PeriodLength).Returns(12);
        development.SetupGet(a => a.LastPeriod).Returns(12);
        // A plain, non-partial period keeps the layout to whole 12-month rows.
        Segment.Setup(s => s.IsPartialPeriod()).Returns(false);

        Model.SetupGet(m => m.Segment).Returns(Segment.Object);
        Model.SetupGet(m => m.CatalogRef).Returns(new CatalogItemReference(1042, "Paid development", "Paid dev", DataObjectType.Exhibit));
        Model.SetupGet(m => m.ExposureAxis).Returns(exposure.Object);
        Model.SetupGet(m => m.DevelopmentAxis).Returns(development.Object);
        Model.SetupGet(m => m.Selected).Returns(Selected.Object);
        // Set to null explicitly, because DefaultValue.Mock would otherwise hand back a mock
        // series.
        Model.SetupGet(m => m.Interpolated).Returns((IFactorSeries)null);
        Model.SetupGet(m => m.SourceTables).Returns(Enumerable.Empty<ITableReference>());
        // The list is returned by reference, so ranges a test adds appear in the model at once.
        Model.SetupGet(m => m.SmoothingRanges).Returns(Ranges);
        Model.SetupGet(m => m.Formula).Returns(new List<FormulaToken>());
        Model.Setup(m => m.GetBlockLength(It.IsAny<ExhibitBlockType>())).Returns(0);
        // The later, more specific setup wins for Selected, giving it one row while every other
        // block has none.
        Model.Setup(m => m.GetBlockLength(ExhibitBlockType.Selected)).Returns(1);
        // For example, row 2 and column 3 read 2 + 1 + 0.3 = 3.3.
        Model.Setup(m => m.GetValue(It.IsAny<int>(), It.IsAny<int>())).Returns((int r, int c) => r + 1 + c / 10.0);
        Model.Setup(m => m.GetCellNotes(ExhibitBlockType.Development1)).Returns(TriangleNotes.Object);
        Model.Setup(m => m.GetCellNotes(ExhibitBlockType.Selected)).Returns(SelectedNotes.Object);
        Model.Setup(m => m.GetBlockReference(It.IsAny<ExhibitBlockType>(), It.IsAny<int>()))
            .Returns((ExhibitBlockType b, int i) => new ExhibitReference(b, i));
        // Every reference passes validation unchanged.
        Selected.Setup(s => s.ValidateReference(It.IsAny<ExhibitReference>())).Returns((ExhibitReference r) => r);
    }

    public ExhibitViewModel Create()
    {
        return ViewModel = new ExhibitViewModel(Model.Object);
    }

    /// <summary>
    /// Takes an even count of numbers as (row, column) pairs: Cells(1, 1, 5, 2) gives (1, 1) and
    /// (5, 2); an odd count runs past the array's end.
    /// </summary>
    public static List<CellPosition> Cells(params int[] rowColumnPairs)
    {
        var cells = new List<CellPosition>();
        for (int i = 0; i < rowColumnPairs.Length; i += 2)
            cells.Add(new CellPosition { Row = rowColumnPairs[i], Column = rowColumnPairs[i + 1] });
        return cells;
    }
}
