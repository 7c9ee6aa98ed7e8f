/*
 * Links a method model's series adapters with the chart configuration. SaveSettings writes each
 * adapter, in display order, as an entry holding its chart type (or "Hidden") and a column
 * reference built from its row index or "Ultimate"; LoadSettings reads entries back and applies
 * them to every adapter. Any property change on the configuration reloads the settings, and
 * disposal drops the provider and configuration references.
 */
using System.Collections.Generic;
using System.Linq;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.MethodModel;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Syncfusion.UI.Xaml.Charts;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Graphs.Configs.SeriesProviders
{
  internal class MethodSeriesProviderConfig : SeriesProviderConfigBase
  {
    private IMethodModelSeriesProvider _provider;
    private IChartConfiguration _configuration;

    private ITableModelVisitor<IReadOnlyList<GraphSeriesEntry>> _defaultSeriesProvider;


    public MethodSeriesProviderConfig(IMethodModelSeriesProvider provider, IChartConfiguration configuration, ITableModelVisitor<IReadOnlyList<GraphSeriesEntry>> defaultSeriesProvider)
    {
      _provider = provider;
      _configuration = configuration;
      _defaultSeriesProvider = defaultSeriesProvider;
      // Any configuration property change reloads the adapters without reset, so saved selections
      // are reapplied at once.
      Anchors.Add(_configuration.WhenPropertyChanged(_ => LoadSettings(false)));
      // Added last so it runs when the anchors are disposed; afterwards SeriesProvider and
      // ConfigurationSource return null.
      Anchors.Add(Disposable.Create(UnlinkFromSources));
    }

    private void UnlinkFromSources()
    {
      _provider = null;
      _configuration = null;
    }

    public override ITableModelVisitor<IReadOnlyList<GraphSeriesEntry>> DefaultSeries { get { return _defaultSeriesProvider; } }
    public override IChartConfiguration ConfigurationSource { get { return _configuration; } }
    public override ISeriesProvider SeriesProvider { get { return _provider; } }

    public override void SaveSettings(bool reset)
    {
      // Passing null clears the stored selection, so the next LoadSettings falls back to the
      // default series.
      if (reset)
      {
        _configuration.UpdateSelectedSeries(null);
        return;
      }

      var list = new List<GraphSeriesEntry>();
      // Sorting by Order makes the saved list follow the display order; each reference uses the
      // same key as LoadSettings, so entries round-trip.
      foreach (var adapter in _provider.GetMethodModelAdapters().OrderBy(a => a.Order))
        list.Add(new GraphSeriesEntry()
                   {
                     ChartType = adapter.IsVisible ? adapter.ChartType.ToString() : "Hidden",
                     Reference = new GraphSeriesRef { Kind = "Column", Reference = adapter.IsUltimate ? "Ultimate" : adapter.RowIndex.ToString()}
                   });
      _configuration.UpdateSelectedSeries(list);
    }

    public override void LoadSettings(bool reset)
    {
      var entries = _configuration.SelectedSeries;
      // When no default provider exists, entries stays null on reset or when nothing is stored,
      // and null is passed on to LookupEntry.
      if (reset || entries == null)
        if (_defaultSeriesProvider != null)
          entries = _defaultSeriesProvider.Visit(_provider.SourceModel);

      foreach (var adapter in _provider.GetMethodModelAdapters())
      {
        // The key function matches the one in SaveSettings: row 3 maps to "3" and the ultimate
        // adapter to "Ultimate".
        var entry = LookupEntry(adapter, entries, 
                          "Column", 
                          a => a.IsUltimate ? "Ultimate" : a.RowIndex.ToString(),
                          out var order, out var isUltimate);
        SetupCommonAdapterSettings(adapter, entry);
        adapter.Order = order;
        // The ultimate adapter is only ever disabled here; no branch sets IsEnabled back to true.
        if (isUltimate)
          adapter.IsEnabled = false;
      }
    }
  }
}
