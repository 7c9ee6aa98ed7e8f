/*
 * Enums shared by the model and the views. Several declare alias names equal to another member,
 * and aliases compare equal. A switch can therefore list only one name per value, and
 * Enum.ToString may print any of the aliased names.
 */
namespace Prirebex.Model.Interface
{
    /// <summary>
    /// Passed to ISegmentModel.RemoveOldestExp.
    /// </summary>
    public enum PriorRowAlgorithm
    {
        Total = 0,
        Diagonal = 1
    }

    /// <summary>
    /// Weight is shared by ManualWeight, Secondary and AverageWeights, so a test for Secondary also
    /// matches a ManualWeight series; default(SeriesType) is Normal.
    /// </summary>
    public enum SeriesType
    {
        Normal = 0,
        Hidden = 1,
        Weight = 2,
        Factors = 3,

        // The names the callers use for the kinds above.
        Informative = Hidden,
        ManualWeight = Weight,
        Secondary = Weight,
        AverageWeights = Weight,

        Actual = 5,
        Unweighted = 6,
        Regular = 8,
        ManualFactor = 9,
        Input = 10,
        Reserve = 12
    }

    /// <summary>
    /// default(SmoothingRangePosition) is NotIncluded (0), the same value as None and
    /// NoSmootingRange.
    /// </summary>
    public enum SmoothingRangePosition
    {
        NotIncluded = 0,
        FirstCell = 1,
        MiddleCell = 2,
        LastCell = 3,

        // The names the model and the views use for the same positions.
        None = NotIncluded,
        NoSmootingRange = NotIncluded,
        Left = FirstCell,
        BeginningOfSmoothingRange = FirstCell,
        Middle = MiddleCell,
        MiddleOfSmoothingRange = MiddleCell,
        Right = LastCell,
        EndOfSmoothingRange = LastCell
    }

    /// <summary>
    /// Weighted and VolumeWeighted equal Volume (1), and TimeWeighted and UserWeighted equal Time
    /// and User.
    /// </summary>
    public enum StatWeightEnum
    {
        None = 0,
        Volume = 1,
        Time = 2,
        User = 3,
        Weighted = Volume,
        VolumeWeighted = Volume,
        TimeWeighted = Time,
        UserWeighted = User
    }

    /// <summary>
    /// Inverse_Power and Inverse equal InversePower (0), while Power equals Weibull (2), not
    /// InversePower.
    /// </summary>
    public enum TFACurveType
    {
        InversePower = 0,
        Exponential = 1,
        Weibull = 2,
        Inverse_Power = InversePower,
        Inverse = InversePower,
        Power = Weibull
    }

    /// <summary>
    /// default(ValueShape) is SCALAR_VALUE (0); None is 51.
    /// </summary>
    public enum ValueShape
    {
        SCALAR_VALUE = 0,
        ROW_VECTOR_VALUE = 1,
        COL_VECTOR_VALUE = 2,
        MATRIX_VALUE = 3,
        DEFAULT = 4,
        ADJUSTMENT = 5,
        FORMULA_DRIVEN_COMP_OF_ULT = 6,
        TrendIndex = 7,
        Comparison = 8,
        Ultimate = 9,
        UltimateRow = 10,
        Column = 11,
        Row = 12,
        Scalar = 13,
        Triangle = 14,
        Matrix = 15,
        Arbitrary = 16,
        Array = 17,
        Box = 18,
        Cumulative = 19,
        Cumulative_upper_triangular = 20,
        DevelopmentMap = 21,
        Diagonal = 22,
        /// <summary>
        /// Formula and FullDevelopmentArray both equal Node (29), which C# allows even though Node
        /// is declared later; no member holds 23 or 25.
        /// </summary>
        Formula = Node,
        Full = 24,
        FullDevelopmentArray = Node,
        Generic = 26,
        Grid = 27,
        Incremental = 28,
        Node = 29,
        OneD = 30,
        OneDLeftAlign = 31,
        OneDRightAlign = 32,
        OneDTopAlign = 33,
        PaidAndReported = 34,
        Rectangular_1_Column = 35,
        Rectangular_2_Column = 36,
        RowRange = 37,
        ShapeEst = 38,
        TriangleIndex = 39,
        TwoD = 40,
        Unknown = 41,
        Vector = 42,
        YearEndSnapshot = 43,
        ScalarObject = 44,
        MULTIDIMENSIONAL = 45,
        XCELL_NDIM = 46,
        STRING = 47,
        ROW_ARRAY = 48,
        COL_ARRAY = 49,
        MATRIX = 50,
        None = 51
    }
}
