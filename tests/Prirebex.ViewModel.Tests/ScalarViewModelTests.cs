using System.Reactive.Subjects;
using Moq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Prirebex.ViewModel;
using Xunit;

public class ScalarViewModelTests
{
    // A closed (printed) scalar still hears its model and segment; it raises nothing then.
    [Fact]
    public void Changes_after_dispose_are_dropped()
    {
        // Subjects that stay live after the view model is disposed, so values can still be pushed
        // to it.
        var updated = new Subject<TableUpdate>();
        var segmentChanged = new Subject<string>();
        var segment = new Mock<ISegmentModel> { DefaultValue = DefaultValue.Mock };
        segment.SetupGet(s => s.PropertyChanged).Returns(segmentChanged);
        var model = new Mock<IScalarModel> { DefaultValue = DefaultValue.Mock };
        model.SetupGet(m => m.Segment).Returns(segment.Object);
        model.SetupGet(m => m.Updated).Returns(updated);
        var vm = new ScalarViewModel(model.Object);

        // After Dispose, both a segment property change and a table update are pushed; the test
        // passes if neither call throws.
        vm.Dispose();
        segmentChanged.OnNext(nameof(ISegmentModel.CalculatedSegmentDefinition));
        updated.OnNext(new TableUpdate(RpUpdateType.Value, 0));
    }
}
