namespace Prirebex.Model.Interface
{
    public enum AdjustSmoothingRangesDirection
    {
        Append = 0,
        Remove = 1
    }

    /// <summary>
    /// Missing cells are skipped by DataTableHelper.GetRow.
    /// </summary>
    public enum CellState
    {
        Normal = 0,
        ReadOnly = 1,
        Missing = 2
    }

    public enum DataObjectCategory
    {
        Unknown = -1,
        None = 0,
        Inputs = 1,
        SelectedDevFactors = 2,
        InterpolatedDevFactors = 3,
        CalculatedUltimates = 4,
        SelectedUltimates = 5,
        HistoricalUltimates = 6,
        MethodData = 7,
        Columns = 8
    }

    public enum DisplayDecimals
    {
        Default = -1,
        None = 0
    }

    public enum DisplayType
    {
        Fixed = 0,
        Currency = 1,
        Percent = 2
    }

    public enum ExhibitBlockType
    {
        Triangle = 0,
        Statistics = 1,
        Historical = 2,
        External = 3,
        TailFactor = 4,
        Selected = 5,
        SelectedInterpolated = 6,
        StatisticsInterpolated = 7,
        InterpolationAge = 8,
        StatisticFactors = 9,
        /// <summary>
        /// Kept well apart from the other block values, at 256.
        /// </summary>
        TailFactorCurve = 256
    }

    public enum ExhibitSeriesType
    {
        Selected = 0,
        Interpolated = 1
    }

    public enum ExhibitSmoothingType
    {
        Linear = 0,
        Exponential = 1
    }

    public enum ExhibitType
    {
        Undefined = -1,
        Development = 0,
        Ratio = 1,
        Average = 2,
        Other = 3
    }

    public enum HistoricalFactorsType
    {
        /// <summary>
        /// Same values as ExhibitSeriesType, one set per series.
        /// </summary>
        Selected = 0,
        Interpolated = 1
    }
}
