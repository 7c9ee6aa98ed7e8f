/*
 * Connects an exhibit series provider to a chart configuration. It saves each series' order and
 * chart type into the configuration and restores the order from it. SaveSettings gathers the
 * triangle rows and the historical, external and statistics series, plus the selected-block,
 * ratio-to-ultimate and cumulative adapters. It tags each one with a kind and reference, sorts
 * them by Order and passes them to UpdateSelectedSeries. LoadSettings looks each adapter up again
 * by kind and reference, then copies the configuration's comparison tables onto the provider.
 * Configuration changes rerun LoadSettings, and releasing the anchors clears both references.
 */
using System.Collections.Generic;
using System.Linq;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Adapters.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data.ExhibitModel.Entities;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;
using Syncfusion.Linq;

namespace Solrotec.LossReserving.UI.Graphs.Configs.SeriesProviders
{
    /// <summary>
    /// Object that wraps <see cref="IExhibitModelSeriesProvider"/> object and the associated <see cref="IChartConfiguration"/> 
    /// </summary>
    /// <seealso cref="Solrotec.LossReserving.UI.Graphs.Configs.SeriesProviders.SeriesProviderConfigBase" />
    internal class ExhibitSeriesProviderConfig: SeriesProviderConfigBase
    {
        private IExhibitModelSeriesProvider _provider;
        private IChartConfiguration         _config;

        internal ExhibitSeriesProviderConfig(IExhibitModelSeriesProvider provider, IChartConfiguration config)
        {
            _provider = provider;
            _config   = config;
            // Every configuration property change reloads the adapter settings, and that includes
            // reassigning the provider's comparison tables.
            Anchors.Add(_config.WhenPropertyChanged(_ => LoadSettings(false)));
            Anchors.Add(Disposable.Create(UnlinkFromSources));
        }

        private void UnlinkFromSources()
        {
            _provider = null;
            _config   = null;
        }

        public override IChartConfiguration ConfigurationSource => _config;
        public override ISeriesProvider     SeriesProvider      => _provider;

        /// <summary>
        /// The four sequence series are added first, in build order, followed by the selected,
        /// ratio-to-ultimate and cumulative adapters. The stable OrderBy then sorts by each
        /// adapter's Order, so build order only decides ties.
        /// </summary>
        public override void SaveSettings(bool reset)
        {
            var order = new List<GraphSeriesEntryOrdered>();

            // Sequence series
            order.AddRange(_provider.GetTriangleData()     .Select(a => SaveExhibitModelAdapter(a, "Row"))         .Where(a => a != null));
            // Each collection is mapped adapter by adapter. A null adapter yields null from
            // SaveExhibitModelAdapter, and the Where drops it. Row, Historical, External and
            // Statistics entries all reference the adapter's RowIndex.
            order.AddRange(_provider.GetHistoricalSeries() .Select(a => SaveExhibitModelAdapter(a, "Historical"))  .Where(a => a != null));
            order.AddRange(_provider.GetExternalSeries()   .Select(a => SaveExhibitModelAdapter(a, "External"))    .Where(a => a != null));
            order.AddRange(_provider.GetStatisticsSeries() .Select(a => SaveExhibitModelAdapter(a, "Statistics"))  .Where(a => a != null));

            var selectedAdapter = _provider.GetSelectedBlockSeries();
            // The selected block is saved under the kind "Current" with the reference "0", not
            // under "Selected".
            var selectedOrdered = SaveSelectedSeriesAdapter(selectedAdapter);

            if (selectedOrdered != null)
                order.Add(selectedOrdered);

            var ratioAdapter = _provider.GetRatioToUltimateModelAdapter();
            // The ratio-to-ultimate and cumulative adapters are null-checked before saving, so a
            // missing adapter adds no entry.
            if (ratioAdapter != null)
                order.Add(SaveExhibitModelAdapter(ratioAdapter, "RatioToUltimate"));

            var cumulativeAdapter = _provider.GetCumulativeDataModelAdapter();
            if (cumulativeAdapter != null)
                order.Add(SaveExhibitModelAdapter(cumulativeAdapter, "Cumulative"));


            var entries = 
                order.OrderBy(x => x.Order)
                     .Select(x => x.GraphSeriesEntry);

            // All sorted entries are handed to the configuration in a single call.
            _config.UpdateSelectedSeries(entries);
        }
        
