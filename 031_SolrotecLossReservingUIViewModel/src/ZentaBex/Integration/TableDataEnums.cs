using Prirebex.Model;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration
{
    /// <summary>
    /// The kinds of catalogue item whose data goes to the server. The values are the catalogue's
    /// DataObjectType codes, since ZentaBexFacade casts one to the other.
    /// </summary>
    public enum ObjectType
    {
        Triangle = DataObjectType.Triangle,
        Scalar = DataObjectType.Scalar,
        Exhibit = DataObjectType.Exhibit,
        Method = DataObjectType.Method,
        Report = DataObjectType.Report
    }

    /// <summary>
    /// DataDto.DataType: what a table's payload holds. A project loaded from the server reads the
    /// same numbers back (ProjectViewModel.CreateSegments).
    /// </summary>
    public enum TableDataType
    {
        Triangle = 1,
        Method = 2,
        UsualReport = 3,
        Report = 4,
        Scalar = 5,
        Exhibit = 6,
        AggregateTriangle = 7
    }

    /// <summary>
    /// DataDto.IsCalculated: 1 for a calculated (read-only) table, which a load skips.
    /// </summary>
    public enum ReadOnly
    {
        Editable = 0,
        ReadOnly = 1
    }
}
