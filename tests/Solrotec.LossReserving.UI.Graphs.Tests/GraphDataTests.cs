using System.Reactive.Subjects;
using Moq;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Xunit;

public class GraphDataTests
{
    [Fact]
    public void ANumberWrittenIntoAnEmptyExhibitCellReachesTheExhibit()
    {
        var exhibit = new Mock<IExhibitModel>();
        exhibit.Setup(e => e.GetValue(ExhibitBlockType.Selected, 0, 2)).Returns(double.NaN);
        var provider = new Mock<ISeriesProvider>();
        provider.SetupGet(p => p.SourceModelBase).Returns(exhibit.Object);
        provider.SetupGet(p => p.DisplaySettings).Returns(Mock.Of<IDisplaySettings>());
        provider.SetupGet(p => p.DataChanged).Returns(new Subject<TableUpdate>());
        var adapter = new ExhibitDataModelAdapter(provider.Object, ExhibitBlockType.Selected, 0, null);

        adapter.SetValue(0, 2, 1.25);

        exhibit.Verify(e => e.SetValue(ExhibitBlockType.Selected, 0, 2, 1.25), Times.Once);
    }
}
