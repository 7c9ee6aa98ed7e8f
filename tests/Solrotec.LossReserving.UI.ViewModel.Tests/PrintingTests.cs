/*
 * Checks that ChangePageScalingToNumberOfObjectsPerPage, which works through three ref parameters,
 * leaves a manual 75 percent scale as it was.
 */
using Solrotec.LossReserving.UI.ViewModel.Model.Printing;
using Xunit;

namespace Solrotec.LossReserving.UI.ViewModel.Tests
{
    /// <summary>
    /// The page-scaling directive of a print job.
    /// </summary>
    public class PrintingTests
    {
        [Fact]
        public void Converting_a_manual_scale_keeps_the_chosen_percent()
        {
            var scaling = PageScaling.ManuallyScalePercent;
            var objectsPerPage = 1;
            var percent = 75;

            // Only scaling and percent are asserted; objectsPerPage is not checked.
            PrintingPageScalingItem.ChangePageScalingToNumberOfObjectsPerPage(ref scaling, ref objectsPerPage, ref percent);

            Assert.Equal(PageScaling.ManuallyScalePercent, scaling);
            Assert.Equal(75, percent);
        }
    }
}
