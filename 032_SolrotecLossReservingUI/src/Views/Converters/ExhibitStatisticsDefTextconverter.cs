/*
 * Builds readable descriptions of statistic definitions, either a StatItem or an
 * InterpolationSelection, for bindings or direct calls from other converters. Each label array
 * holds the abbreviated form first and the full form last, and Abbrev picks one by the Abbreviated
 * flag. A StatItem description joins, in order, the use-last span, weight, type, zero and high/low
 * flags, and exclusion counts, dropping null parts. Period words depend on ExposureLength.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Linq;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Windows;
  using System.Windows.Data;
  using Prirebex.Model;
  using Prirebex.Model.Interface;
  using Solrotec.LossReserving.UI.ViewModel;

  using ReservePro.ObjectModel;

  public class ExhibitStatisticsDefTextConverter : IValueConverter
  {
    // list ordering is important and assumed to match +1 the corresponding enum, the first item is the default
    private static String[][]
      weights = new[]
                  {
                    new[] { "Vol Wtd", "Volume Weighted" },
                    new[] { "Time Wtd", "Time Weighted" },
                    new[] { "User Wtd", "User Weighted" },
                  },
      types = new[]
                {
                  new[] { "Avg", "Average" },
                  new[] { "Linear Trend" },
                  new[] { "Exponential Curve" },
                  new[] { "Seasonal Average" }
                };

    private static String[]
      zeros = new[] { "Inc Zeros", "Including Zeros" },
      hilow = new[] { "Exc Hi/Lo", "Excluding High/Low" },
      exFirst = new[] { "Exc First", "Excluding First" },
      exLast = new[] { "Exc Last", "Excluding Last" };

    /// <summary>
    /// period and periodPlural are indexed by GetPeriodIndex, input by the InputTypeEnum value
    /// minus one, and curve by the CurveTypeEnum value itself.
    /// </summary>
    private static String[][]
      period = new[] { new[] { "Interval" }, new[] { "Mo" }, new[] { "Qrtr", "Quarter" }, new[] { "Half Yr", "Half Year" }, new[] { "Yr", "Year" } },
      periodPlural = new[] { new[] { "Intervals" }, new[] { "Mo" }, new[] { "Qrtrs", "Quarters" }, new[] { "Half Yrs", "Half Years" }, new[] { "Yrs", "Years" } },
      input = new[] { new[] { "CDF", "Cumulative" }, new[] { "RTU", "Ratio To Ultimate" } },
      curve = new[] { new[] { "Exponential", "Expntial" }, new[] { "Inv Power", "Inverse Power" }, new[] { "Linear" }, new[] { "Weibull" } };

    /// <summary>
    /// Read only when Project holds no ProjectViewModel in its Data.
    /// </summary>
    private int _exposureLength;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // Only string targets are served; any other target, null included, gets UnsetValue.
      if (targetType != typeof(String))
      {
        return DependencyProperty.UnsetValue;
      }

      var statDef = value as StatItem;
      if (statDef != null)
      {
        return this.GetStatName(statDef);
      }

      var statDefInterpolated = value as InterpolationSelection;
      if (statDefInterpolated != null)
      {
        return this.GetStatName(statDefInterpolated);
      }

      // Other non-null values read as empty text, and null gives UnsetValue.
      return value != null ? string.Empty : DependencyProperty.UnsetValue;
    }

    private String Abbrev(String[] options)
    {
      if (options == null)
      {
        return null;
      }

      // Example: { "Qrtr", "Quarter" } yields "Qrtr" when abbreviated and "Quarter" otherwise;
      // one-element arrays give the same word in both modes.
      return this.Abbreviated ? options.First() : options.Last();
    }

    public Boolean Abbreviated { get; set; }

    public Int32 ExposureLength
    {
      get 
      {
        // A ProjectViewModel in Project.Data supplies the structure's LenExpPeriod and overrides
        // any set value; otherwise the last set value is returned.
        return Project?.Data is ProjectViewModel ? ((ProjectViewModel)Project.Data).Structure.LenExpPeriod : _exposureLength;
      }
      set { _exposureLength = value; }
    }

    /// <summary>
    /// Used to determine exposure format depending on ExposureLength setting. This is both an input (hideous, ugly) and an argument of a function call, hence default value instead
    /// of a periodName variable.
    /// </summary>
    public ObjectDataProvider Project { get; set; }

    public String ExposurePeriod
    {
      get { return this.GetPeriodName(period); }
    }

    public String ExposurePeriodPlural
    {
      get { return this.GetPeriodName(periodPlural); }
    }

    private int GetPeriodIndex()
    {
      // Only 1, 3, 6 and 12 map to named periods, and any other length, 0 included, uses index 0.
      // Example: 3 gives index 2, which reads "Qrtr", or "Quarters" in full plural form.
      switch (this.ExposureLength)
      {
        case 1:
          return 1; // Mo

        case 3:  
          return 2; // Qrtr
        
        case 6:
          return 3; // Half Yr
        
        case 12:
          return 4; // Yr
      }

      return 0; // Int
    }

    private String GetPeriodName(String[][] names)
    {
      return this.Abbrev(names[this.GetPeriodIndex()]);
    }

    public String GetStatName(Solrotec.ReservePro.ObjectModel.InterpolationSelection statDef)
    {
      // Example: a curve value of 1 and an input value of 2 read "Inv Power - RTU" when
      // abbreviated. An out-of-range value leaves that side empty, because SafeLookup and Abbrev
      // pass null through and string concatenation treats null as empty.
      return this.Abbrev(this.GetCurveLabel(statDef.CurveType)) + " - " + this.Abbrev(this.GetInputLabel(statDef.InputType));
    }

    private String[] SafeLookup(String[][] labels, int index)
    {
      return index >= 0 && index < labels.Length ? labels[index] : null;
    }

    private String[] GetInputLabel(InputTypeEnum inputType)
    {
      // The value is offset by one, so 1 selects "CDF", and 0 or values above 2 give null.
      return this.SafeLookup(input, (int)inputType - 1);
    }

    private String[] GetCurveLabel(CurveTypeEnum curveType)
    {
      return this.SafeLookup(curve, (int)curveType);
    }

    public String GetStatName(StatItem statDef)
    {
      // Example: UseLast 0, weight value 1, Average and InclZeros, abbreviated, gives "Vol Wtd Avg
      // Inc Zeros". Null parts, such as an unknown weight, are dropped before joining.
      return String.Join(" ", this.GetParts(statDef).Where(p => p != null));
    }

    private IEnumerable<String> GetParts(StatItem statDef)
    {
      if (statDef.UseLast > 0)
      {
        // Uses the singular period word: UseLast 4 with exposure 12 gives "4 Yr" when abbreviated.
        yield return String.Format("{0} {1}", statDef.UseLast, this.ExposurePeriod);
      }

      yield return this.Abbrev(this.GetWeightString(statDef.Weight));
      yield return this.Abbrev(this.GetTypeString(statDef.StatType));

      if (statDef.InclZeros)
      {
        yield return this.Abbrev(zeros);
      }

      if (statDef.ExclHiLow)
      {
        yield return this.Abbrev(hilow);
      }

      if (statDef.ExclFirst > 0)
      {
        // Example: ExclFirst 2 with exposure 3, abbreviated, gives "Exc First 2 Qrtrs".
        yield return String.Format("{0} {1} {2}", this.Abbrev(exFirst), statDef.ExclFirst, this.ExposurePeriodPlural);
      }

      if (statDef.ExclLast > 0)
      {
        yield return String.Format("{0} {1} {2}", this.Abbrev(exLast), statDef.ExclLast, this.ExposurePeriodPlural);
      }
    }

    private String[] GetTypeString(StatTypeEnum statType)
    {
      switch (statType)
      {
        case StatTypeEnum.Average:
          return types[0];

        case StatTypeEnum.Trend:
          return types[1];

        case StatTypeEnum.Curve:
          return types[2];

        // Types not listed return null and are left out of the description.
        case StatTypeEnum.Fixed:
          return types[3];
      }

      return null;
    }

    private String[] GetWeightString(StatWeightEnum weight)
    {
      int iWeight = (int)weight;

      // Weight values 1 to 3 select the row at value minus one; any other value gives null, so no
      // weight word appears.
      return iWeight > 0 && iWeight < 4 ? weights[iWeight - 1] : null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return Binding.DoNothing;
    }
  }
}
