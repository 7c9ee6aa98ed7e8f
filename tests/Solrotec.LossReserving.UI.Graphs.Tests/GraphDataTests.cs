/*
 * Two tests of the exhibit adapters over Moq mocks. One writes a value through
 * ExhibitDataModelAdapter and checks that it reaches the mocked exhibit. The other pushes a
 * TableUpdate through a Subject and checks that ExhibitLinkedCellData re-reads its column's
 * selected reference.
 */
using System.Collections.Generic;
using System.Reactive.Subjects;
using Moq;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Cells;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Xunit;

public class GraphDataTests
{
    [Fact]
    public void ANumberWrittenIntoAnEmptyExhibitCellReachesTheExhibit()
    {
        var exhibit = new Mock<IExhibitModel>();
        // NaN makes cell (0, 2) read as empty.
        exhibit.Setup(e => e.GetValue(ExhibitBlockType.Selected, 0, 2)).Returns(double.NaN);
        var provider = new Mock<ISeriesProvider>();
        provider.SetupGet(p => p.SourceModelBase).Returns(exhibit.Object);
        provider.SetupGet(p => p.DisplaySettings).Returns(Mock.Of<IDisplaySettings>());
        provider.SetupGet(p => p.DataChanged).Returns(new Subject<TableUpdate>());
        var adapter = new ExhibitDataModelAdapter(provider.Object, ExhibitBlockType.Selected, 0, null);

        // The coordinates (0, 2) reach the exhibit unchanged, together with the adapter's block
        // type.
        adapter.SetValue(0, 2, 1.25);

        exhibit.Verify(e => e.SetValue(ExhibitBlockType.Selected, 0, 2, 1.25), Times.Once);
    }

    [Fact]
    public void ASelectedFactorCellWithoutALinkIsSelectedOnceItsColumnGetsASelection()
    {
        ExhibitReference reference = null;
        var selected = new Mock<IFactorSeries>();
        // The lambda reads reference on each call, so the cell sees the value assigned later; null
        // means no link.
        selected.Setup(s => s.GetReference(1)).Returns(() => reference);
        var exhibit = new Mock<IExhibitModel>();
        exhibit.SetupGet(e => e.Selected).Returns(selected.Object);
        var updates = new Subject<TableUpdate>();
        var adapter = new Mock<IExhibitDataModelAdapter>();
        adapter.SetupGet(a => a.BlockType).Returns(ExhibitBlockType.FactorSeries);
        adapter.SetupGet(a => a.SourceModel).Returns(exhibit.Object);
        adapter.SetupGet(a => a.DataChanged).Returns(updates);
        adapter.SetupGet(a => a.DisplaySettings).Returns(Mock.Of<IDisplaySettings>());
        // The cell at (1, 1) looks up its selection through the Selected series' reference for
        // column 1.
        var cell = new ExhibitLinkedCellData(adapter.Object, 1, 1);
        var notices = new List<bool>();
        cell.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(cell.IsSelected)) notices.Add(cell.IsSelected); };
        Assert.False(cell.IsSelected);

        reference = new ExhibitReference(ExhibitBlockType.Historical, 2);
        // On ChangeSelections the cell reads the reference again; it is now set, so IsSelected
        // becomes true and PropertyChanged reports the new value.
        updates.OnNext(new TableUpdate(RpUpdateType.ChangeSelections));

        Assert.True(cell.IsSelected);
        Assert.True(notices[notices.Count - 1]);
    }
}
