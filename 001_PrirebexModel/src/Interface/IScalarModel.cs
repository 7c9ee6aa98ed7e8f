/*
 * Single-value table: Value and HasValue are read-only, with SetValue and ClearValue as the
 * setters. Its cell-note methods keep the row and column parameters that grid tables use.
 */
namespace Prirebex.Model.Interface
{
    public interface IScalarModel : ITableModel, ILockable, IFormatStringProvider
    {
        double Value { get; }
        bool HasValue { get; }

        void SetValue(double value);
        void ClearValue();

        bool IsReadOnly { get; }
        void InsertOrUpdateCellNote(int row, int col, string note);
        void DeleteCellNote(int row, int col);
        string GetCellNote(int row, int col);
        bool HasCellNote(int row, int col);
    }
}
