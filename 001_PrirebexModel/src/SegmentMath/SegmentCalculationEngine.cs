/*
 * Builds calculated tables and exhibits for one table reference by combining that table across
 * several source segments. The calculated segment definition lists the source segment references
 * for a table reference. The project model resolves each one to a segment, whose triangle input,
 * scalar or exhibit is paired with the reference's operation and passed to a table or exhibit
 * calculation engine. Both public lookups return null when the definition gives no sources. The
 * sources come from a LINQ Select, so the segment lookups run only when the engine enumerates
 * them.
 */
using Prirebex.Model.Interface;
using System.Linq;

namespace Prirebex.Model.SegmentMath
{
  /// <summary>
  /// Supports a calculation of an aggregate segment for an item location.
  /// </summary>
  public class SegmentCalculationEngine : ISegmentCalculationEngine
  {
    private IProjectModel projectModel;
    private CalculatedSegmentDefinition calculatedSegmentDefinition;

    public SegmentCalculationEngine(IProjectModel projectModel, CalculatedSegmentDefinition calculatedSegmentDefinition)
    {
      this.projectModel = projectModel;
      this.calculatedSegmentDefinition = calculatedSegmentDefinition;
    }

    /// <summary>
    /// Each source's table may be null when its segment is not found or the object type is neither
    /// Triangle nor Scalar.
    /// </summary>
    public virtual IDataTable GetTable(CatalogItemReference tableRef)
    {
      var sources = calculatedSegmentDefinition.GetTableSources(tableRef);
      if (sources != null)
      {
        return new TableCalculationEngine(sources.Select(a => GetTableSource(a, tableRef)));
      }
      return null;
    }

    public IFactorSeriesHolder GetExhibit(CatalogItemReference tableRef)
    {
      var sources = calculatedSegmentDefinition.GetTableSources(tableRef);
      if (sources != null)
      {
        return new ExhibitCalculationEngine(sources.Select(a => GetExhibitSource(a, tableRef)));
      }
      return null;
    }

    private TableCalculationItem<IDataTable> GetTableSource(SourceSegmentReference arg, CatalogItemReference tableRef)
    {
      return new TableCalculationItem<IDataTable>
      {
        Operation = arg.Operation,
        Source = GetDataTable(arg, tableRef),
      };
    }

    private TableCalculationItem<IExhibitModel> GetExhibitSource(SourceSegmentReference arg, CatalogItemReference tableRef)
    {
      return new TableCalculationItem<IExhibitModel>
      {
        Operation = arg.Operation,
        Source = GetExhibitFactors(arg, tableRef),
      };
    }

    /// <summary>
    /// The exhibit is looked up on the source segment by the table reference's RPID. A segment guid
    /// that the project model does not resolve yields null.
    /// </summary>
    private IExhibitModel GetExhibitFactors(SourceSegmentReference arg, CatalogItemReference tableRef)
    {
      var seg = projectModel.GetSegment(arg.SegmentGuid);
      if (seg != null)
      {
        return seg.GetExhibit(tableRef.RPID);
      }
      return null;
    }

    private IDataTable GetDataTable(SourceSegmentReference arg, CatalogItemReference tableRef)
    {
      var seg = projectModel.GetSegment(arg.SegmentGuid);
      if (seg != null)
      {
        // Only Triangle and Scalar object types produce a table. Any other type falls through to
        // the null return.
        switch (tableRef.ObjectType)
        {
          case DataObjectType.Triangle:
            return GetCumulativeInput(seg, tableRef);
          case DataObjectType.Scalar:
            return GetScalar(seg, tableRef);
        }
      }
      return null;
    }

    /// <summary>
    /// An adjustment input becomes a single column built from its factors. Any other input gives
    /// its cumulative table, or the incremental one when cumulative is null. A missing input gives
    /// null.
    /// </summary>
    private IDataTable GetCumulativeInput(ISegmentModel segment, CatalogItemReference tableRef)
    {
      var cum = segment.GetInput(tableRef.RPID);
      if (cum is IAdjustmentModel adj)
      {
        return DataTableHelper.AsColumn(adj.Factors);
      }
      return cum?.Cumulative ?? cum?.Incremental;
    }

    /// <summary>
    /// A segment without the scalar gives no table, so the fold skips it.
    /// </summary>
    private IDataTable GetScalar(ISegmentModel segment, CatalogItemReference tableRef)
    {
      var scalar = segment.GetScalar(tableRef.RPID);
      return scalar == null ? null : new ScalarTableWrapper(scalar);
    }

    /// <summary>
    /// Presents one scalar as a read-only table with one cell.
    /// </summary>
    private class ScalarTableWrapper : IDataTable
    {
      private IScalarModel _scalar;

      public ScalarTableWrapper(IScalarModel scalar)
      {
        _scalar = scalar;
      }

      /// <summary>
      /// Dimensions 0 and 1 each report a count of one. Any other dimension index reports zero.
      /// </summary>
      public int GetCount(int n)
      {
        if (n != 0 && n != 1)
        {
          return 0;
        }
        return 1;
      }

      public CellState GetCellState(int x, int y)
      {
        return CellState.ReadOnly;
      }

      public bool IsReadOnly
      {
        get { return true; }
      }

      /// <summary>
      /// Only cell (0,0) holds the scalar value. Every other position, for example (1,0), returns
      /// NaN.
      /// </summary>
      public double GetValue(int x, int y)
      {
        if (x != 0 || y != 0)
        {
          return double.NaN;
        }
        return _scalar.Value;
      }

      /// <summary>
      /// Writes are ignored, which matches IsReadOnly returning true.
      /// </summary>
      public void SetValue(int x, int y, double val)
      {
      }

      public void CopyFrom(IDataTable src)
      {
      }
    }
  }


  public class SegmentCalculationItem
  {
    public virtual SegmentOperation Operation { get; set; }

    public virtual ISegmentModel Source { get; set; }
  }
}
