namespace Prirebex.Model.Interface
{
    public enum AdjustSmoothingRangesDirection
    {
        Append = 0,
        Remove = 1,
        DirectionUp = 2,
        DirectionDown = 3,
        Up = DirectionUp
    }

    /// <summary>
    /// Missing cells are skipped by DataTableHelper.GetRow.
    /// </summary>
    public enum CellState
    {
        Normal = 0,
        ReadOnly = 1,
        Missing = 2,
        Readonly = ReadOnly,
        Editable = 3,
        Undefined = 4,
        Unavailable = 5,
        Standard = 6,
        Formula = 7,
        Calculated = 8,
        Disabled = 9,
        HasValue = 10,
        IsCalculated = 11,
        NotApplicable = 12,
        CoveredByMinMaxDates = 13,
        EmptyFill = 14,
        EmptyNA = 15,
        Filled = 16,
        NotExist = 17,
        Null = 18,
        Unknown = 19,
        NotLocked = 20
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
        Number = Fixed,
        Percentage = Percent,
        Numeric = Number,
        None = 3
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
        TailFactorCurve = 256,

        // The names the callers use for the blocks above.
        Statistic = Statistics,
        StatisticsFactors = StatisticFactors,
        InterpolationAges = InterpolationAge,

        Interpolation = 10,
        Interpolated = 11,
        HistoricalFactors = 12,
        ExternalFactors = 13,
        TailAnalysis = 14,
        Development1 = 15,
        Development2 = 16,
        Additional = 17,
        InterpolatedSelected = 18,
        RatioToUltimate = 19,
        InterpolatedRatioToUltimate = 20,
        BestEstimateBlock = 21,
        BodyBlock = 22,
        Comparable = 23,
        FactorSeries = 24,
        FooterBlock = 25,
        GWBlock = 26,
        HeadBlock = 27,
        HistoricalTable = 28,
        MainBlock = 29,
        TailFactors = 30,
        AY = 31,
        AddAll = 32,
        Average = 33,
        Cumulative = 34,
        ExternalFactor = 35,
        FactorExhibit = 36,
        Factors = 37,
        Free = 38,
        HardCoded = 39,
        HistoricalFactor = 40,
        InterpolatedSDF = 41,
        InterpolatedSelectedManualOverride = 42,
        InterpolatedStatistic = 43,
        InterpolatedStatistics = 44,
        NCY = 45,
        NominalSDF = 46,
        PriorSelected = 47,
        SelectedDevelopmentFactor = 48,
        SelectedManualOverride = 49,
        StatSummary = 50,
        TFAs = 51,
        Tail = 52,
        TailFactorAnalysis = 53,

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
        Volume = 2,
        Development = 3
    }

    public enum ExhibitType
    {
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
        /// Same values as ExhibitSeriesType, one set per series.
        /// </summary>
        Selected = 0,
        Interpolated = 1,
        SelectedFactors = Selected,
        SelectedInterpolatedFactors = Interpolated,
        Factors = 2,
        AgeToAgeFactors = 3,
        SelectedAndInterpolatedDevelopmentFactors = 4
    }
}
