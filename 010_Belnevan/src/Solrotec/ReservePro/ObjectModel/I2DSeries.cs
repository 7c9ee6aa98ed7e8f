using Prirebex.Model;
using Prirebex.Model.Interface;

namespace Solrotec.ReservePro.ObjectModel
{
    /// <summary>
    /// Series that consist of several series with equal shapes (number of periods).
    /// This interface is meant to represent summary reports with multiple blocks of Expanded Firm Results.
    /// </summary>
    /// <remarks>
    /// Each row inside a single ValueShape series is represented by an independent Series.
    /// </remarks>
    public interface I2DSeries
    {
        /// <summary>
        /// All rows share the same shape, so NumCol matches each row's count.
        /// </summary>
        int NumRow { get; }
        int NumCol { get; }
        /// <summary>
        /// Column count for a single row.
        /// </summary>
        int GetNumCol(int row);
        /// <summary>
        /// Values are nullable; null marks a missing observation.
        /// </summary>
        double? this[int row, int column] { get; set; }
        IIndexedCollection<IDataSeries> Rows { get; }
        ValueShape Shape { get; }
    }
}
