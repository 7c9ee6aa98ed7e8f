/*
 * A grid of cells addressed row first. It offers its size, per-cell value, state and type queries,
 * clearing, and cell change notification. The generic form adds a typed indexer.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public interface IGridDataSource : INotifyCellChanged
    {
        int Height { get; }
        int Width { get; }
        void Unload();
        bool CanSetValue(int row, int column);
        bool HasValue(int row, int column);
        bool IsExcluded(int row, int column);
        bool IsReferenceSource(int row, int column);
        void Clear(int row, int column);
        System.TypeCode GetValueType(int row, int column);
        object this[int row, int column] { get; set; }
        void RaiseCellChanged(int row, int column);
    }
    public interface IGridDataSource<T> : IGridDataSource, INotifyCellChanged
    {
        /// <summary>
        /// The new keyword hides the object indexer, so which indexer runs depends on the static
        /// type the caller uses.
        /// </summary>
        new T this[int row, int column] { get; set; }
    }
}
