/*
 * Runs automated edits over the tables of one segment. These edits clear exhibit and ultimate
 * overrides, apply default factor selections to exhibits, and fill blank inputs or scalars. Each
 * edit locks its table with TableUpdateLock for the duration of the change and then awaits
 * Task.Yield, so the caller regains control between tables. Applying selections can also create a
 * tail factor analysis first. It then maps tail factor and statistics references to the blocks and
 * indexes the exhibit uses before setting a reference on every column.
 */
using Prirebex.Model.Interface;
using Prirebex.Model.SegmentMath;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Prirebex.Model
{
  public static class SelectionAutomationProcessor
  {
    public static async Task ClearExhibitFactors(this ISegmentModel seg, IEnumerable<CatalogItemReference> exhibits, bool selected = true, bool interpolated = true)
    {
      foreach (var exRef in exhibits)
      {
        var ex = seg.GetExhibit(exRef.RPID);
        if (ex != null)
        {
          // The lock is released before the yield, so other code never sees a table mid-update
          // while this loop is suspended.
          using (TableUpdateLock.Lock(ex))
          {
            if (selected)
            {
              ex.Selected?.ResetOverrides(true);
            }
            if (interpolated)
            {
              ex.Interpolated?.ResetOverrides(true);
            }
          }
          await Task.Yield();
        }
      }
    }

    public static async Task ClearUltimates(this ISegmentModel seg, IEnumerable<CatalogItemReference> ultimates)
    {
      foreach (var ultRef in ultimates)
      {
        var ult = seg.GetReport(ultRef.RPID);
        // Report references the segment cannot resolve are skipped without yielding.
        if (ult != null)
        {
          using (TableUpdateLock.Lock(ult))
          {
            ult.ClearManualOverrides();
          }
          await Task.Yield();
        }
      }
    }

    public static async Task ApplyExhibitSelections(this ISegmentModel seg, IEnumerable<Tuple<int, ExhibitDefaultSelections>> rules)
    {
      foreach (var lrData in rules)
      {
        var ex = seg.GetExhibit(lrData.Item1);
        // One lock covers the tail factor setup and both series updates for this exhibit.
        using (TableUpdateLock.Lock(ex))
        {
          // A tail factor analysis is created only when the primary selection is not a tail
          // factor, its backup is a tail factor, and the exhibit has none yet; statistic factor
          // blocks are fitted from the Statistics block.
          if (lrData.Item2.Selected?.Block != ExhibitBlockType.TailFactor)
          {
            if (lrData.Item2.Selected?.Backup?.Block == ExhibitBlockType.TailFactor && ex.GetTailFactorAnalysis() == null)
            {
              var source = new ExhibitReference((lrData.Item2.Selected.Block == ExhibitBlockType.StatisticFactors || lrData.Item2.Selected.Block == ExhibitBlockType.StatisticsInterpolated) ? ExhibitBlockType.Statistics : lrData.Item2.Selected.Block, lrData.Item2.Selected.Index);
              ex.SetTailFactorAnalysis(CreateTailFactorAnalysis(ex, source), source);
            }
          }
          var factors = ex.Selected;
          factors.DefaultFactor = lrData.Item2.Value;
          factors.Floor = lrData.Item2.Floor;
          factors.Ceiling = lrData.Item2.Ceiling;
          // ClearManual is a flag set, so each series is cleared only when its own bit is set.
          UpdateFactors(ex, factors, lrData.Item2.Selected, (lrData.Item2.ClearManual & FactorType.Selected) != 0);
          UpdateFactors(ex, ex.Interpolated, lrData.Item2.Interpolated, (lrData.Item2.ClearManual & FactorType.Interpolated) != 0);
        }
        await Task.Yield();
      }
    }

    private static bool IsNegativeFit(double[] points)
    {
      var numNeg = 0;
      List<double> dLst = new List<double>(points.Length);
      for (var i = 0; i < points.Length; i++)
      {
        var p = points[i];
        if (!double.IsNaN(p))
        {
          dLst.Add(p);
          if (p < 1) numNeg++;
        }
      }
      // True when more than 70% of non-NaN points are below 1: with 10 points, 8 below 1 gives
      // true (8 > 7) and 7 gives false; no points gives false.
      return numNeg>(dLst.Count*0.7);
    }

    /// <summary>
    /// This is an iterator, so the points are read and the fit flag is computed only when the
    /// result is enumerated.
    /// </summary>
    private static IEnumerable<TFACurveData> CreateTailFactorAnalysis(IExhibitModel exhibit, ExhibitReference tfaSource)
    {
      var points = exhibit.GetPointsForTfa(tfaSource);
      var fitNegative = IsNegativeFit(points);
      // Yields one curve per type value 0, 1 and 2, all with the same points; ages are in years,
      // for example end month 12 gives 1.0.
      for (int i = 0; i < 3; i++)
      {
        yield return new TFACurveData
        {
          CurveType = (TFACurveType)i,
          NumPoints = points.Length,
          InitialAge = exhibit.DevelopmentAxis.GetEndMonth(0)/12.0,
          AgeInc = exhibit.DevelopmentAxis.PeriodLength/12.0,
          ActualPoints = points,
          Enabled = true,
          FitNegative = fitNegative,
        };
      }
    }

    private static void UpdateFactors(IExhibitModel exhibit, IFactorSeries factors, ExhibitReference selected, bool clear)
    {
      if (clear)
      {
        factors.ResetOverrides(true);
      }
      if (selected == null)
      {
        return;
      }
      // Special handling of tail factor defaults
      var backup = AdjustTailFactorReference(selected.Backup);
      // When a backup exists, the primary is rebuilt from block and index alone, so it no longer
      // carries the backup; tail factor references are then pointed at the curve block.
      var primary = AdjustTailFactorReference(backup == null ? selected : new ExhibitReference(selected.Block, selected.Index));
      // Handling for seasoned averages in Factors block
      primary = AdjustStatisticsReference(exhibit, primary);
      backup = AdjustStatisticsReference(exhibit, backup);
      // Every column first gets the primary; where the exhibit holds NaN for the primary at that
      // column, the backup replaces it.
      for (int i = 0; i < factors.GetCount(); i++)
      {
        factors.SetReference(i, primary);
        if (backup != null && double.IsNaN((double)exhibit.GetValue(primary.Block, primary.Index, i)))
        {
          factors.SetReference(i, backup);
        }
      }
    }

    private static ExhibitReference AdjustTailFactorReference(ExhibitReference exRef)
    {
      if (exRef?.Block == ExhibitBlockType.TailFactor)
      {
        return new ExhibitReference(ExhibitBlockType.TailFactorCurve, exRef.Index);
      }
      return exRef;
    }

    private static ExhibitReference AdjustStatisticsReference(IExhibitModel exhibit, ExhibitReference exRef)
    {
      if (exhibit != null)
      {
        if (exRef?.Block == ExhibitBlockType.StatisticFactors)
        {
          // For each SeasonalAverage statistic before the target index, the index moves by the
          // exhibit's seasonal adjustment: index 3 with two such earlier rows and adjustment 2
          // becomes 7.
          int adj = 0;
          var exTypes = exhibit.GetExhibitTypesStatistics();
          if (exTypes != null)
          {
            for (int i = 0; i < exRef.Index; i++)
            {
              if (exTypes[i].StatType == StatTypeEnum.SeasonalAverage)
              {
                adj += exhibit.GetSeasonalAverageAdjustmentForDefaults();
              }
            }
          }
          return new ExhibitReference(exRef.Block, exRef.Index + adj);
        }
      }
      return exRef;
    }

    public static async Task FillBlanks(this ISegmentModel seg, IEnumerable<KeyValuePair<int, FillBlankItem>> rules)
    {
      foreach (var ib in rules)
      {
        // Locked keys are skipped, but the loop still yields for them.
        if (!seg.IsLocked(ib.Key))
        {
          // An input table takes precedence; the scalar is tried only when the key has no input.
          if (!FillBlanks(seg.GetInput(ib.Key), ib.Value))
          {
            FillBlanks(seg.GetScalar(ib.Key), ib.Value);
          }
        }
        await Task.Yield();
      }
    }

    private static bool FillBlanks(IInputModel table, FillBlankItem value)
    {
      if(table == null)
      {
        return false;
      }
      table.FillBlanks(value.Value, value.AllCells);
      return true;
    }

    private static bool FillBlanks(IScalarModel table, FillBlankItem value)
    {
      if (table == null)
      {
        return false;
      }
      using (TableUpdateLock.Lock(table))
      {
        // Without AllCells, only a blank (NaN) scalar is set; with it, the value is overwritten.
        if (double.IsNaN(table.Value) || value.AllCells)
        {
          table.SetValue(value.Value);
        }
      }
      return true;
    }
  }
}
