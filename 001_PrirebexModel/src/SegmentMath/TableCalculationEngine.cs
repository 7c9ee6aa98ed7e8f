/*
 * Presents several source tables as a single read-only table whose cells combine the matching cell
 * of each source. Each source's operation is applied in list order, starting from NaN. Sizes are
 * the largest across sources, while cell state and read-only status come from the first source.
 * Any write throws NotSupportedException.
 */
using Prirebex.Model.Interface;
using System.Linq;
using System.Collections.Generic;
using System;

namespace Prirebex.Model.SegmentMath
{
  /// <summary>
  /// Data aggregation across a calculated segment.
  /// </summary>
  public class TableCalculationEngine : IDataTable
  {
    private List<TableCalculationItem<IDataTable>> _sources;

    public TableCalculationEngine(IEnumerable<TableCalculationItem<IDataTable>> sources)
    {
      // Sources with a null table are dropped here, so the other members can dereference Source
      // without checks.
      _sources = sources == null ? new List<TableCalculationItem<IDataTable>>() : sources.Where(a=>a.Source!=null).ToList();
    }

    public int GetCount(int n)
    {
      if (_sources.Count != 0)
      {
        // A dimension's length is the largest among sources, so smaller sources are read beyond
        // their own range.
        return _sources.Max(s => s.Source.GetCount(n));
      }
      return 0;
    }

    public CellState GetCellState(int x, int y)
    {
      if(_sources.Count==0)
      {
        return CellState.ReadOnly;
      }
      // Cell state follows only the first source in the list.
      return _sources[0].Source.GetCellState(x, y);
    }

    public bool IsReadOnly
    {
      get
      {
        if (_sources.Count == 0)
        {
          return true;
        }
        return _sources[0].Source.IsReadOnly;
      }
    }

    public double GetValue(int x, int y)
    {
      // Starting from NaN, each source folds in its value at (x, y); with no sources the result is
      // NaN.
      var current = double.NaN;
      foreach (var source in _sources)
      {
        var d = source.Source.GetValue(x, y);
        current = source.Operation.Apply(current, d);
      }
      return current;
    }

    public void SetValue(int x, int y, double val)
    {
      throw new NotSupportedException();
    }

    public void CopyFrom(IDataTable src)
    {
      throw new NotSupportedException();
    }
  }
}
