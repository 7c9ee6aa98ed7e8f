/*
 * Callbacks for inserting, appending and removing periods and for compressing rows.
 */
namespace Prirebex.Model.Interface
{
    public interface IProjectShapeObserver
    {
        void InsertPeriod(int pos);
        void AppendPeriod();
        void RemovePeriod(int pos);
        void CompressRows(Compression compression, bool clearManual);
    }
}
