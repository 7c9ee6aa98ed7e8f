/*
 * Tests PaymentPatternSettingsVM against a mocked ISegmentModel. The constructor reads the
 * segment's extrapolation count and asks whether the given id has a formula-driven source. Apply
 * writes the structure back, with the segment's own age increment, only when the count was
 * changed.
 */
using Moq;
using Prirebex.Model.ReservePro;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Xunit;

namespace Solrotec.LossReserving.UI.Views.Tests
{
    /// <summary>
    /// The payment pattern settings window's view model: the segment's extrapolation periods, set
    /// back on OK with the segment's age increment.
    /// </summary>
    public class PaymentPatternSettingsTests
    {
        [Fact]
        public void Apply_SetsTheExtrapolationPeriodsKeepingTheAgeIncrement()
        {
            var segment = new Mock<ISegmentModel>();
            segment.SetupGet(s => s.PaymentPatternNumExtrapolation).Returns(3);
            segment.SetupGet(s => s.PaymentPatternAgeIncrement).Returns(AgeIncrementEnum.Quarter);
            // Only id 42 answers true, so the check below proves the view model passes on its
            // second constructor argument.
            segment.Setup(s => s.HasFormulaDrivenSource(42)).Returns(true);

            var vm = new PaymentPatternSettingsVM(segment.Object, 42);
            Assert.Equal(3, vm.NumberOfPeriodsInExtrapolation);
            Assert.True(vm.IsFormulaDriven);

            vm.NumberOfPeriodsInExtrapolation = 5;
            vm.Apply();

            // The new count goes together with the increment and the formula flag as they were
            // read.
            segment.Verify(s => s.SetPaymentPatternStructure(5, AgeIncrementEnum.Quarter, true), Times.Once);
        }

        [Fact]
        public void Apply_WithTheSameNumber_LeavesTheSegmentAlone()
        {
            var segment = new Mock<ISegmentModel>();
            // The other members keep Moq's defaults, so only the count matters here.
            segment.SetupGet(s => s.PaymentPatternNumExtrapolation).Returns(4);

            new PaymentPatternSettingsVM(segment.Object, 1).Apply();

            // With the count unchanged, no call is made, whatever the arguments.
            segment.Verify(s => s.SetPaymentPatternStructure(It.IsAny<int>(), It.IsAny<AgeIncrementEnum>(), It.IsAny<bool>()), Times.Never);
        }
    }
}
