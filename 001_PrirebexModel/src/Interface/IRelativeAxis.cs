/*
 * Development axis over IDateAxis that maps a relative column to an absolute index or date, with
 * end months and age-to-age labels per period.
 */
using System;

namespace Prirebex.Model.Interface
{
    public interface IRelativeAxis : IDateAxis
    {
        int GetEndMonth(int n);
        int GetAbsoluteIndex(int startOffset, int column);
        DateTime GetAbsoluteDate(DateTime startDate, int column);
        int Adjustment { get; }
        string GetAgeToAgeLabel(int n);
        int GetAbsoluteIndex(DateTime startDate, DateTime value);
        int LastPeriod { get; }
    }
}
