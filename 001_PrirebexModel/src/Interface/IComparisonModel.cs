/*
 * A lockable method table whose SummaryReportOptions can be read and set, with a separate call for
 * row pre-compression.
 */
using Prirebex.Model.ReservePro;

namespace Prirebex.Model.Interface
{
    public interface IComparisonModel : IMethodModel, ITableModel, ILockable
    {
        SummaryReportOptions GetOptions();
        void SetOptions(SummaryReportOptions options, bool isProjectClosing);
        void PreCompressRows();

        void Dispose();
    }
}
