/*
 * Enumerations shared by the model interfaces for cell states, exhibit blocks and types, display
 * formats and data categories. Many members are extra names for another member's value. They are
 * equal in comparisons, can't both appear as separate cases in one switch, and Enum.ToString may
 * return either name.
 */
namespace Prirebex.Model.Interface
{
    /// <summary>
    /// The direction passed to IExhibitModel.AdjustSmoothingRangesRows; Up is the same value as
    /// DirectionUp, 2.
    /// </summary>
    public enum AdjustSmoothingRangesDirection
    {
        Append = 0,
        Remove = 1,
        DirectionUp = 2,
        DirectionDown = 3,
        Up = DirectionUp
    }

    /// <summary>
    /// The per-cell state returned by the table, series and block readers. DataTableHelper.GetRow
    /// drops Missing cells, and RowsArrayAdapter reports every cell as ReadOnly.
    /// </summary>
    public enum CellState
    {
        Normal = 0,
        ReadOnly = 1,
        Missing = 2,

        // The names the callers use for the states above.
        Readonly = ReadOnly,
        Editable = Normal,
        NotLocked = Normal,

        /// <summary>
        /// NotApplicable equals Unavailable (5), and IsCalculated equals Calculated (8).
        /// </summary>
        Undefined = 4,
        Unavailable = 5,
        NotApplicable = Unavailable,
        Standard = 6,
        Formula = 7,
        Calculated = 8,
        IsCalculated = Calculated,
        Disabled = 9,
        HasValue = 10,
        CoveredByMinMaxDates = 13,
        EmptyFill = 14,
        EmptyNA = 15,
        Filled = 16,
        NotExist = 17,
        Null = 18,
        Unknown = 19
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
        Columns = 8,
        /// <summary>
        /// Column and Columns are both 8.
        /// </summary>
        Column = Columns,
        All = 9,
        Assumption = 10,
        Assumptions = 11,
        Belnevan = 12,
        Claim = 13,
        Cumulative = 14,
        DataCurrent = 15,
        DataHistorical = 16,
        DataInput = 17,
        DefinedColumn = 18,
        DefinedExhibit = 19,
        DevelopmentFactor = 20,
        Estimate = 21,
        HistoricalUltimate = 22,
        IClaim = 23,
        InpStat = 24,
        Input = 25,
        Interpolated = 26,
        InterpolatedDevelopmentFactor = 27,
        InterpolatedFactors = 28,
        Interpolation = 29,
        Loss = 30,
        Method = 31,
        Operator = 32,
        OutStat = 33,
        PULAE = 34,
        Premium = 35,
        Primary = 36,
        ProjectedCount = 37,
        ProjectedLoss = 38,
        Report = 39,
        ReportColumn = 40,
        Result = 41,
        Results = 42,
        ScalingDataFunctions = 43,
        SelectedDevelopmentFactor = 44,
        SelectedFactors = 45,
        SelectedUltimate = 46,
        Selection = 47,
        SummaryReport = 48,
        TableAndColumnDevelopment = 49,
        Tabular = 50,
        Template = 51,
        ULAE = 52,
        Ultimate = 53,
        UserExhibit = 54
    }

    public enum DisplayDecimals
    {
        /// <summary>
        /// Default is -1, which is distinct from None and Zero; those two are both 0.
        /// </summary>
        Default = -1,
        None = 0,
        Zero = None,
        DoubleDecimals = 2
    }

    public enum DisplayType
    {
        Fixed = 0,
        Currency = 1,
        Percent = 2,
        /// <summary>
        /// Number and Numeric both resolve to Fixed (0), so all three compare equal; Percentage is
        /// the same value as Percent.
        /// </summary>
        Number = Fixed,
        Percentage = Percent,
        Numeric = Number,
        None = 3
    }

    public enum ExhibitBlockType
    {
        /// <summary>
        /// The values 0 to 9 and 256 are blocks. The names that follow mostly alias these, while
        /// the numbered entries from 10 onward are further distinct values.
        /// </summary>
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
        TailFactorCurve = 256,

