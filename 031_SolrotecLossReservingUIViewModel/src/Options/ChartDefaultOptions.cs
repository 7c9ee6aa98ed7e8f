/*
 * Holds, for each of four data object types, a lookup from chart type name to a row count, and
 * answers one lookup by type and name. Each Update method replaces its whole dictionary rather
 * than merging into it. GetSetting picks the dictionary through GetSettings before reading from
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;
using Solrotec.LossReserving.UI.ViewModel.VM;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
   public class ChartDefaultOptions
   {
      public Dictionary<string, int> Exhibits { get; private set; }

      public Dictionary<string, int> Inputs { get; private set; }

      public Dictionary<string, int> Methods { get; private set; }

      public Dictionary<string, int> Reports { get; private set; }

      public ChartDefaultOptions()
      {
         Exhibits = new Dictionary<string, int>();
         Inputs = new Dictionary<string, int>();
         Methods = new Dictionary<string, int>();
         Reports = new Dictionary<string, int>();
      }

      public void UpdateInputs(IEnumerable<ChartRows> data)
      {
         // ToDictionary throws on a duplicate or null ChartType before the assignment runs, so the
         // previous dictionary stays in place.
         Inputs = data.ToDictionary(d => d.ChartType, d => d.NumRows);
      }

      public void UpdateExhibits(IEnumerable<ChartRows> data)
      {
         Exhibits = data.ToDictionary(d => d.ChartType, d => d.NumRows);
      }

      public void UpdateMethods(IEnumerable<ChartRows> data)
      {
         Methods = data.ToDictionary(d => d.ChartType, d => d.NumRows);
      }

      public void UpdateReports(IEnumerable<ChartRows> data)
      {
         Reports = data.ToDictionary(d => d.ChartType, d => d.NumRows);
      }

      public int? GetSetting(string chartType, DataObjectType dataObjectType)
      {
         var settings = GetSettings(dataObjectType);
         
         // A null chart type is looked up as the empty string. An unhandled data object type or a
         // missing key yields null rather than 0.
         return settings != null && settings.TryGetValue(chartType ?? string.Empty, out var value) ? value : (int?)null;
      }

      private Dictionary<string, int> GetSettings(DataObjectType dataObjectType)
      {
         switch (dataObjectType)
         {
            case DataObjectType.Inputs:
               return Inputs;
            case DataObjectType.Exhibits:
               return Exhibits;
            case DataObjectType.Methods:
               return Methods;
            case DataObjectType.Reports:
               return Reports;
            // Any other type has no dictionary, which GetSetting turns into a null result.
            default:
               return null;
         }
      }
   }
}
