/*
 * Grid contracts, one read by row and column with a blank test and one written after sizing, plus
 * an indexable double series with cell states.
 */
using System.Collections.Generic;
using Prirebex.Model.Interface;

namespace Prirebex.Model.ReservePro
{
    public interface I2DDataSource
    {
        int NumRows { get; }

        int NumCols { get; }

        double GetValue(int row, int col);

        bool IsBlank(int row, int col);
    }

    public interface I2DDataTarget
    {
        void InitDimension(int numRows, int numCols);

        /// <summary>
        /// Takes double?, while I2DDataSource.GetValue returns plain double and reports blanks
        /// separately through IsBlank.
        /// </summary>
        void SetElement(int row, int col, double? value);
    }

    /// <summary>
    /// Inherits IReadOnlyList&lt;double&gt;, so it also has an indexer and Count beside GetValue.
    /// </summary>
    public interface IDataSeriesAdapter : IReadOnlyList<double>
    {
        void SetValue(int i, double val);
        double GetValue(int i);
        CellState GetCellState(int i);
    }
}
