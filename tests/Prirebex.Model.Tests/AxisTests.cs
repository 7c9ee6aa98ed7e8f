/*
 * Checks the ReservePro axes through their public members. A development axis built once is shared
 * by several tests. An exposure axis is tried over whole and partial years, and the adjusted,
 * extended and payment-pattern axes wrap the shared development axis. Every expected value is
 * fixed, so each assert pins one result of the axis arithmetic.
 */
using System;
using Prirebex.Model.ReservePro;
using Xunit;

namespace Prirebex.Model.Tests
{
    public class AxisTests
    {
        static readonly DevelopmentAxis Dev = new DevelopmentAxis("Dev", 12, 12, 126);

        [Fact]
        public void DevelopmentAxisLabelsAndDatesFollowTheExposureRows()
        {
            Assert.Equal((11, 6, -6), (Dev.Count, Dev.LastPeriod, Dev.Adjustment));
            // Plain labels carry the -6 adjustment but age-to-age labels do not: index 10 reads
            // 126, which is 132 - 6, while the pair at index 9 is 120-132 and index 10 closes at
            // Ult.
            Assert.Equal("126", Dev.GetLabel(10));
            Assert.Equal("120-132", Dev.GetAgeToAgeLabel(9));
            Assert.Equal("132-Ult", Dev.GetAgeToAgeLabel(10));

            var expo = new ExposureAxis("AY", 2018, 12, 2020, 12, 12, 0);
            Assert.Equal(3, expo.Count);
            Assert.Equal(36, expo.TotalMonths);
            Assert.Equal("AY\nYear", expo.Name);
            Assert.Equal(new DateTime(2020, 12, 31), expo.GetPeriodEnd(2));
            Assert.Equal(12, expo.GetStartOffset(1));
            Assert.Equal(new DateTime(2017, 12, 31), expo.GetStartDate(0));
            // One 12-month development period added to the exposure start of 2017-12-31 lands on
            // 2018-12-31 at development index 0.
            Assert.Equal(new DateTime(2018, 12, 31), Dev.GetAbsoluteDate(expo.GetStartDate(0), 0));
            // A start given as the first of the month names the same month as the day before.
            Assert.Equal(new DateTime(2019, 12, 31), Dev.GetAbsoluteDate(new DateTime(2018, 1, 1), 1));
            // With the January 2018 start read as 2017-12-31, period 0 ends 2018-12-31 and period
            // 1 ends 2019-12-31, so 28 February 2019 falls at index 1.
            Assert.Equal(1, Dev.GetAbsoluteIndex(new DateTime(2018, 1, 1), new DateTime(2019, 2, 28)));
        }

        [Fact]
        public void PartialLastExposurePeriodGetsARow()
        {
            // The valuation month 6 ends partway through 2021, yet 2021 still gets a row, so 2019,
            // 2020 and 2021 give a count of three.
            var expo = new ExposureAxis("AY", 2019, 12, 2021, 6, 12, 0);
            Assert.Equal(3, expo.Count);
            Assert.Equal(new DateTime(2021, 6, 30), expo.ValuationDate);
        }

        [Fact]
        public void TooShortDevelopmentAxisIsRejected()
        {
            Assert.Throws<ArgumentException>(() => new DevelopmentAxis("Dev", 12, 12, 24));
        }

        [Fact]
        public void AdjustedExtendedAndPaymentPatternAxesShiftTheAges()
        {
            // This wrapper's ages are 6 lower than the shared axis's: index 0 reads 6-18, and the
            // date at index 0 is 2018-06-30, six months before the 2018-12-31 the plain axis
            // gives.
            var adjusted = new AdjustedDevelopmentAxis(Dev, 0, 1, -6, 6);
            Assert.Equal("6-18", adjusted.GetAgeToAgeLabel(0));
            Assert.Equal("126-Ult", adjusted.GetAgeToAgeLabel(10));
            Assert.Equal(new DateTime(2018, 6, 30), adjusted.GetAbsoluteDate(new DateTime(2017, 12, 31), 0));
            Assert.Equal("BLNK", new AdjustedDevelopmentAxis(Dev, 0, 1, -12, 0).GetLabel(0));

            var extended = new ExtendedDevelopmentAxis(Dev, 2);
            Assert.Equal(13, extended.Count);
            Assert.Equal("156", extended.GetLabel(12));

            var payments = new PaymentPatterndDevelopmentAxis(Dev, 0, 1, -6, 6, 0, AgeIncrementEnum.Quarter);
            Assert.Equal(3, payments.PeriodLength);
            Assert.Equal("12", payments.GetLabel(2));
            Assert.Equal(new DateTime(2018, 12, 31), payments.GetAbsoluteDate(new DateTime(2017, 12, 31), 2));
        }
    }
}
