using System;
using System.Reactive.Linq;
using Moq;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Prirebex.ViewModel;
using Xunit;

/// <summary>
/// An adjustment over a 3 x 4 triangle: grid row 0 is the header, row 1 the factors, then the
/// base rows.
/// </summary>
public class AdjustmentViewModelTests
{
    private static AdjustmentViewModel Create(Mock<IAdjustmentModel> model)
    {
        var exposure = new Mock<IAbsoluteAxis> { DefaultValue = DefaultValue.Mock };
        exposure.SetupGet(a => a.Count).Returns(3);
        var development = new Mock<IRelativeAxis> { DefaultValue = DefaultValue.Mock };
        development.SetupGet(a => a.Count).Returns(4);
        model.SetupGet(m => m.CatalogRef).Returns(new CatalogItemReference(101000050, "Adjustment", "Adj", DataObjectType.Input));
        model.SetupGet(m => m.ExposureAxis).Returns(exposure.Object);
        model.SetupGet(m => m.DevelopmentAxis).Returns(development.Object);
        model.SetupGet(m => m.Updated).Returns(Observable.Never<TableUpdate>());
        model.SetupGet(m => m.SegmentFormulaChanged).Returns(Observable.Never<string>());
        model.SetupProperty(m => m.Base);
        model.SetupProperty(m => m.CutOff);
        return new AdjustmentViewModel(model.Object);
    }

    // The combo boxes clear their selection when their lists are replaced.
    [Fact]
    public void Cleared_selections_leave_the_base_and_cutoff_as_they_are()
    {
        var model = new Mock<IAdjustmentModel> { DefaultValue = DefaultValue.Mock };
        var vm = Create(model);

        vm.SelectedDiagonal = new Named<int>(2, "Dec 2020");
        vm.SelectedCutoff = new Named<int>(1, "24");
        vm.SelectedDiagonal = null;
        vm.SelectedCutoff = null;

        Assert.Equal(2, model.Object.Base);
        Assert.Equal(1, model.Object.CutOff);
    }

    // In calendar view the base grid adds its totals row, and the factors row stays on top.
    [Fact]
    public void Calendar_view_keeps_the_factors_row_and_every_base_row()
    {
        var vm = Create(new Mock<IAdjustmentModel> { DefaultValue = DefaultValue.Mock });
        Assert.Equal(5, vm.RowCount);

        vm.ShowCalendar = true;

        Assert.Equal(6, vm.RowCount);
    }
}