        // The names the callers use for the blocks above.
        Statistic = Statistics,
        StatisticsFactors = StatisticFactors,
        InterpolationAges = InterpolationAge,
        Development1 = Triangle,
        MainBlock = Triangle,
        Factors = Triangle,
        Cumulative = Triangle,
        Development2 = Statistics,
        HistoricalFactors = Historical,
        HistoricalFactor = Historical,
        ExternalFactors = External,
        ExternalFactor = External,
        Comparable = External,
        TailAnalysis = TailFactor,
        TailFactors = TailFactor,
        TFAs = TailFactor,
        TailFactorAnalysis = TailFactor,
        Tail = TailFactor,
        /// <summary>
        /// Free chains through HardCoded to TailFactor, so all three are 4.
        /// </summary>
        HardCoded = TailFactor,
        Free = HardCoded,
        NominalSDF = Selected,
        SelectedDevelopmentFactor = Selected,
        SelectedManualOverride = Selected,
        /// <summary>
        /// Interpolated and the three names after it are 6, the SelectedInterpolated value, which
        /// differs from Interpolation (10).
        /// </summary>
        Interpolated = SelectedInterpolated,
        InterpolatedSelected = SelectedInterpolated,
        InterpolatedSDF = SelectedInterpolated,
        InterpolatedSelectedManualOverride = SelectedInterpolated,
        InterpolatedStatistic = StatisticsInterpolated,
        InterpolatedStatistics = StatisticsInterpolated,
        InterpolatedRatioToUltimate = InterpolationAge,
        StatSummary = StatisticFactors,
        Average = StatisticFactors,
        /// <summary>
        /// FactorExhibit chains through StatSummary to StatisticFactors, so its value is 9.
        /// </summary>
        FactorExhibit = StatSummary,

        Interpolation = 10,
        Additional = 17,
        RatioToUltimate = 19,
        BestEstimateBlock = 21,
        /// <summary>
        /// FactorSeries and BestEstimateBlock are both 21.
        /// </summary>
        FactorSeries = BestEstimateBlock,
        BodyBlock = 22,
        FooterBlock = 25,
        GWBlock = 26,
        HeadBlock = 27,
        HistoricalTable = 28,
        AY = 31,
        AddAll = 32,
        NCY = 45,
        PriorSelected = 47,

        /// <summary>
        /// Interpolated selections point at the Interpolation block, the only source the interpolated
        /// series accepts.
        /// </summary>
        SelectedInterpolatedFactors = Interpolation
    }

    public enum ExhibitSeriesType
    {
        Selected = 0,
        Interpolated = 1
    }

    public enum ExhibitSmoothingType
    {
        Linear = 0,
        Exponential = 1,

        // The names the model uses for the two kinds above: Volume spreads a range's product
        // evenly, Development in a geometric progression.
        Volume = Linear,
        Development = Exponential
    }

    public enum ExhibitType
    {
        /// <summary>
        /// Undefined (-1), None (24) and Unknown (30) are three distinct values, so a test for one
        /// of them doesn't match the others.
        /// </summary>
        Undefined = -1,
        Development = 0,
        Ratio = 1,
        Average = 2,
        Other = 3,
        AgeToAge = 4,
        CumulativeOrRatio = 5,
        DevelopmentBoxes = 6,
        DevelopmentFactors = 7,
        Residual = 8,
        Triangle = 9,
        All = 10,
        Amount = 11,
        BFBased = 12,
        Both = 13,
        CaseInc = 14,
        CaseOS = 15,
        Cumulative = 16,
        DFBased = 17,
        Factor = 18,
        Incremental = 19,
        IncurredFrequency = 20,
        IncurredSeverity = 21,
        Loss = 22,
        LossRatio = 23,
        None = 24,
        PaidFrequency = 25,
        PaidSeverity = 26,
        Reserve = 27,
        ULDF = 28,
        ULT = 29,
        Unknown = 30
    }

    public enum HistoricalFactorsType
    {
        /// <summary>
        /// HistoricalFactor.Type holds these values. Aliases of Selected (0) or of Interpolated (1)
        /// compare equal in HistoricalFactorComparer, while Factors is the separate value 2.
        /// </summary>
        Selected = 0,
        Interpolated = 1,
        SelectedFactors = Selected,
        SelectedInterpolatedFactors = Interpolated,
        AgeToAgeFactors = Selected,
        SelectedAndInterpolatedDevelopmentFactors = Interpolated,
        Factors = 2
    }
}
