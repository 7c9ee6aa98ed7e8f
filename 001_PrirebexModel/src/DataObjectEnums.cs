/*
 * Numeric codes that tag data objects by status and by kind, plus a flags set for factor kinds and
 * the two period bases. Many members are extra names that share another member's value. Such names
 * compare equal, a switch can't list two of them as separate cases, and Enum.ToString may return
 * any of the names that share a value.
 */
using System;

namespace Prirebex.Model
{
    public enum DataObjectStatus
    {
        NoData = 0,
        HasData = 1,
        IsCalculated = 2,
        Reserved = 3,
        Locked = 4,
        /// <summary>
        /// IsLocked is 4, the same value as Locked.
        /// </summary>
        IsLocked = Locked,
        Input_Manual = 5,
        OK = 6,
        Absent = 7,
        /// <summary>
        /// Computed takes the value of Stale, 14, even though Stale is declared further down, so
        /// the two can't be told apart at run time.
        /// </summary>
        Computed = Stale,
        Current = 9,
        EditableUserDefined = 10,
        /// <summary>
        /// Final and Current are both 9.
        /// </summary>
        Final = Current,
        InsufficientData = 12,
        NonDeletableStandard = 13,
        Stale = 14
    }

    public enum DataObjectType
    {
        /// <summary>
        /// The top-level kinds sit on round thousands: Triangle 1000, Scalar 4000, Exhibit 5000,
        /// Method 6000 and Report 7000. The small positive numbers and the negatives are separate
        /// codes.
        /// </summary>
        Triangle = 1000,
        Exhibit = 5000,
        Method = 6000,
        Report = 7000,
        Scalar = 4000,
        None = 0,
        Model = -1,
        Collection = -2,

        /// <summary>
        /// The engine-side names for the same codes; the lookups in the engine glue pass these codes as
        /// numbers (1000 for an input, 5000 for an exhibit, 6000 for a method).
        /// </summary>
        DO_NONE = None,
        DO_CINPUT = Triangle,
        DO_CSCALAR = Scalar,
        DO_EXHIBIT = Exhibit,
        DO_METHOD = Method,
        DO_REPORT = Report,
        Input = Triangle,

        Unknown = 1,
        Undefined = 2,
        Unspecified = 3,
        Any = 4,
        SummaryReport = Report,
        Rsvpro = 6,
        Local = Triangle,
        Global = Scalar,
        Data = Triangle,
        // 032's print-level service: an input triangle, printed twice when both array formats are on.
        ReserveAnalysis_ArrayOfTriangle = Triangle,
        DataAlternate = Scalar,
        Table = 11,
        Assumption = 12,
        Assumptions = 13,
        Chart = 14,
        ChartCategory = 15,
        Curve = 16,
        Dashboard = 17,
        DataQualityScreen = 18,
        DataTable = 19,
        Documentation = 20,
        ExhibitDefinition = 21,
        ExhibitDefinitionObject = 22,
        ExhibitLinked = 23,
        ExhibitRetro = 24,
        Exhibits = Exhibit,
        ExposureData = 26,
        DerivedInitialExpectedLossRatioWeight = 27,
        InitialExpectedLossRatio = 28,
        Formula = 29,
        FunctionMethodDefinition = 30,
        MethodDefinition = 31,
        /// <summary>
        /// Hierarchy resolves to 1000, as Local, Data and Inputs do, so a test for any of them also
        /// matches every triangle code. Summary is 6000 and Workspace is 7000.
        /// </summary>
        Hierarchy = Triangle,
        Summary = Method,
        Workspace = Report,
        InputObject = 35,
        InputSeriesObject = 36,
        Inputs = Input,
        Line = 38,
        LookupTable = 39,
        LossInput = 40,
        MethodTable = 41,
        Methods = Method,
        OldMorphedObject = 43,
        PlainMethod = 44,
        ProjectedPaymentsTable = 45,
        Projection = 46,
        ReportColumn = 47,
        ReportMethod = 48,
        ReportTable = 49,
        Reports = Report,
        Reserve = 51,
        ReservePro_Exhibit = Exhibit,
        ReservePro_FDUltimate_Loss = Report,
        ReservePro_InputVM = Input,
        ReservePro_Method = Method,
        ReservePro_Scale = Scalar,
        Results = 57,
        RpUltimateColumn = 58,
        RunReportObject = 59,
        ScalarInput = 60,
        TableData = 61,
        /// <summary>
        /// The type an input table's catalogue entry and definition carry (031 compares them with
        /// UserInput, 037 with UserDefinedObject): the input code.
        /// </summary>
        UserInput = Input,
        UsrIndex = 63,
        ArrayDescription = 64,
        CalculatedOutputData = 65,
        FactorWeightedData = 66,
        PaidAndIncurredData = 67,
        IncurredData = 68,
        GenericData = 69,
        /// <summary>
        /// UserDefinedObject is also the input code 1000, so it equals UserInput and Triangle.
        /// </summary>
        UserDefinedObject = Input,
        LI_Paid = 71
    }

    /// <summary>
    /// A flags set where Selected and Interpolated are separate bits, so Selected | Interpolated is
    /// 3 and HasFlag can test each bit; None is 0.
    /// </summary>
    [Flags]
    public enum FactorType
    {
        None = 0,
        Selected = 1,
        Interpolated = 2,
        ZscFactors = Selected,
        InterpolatedFactors = Interpolated
    }

    public enum PeriodEnum
    {
        Accident = 0,
        Policy = 1
    }
}
