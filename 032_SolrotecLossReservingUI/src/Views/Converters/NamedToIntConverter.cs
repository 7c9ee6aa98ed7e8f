/*
 * Converts a Named<int> to its position in a fixed list of eight method types, and converts a
 * position back to that list's item. Convert matches on Value rather than on the object itself.
 */
namespace Solrotec.LossReserving.UI.Views.Converters
{
  using System;
  using System.Collections.Generic;
  using System.Globalization;
  using System.Linq;

  using Prirebex.Model;
  using Prirebex.ViewModel;

  public class NamedToIntConverter : System.Windows.Data.IValueConverter
  {
    /// <summary>
    /// The list is built once per converter instance, before any conversion can run.
    /// </summary>
    public NamedToIntConverter()
    {
      this.InitializeMethodTypesList();
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // A null value gives index 0, the UNDEFINED entry.
      Named<int> namedInt = (Named<int>)value;
      if (namedInt == null)
      {
        return 0;
      }

      // Values not in the list, such as 6, also fall back to index 0.
      var foundNamedInt = _methodTypesList.FirstOrDefault(i => i.Value == namedInt.Value);
      if (foundNamedInt == null)
      {
        return 0;
      }

      int index = _methodTypesList.IndexOf(foundNamedInt);
      if (index == -1)
      {
        return 0;
      }

      return index;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      // The value must be an int from 0 to 7, or the cast or the indexer throws.
      int int32 = (int)value;
      return _methodTypesList[int32];
    }

    private void InitializeMethodTypesList()
    {
      _methodTypesList = new List<Named<int>>();
      _methodTypesList.Add(new Named<int>(0, "UNDEFINED"));
      _methodTypesList.Add(new Named<int>(1, "ALAE"));
      _methodTypesList.Add(new Named<int>(2, "Claims"));
      _methodTypesList.Add(new Named<int>(3, "Loss"));
      _methodTypesList.Add(new Named<int>(4, "Premiums"));
      _methodTypesList.Add(new Named<int>(5, "Salvage & Subrogation"));
      // Value 6 is skipped, so from here on index equals Value minus one: Value 8 converts to
      // index 7.
      _methodTypesList.Add(new Named<int>(7, "Assumption"));
      _methodTypesList.Add(new Named<int>(8, "Exposures"));
    }

    private IList<Named<Int32>> _methodTypesList;
  }
}
