/*
 * Combines the factor series of one exhibit taken from several source segments into read-only
 * factor series for a calculated segment. The constructor drops sources without an exhibit and
 * builds two FactorAggregate views over the same list: one reads each source's Selected series and
 * the other its Interpolated series. Reading a column folds that column's factor from every source
 * through the source's own operation, starting from NaN. Writes, references and overrides are
 * either ignored or rejected.
 */
using Prirebex.Model.Interface;
using System.Linq;
using System.Collections.Generic;

namespace Prirebex.Model.SegmentMath
{
  /// <summary>
  /// Factor aggregation across the calculation segment (default selection, live rule selection and interpolated selections)
  /// </summary>
  internal class ExhibitCalculationEngine : IFactorSeriesHolder
  {
    /// <summary>
    /// Both views share one filtered source list, so they cover the same sources in the same order.
    /// </summary>
    private readonly FactorAggregate _selected, _interpolated;

    public ExhibitCalculationEngine(IEnumerable<TableCalculationItem<IExhibitModel>> sources)
    {
      // A null source sequence gives an empty list, so every column reads NaN and the count is
      // zero.
      var srcLst = sources == null ? new List<TableCalculationItem<IExhibitModel>>() : sources.Where(a => a.Source != null).ToList();
      _selected = new FactorAggregate(srcLst, false);
      _interpolated = new FactorAggregate(srcLst, true);
    }

    /// <summary>
    /// DefaultFactors
    /// </summary>
    public IFactorSeries Selected { get { return _selected; } }

    /// <summary>
    /// Live Rule Factors
    /// </summary>
    public IFactorSeries Interpolated { get { return _interpolated; } }

    /// <summary>
    /// Implements IFactorSeries across multiple sources
    /// </summary>
    private class FactorAggregate : IFactorSeries
    {
      private List<TableCalculationItem<IExhibitModel>> _sources;
      private bool _interpolated;

      public double DefaultFactor { get; set; }
      public double Ceiling { get; set; }
      public double Floor { get; set; }

      /// <summary>
      /// Create an IFactorSeries covering different blocks defined by calculation sources.
      /// </summary>
      /// <param name="sources"></param>
      /// <param name="interpolated">True = Live Rule, false = DefaultValue</param>
      public FactorAggregate(List<TableCalculationItem<IExhibitModel>> sources, bool interpolated)
      {
        _sources = sources;
        _interpolated = interpolated;
      }

      /// <summary>
      /// Picks which of the exhibit's two series this view reads; the flag is fixed at
      /// construction.
      /// </summary>
      private IFactorSeries GetFactors(IExhibitModel model)
      {
        if (_interpolated)
        {
          return model.Interpolated;
        }
        return model.Selected;
      }

      public double GetOverride(int column)
      {
        // Uses the same fold as GetValue, so an override read returns the combined factor rather
        // than a separate override value.
        return _sources.Aggregate(double.NaN,
          (current, source) =>
            source.Operation.Apply(current, GetFactors(source.Source).GetValue(column)));
      }

      public double GetValue(int column)
      {
        // Applies the operations in list order, starting from NaN; with no sources the result
        // stays NaN.
        return _sources.Aggregate(double.NaN,
          (current, source) =>
            source.Operation.Apply(current, GetFactors(source.Source).GetValue(column)));
      }

      /// <summary>
      /// There is no combined default, so every column reports NaN.
      /// </summary>
      public DoubleValue GetDefault(int column)
      {
        return (DoubleValue)double.NaN;
      }


      /// <summary>
      /// Writes are silently dropped because the value is always derived from the sources.
      /// </summary>
      public void SetValue(int column, double value)
      {
      }

      public CellState GetCellState(int column)
      {
        return CellState.ReadOnly;
      }

      public void SetReference(int column, ExhibitReference reference)
      {
        throw new System.NotSupportedException();
      }

      public ExhibitReference GetReference(int column)
      {
        return null;
      }

      public ExhibitReference ValidateReference(ExhibitReference reference)
      {
        return null;
      }

      public void ClearReference(int column)
      {
      }

      public void ClearReferences()
      {
      }

      public void ResetOverrides(bool clearFactors)
      {

      }

      /// <summary>
      /// Max count of the factor series
      /// </summary>
      /// <returns></returns>
      public int GetCount()
      {
        // Max throws on an empty sequence, so this guard returns zero instead.
        if (_sources.Count == 0)
        {
          return 0;
        }
        // The count is the longest source series, for example 10 when sources have 8 and 10
        // columns.
        return _sources.Max(s => GetFactors(s.Source).GetCount());
      }
    }
  }
}
