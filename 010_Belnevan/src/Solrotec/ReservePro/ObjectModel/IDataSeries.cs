/*
 * Series of nullable doubles with a read-only flag, a total and Commit.
 */
namespace Solrotec.ReservePro.ObjectModel
{
    public interface IDataSeries : ISeries<double?>
    {
        bool IsReadOnly { get; }
        double? Total { get; }

        void Commit();
    }
}
