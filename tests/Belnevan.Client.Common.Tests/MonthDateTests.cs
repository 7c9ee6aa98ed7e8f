/*
 * Checks MonthDate, which drops the day, across month arithmetic, conversion to DateTime and the
 * two period helpers, all measured from March 2021.
 */
using System;
using Xunit;

namespace Belnevan.Client.Common.Tests
{
    public class MonthDateTests
    {
        private static readonly MonthDate March2021 = new MonthDate(new DateTime(2021, 3, 17));

        [Fact]
        public void Months_add_across_years_and_subtract_to_a_count()
        {
            // The 17th is dropped, so three months back equals a MonthDate built from 1 December
            // 2020.
            Assert.Equal(new MonthDate(new DateTime(2020, 12, 1)), March2021.AddMonths(-3));
            Assert.Equal(new MonthDate(new DateTime(2022, 1, 1)), March2021.AddMonths(10));
            // December 2019 to December 2020 is 12 months, and 3 more reach March 2021, giving 15.
            Assert.Equal(15, March2021 - new MonthDate(new DateTime(2019, 12, 31)));
            // Converting to DateTime gives the month's last day, which is 29 February in the leap
            // year 2024.
            Assert.Equal(new DateTime(2021, 3, 31), (DateTime)March2021);
            Assert.Equal(new DateTime(2024, 2, 29), (DateTime)new MonthDate(new DateTime(2024, 2, 1)));
        }

        /// <summary>
        /// March 2021 itself is never counted as complete. With 3-month periods ending in March,
        /// June, September and December, the last full one ends December 2020; with 1-month periods
        /// it ends February 2021.
        /// </summary>
        [Theory]
        [InlineData(12, 3, 2020, 12)]
        [InlineData(3, 3, 2020, 12)]
        [InlineData(6, 12, 2020, 6)]
        [InlineData(2, 1, 2021, 2)]
        public void End_of_last_full_period(int lastMonth, int length, int year, int month)
        {
            Assert.Equal(new MonthDate(new DateTime(year, month, 1)), March2021.EndOfLastFullPeriod(lastMonth, length));
        }

        [Theory]
        [InlineData(3, 2020, 12)]
        [InlineData(12, 2020, 12)]
        [InlineData(1, 2021, 2)]
        public void Closest_full_period(int length, int year, int month)
        {
            Assert.Equal(new MonthDate(new DateTime(year, month, 1)), March2021.ClosestFullPeriod(length));
        }

        [Fact]
        public void Period_lengths_outside_a_year_are_refused()
        {
            // A last month of 13 and a length of 0 or 13 are all refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => March2021.EndOfLastFullPeriod(13, 3));
            Assert.Throws<ArgumentOutOfRangeException>(() => March2021.EndOfLastFullPeriod(12, 0));
            Assert.Throws<ArgumentOutOfRangeException>(() => March2021.ClosestFullPeriod(13));
        }
    }
}
