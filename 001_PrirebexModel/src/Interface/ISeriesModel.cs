/*
 * Contract for one series: per-index values, cell states and cell notes, aggregates by function
 * and sub-index, a formula with its source tables, compression, and a SeriesType kind.
 */
using System.Collections.Generic;
using Prirebex.Model.ReservePro;

namespace Prirebex.Model.Interface
{
    public interface ISeriesModel : IFormatStringProvider
    {
        bool IsReferenceSource { get; }
        CellState GetCellState(int x);
        /// <summary>
        /// Returns DoubleValue, while SetValue takes a plain double and IDataSeriesAdapter.GetValue
        /// returns double.
        /// </summary>
        DoubleValue GetValue(int x);

        void SetValue(int x, double val);
        
        IList<FormulaToken> Formula { get; }
        
        bool IsHidden { get; }
        IEnumerable<ITableReference> SourceTables { get; }
        int GetCount();
        double GetAggregate(AggregateFunctions agFunc, int subIndex);
        string Title { get; }
        SeriesType Type { get; }
        void InsertOrUpdateCellNote(int x, string note);
        void DeleteCellNote(int x);
        string GetCellNote(int x);
        bool HasCellNote(int x);
        void Compress(Compression compression);
        int GetCurrentCount();
    }
}
