/*
 * A two-dimensional table of doubles with a state per cell; the helpers read GetCount(0) as rows
 * and GetCount(1) as columns.
 */
namespace Prirebex.Model.Interface
{
    public interface IDataTable
    {
        int GetCount(int n);

        CellState GetCellState(int x, int y);

        double GetValue(int x, int y);

        void SetValue(int x, int y, double val);

        void CopyFrom(IDataTable src);

        bool IsReadOnly { get; }
    }
}
