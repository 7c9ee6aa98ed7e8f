using Xunit;

namespace Prirebex.Model.ReservePro.Tests
{
    /// <summary>
    /// The payment-pattern settings of a segment (PaymentPatternSettingsVM.Apply) widen the
    /// payment-pattern rows to the periods chosen, over 037's Project and the engine stand-in.
    /// </summary>
    public class PaymentPatternResizeTests
    {
        [Fact]
        public void Extrapolation_periods_widen_the_payment_pattern_table_the_input_view_reads()
        {
            using (var segment = ProjectEngineTests.NewSegment("pp"))
            {
                // Five annual ages at a yearly increment and three extrapolated: 4 * 12 / 12 + 3 + 1.
                segment.SetPaymentPatternStructure(3, AgeIncrementEnum.Year, true);

                var input = segment.GetInput(801);
                var table = input.Incremental;
                // The input view's columns follow the development axis, its cells the table.
                Assert.Equal(8, input.DevelopmentAxis.Count);
                Assert.Equal(8, table.GetCount(1));
                table.SetValue(0, 7, 0.25);
                Assert.Equal(0.25, table.GetValue(0, 7));
                Assert.Equal(8, segment.GetInput(478).Incremental.GetCount(1));
            }
        }
    }
}
