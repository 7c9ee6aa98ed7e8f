/*
 * Holds the results of a Hayne MLE fit for one triangle segment and shapes them for display and
 * Excel export: the cumulative, incremental and fitted matrices, plus the parameter mean and
 * standard deviation vectors. The parameter vectors are cut into up to three side-by-side blocks.
 * The label arrays for those blocks (ThetaLabels1/2/3) and the row captions depend on TableType
 * (BQ, CC, CL or HC). Labels and sliced vectors are built lazily and cached, and setting DataPart3
 * or DataPart4 clears the sliced caches so they are rebuilt from the new vectors. Each
 * MeanDataPart getter fills its std dev twin as well, which is why the StdDevDataPart getters read
 * the mean getter first.
 */
using Prirebex.Model;
using Solrotec.Data.Net;
using SyvaLio;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Solrotec.LossReserving.UI.ViewModel
{
  /// <summary>
  /// Derives from Triangle, which supplies the members used here but not declared here: TableType,
  /// TableTypeEx, CurrentObjectType, the row and column headers, the sub-model and analysis names,
  /// and the single-type RenderToExcel overload.
  /// </summary>
  public class FitViewModel : Triangle
  {
    /// <summary>
    /// Backing field for DataPart3, kept explicit so that its setter can drop the sliced caches.
    /// </summary>
    private double[] _dataPart3;
    /// <summary>
    /// Backing field for DataPart4, with the same cache reset in its setter.
    /// </summary>
    private double[] _dataPart4;
    /// <summary>
    /// Lazily built label caches. Each stays null until its getter finds a handled TableType and
    /// the headers it needs. Nothing in this class sets a built label array back to null.
    /// </summary>
    private string[] _thetaLabels;
    /// <summary>
    /// Row captions for the mean/std dev grid, cached the same way.
    /// </summary>
    private string[] _rowHeaderPartMeanStdDev;
    private string[] _thetaLabels1;
    private string[] _thetaLabels2;
    private string[] _thetaLabels3;
    /// <summary>
    /// Sliced parameter caches. The MeanDataPart getters fill them in mean/std dev pairs, and the
    /// DataPart3 and DataPart4 setters clear them all together.
    /// </summary>
    private double[] _meanDataPart1;
    private double[] _stdDevDataPart1;
    private double[] _meanDataPart2;
    private double[] _stdDevDataPart2;
    private double[] _meanDataPart3;
    private double[] _stdDevDataPart3;

    /// <summary>
    /// Leaves every array field of this class null until data is assigned.
    /// </summary>
    public FitViewModel()
    {
    }

    /// <summary>
    /// Passes the segment and the callback straight to the Triangle constructor; this class adds no
    /// setup of its own.
    /// </summary>
    public FitViewModel(Segment segment, Action<Table> action)
      : base(segment, action)
    {
    }

    /// <summary>
    /// Cumulative data
    /// </summary>
    public double[,] DataPart1 { get; set; }

    /// <summary>
    /// Incremental data
    /// </summary>
    public double[,] DataPart2 { get; set; }

    /// <summary>
    /// Theta mean
    /// </summary>
    public double[] DataPart3
    {
      get { return _dataPart3; }
      set
      {
        // All six sliced arrays are dropped, not only the mean ones. Each MeanDataPart getter
        // rebuilds its mean and std dev slice as a pair, reading ranges from both vectors.
        _dataPart3 = value;
        _meanDataPart1 = null;
        _stdDevDataPart1 = null;
        _meanDataPart2 = null;
        _stdDevDataPart2 = null;
        _meanDataPart3 = null;
        _stdDevDataPart3 = null;
      }
    }

    /// <summary>
    /// Theta std dev
    /// </summary>
    public double[] DataPart4
    {
      get { return _dataPart4; }
      set
      {
        // Cleared here too, because every slice pairs a DataPart3 range with a DataPart4 range.
        _dataPart4 = value;
        _meanDataPart1 = null;
        _stdDevDataPart1 = null;
        _meanDataPart2 = null;
        _stdDevDataPart2 = null;
        _meanDataPart3 = null;
        _stdDevDataPart3 = null;
      }
    }

    /// <summary>
    /// Fitted data
    /// </summary>
    public double[,] DataPart5 { get; set; }

    /// <summary>
    /// Labels for Theta values
    /// </summary>
    public string[] ThetaLabels
    {
      get
      {
        // Built once per instance. An unhandled TableType or missing headers leave it null, so the
        // switch runs again on the next read.
        if (_thetaLabels == null)
        {
          switch (TableType)
          {
            // BQ: one label per column header, then the accident period trend, then the four
            // shared trailing labels. With 10 column headers this gives 10 + 1 + 4 = 15 labels.
            case TableExtension.eMethodTableTypes.HayneMLE_BQ:
              if (ColumnHeaderPart == null)
              {
                _thetaLabels = null;
                break;
              }
              _thetaLabels = ColumnHeaderPart
                .Concat(new[] { "Acc. Period Trend" })
                .Concat(new[] { "Kappa", "Power", "Model AIC", "Model BIC" }).
                ToArray();
              break;
            // CC: a level label, the row headers after the first, the column headers after the
            // first, then the four trailing labels. With 10 row and 10 column headers this gives 1
            // + 9 + 9 + 4 = 23 labels.
            case TableExtension.eMethodTableTypes.HayneMLE_CC:
              if (RowHeaderPart == null || ColumnHeaderPart == null)
              {
                _thetaLabels = null;
                break;
              }
              _thetaLabels = new[] { "Level" }
                .Concat(RowHeaderPart.Skip(1))
                .Concat(ColumnHeaderPart.Skip(1))
                .Concat(new[] { "Kappa", "Power", "Model AIC", "Model BIC" }).
                ToArray();
              break;
            // CL: every column header but the last, then the four trailing labels, so 10 headers
            // give 9 + 4 = 13.
            case TableExtension.eMethodTableTypes.HayneMLE_CL:
              if (ColumnHeaderPart == null)
              {
                _thetaLabels = null;
                break;
              }
              _thetaLabels = ColumnHeaderPart.Take(ColumnHeaderPart.Length - 1)
                .Concat(new[] { "Kappa", "Power", "Model AIC", "Model BIC" }).
                ToArray();
              break;
            // HC: a fixed list that needs no headers and always has nine labels.
            case TableExtension.eMethodTableTypes.HayneMLE_HC:
              _thetaLabels = new[] { "Level", "d", "d²", "ln(d)", "Acc. Period Trend" }
                .Concat(new[] { "Kappa", "Power", "Model AIC", "Model BIC" }).
                ToArray();
              break;
          }
        }
        return _thetaLabels;
      }
    }

    /// <summary>
    /// Labels for Theta Mean Std Dev values
    /// </summary>
    public string[] RowHeaderPartMeanStdDev
    {
      get
      {
        // Captions for the rows of the mean/std dev grid: one Mean and Std Dev pair per non-empty
        // block, with a blank spacer row between pairs. BQ and CL fill blocks 1 and 3, CC fills
        // all three, and HC fills only block 1, matching which MeanDataPart getters return data.
        if (_rowHeaderPartMeanStdDev == null)
        {
          switch (TableType)
          {
            case TableExtension.eMethodTableTypes.HayneMLE_BQ:
            case TableExtension.eMethodTableTypes.HayneMLE_CL:
              _rowHeaderPartMeanStdDev = new[] { "Mean", "Std Dev", "", "Mean", "Std Dev" };
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_CC:
              _rowHeaderPartMeanStdDev = new[] { "Mean", "Std Dev", "", "Mean", "Std Dev", "", "Mean", "Std Dev" };
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_HC:
              _rowHeaderPartMeanStdDev = new[] { "Mean", "Std Dev" };
              break;
          }
        }
        return _rowHeaderPartMeanStdDev;
      }
    }


    /// <summary>
    /// First part of Theta labels
    /// </summary>
    public string[] ThetaLabels1
    {
      get
      {
        // Part 1 holds the column-driven labels, and its length sets the width that part 3 is
        // padded to.
        if (_thetaLabels1 == null)
        {
          switch (TableType)
          {
            // BQ reuses the ColumnHeaderPart array itself, so this is null whenever the headers
            // are null.
            case TableExtension.eMethodTableTypes.HayneMLE_BQ:
              _thetaLabels1 = ColumnHeaderPart;
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_CC:
              if (ColumnHeaderPart == null)
              {
                _thetaLabels1 = null;
                break;
              }
              // CC replaces the first column header with a blank, and MeanDataPart1 puts NaN in
              // the same slot, so the block keeps the full column width.
              _thetaLabels1 = new[] { "" }
                .Concat(ColumnHeaderPart.Skip(1))
                .ToArray();
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_CL:
              if (ColumnHeaderPart == null)
              {
                _thetaLabels1 = null;
                break;
              }
              // CL takes all column headers but the last, the same column block used in
              // ThetaLabels.
              _thetaLabels1 = ColumnHeaderPart.Take(ColumnHeaderPart.Length - 1).ToArray();
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_HC:
              // HC puts the whole fixed label list into part 1, leaving parts 2 and 3 empty.
              _thetaLabels1 = new[] { "Level", "d", "d²", "ln(d)", "Acc. Period Trend" }
                .Concat(new[] { "Kappa", "Power", "Model AIC", "Model BIC" }).
                ToArray();
              break;
          }
        }
        return _thetaLabels1;
      }
    }

    /// <summary>
    /// Second part of Theta labels
    /// </summary>
    public string[] ThetaLabels2
    {
      get
      {
        if (_thetaLabels2 == null)
        {
          switch (TableType)
          {
            case TableExtension.eMethodTableTypes.HayneMLE_BQ:
            case TableExtension.eMethodTableTypes.HayneMLE_CL:
            case TableExtension.eMethodTableTypes.HayneMLE_HC:
              // Only CC has a second block; the other types get an empty array rather than null.
              _thetaLabels2 = new string[] { };
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_CC:
              if (RowHeaderPart == null)
              {
                _thetaLabels2 = null;
                break;
              }
              // CC: the level label followed by the row headers after the first, one per value in
              // MeanDataPart2. With 10 row headers this gives 10 labels.
              _thetaLabels2 = new[] { "Level" }
                .Concat(RowHeaderPart.Skip(1))
                .ToArray();
              break;
          }
        }
        return _thetaLabels2;
      }
    }

    /// <summary>
    /// Third part of Theta labels
    /// </summary>
    public string[] ThetaLabels3
    {
      get
      {
        if (_thetaLabels3 == null)
        {
          switch (TableType)
          {
            // Padded with blanks to the width of ThetaLabels1. This reads ThetaLabels1 first and
            // needs it non-null with at least five entries, because Enumerable.Repeat throws on a
            // negative count. With 10 column headers: 5 labels + 5 blanks = 10.
            case TableExtension.eMethodTableTypes.HayneMLE_BQ:
              _thetaLabels3 = new[] { "Acc. Period Trend", "Kappa", "Power", "Model AIC", "Model BIC" }
               .Concat(Enumerable.Repeat("", ThetaLabels1.Length - 5)).ToArray();
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_CL:
            // CL and CC have no trend label, so only four labels are padded. CL with 10 column
            // headers has 9 part-1 labels, giving 4 + 5 blanks = 9.
            case TableExtension.eMethodTableTypes.HayneMLE_CC:
              _thetaLabels3 = new[] { "Kappa", "Power", "Model AIC", "Model BIC" }
                .Concat(Enumerable.Repeat("", ThetaLabels1.Length - 4)).ToArray();
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_HC:
              // HC has no third block.
              _thetaLabels3 = new string[0];
              break;
          }
        }

        return _thetaLabels3;
      }
    }

    public double[] MeanDataPart1
    {
      get
      {
        // Rebuilt when either half of the pair is missing; both halves are set in the same pass.
        if (_meanDataPart1 == null || _stdDevDataPart1 == null)
        {
          switch (TableType)
          {
            case TableExtension.eMethodTableTypes.HayneMLE_BQ:
            case TableExtension.eMethodTableTypes.HayneMLE_CL:
              if (DataPart3 == null || DataPart4 == null)
              {
                _meanDataPart1 = null;
                _stdDevDataPart1 = null;
                break;
              }
              // BQ and CL take the first ThetaLabels1.Length values of each vector, one per column
              // label. ThetaLabels1 must be non-null here, so the column headers have to be set
              // before this is read with data present.
              _meanDataPart1 = DataPart3.Take(ThetaLabels1.Length).ToArray();
              _stdDevDataPart1 = DataPart4.Take(ThetaLabels1.Length).ToArray();
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_CC:
              if (DataPart3 == null || DataPart4 == null)
              {
                _meanDataPart1 = null;
                _stdDevDataPart1 = null;
                break;
              }
              // CC vectors begin with the level-and-row block (ThetaLabels2.Length values). That
              // block is skipped and the column values are taken behind a leading NaN that lines
              // up with the blank first label. With 10 row and 10 column labels: skip 10, take 9,
              // for 10 cells in total.
              _meanDataPart1 = new[] { double.NaN }
                .Concat(DataPart3.Skip(ThetaLabels2.Length).Take(ThetaLabels1.Length - 1))
                .ToArray();
              _stdDevDataPart1 = new[] { double.NaN }
                .Concat(DataPart4.Skip(ThetaLabels2.Length).Take(ThetaLabels1.Length - 1))
                .ToArray();
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_HC:
              // HC uses the DataPart3 array itself as the mean, not a copy. The std dev vector
              // gets two trailing NaN cells, so a 7-entry DataPart4 becomes 9 cells, the size of
              // the HC label list. If DataPart4 is null, the std dev half stays null and this
              // branch runs again on every read.
              _meanDataPart1 = DataPart3;
              if (DataPart4 != null)
              {
                _stdDevDataPart1 = DataPart4.Concat(Enumerable.Repeat(double.NaN, 2)).ToArray();
              }
              break;
          }
        }
        return _meanDataPart1;
      }
    }

    public double[] StdDevDataPart1
    {
      get
      {
          // Assure that MeanDataPart1 is called first
        var x = MeanDataPart1;
        // The mean value read above is discarded. This returns null whenever MeanDataPart1 could
        // not build the pair, for example when DataPart3 or DataPart4 is null or TableType is not
        // one of the four handled types.
        return _stdDevDataPart1;
      }
    }

    public double[] MeanDataPart2
    {
      get
      {
        if (_meanDataPart2 == null || _stdDevDataPart2 == null)
        {
          switch (TableType)
          {
            case TableExtension.eMethodTableTypes.HayneMLE_BQ:
            case TableExtension.eMethodTableTypes.HayneMLE_CL:
            case TableExtension.eMethodTableTypes.HayneMLE_HC:
              // BQ, CL and HC have no second block, so empty arrays are cached even when no data
              // is set.
              _meanDataPart2 = new double[0];
              _stdDevDataPart2 = new double[0];
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_CC:
              if (DataPart3 == null || DataPart4 == null)
              {
                _meanDataPart2 = null;
                _stdDevDataPart2 = null;
                break;
              }
              // CC takes the leading ThetaLabels2.Length values of each vector, the block labelled
              // by ThetaLabels2. With 10 row labels these are entries 0 to 9.
              _meanDataPart2 = DataPart3.Take(ThetaLabels2.Length).ToArray();
              _stdDevDataPart2 = DataPart4.Take(ThetaLabels2.Length).ToArray();
              break;
          }
        }
        return _meanDataPart2;
      }
    }

    public double[] StdDevDataPart2
    {
      get
      {
          // Assure that MeanDataPart2 is called first
        var x = MeanDataPart2;
        // Null in exactly the cases where MeanDataPart2 leaves its pair unset.
        return _stdDevDataPart2;
      }
    }

    public double[] MeanDataPart3
    {
      get
      {
        if (_meanDataPart3 == null || _stdDevDataPart3 == null)
        {
          switch (TableType)
          {
            case TableExtension.eMethodTableTypes.HayneMLE_BQ:
              if (DataPart3 == null || DataPart4 == null)
              {
                _meanDataPart3 = null;
                _stdDevDataPart3 = null;
                break;
              }
              // BQ: everything after the column block, padded with NaN to the width of
              // ThetaLabels1 so it lines up under ThetaLabels3. With 10 column labels and a
              // 15-entry DataPart3: 5 values + 5 NaN = 10. As in ThetaLabels3, fewer than five
              // column labels make the Repeat count negative.
              _meanDataPart3 = DataPart3
                .Skip(ThetaLabels1.Length)
                .Concat(Enumerable.Repeat(double.NaN, ThetaLabels1.Length - 5)).
                ToArray();
              // Only 3 std devs follow the column block here, so 3 is subtracted instead of 5 to
              // reach the same length. Both vectors are checked for null above.
              _stdDevDataPart3 = DataPart4
                .Skip(ThetaLabels1.Length)
                .Concat(Enumerable.Repeat(double.NaN, ThetaLabels1.Length - 3)).
                ToArray();
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_CL:
              if (DataPart3 == null || DataPart4 == null)
              {
                _meanDataPart3 = null;
                _stdDevDataPart3 = null;
                break;
              }
              // CL: the values after the column block, padded to the part-1 width. With 9 labels
              // and a 13-entry DataPart3: 4 values + 5 NaN = 9.
              _meanDataPart3 = DataPart3
                .Skip(ThetaLabels1.Length)
                .Concat(Enumerable.Repeat(double.NaN, ThetaLabels1.Length - 4)).
                ToArray();
              // The std dev pad is ThetaLabels1.Length - 2, so the result reaches the part-1 width
              // only when exactly two std devs follow the column block: 2 + 7 = 9 for 9 labels.
              _stdDevDataPart3 = DataPart4
                .Skip(ThetaLabels1.Length)
                .Concat(Enumerable.Repeat(double.NaN, ThetaLabels1.Length - 2)).
                ToArray();
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_CC:
              if (DataPart3 == null || DataPart4 == null)
              {
                _meanDataPart3 = null;
                _stdDevDataPart3 = null;
                break;
              }
              // CC skips the level-and-row block and the column values. The column count is
              // ThetaLabels1.Length - 1, since the first part-1 slot holds NaN instead of data.
              // With 10 row and 10 column labels: skip 10 + 10 - 1 = 19, leaving 4 of 23 means,
              // then 10 - 4 = 6 NaN.
              _meanDataPart3 = DataPart3
                .Skip(ThetaLabels2.Length + ThetaLabels1.Length - 1)
                .Concat(Enumerable.Repeat(double.NaN, ThetaLabels2.Length - 4)).
                ToArray();
              // The pad here is ThetaLabels2.Length - 2, so in the same example two trailing std
              // devs give 2 + 8 = 10 cells.
              _stdDevDataPart3 = DataPart4
                .Skip(ThetaLabels2.Length + ThetaLabels1.Length - 1)
                .Concat(Enumerable.Repeat(double.NaN, ThetaLabels2.Length - 2)).
                ToArray();
              break;
            case TableExtension.eMethodTableTypes.HayneMLE_HC:
              // HC has no third block, so empty arrays are cached.
              _meanDataPart3 = new double[0];
              _stdDevDataPart3 = new double[0];
              break;
          }
        }
        return _meanDataPart3;
      }
    }

    public double[] StdDevDataPart3
    {
      get
      {
          // Assure that MeanDataPart3 is called first
        var x = MeanDataPart3;
        // Null in the same cases where MeanDataPart3 leaves its pair unset.
        return _stdDevDataPart3;
      }
    }

    public string Name
    {
      get
      {
        // Any TableTypeEx value other than Severity is shown as Frequency.
        return (TableTypeEx == TableExtension.eMethodTableTypesEx.Severity) ? "Severity" : "Frequency";
      }
    }

    public string NamePlural
    {
      get
      {
        // Uses the same Severity test as Name, so the singular and plural forms always agree.
        return (TableTypeEx == TableExtension.eMethodTableTypesEx.Severity) ? "Severities" : "Frequencies";
      }
    }

    public string TableHeader1
    {
      get { return BuildTitle("Cumulative Claim " + Name); }
    }

    public string TableHeader2
    {
      get { return BuildTitle("Incremental Claim " + Name); }
    }

    public string TableHeader3
    {
      get { return BuildTitle("Parameters"); }
    }

    public string TableHeader5
    {
      get { return BuildTitle("Fitted Incremental " + NamePlural); }
    }

    public string TableHeader4_1
    {
      get
      {
        return BuildTitle("Parameter Standard Deviations");
      }
    }

    public string TableHeader4_2
    {
      get
      {
        return BuildTitle("Parameter Means");
      }
    }

    private string BuildTitle(string reportType)
    {
      // The format indexes put reportType first. For example, reportType "Parameters" gives "Hayne
      // MLE Parameters – " followed by the sub-model name, a comma, and the analysis text.
      return string.Format("Hayne MLE {2} – {0}, {1}", GetSubModelName(false),
                           GetAnalysis(false), reportType);
    }

    protected override eDataObjectType _ExportID
    {
      get
      {
        // Starts at Not_Set, which is kept when TableType and TableTypeEx are not one of the eight
        // pairs below.
        eDataObjectType exportID = eDataObjectType.Not_Set;
        if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && (TableTypeEx == TableExtension.eMethodTableTypesEx.Severity))
        {
          exportID = eDataObjectType.Hayne_BQ_Severity_Fit;

        }
        else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_BQ && (TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency))
        {
          exportID = eDataObjectType.Hayne_BQ_Frequency_Fit;
        }
        else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && (TableTypeEx == TableExtension.eMethodTableTypesEx.Severity))
        {
          exportID = eDataObjectType.Hayne_CC_Severity_Fit;
        }
        else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CC && (TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency))
        {
          exportID = eDataObjectType.Hayne_CC_Frequency_Fit;
        }
        else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && (TableTypeEx == TableExtension.eMethodTableTypesEx.Severity))
        {
          exportID = eDataObjectType.Hayne_CL_Severity_Fit;
        }
        else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_CL && (TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency))
        {
          exportID = eDataObjectType.Hayne_CL_Frequency_Fit;
        }
        else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && (TableTypeEx == TableExtension.eMethodTableTypesEx.Severity))
        {
          exportID = eDataObjectType.Hayne_HC_Severity_Fit;
        }
        else if (TableType == TableExtension.eMethodTableTypes.HayneMLE_HC && (TableTypeEx == TableExtension.eMethodTableTypesEx.Frequency))
        {
          exportID = eDataObjectType.Hayne_HC_Frequency_Fit;
        }

        return exportID;
      }
    }

    /// <summary>
    /// Export this model to excel.
    /// </summary>
    /// <returns>Boolean value indicating success</returns>
    public override bool RenderToExcel()
    {
      // Each fit is exported in five parts through the inherited single-type overload, always in
      // the order cumulative, incremental, theta, std dev, predicted incrementals.
      switch (_ExportID)
      {
        case eDataObjectType.Hayne_BQ_Severity_Fit:
          RenderToExcel(eDataObjectType.Hayne_BQ_Severity_Fit_Cumulative);
          RenderToExcel(eDataObjectType.Hayne_BQ_Severity_Fit_Incremental);
          RenderToExcel(eDataObjectType.Hayne_BQ_Severity_Fit_Theta);
          RenderToExcel(eDataObjectType.Hayne_BQ_Severity_Fit_Std);
          RenderToExcel(eDataObjectType.Hayne_BQ_Severity_Fit_Predicted_Incrementals);
        break;

        case eDataObjectType.Hayne_BQ_Frequency_Fit:
          RenderToExcel(eDataObjectType.Hayne_BQ_Frequency_Fit_Cumulative);
          RenderToExcel(eDataObjectType.Hayne_BQ_Frequency_Fit_Incremental);
          RenderToExcel(eDataObjectType.Hayne_BQ_Frequency_Fit_Theta);
          RenderToExcel(eDataObjectType.Hayne_BQ_Frequency_Fit_Std);
          RenderToExcel(eDataObjectType.Hayne_BQ_Frequency_Fit_Predicted_Incrementals);
          break;

        case eDataObjectType.Hayne_CC_Severity_Fit:
          RenderToExcel(eDataObjectType.Hayne_CC_Severity_Fit_Cumulative);
          RenderToExcel(eDataObjectType.Hayne_CC_Severity_Fit_Incremental);
          RenderToExcel(eDataObjectType.Hayne_CC_Severity_Fit_Theta);
          RenderToExcel(eDataObjectType.Hayne_CC_Severity_Fit_Std);
          RenderToExcel(eDataObjectType.Hayne_CC_Severity_Fit_Predicted_Incrementals);
          break;

        case eDataObjectType.Hayne_CC_Frequency_Fit:
          RenderToExcel(eDataObjectType.Hayne_CC_Frequency_Fit_Cumulative);
          RenderToExcel(eDataObjectType.Hayne_CC_Frequency_Fit_Incremental);
          RenderToExcel(eDataObjectType.Hayne_CC_Frequency_Fit_Theta);
          RenderToExcel(eDataObjectType.Hayne_CC_Frequency_Fit_Std);
          RenderToExcel(eDataObjectType.Hayne_CC_Frequency_Fit_Predicted_Incrementals);
          break;

        case eDataObjectType.Hayne_CL_Severity_Fit:
          RenderToExcel(eDataObjectType.Hayne_CL_Severity_Fit_Cumulative);
          RenderToExcel(eDataObjectType.Hayne_CL_Severity_Fit_Incremental);
          RenderToExcel(eDataObjectType.Hayne_CL_Severity_Fit_Theta);
          RenderToExcel(eDataObjectType.Hayne_CL_Severity_Fit_Std);
          RenderToExcel(eDataObjectType.Hayne_CL_Severity_Fit_Predicted_Incrementals);
          break;

        case eDataObjectType.Hayne_CL_Frequency_Fit:
          RenderToExcel(eDataObjectType.Hayne_CL_Frequency_Fit_Cumulative);
          RenderToExcel(eDataObjectType.Hayne_CL_Frequency_Fit_Incremental);
          RenderToExcel(eDataObjectType.Hayne_CL_Frequency_Fit_Theta);
          RenderToExcel(eDataObjectType.Hayne_CL_Frequency_Fit_Std);
          RenderToExcel(eDataObjectType.Hayne_CL_Frequency_Fit_Predicted_Incrementals);
          break;

        case eDataObjectType.Hayne_HC_Severity_Fit:
          RenderToExcel(eDataObjectType.Hayne_HC_Severity_Fit_Cumulative);
          RenderToExcel(eDataObjectType.Hayne_HC_Severity_Fit_Incremental);
          RenderToExcel(eDataObjectType.Hayne_HC_Severity_Fit_Theta);
          RenderToExcel(eDataObjectType.Hayne_HC_Severity_Fit_Std);
          RenderToExcel(eDataObjectType.Hayne_HC_Severity_Fit_Predicted_Incrementals);
          break;

        case eDataObjectType.Hayne_HC_Frequency_Fit:
          RenderToExcel(eDataObjectType.Hayne_HC_Frequency_Fit_Cumulative);
          RenderToExcel(eDataObjectType.Hayne_HC_Frequency_Fit_Incremental);
          RenderToExcel(eDataObjectType.Hayne_HC_Frequency_Fit_Theta);
          RenderToExcel(eDataObjectType.Hayne_HC_Frequency_Fit_Std);
          RenderToExcel(eDataObjectType.Hayne_HC_Frequency_Fit_Predicted_Incrementals);
          break;

      }

      // Returns true in every case, including Not_Set where nothing was rendered; nothing returned
      // by the individual calls is read.
      return true;
    }

    /// <summary>
    /// RemoveServiceProvidedData
    /// </summary>
    public override void RemoveServiceProvidedData(bool includeAssumptions)
    {
      // Each array that is present is replaced by one of the same dimensions, requested from
      // NovusTypeConversions with NaN as the default value. The grids keep their shape, and null
      // arrays stay null.
      if (DataPart1 != null)
      {
        DataPart1 = NovusTypeConversions.MatrixSetToDefaultValues(Double.NaN, DataPart1.GetLength(0), DataPart1.GetLength(1));
      }
      if (DataPart2 != null)
      {
        DataPart2 = NovusTypeConversions.MatrixSetToDefaultValues(Double.NaN, DataPart2.GetLength(0), DataPart2.GetLength(1));
      }
      if (DataPart3 != null)
      {
        // Going through the DataPart3 and DataPart4 setters also clears the sliced caches, so the
        // mean and std dev grids are rebuilt from the NaN vectors on the next read.
        DataPart3 = NovusTypeConversions.VectorSetToDefaultValues(Double.NaN, DataPart3.GetLength(0));
      }
      if (DataPart4 != null)
      {
        DataPart4 = NovusTypeConversions.VectorSetToDefaultValues(Double.NaN, DataPart4.GetLength(0));
      }
      if (DataPart5 != null)
      {
        DataPart5 = NovusTypeConversions.MatrixSetToDefaultValues(Double.NaN, DataPart5.GetLength(0), DataPart5.GetLength(1));
      }

      // The base cleanup runs last, after this class's arrays are reset; includeAssumptions is
      // only passed on.
      base.RemoveServiceProvidedData(includeAssumptions);
    }

    public override void Serialize(Serializer serializer, bool isLoading)
    {
      // The same five calls run in the same order whether isLoading is true or false, and each
      // array is handed over as a lambda rather than as a value.
      serializer.Serialize<double>(() => DataPart1, "");
      serializer.Serialize<double>(() => DataPart2, "");
      serializer.Serialize<double>(() => DataPart3, "");
      serializer.Serialize<double>(() => DataPart4, "");
      serializer.Serialize<double>(() => DataPart5, "");
    }

    public override string GetDataFormat()
    {
      // Picks a number format string from CurrentObjectType for the export part being rendered.
      switch (CurrentObjectType)
      {
        //--- Cumulative
        case eDataObjectType.Hayne_BQ_Severity_Fit_Cumulative:
        case eDataObjectType.Hayne_BQ_Frequency_Fit_Cumulative:
        case eDataObjectType.Hayne_CC_Severity_Fit_Cumulative:
        case eDataObjectType.Hayne_CC_Frequency_Fit_Cumulative:
        case eDataObjectType.Hayne_CL_Severity_Fit_Cumulative:
        case eDataObjectType.Hayne_CL_Frequency_Fit_Cumulative:
        case eDataObjectType.Hayne_HC_Severity_Fit_Cumulative:
        case eDataObjectType.Hayne_HC_Frequency_Fit_Cumulative:
        // "N" is the .NET standard numeric format: group separators and the culture's default
        // number of decimal places.
        return "N";

        //--- Incremental
        case eDataObjectType.Hayne_BQ_Severity_Fit_Incremental:
        case eDataObjectType.Hayne_BQ_Frequency_Fit_Incremental:
        case eDataObjectType.Hayne_CC_Severity_Fit_Incremental:
        case eDataObjectType.Hayne_CC_Frequency_Fit_Incremental:
        case eDataObjectType.Hayne_CL_Severity_Fit_Incremental:
        case eDataObjectType.Hayne_CL_Frequency_Fit_Incremental:
        case eDataObjectType.Hayne_HC_Severity_Fit_Incremental:
        case eDataObjectType.Hayne_HC_Frequency_Fit_Incremental:
          // Custom format with at least one integer digit and exactly three decimals: 1234.5
          // becomes 1234.500 and 0.25 becomes 0.250.
          return "#0.000";
        
        //--- Theta
        case eDataObjectType.Hayne_BQ_Severity_Fit_Theta:
        case eDataObjectType.Hayne_BQ_Frequency_Fit_Theta:
        case eDataObjectType.Hayne_CC_Severity_Fit_Theta:
        case eDataObjectType.Hayne_CC_Frequency_Fit_Theta:
        case eDataObjectType.Hayne_CL_Severity_Fit_Theta:
        case eDataObjectType.Hayne_CL_Frequency_Fit_Theta:
        case eDataObjectType.Hayne_HC_Severity_Fit_Theta:
        case eDataObjectType.Hayne_HC_Frequency_Fit_Theta:
          return "N";
       
        //--- Std Dev
        case eDataObjectType.Hayne_BQ_Severity_Fit_Std:
        case eDataObjectType.Hayne_BQ_Frequency_Fit_Std:
        case eDataObjectType.Hayne_CC_Severity_Fit_Std:
        case eDataObjectType.Hayne_CC_Frequency_Fit_Std:
        case eDataObjectType.Hayne_CL_Severity_Fit_Std:
        case eDataObjectType.Hayne_CL_Frequency_Fit_Std:
        case eDataObjectType.Hayne_HC_Severity_Fit_Std:
        case eDataObjectType.Hayne_HC_Frequency_Fit_Std:
          return "N";

        //--- Predicted Incrementals
        case eDataObjectType.Hayne_BQ_Severity_Fit_Predicted_Incrementals:
        case eDataObjectType.Hayne_BQ_Frequency_Fit_Predicted_Incrementals:
        case eDataObjectType.Hayne_CC_Severity_Fit_Predicted_Incrementals:
        case eDataObjectType.Hayne_CC_Frequency_Fit_Predicted_Incrementals:
        case eDataObjectType.Hayne_CL_Severity_Fit_Predicted_Incrementals:
        case eDataObjectType.Hayne_CL_Frequency_Fit_Predicted_Incrementals:
        case eDataObjectType.Hayne_HC_Severity_Fit_Predicted_Incrementals:
        case eDataObjectType.Hayne_HC_Frequency_Fit_Predicted_Incrementals:
          return "N";

        default:
          // Any other object type, including the parent fit IDs, gets an empty format string.
          return string.Empty;
      }
    }
  }
}
