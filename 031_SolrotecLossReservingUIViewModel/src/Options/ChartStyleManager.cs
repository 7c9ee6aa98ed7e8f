/*
 * Hands out one style provider per table and chart name, and reports which style choices differ
 * from each table's default. Styles is a static list shared by every instance. Each provider keeps
 * only a style id and looks it up in that list on every read, so replacing the list through
 * UpdateStyles can make a provider's SelectedStyle null. Providers are cached per instance under
 * (RPID, trimmed chart name), and the chart name "All" acts as the table-wide default.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prirebex.Model;
using Belnevan.Client.Common.Interfaces;
using Prism.Mvvm;
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
   public class ChartStyleManager : IChartStyleManager
   {
      public static ObservableCollection<StyleConfigModel> Styles { get; private set; }

      static ChartStyleManager()
      {
         Styles = new ObservableCollection<StyleConfigModel>();
      }

      public static void UpdateStyles(IEnumerable<StyleConfigModel> styles)
      {
         // The list is cleared before adding, so a null argument leaves it empty. The same
         // collection instance is kept, so bindings to Styles and AllStyles stay attached.
         Styles.Clear();
         if (styles != null)
         {
            Styles.AddRange(styles);
         }
      }

      public ObservableCollection<StyleConfigModel> AllStyles => Styles;

      public IChartStyleProvider GetStyle(CatalogItemReference tableRef, string chart)
      {
         // A null chart name is keyed as the empty string, and surrounding spaces are dropped
         // before the lookup.
         chart = chart?.Trim() ?? string.Empty;
         var chartKey = Tuple.Create(tableRef.RPID, chart);
         if (!_xEngineCharts.TryGetValue(chartKey, out var provider))
         {
            // A new provider copies the style id of the table's "All" entry at creation time.
            // Later changes to "All" are not carried over to providers that already exist.
            provider = new XengineChartStyleProvider(this)
            {
               SelectedStyle = GetDefaultStyle(tableRef.RPID)
            };
            _xEngineCharts[chartKey] = provider;
         }
         return provider;
      }

      private IDictionary<Tuple<int, string>, XengineChartStyleProvider> _xEngineCharts = new Dictionary<Tuple<int, string>, XengineChartStyleProvider>();

      public void ClearStyleAssignment(CatalogItemReference tableRef, string chart = null)
      {
         var pred = GetMatcher(tableRef, chart);
         // Keys are copied to a list first, because removing from the dictionary while enumerating
         // its keys would throw.
         foreach (var key in _xEngineCharts.Keys.Where(pred).ToList())
         {
            _xEngineCharts.Remove(key);
         }
      }

      private Func<Tuple<int, string>, bool> GetMatcher(CatalogItemReference tableRef, string chart)
      {
         var universal = GetMatcher(tableRef);
         // A null or empty chart name matches every chart of the table. Otherwise the name must
         // equal the stored key exactly.
         return !string.IsNullOrEmpty(chart) ? (Func<Tuple<int, string>, bool>)(t => universal(t) && t.Item2 == chart) : universal;
      }

      private Func<Tuple<int, string>, bool> GetMatcher(CatalogItemReference tableRef)
      {
         return t => t.Item1 == tableRef.RPID;
      }

      private StyleConfigModel GetDefaultStyle(int tableId)
      {
         _xEngineCharts.TryGetValue(Tuple.Create(tableId, "All"), out var provider);
         return provider?.SelectedStyle;
      }

      /// <summary>
      /// Output all the currently assigned styles
      /// </summary>
      public IEnumerable<StyleAssignment> GetAllAssignments()
      {
         var generics = new Dictionary<int, int>();
         var custom = new List<StyleAssignment>();
         foreach (var style in _xEngineCharts)
         {
            // A provider with no style, or with a style id no longer in Styles, counts as id 0.
            var sa = new StyleAssignment {TableId = style.Key.Item1, ChartType = style.Key.Item2, StyleId = style.Value.SelectedStyle?.Id ?? 0};
            if ("All" == sa.ChartType)
            {
               if (sa.StyleId != 0)
               {
                  yield return sa;
               }
               // The entry is recorded even when its id is 0, so a custom entry that also has no
               // style is then treated as matching the default.
               generics[sa.TableId] = sa.StyleId;
            }
            else
            {
               custom.Add(sa);
            }
         }

         // This loop runs only after the first one has finished, so generics holds every table's
         // "All" id. A custom entry is emitted only if its table has no "All" entry or a different
         // id. With table 5 "All"=3, "Bar"=3 is dropped and "Line"=7 is emitted.
         foreach (var sa in custom)
         {
            if (!generics.TryGetValue(sa.TableId, out var generic) || generic != sa.StyleId)
            {
               yield return sa;
            }
         }
      }

      private class XengineChartStyleProvider : BindableBase, IChartStyleProvider
      {
         /// <summary>
         /// Setting null stores id 0. SetProperty raises PropertyChanged only when the id actually
         /// changes.
         /// </summary>
         public StyleConfigModel SelectedStyle { get => StyleManager.AllStyles.FirstOrDefault(s => s.Id == _styleId); set => SetProperty(ref _styleId, value?.Id ?? 0); }

         private int _styleId;

         public IChartStyleManager StyleManager { get; private set; }

         public XengineChartStyleProvider(IChartStyleManager styleManager)
         {
            StyleManager = styleManager;
         }
      }
   }
}
