/*
 * Produces display text for an ExhibitReference, either from a multi-binding of the reference and
 * its ExhibitType or from a single value that is, or holds, a TypedExhibitReference. Both paths
 * meet in GetCompoundReferenceName, which names the reference and appends " / " and the backup's
 * name when a Backup exists. GetReferenceName tries block-specific names and otherwise uses the
 * block label with a one-based index. Statistic names come from a shared
 * ExhibitStatisticsDefTextConverter whose ExposureLength is set before each use.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;
  using System.Windows;
  using System.Windows.Data;

  using Prirebex.Model;
  using Prirebex.Model.Interface;

  using Solrotec.LossReserving.UI.ViewModel;
  using Solrotec.ReservePro.ObjectModel;

  public class ExhibitReferenceTextConverter : IMultiValueConverter, IValueConverter
  {
    public string NotSetValue { get; set; }

    public ExhibitReferenceTextConverter()
    {
      this.NotSetValue = string.Empty;
    }
    /// <summary>
    /// Should be set to the workspace project data, which will provide exposure length and interpolation/exclusion methods
    /// </summary>
    public ProjectViewModel ProjectVM
    {
      // An explicitly set view model wins; otherwise Project.Data is used when it is a
      // ProjectViewModel, else null.
      get { return _pvm ?? Project?.Data as ProjectViewModel; }
      set
      {
        _pvm = value;
        // Interpolation options are captured only in this setter. When the view model comes from
        // Project instead, _interpolatedStats stays null and interpolated references fall back to
        // the indexed block label.
        _interpolatedStats = _pvm?.GetInterpolationOptions(); // precache this
      }
    }

    public Boolean Abbreviated
    {
      get { return _statsConverter.Abbreviated; }
      set { _statsConverter.Abbreviated = value; }
    }

    /// <summary>
    /// The ObjectDataProvider that provides the project and datasource (stop-gap)
    /// </summary>
    public ObjectDataProvider Project { get; set; }

    private ProjectViewModel _pvm;

    private InterpolationOptions _interpolatedStats;
    private ExhibitStatisticsDefTextConverter _statsConverter = new ExhibitStatisticsDefTextConverter { Abbreviated = true };
    /// <summary>
    /// Indexed by a tail reference's Index; GetTailFactorName admits only 0 to 2 to match these
    /// three entries.
    /// </summary>
    private static string[] _curveIndex = new[] { "Inverse Power", "Exponential", "Weibull" };

    /// <summary>
    /// Average shares the Statistics label. Tail has no entry, so a tail reference with an
    /// out-of-range index falls back to the enum's ToString text.
    /// </summary>
    private static Dictionary<ExhibitBlockType, String> _blockNames =
      new Dictionary<ExhibitBlockType, String>
        {
          { ExhibitBlockType.Historical, "Historical" },
          { ExhibitBlockType.External, "External" },
          { ExhibitBlockType.Statistics, "Statistics" },
          { ExhibitBlockType.Average, "Statistics" },
          { ExhibitBlockType.Interpolated, "Interpolated" }
        };

    /// <summary>
    /// Worker function to retrieve the stat results, if any, for the passed exhibit type.
    /// </summary>
    /// <param name="exhibitType"></param>
    /// <returns></returns>
    private StatOptions GetStatisticsList(Object exhibitType)
    {
      // An argument that is not an ExhibitType is looked up as ExhibitType.None, and a missing
      // view model gives null.
      return ProjectVM?.GetExhibitTypesStatistics((exhibitType as ExhibitType?) ?? ExhibitType.None);
    }

    private String GetStatisticsName(Int32 index, ExhibitType exType)
    {
      var stats = this.GetStatisticsList(exType)?.Stats;

      if (stats == null || index < 0 || index >= stats.Count)
      {
        return null;
      }

      // Set before each name so period words follow the project's exposure period. With no project
      // it is 0, which reads as "Interval".
      _statsConverter.ExposureLength = ProjectVM?.ExposurePeriod ?? 0;

      // Fixed statistics get an empty string rather than null, so the ?? fallback in
      // GetReferenceName keeps them blank instead of showing the block label.
      return stats[index].StatType == StatTypeEnum.Fixed ? string.Empty : _statsConverter.GetStatName(stats[index]);
    }

    private string GetInterpolatedName(int index, ExhibitType exType)
    {
      var interpolatedStats = _interpolatedStats?.Selections;

      if (interpolatedStats == null || index < 0 || index >= interpolatedStats.Count)
      {
        return null;
      }

      _statsConverter.ExposureLength = ProjectVM?.ExposurePeriod ?? 0;

      return _statsConverter.GetStatName(interpolatedStats[index]);
    }

    private String GetTailFactorName(Int32 index)
    {
      if (index < 0 || index >= 3)
      {
        return null;
      }

      return "Tail Factor - " + _curveIndex[index] + " Curve";
    }

    private String GetIndexedReferenceName(ExhibitReference exRef)
    {
      String blockName;

      if (!_blockNames.TryGetValue(exRef.Block, out blockName))
      {
        blockName = exRef.Block.ToString();
      }

      // Index is zero-based: Historical with Index 2 reads "Historical 3". A negative Index gives
      // the bare block label.
      return exRef.Index >= 0 ? String.Format("{0} {1}", blockName, exRef.Index + 1) : blockName;
    }

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // The multi-binding must supply the reference first and its ExhibitType second; values[1] is
      // read without a length check.
      var exRef = values[0] as ExhibitReference;

      // If the target type is not a string, return DependencyProperty.UnsetValue
      if (targetType != null && targetType != typeof(String))
      {
        return DependencyProperty.UnsetValue; // "Binding will not be able to use this value, but will keep listening for changes (if the converter could be fixed for possible future changes)."
      }

      if (exRef == null)
      {
        return values[0] == null ? this.NotSetValue : DependencyProperty.UnsetValue; // null is different from DependencyProperty.UnsetValue
      }

      // A missing ExhibitType, or one of another type, gives UnsetValue.
      if (!(values[1] as ExhibitType?).HasValue)
      {
        return DependencyProperty.UnsetValue;
      }

      return this.GetCompoundReferenceName(exRef, (values[1] as ExhibitType?).Value);
    }

    private String GetReferenceName(ExhibitReference exRef, ExhibitType exType)
    {
      String name = null;

      switch (exRef.Block)
      {
        case ExhibitBlockType.Interpolated:
          name = GetInterpolatedName(exRef.Index, exType);
          break;

        case ExhibitBlockType.Tail:
          name = GetTailFactorName(exRef.Index);
          break;
        case ExhibitBlockType.Average:
          name = GetStatisticsName(exRef.Index, exType);
          break;
      }

      // A null from a block-specific lookup, such as an out-of-range index, or a block not in the
      // switch gets the generic label and index.
      return name ?? GetIndexedReferenceName(exRef);
    }

    private string GetCompoundReferenceName(ExhibitReference exRef, ExhibitType exType)
    {
      if (exRef.Backup != null)
      {
        // Only one level is named; the backup's own Backup is not followed.
        return this.GetReferenceName(exRef, exType) + " / " + this.GetReferenceName(exRef.Backup, exType);
      }

      return this.GetReferenceName(exRef, exType);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      return null;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value == null)
      {
        return NotSetValue;
      }

      // A TypedExhibitReference value is used as is. Otherwise GetPropertyObject is called with
      // the parameter string to obtain one.
      var exRef = (value as TypedExhibitReference) ?? value.GetPropertyObject<TypedExhibitReference>(parameter as String);
      if (exRef == null)
      {
        return NotSetValue;
      }

      return this.GetCompoundReferenceName(exRef.Reference, exRef.ExhibitType);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return Binding.DoNothing;
    }
  }
}
