/*
 * Holds a year and month with no day. Arithmetic goes through a raw month count, Year*12 + Month -
 * 1, and back. Converting to DateTime gives the last day of the month, which ToString also uses.
 */
using System;

namespace Belnevan.Client.Common
{
    public class MonthDate
    {
        public MonthDate(DateTime dateTime)
        {
            Year = dateTime.Year;
            Month = dateTime.Month;
        }
        private MonthDate(int year, int month)
        {
            Year = year;
            Month = month;
        }
        /// <summary>
        /// Inverts ToMonths: 24293 gives Year 2024 with remainder 5, so Month is 6.
        /// </summary>
        private MonthDate(int months)
        {
            int r;
            Year = Math.DivRem(months, 12, out r);
            Month = r + 1;
        }

        // Raw month count starting at January of year 0
        private int ToMonths()
        {
            return Year*12 + Month - 1;
        }

        public int Year { get; private set; }
        public int Month { get; private set; }

        public MonthDate AddMonths(int months)
        {
            return new MonthDate(ToMonths() + months);
        }
        public MonthDate EndOfLastFullPeriod(int lastMonth, int length)
        {
            if (lastMonth < 1 || lastMonth > 12)
                throw new ArgumentOutOfRangeException("lastMonth", lastMonth, "Last month of exposure period is out of range");
            if (length < 1 || length > 12)
                throw new ArgumentOutOfRangeException("length", length, "Length of exposure period is out of range");
            // For June 2024 (24293), lastMonth 3 and length 3: (24293-3)/3 = 8096, times 3 is
            // 24288, plus 2 is 24290, which is March 2024. July 2024 gives June 2024.
            return new MonthDate(((ToMonths() - lastMonth)/length)*length + lastMonth - 1);
        }
        public MonthDate ClosestFullPeriod(int lExp)
        {
            if (lExp < 1 || lExp > 12)
                throw new ArgumentOutOfRangeException("lExp", lExp, "Length of exposure period is out of range");
            // Periods end on months that are multiples of lExp. With lExp 3, June 2024 (24293)
            // gives 8097*3-1 = 24290, which is March 2024, and July gives June.
            return new MonthDate((ToMonths()/lExp)*lExp-1);
        }

        // Often used for APIs that accept DateTimes (Toolkit)
        public static implicit operator DateTime(MonthDate d)
        {
            return new DateTime(d.Year, d.Month, DateTime.DaysInMonth(d.Year, d.Month));
        }

        /// <summary>
        /// The difference in months: March 2025 minus November 2024 is 4.
        /// </summary>
        public static int operator -(MonthDate d1, MonthDate d2)
        {
            return d1.ToMonths() - d2.ToMonths();
        }

        /// <summary>
        /// Compares year and month; == is not overloaded, so == still compares references.
        /// </summary>
        public override bool Equals(object obj)
        {
            var mdObj = obj as MonthDate;
            if (ReferenceEquals(null, mdObj))
                return false;
            return Year == mdObj.Year && Month == mdObj.Month;
        }
        public override int GetHashCode()
        {
            return ToMonths().GetHashCode();
        }
        public override string ToString()
        {
            return ((DateTime)this).ToShortDateString();
        }
    }
}
