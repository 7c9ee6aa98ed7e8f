/*
 * Keeps the three series of a box-and-whisker chart (outliers, box-whisker and selected block) in
 * step with the series list held by a chart configuration. SaveSettings reads each series adapter
 * from the provider and turns it into an ordered entry tagged with a kind and a reference. It
 * sorts those entries by each adapter's Order and passes them to UpdateSelectedSeries.
 * LoadSettings goes the other way: it finds each adapter's entry in SelectedSeries and applies the
 * stored settings and order. The constructor ties LoadSettings to configuration property changes,
 * and disposing the anchors clears both references.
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

namespace Solrotec.LossReserving.UI.Graphs.Configs.SeriesProviders
{
    /// <summary>
    /// Object that wraps <see cref="IBoxWhiskerModelSeriesProvider"/> object and the associated <see cref="IChartConfiguration"/> 
    /// </summary>
    /// <seealso cref="Solrotec.LossReserving.UI.Graphs.Configs.SeriesProviders.SeriesProviderConfigBase" />
    internal class BoxWhiskerSeriesProviderConfig: SeriesProviderConfigBase
    {
        /// <summary>
        /// Both fields are set to null by UnlinkFromSources once the anchors are disposed.
        /// </summary>
        private IBoxWhiskerModelSeriesProvider _provider;
        private IChartConfiguration   _config;

        internal BoxWhiskerSeriesProviderConfig(IBoxWhiskerModelSeriesProvider provider, IChartConfiguration config)
        {
            _provider = provider;
            _config   = config;
            // Any property change on the configuration reloads all three adapters with reset
            // false, and the subscription is kept in Anchors.
            Anchors.Add(_config.WhenPropertyChanged(_ => LoadSettings(false)));
            // Disposing the anchors runs UnlinkFromSources, which drops the provider and
            // configuration references.
            Anchors.Add(Disposable.Create(UnlinkFromSources));
        }

        private void UnlinkFromSources()
        {
            _provider = null;
            _config   = null;
        }

        public override IChartConfiguration ConfigurationSource => _config;
        public override ISeriesProvider SeriesProvider => _provider;

        /// <summary>
        /// The series are collected in a fixed order, but the final order comes from each adapter's
        /// Order. For example, with Order values outliers 2, box-whisker 0 and selected 1, the
        /// saved order is box-whisker, selected, outliers.
        /// </summary>
        public override void SaveSettings(bool reset)
        {
            var order = new List<GraphSeriesEntryOrdered>();

            var outlierAdapter = _provider.GetOutliersSeries();
            var outlierOrdered = SaveOutliersModelAdapter(outlierAdapter, "Outliers");

            // A null adapter adds no entry, so if all three are null, UpdateSelectedSeries
            // receives an empty sequence.
            if (outlierOrdered != null)
                order.Add(outlierOrdered);

            var boxWhiskerAdapter = _provider.GetBoxWhiskerSeries();
            var boxWhiskerOrdered = SaveBoxWhiskerModelAdapter(boxWhiskerAdapter);

            if (boxWhiskerOrdered != null)
                order.Add(boxWhiskerOrdered);

            var selectedAdapter = _provider.GetSelectedBlockSeries();
            var selectedOrdered = SaveExhibitModelAdapter(selectedAdapter, "Selected");

            if (selectedOrdered != null)
                order.Add(selectedOrdered);

            // OrderBy is a stable sort, so entries with equal Order keep the order in which they
            // were added: outliers, box-whisker, selected.
            var entries =
                order.OrderBy(x => x.Order)
                     .Select(x => x.GraphSeriesEntry);

            _config.UpdateSelectedSeries(entries);
        }

        public override void LoadSettings(bool reset)
        {
            // Each loader returns early for a null adapter, so a missing series leaves the others
            // untouched.
            LoadOutliersModelAdapter    (_provider.GetOutliersSeries(),    _config, "Outliers");
            LoadBoxWhiskerModelAdapter  (_provider.GetBoxWhiskerSeries(),     _config);
            LoadExhibitModelAdapter     (_provider.GetSelectedBlockSeries(), _config, "Selected");
        }

        /// <summary>
        /// A hidden series is stored with the chart type "Hidden" instead of its real type. The
        /// reference is fixed at "0" because there is a single outliers series.
        /// </summary>
        private GraphSeriesEntryOrdered SaveOutliersModelAdapter(OutliersDataModelAdapter adapter, string kind)
        {
            return adapter == null 
                        ? null
                        : new GraphSeriesEntryOrdered()
                        {
                            Order = adapter.Order,
                            GraphSeriesEntry = new GraphSeriesEntry()
                            {
                                ChartType = adapter.IsVisible
                                                    ? adapter.ChartType.ToString()
                                                    : "Hidden",
                                Reference = new GraphSeriesRef()
                                {
                                    Kind      = kind,
                                    Reference = "0"
                                }
                            }
                        };
        }

        /// <summary>
        /// The kind "BoxWhisker" is the same literal that LoadBoxWhiskerModelAdapter looks up.
        /// </summary>
        private GraphSeriesEntryOrdered SaveBoxWhiskerModelAdapter(IBoxWhiskerDataModelAdapter adapter)
        {
            return adapter == null
                    ? null
                    : new GraphSeriesEntryOrdered()
                    {
                        Order = adapter.Order,
                        GraphSeriesEntry = new GraphSeriesEntry()
                        {
                            ChartType = adapter.IsVisible
                                                ? adapter.ChartType.ToString()
                                                : "Hidden",
                            Reference = new GraphSeriesRef()
                            {
                                Kind      = "BoxWhisker",
                                Reference = "0"
                            }
                        }
                    };
        }

        /// <summary>
        /// Unlike the other two savers, the reference is the adapter's row index as text. For
        /// example, RowIndex 3 is stored as "3", which the load side matches through its RowIndex
        /// key selector.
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
                                ChartType = adapter.IsVisible
                                                    ? adapter.ChartType.ToString()
                                                    : "Hidden",
                                Reference = new GraphSeriesRef()
                                {
                                    Kind      = kind,
                                    Reference = adapter.RowIndex.ToString()
                                }
                            }
                        };
        }

        private void LoadOutliersModelAdapter(OutliersDataModelAdapter adapter, IChartConfiguration config, string kind)
        {
            if (adapter == null)
                return;

            // The key selector returns 0 to match the "0" reference written for the single outliers series.
            var entry = LookupEntry(adapter, config?.SelectedSeries,
                                        kind,
                                        a => 0,
                                        out int order, out bool isVisible);

            SetupCommonAdapterSettings(adapter, entry);
            // The order is taken from the out value of LookupEntry and assigned after the common
            // settings have been applied.
            adapter.Order = order;
        }

        private void LoadBoxWhiskerModelAdapter(IBoxWhiskerDataModelAdapter adapter, IChartConfiguration config)
        {
            if (adapter == null)
                return;

            // The key 0 pairs with the "0" reference written by SaveBoxWhiskerModelAdapter.
            var entry = LookupEntry(adapter, config?.SelectedSeries,
                                             "BoxWhisker",
                                             a => 0,
                                             out int order, out bool isVisible);

            // The type argument BoxWhiskerItem is given explicitly here, while the other loaders
            // leave it to inference.
            SetupCommonAdapterSettings<BoxWhiskerItem>(adapter, entry);
            adapter.Order = order;
        }

        protected void LoadExhibitModelAdapter(IExhibitDataModelAdapter adapter, IChartConfiguration config, string kind)
        {
            if (adapter == null)
                return;

            // Entries are keyed by RowIndex, so the selected block is matched to the reference
            // that SaveExhibitModelAdapter wrote from the same property.
            var entry = LookupEntry(adapter, config?.SelectedSeries,
                                        kind,
                                        a => a.RowIndex,
                                        out int order, out bool isVisible);

            SetupCommonAdapterSettings(adapter, entry);
            adapter.Order = order;
        }
    }
}
