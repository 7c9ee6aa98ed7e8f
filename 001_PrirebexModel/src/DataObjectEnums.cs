using System;

namespace Prirebex.Model
{
    public enum DataObjectStatus
    {
        NoData = 0,
        HasData = 1,
        IsCalculated = 2,
        Reserved = 3,
        Locked = 4
    }

    public enum DataObjectType
    {
        /// <summary>
        /// Values are category codes, not ordinals; Model and Collection are negative.
        /// </summary>
        Triangle = 1000,
        Exhibit = 5000,
        Method = 6000,
        Report = 7000,
        Scalar = 4000,
        None = 0,
        Model = -1,
        Collection = -2
    }

    /// <summary>
    /// Flags, so Selected and Interpolated can be combined as 3.
    /// </summary>
    [Flags]
    public enum FactorType
    {
        None = 0,
        Selected = 1,
        Interpolated = 2
    }

    public enum PeriodEnum
    {
        Accident = 0,
        Policy = 1
    }
}