        public override void LoadSettings(bool reset)
        {
            // Each adapter in a sequence is loaded under that sequence's kind and keyed by its
            // RowIndex.
            _provider.GetTriangleData()    .ForEach(a => LoadExhibitModelAdapter(a, _config, "Row"));
            _provider.GetHistoricalSeries().ForEach(a => LoadExhibitModelAdapter(a, _config, "Historical"));
            _provider.GetExternalSeries()  .ForEach(a => LoadExhibitModelAdapter(a, _config, "External"));
            _provider.GetStatisticsSeries().ForEach(a => LoadExhibitModelAdapter(a, _config, "Statistics"));

            // The selected-block adapter goes through the "Selected" lookup and then the "Current"
            // lookup. The "Current" pass runs second, so its order is the one left on the adapter.
            // "Current" is also the kind that SaveSelectedSeriesAdapter writes.
            LoadExhibitModelAdapter (_provider.GetSelectedBlockSeries(), _config, "Selected");
            LoadSelectedSeriesAdapter(_provider.GetSelectedBlockSeries(), _config);
            LoadExhibitModelAdapter (_provider.GetRatioToUltimateModelAdapter(),_config, "RatioToUltimate");
            LoadExhibitModelAdapter (_provider.GetCumulativeDataModelAdapter(), _config, "Cumulative");

            // Comparison tables flow only from the configuration to the provider; SaveSettings
            // does not write them back.
            _provider.ComparisonTables = _config.ComparisonTables;
        }

        /// <summary>
        /// The chart type comes from GetChartType and the kind is always "Current", so at most one
        /// selected entry is saved.
        /// </summary>
        private GraphSeriesEntryOrdered SaveSelectedSeriesAdapter(IExhibitDataModelAdapter adapter)
        {
            return adapter == null
                        ? null
                        : new GraphSeriesEntryOrdered
                        {
                            Order = adapter.Order,
                            GraphSeriesEntry = new GraphSeriesEntry
                            {
                                ChartType = GetChartType(adapter),
                                Reference = new GraphSeriesRef
                                {
                                    Kind = "Current",
                                    Reference = "0"
                                }
                            }
                        };
        }

        /// <summary>
        /// This helper serves every RowIndex-keyed series. For example, a Historical adapter with
        /// RowIndex 2 and Order 5 saves Order 5 with the reference Historical/2.
        /// </summary>
        private GraphSeriesEntryOrdered SaveExhibitModelAdapter(IExhibitDataModelAdapter adapter, string kind)
        {
            return adapter == null
                        ? null
                        : new GraphSeriesEntryOrdered()
                        {
                            Order = adapter.Order,
                            GraphSeriesEntry = new GraphSeriesEntry()
                            {
                                ChartType = GetChartType(adapter),
                                Reference = new GraphSeriesRef()
                                {
                                    Kind = kind,
                                    Reference = adapter.RowIndex.ToString()
                                }
                            }
                        };
        }

        /// <summary>
        /// Finds the selected block under "Current" using its RowIndex, applies the entry, then
        /// sets Order from the lookup.
        /// </summary>
        protected void LoadSelectedSeriesAdapter(IExhibitDataModelAdapter adapter, IChartConfiguration config)
        {
            if (adapter == null)
                return;

            var entry = LookupEntry(adapter, config?.SelectedSeries,
                                        "Current",
                                        a => a.RowIndex,
                                        out int order, out bool isVisible);

            SetupCommonAdapterSettings(adapter, entry);
            adapter.Order = order;
        }

        /// <summary>
        /// Skipping null adapters lets LoadSettings pass the possibly null selected, ratio and
        /// cumulative adapters straight in.
        /// </summary>
        protected void LoadExhibitModelAdapter (IExhibitDataModelAdapter adapter, IChartConfiguration config, string kind)
        {
            if (adapter == null)
                return;

            var entry = LookupEntry(adapter, config?.SelectedSeries,
                                        kind,
                                        a => a.RowIndex,
                                        out int order, out bool isVisible);

            SetupCommonAdapterSettings(adapter, entry);
            adapter.Order = order;
        }

        /// <summary>
        /// The outliers lookup uses a selector that returns true for every adapter rather than a
        /// row index. Order is written after the common settings.
        /// </summary>
        protected void LoadOutliersModelAdapter(OutliersDataModelAdapter adapter, IChartConfiguration config, string kind)
        {
            if (adapter == null)
                return;

            var entry = LookupEntry(adapter, config?.SelectedSeries,
                                        kind,
                                        a => true,
                                        out int order, out bool isVisible);

            SetupCommonAdapterSettings(adapter, entry);
            adapter.Order = order;
        }

        /// <summary>
        /// Box-whisker adapters are keyed by a constant 0 and set up with BoxWhiskerItem given
        /// explicitly as the type argument.
        /// </summary>
        protected void LoadBoxWhiskerModelAdapter(IBoxWhiskerDataModelAdapter adapter, IChartConfiguration config)
        {
            if (adapter == null)
                return;

            var entry = LookupEntry(adapter, config?.SelectedSeries,
                                             "BoxWhisker",
                                             a => 0,
                                             out int order, out bool isVisible);

            SetupCommonAdapterSettings<BoxWhiskerItem>(adapter, entry);
            adapter.Order = order;
        }
    }
}
