/*
 * Totaling choices and combinable statistics flags; ExpWeighted shares ExpCurve's bit, so the two
 * cannot be told apart.
 */
using System;

namespace Belnevan.Client.Common
{
    public enum TotalingType
    {
        None = 0,
        Sum = 1,
        Formula =2
    }

    [Flags]
    public enum StatisticsType
    {
        None = 0,
        Average = 0x01,
        LTrend = 0x02,
        ExpCurve = 0x04,
        ExpWeighted = ExpCurve
    }
}
