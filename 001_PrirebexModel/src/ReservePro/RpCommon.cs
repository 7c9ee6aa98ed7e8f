/*
 * AggregateFunctions for method columns and StatTypeEnum for statistics, both built from powers of
 * two.
 */
using System;

namespace Prirebex.Model.ReservePro
{
    /// <summary>
    /// Sum and SUM alias Total (1), Mean aliases Average (4), Linear aliases LTrend (2), and
    /// Exponential aliases ExpCurve (8). Combine values with |, so Total | MIN is 17, and test them
    /// with (value &amp; MIN) != 0.
    /// </summary>
    [Flags]
    public enum AggregateFunctions
    {
        None = 0,
        Total = 1,
        LTrend = 2,
        Average = 4,
        ExpCurve = 8,
        Sum = Total,
        SUM = Total,
        Mean = Average,
        Linear = LTrend,
        Exponential = ExpCurve,
        MIN = 16,
        MAX = 32,
        BITWISE_OR = 64,
        SingleSeriesRecordedTotal = 128
    };
}

namespace Prirebex.Model.Interface
{
    /// <summary>
    /// Not marked [Flags], though its values are powers of two from 1 to 64; Wtd equals Average,
    /// Linear and Trend equal LinearTrend, and Exponential, Xpo and Curve equal ExponentialCurve.
    /// </summary>
    public enum StatTypeEnum
    {
        Average = 1,
        LinearTrend = 2,
        ExponentialCurve = 4,
        SeasonalAverage = 8,
        Wtd = Average,
        Linear = LinearTrend,
        Trend = LinearTrend,
        Exponential = ExponentialCurve,
        Xpo = ExponentialCurve,
        Curve = ExponentialCurve,
        Fixed = 16,
        Regular = 32,
        Count = 64
    }
}
