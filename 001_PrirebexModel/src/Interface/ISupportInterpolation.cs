using System.Collections.Generic;

namespace Prirebex.Model.Interface
{
    /// <summary>
    /// Interface for a series that support interpolation
    /// </summary>
    public interface ISupportInterpolation
    {
        /// <summary>
        /// Gets the values in the series to be interpolated
        /// </summary>        
        IEnumerable<double?> GetValues();
        /// <summary>
        /// The values are in period units; interpolation starts at FirstPerod and steps by
        /// PeriodLength.
        /// </summary>
        int FirstPerod { get; }
        int PeriodLength { get; }
    }
}
