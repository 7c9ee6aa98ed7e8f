using System;

namespace Prirebex.Model.ReservePro
{
    /// <summary>
    /// A calendar month. A date within the first graceDays days of a month counts as the month
    /// before, so a period start given as the 1st and one given as the last day of the previous
    /// month name the same month.
    /// </summary>
    public struct CalendarMonth
    {
        private readonly int _months;

        public CalendarMonth(DateTime date, int graceDays)
        {
            _months = date.Year * 12 + date.Month - 1 - (date.Day <= graceDays ? 1 : 0);
        }

        private CalendarMonth(int months)
        {
            _months = months;
        }

        public int Year => _months / 12;

        public int Month => _months % 12 + 1;

        public CalendarMonth Add(int months) => new CalendarMonth(_months + months);

        public DateTime LastDay => new DateTime(Year, Month, DateTime.DaysInMonth(Year, Month));
    }
}
