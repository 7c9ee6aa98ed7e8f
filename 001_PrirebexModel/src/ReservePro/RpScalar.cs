/*
 * Axis, age-increment and interpolation-curve enums for the model and the adapters.
 */
using Prirebex.Model.Interface;

namespace Prirebex.Model.ReservePro
{
    public enum AxisType
    {
        Exposure = 0,
        Development = 1
    }

    /// <summary>
    /// SemiAnnual, HalfYear and Half_Year all equal 6, so they compare equal and a switch may name
    /// only one.
    /// </summary>
    public enum AgeIncrementEnum
    {
        Month = 1,
        Quarter = 3,
        SemiAnnual = 6,
        HalfYear = 6,
        Year = 12,
        Half_Year = 6
    }

    /// <summary>
    /// Numbered apart from TFACurveType, so a cast by value changes the name: Exponential (0)
    /// becomes InversePower, and Weibull (3) has no TFACurveType name.
    /// </summary>
    public enum InterpolationCurveTypeEnum
    {
        Exponential = 0,
        InvPower = 1,
        Linear = 2,
        Weibull = 3,
        LogLinear = 4
    }
}
