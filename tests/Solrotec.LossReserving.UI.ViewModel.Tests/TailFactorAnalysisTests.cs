using Solrotec.LossReserving.UI.Views.TFA;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// Tail curve fits of the tail factor analysis on plain actuals.
    /// </summary>
    public class TailFactorAnalysisTests
    {
        [Fact]
        public void A_single_usable_factor_gives_a_flat_curve_at_that_factor()
        {
            // The first actual, exactly 1, cannot be fitted, so 1.5 is the one usable point.
            var curve = new ExponentialCurve();
            curve.Initialize(new[] { 1.0, 1.5 }, 12, 12);

            Assert.Equal(1.5, curve.GetInterpolatedValue(36), 10);
        }
    }
}
