/*
 * Read-only table Title, ExpFormatString and three double arrays: AccSerialDates, CalSerialDates
 * and DevPeriods.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public interface ITableMetadata
    {
        string Title { get; }
        string ExpFormatString { get; }
        double[] AccSerialDates { get; }
        double[] CalSerialDates { get; }
        double[] DevPeriods { get; }
    }
}
