namespace Prirebex.Model.Interface
{
    /// <summary>
    /// Stored as numbers, so the values must not change.
    /// </summary>
    public enum PriorRowAlgorithm
    {
        Total = 0,
        Diagonal = 1
    }

    public enum SeriesType
    {
        Normal = 0,
        Hidden = 1,
        Weight = 2,
        Factors = 3
    }

    /// <summary>
    /// Where a cell falls within a smoothing range.
    /// </summary>
    public enum SmoothingRangePosition
    {
        NotIncluded = 0,
        FirstCell = 1,
        MiddleCell = 2,
        LastCell = 3
    }

    public enum StatWeightEnum
    {
        None = 0,
        Volume = 1,
        Time = 2,
        User = 3
    }

    public enum TFACurveType
    {
        InversePower = 0,
        Exponential = 1,
        Weibull = 2
    }

    /// <summary>
    /// Values match the engine's shape codes, so they must not be renumbered.
    /// </summary>
    public enum ValueShape
    {
        SCALAR_VALUE = 0,
        ROW_VECTOR_VALUE = 1,
        COL_VECTOR_VALUE = 2,
        MATRIX_VALUE = 3,
        DEFAULT = 4,
        ADJUSTMENT = 5,
        FORMULA_DRIVEN_COMP_OF_ULT = 6
    }
}
