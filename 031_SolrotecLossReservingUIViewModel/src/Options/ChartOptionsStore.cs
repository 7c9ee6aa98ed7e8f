using System;
using System.Collections.Generic;
using System.Linq;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JsonSerializer = Newtonsoft.Json.JsonSerializer;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
   /// <summary>
   /// Stores the different chart configurations that are to be used as defaults for the
   /// chart instances.
   /// </summary>
   internal class ChartOptionsStore : IChartOptionsStore
   {
      public ChartOptionsStore(IEnumerable<ChartOptionsEntry> entries = null)
      {
         _entries = entries == null ? new List<ChartOptionsEntry>() : entries.ToList();
      }

      public void AddInstance(IChartConfiguration options, int id)
      {
         // Options that are already GraphOptions are stored as the same instance, so later changes
         // by the caller show up in the store. Other configurations are copied.
         var graphOptions = Localize(options);
         if (ComparisonProvider != null)
         {
            graphOptions.ComparisonTables = ComparisonProvider(id);
         }

         // Only single-table entries count as a table's default. Entries that cover several tables
         // never clash here.
         var dupe = _entries.SingleOrDefault(e => e.Tables.Count == 1 && e.Tables.Contains(id));
         if (dupe != null)
         {
            // A table may hold only one single-table default. SingleOrDefault itself would also
            // throw if two such entries already existed.
            throw new ArgumentException();
         }

         var entry = new ChartOptionsEntry
         {
            Tables = new HashSet<int> { id },
            Options = graphOptions
         };
         _entries.Add(entry);
      }

      private GraphOptions Localize(IChartConfiguration options)
      {
         return (options as GraphOptions) ?? GraphOptions.CreateFrom(options);
      }

      /// <summary>
      /// Gets the default instance for a chart when opening the specific table.
      /// </summary>
      /// <param name="id">The table id.</param>
      /// <returns>Configuration with defaults set.</returns>
      public IChartConfiguration GetDefaultInstance(int id)
      {
         var entry = _entries.SingleOrDefault(e => e.Tables.Count == 1 && e.Tables.Contains(id));
         // The stored options object is returned, not a copy, and its comparison tables are
         // refreshed from the provider on every call.
         return entry == null ? null : UpdateComparison(entry.Options, id);
      }

      private GraphOptions UpdateComparison(GraphOptions options, int id)
      {
         if (ComparisonProvider != null)
         {
            options.ComparisonTables = ComparisonProvider(id);
         }
         return options;
      }

      /// <summary>
      /// Only entries with a series selection or a processing configuration are exposed. ToJson
      /// still writes every entry.
      /// </summary>
      public IEnumerable<ChartOptionsEntry> Entries => _entries.Where(e => e.Options.HasCustomSettings());

      private List<ChartOptionsEntry> _entries;

      public Func<int, IObservableTableSet> ComparisonProvider { get; internal set; }

      public void UpdateDefaults(Func<HashSet<int>, int?> numRecentProvider)
      {
         // Iterates over a snapshot so the provider callback can't break enumeration of the live
         // list.
         foreach (var entry in _entries.ToList())
         {
            var newValue = numRecentProvider(entry.Tables);
            if (newValue != null)
            {
               // A null from the provider leaves the entry unchanged. Zero or a negative count
               // clears the recent-row limit. For example, 5 keeps the 5 most recent rows and 0
               // removes the limit.
               entry.Options?.SelectMostRecentSeries(newValue > 0 ? newValue : (int?)null);
            }
         }
      }

      public JToken ToJson()
      {
         var result = new JArray();
         var serializer = JsonSerializer.CreateDefault(new JsonSerializerSettings {ContractResolver = new ChartContractResolver()});
         foreach (var entry in _entries)
         {
            var jo = new JObject();
            jo.Add(new JProperty("tables", entry.Tables));
            jo.Add(new JProperty("options", JObject.FromObject(entry.Options, serializer)));
            result.Add(jo);
         }

         return result;
      }

      public void FromJson(JToken data)
      {
         var resolver = JsonSerializer.CreateDefault(new JsonSerializerSettings {ContractResolver = new ChartContractResolver()});

         // Replaces all entries wholesale, and property handling follows ChartContractResolver.
         var entries = resolver.Deserialize<List<ChartOptionsEntry>>(new JTokenReader(data));
         _entries = entries;
      }
   }

   /// <summary>
   /// Stores a set of configuration values associated with a chart.
   /// </summary>
   internal class ChartOptionsEntry
   {
      public HashSet<int> Tables;

      public GraphOptions Options;
   }

   /// <summary>
   /// Contains the persistent information about chart configurations.
   /// </summary>
   internal class ChartOptionsRecord
   {
      /// <summary>
      /// Gets and Sets the table ids for the options.
      /// </summary>
      public HashSet<int> Tables { get; set; }

      /// <summary>
      /// The configuration options for the chart.
      /// </summary>
      public ChartConfigurationRecord Options { get; set; }
   }

   /// <summary>
   /// Contains the specific configuration settings for a chart.
   /// </summary>
   internal class ChartConfigurationRecord
   {
      /// <summary>
      /// Gets or sets a list of the selected series.
      /// </summary>
      public IEnumerable<GraphSeriesEntry> SelectedSeries { get; set; }
      
      /// <summary>
      /// Selected Processing configuration
      /// </summary>
      public ProcessingConfigModel Processing { get; set; }

      public int SelectedStyle { get; set; }
   }
}
