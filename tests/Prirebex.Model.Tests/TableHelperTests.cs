/*
 * These tests check the table helpers. Factors are cumulated forward and, through ISeriesModel,
 * backward, skipping NaN. Compression.To groups periods into whole groups of two or more, giving
 * per-group products, sums and weights. NotAbove and NotBelow limit a value and report whether
 * they changed it.
 */
using System;
using System.Linq;
using Moq;
using Prirebex.Model.Interface;
using Xunit;

namespace Prirebex.Model.Tests
{
    public class TableHelperTests
    {
        [Fact]
        public void FactorsCumulateFromEitherEnd()
        {
            // The running product skips NaN, which stays in its place: 2, then 2 × 3 = 6 at index
            // 2.
            Assert.Equal(new[] { 2, double.NaN, 6 }, new[] { 2, double.NaN, 3 }.CumulateFactors());

            var values = new[] { 2.0, 3.0, 4.0 };
            var series = new Mock<ISeriesModel>();
            series.Setup(s => s.GetCount()).Returns(values.Length);
            series.Setup(s => s.GetValue(It.IsAny<int>())).Returns((int i) => values[i]);
            // Working from the last value back: 4, then 4 × 3 = 12, then 12 × 2 = 24.
            Assert.Equal(new[] { 4.0, 12.0, 24.0 }, series.Object.ReverseCumulativeFactors());
        }

        [Fact]
        public void CompressionGroupsPeriods()
        {
            // Six periods into two gives groups of three.
            var compression = Compression.To(6, 2);

            Assert.Equal(3, compression.GroupSize);
            // Products per group, skipping NaN: 1 × 2 = 2 and 3 × 4 × 5 = 60. The sums below are 1
            // + 2 = 3 and 3 + 4 + 5 = 12.
            Assert.Equal(new[] { 2.0, 60.0 }, compression.Factors(new[] { 1, 2, double.NaN, 3, 4, 5 }));
            Assert.Equal(new[] { 3.0, 12.0 }, compression.Additive(new[] { 1, 2, double.NaN, 3, 4, 5 }));
            // Weights 1 to 6 give 3 and 6, the last weight of groups {1, 2, 3} and {4, 5, 6}.
            Assert.Equal(new[] { 3.0, 6.0 }, compression.Weights(Enumerable.Range(1, 6).Select(i => (double)i)));
            // Missing weights are padded before the drop.
            Assert.Equal(new[] { 0.0, 0.0 }, compression.Weights(new[] { 1.0, 2.0 }));
        }

        [Fact]
        public void OnlyAValueBeyondTheLimitIsAdjusted()
        {
            Assert.False(1.5.NotAbove(2.0).IsAdjusted);
            // A value equal to the limit is not adjusted; only 2.5 is brought down to 2.0.
            Assert.False(2.0.NotAbove(2.0).IsAdjusted);
            Assert.Equal(2.0, 2.5.NotAbove(2.0).Value);
            Assert.True(2.5.NotAbove(2.0).IsAdjusted);
            Assert.False(1.5.NotBelow(1.0).IsAdjusted);
        }

        [Theory]
        [InlineData(0, 1)]
        [InlineData(6, 4)]
        [InlineData(10, 4)]
        public void CompressionNeedsWholeGroupsOfTwoOrMore(int oldCount, int newCount)
        {
            // Rejected counts: 0 into 1 gives groups of zero, and neither 6 nor 10 divides into 4
            // whole groups.
            Assert.ThrowsAny<ArgumentException>(() => Compression.To(oldCount, newCount));
        }
    }
}
