/*
 * Connects an input-data series provider to a chart configuration for the per-row triangle series
 * and the last-diagonal series. SaveSettings writes one "Row" entry per row adapter, referenced by
 * row index, followed by a single "Diagonal" entry. LoadSettings looks each adapter up under the
 * same kind and reference and writes back its order. Configuration changes rerun LoadSettings, and
 * releasing the anchors clears both references.
 */
using System.Collections.Generic;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Data.InputModel;
using Solrotec.LossReserving.UI.Graphs.Data.InputModel.Adapters;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Configs.SeriesProviders
{
    /// <summary>
    /// Object that wraps <see cref="IInputModelSeriesProvider"/> object and the associated <see cref="IChartConfiguration"/> 
    /// </summary>
    /// <seealso cref="Solrotec.LossReserving.UI.Graphs.Configs.SeriesProviders.SeriesProviderConfigBase" />
    internal class InputSeriesProviderConfig: SeriesProviderConfigBase
    {
        private IInputModelSeriesProvider _provider;
        private IChartConfiguration       _configuration;


        public InputSeriesProviderConfig(IInputModelSeriesProvider provider, IChartConfiguration configuration)
        {
            _provider      = provider;
            _configuration = configuration;
            // A change to any configuration property reapplies the stored settings to the row and
            // diagonal adapters.
            Anchors.Add(_configuration.WhenPropertyChanged(_ => LoadSettings(false)));
            Anchors.Add(Disposable.Create(UnlinkFromSources));
        }

        private void UnlinkFromSources()
        {
            _provider      = null;
            _configuration = null;
        }

        public override IChartConfiguration ConfigurationSource => _configuration;
        public override ISeriesProvider SeriesProvider => _provider;

        /// <summary>
        /// Entries are not sorted by Order here. Rows appear in the order the provider enumerates
        /// them, and the diagonal entry comes last.
        /// </summary>
        public override void SaveSettings(bool reset)
        {
            var entries = new List<GraphSeriesEntry>();

            foreach (var rowAdapter in _provider.GetRowsDataAdapters())
            {
                entries.Add (new GraphSeriesEntry()
                             {
                                ChartType = GetChartType(rowAdapter),
                                Reference = new GraphSeriesRef()
                                {
                                    Kind = "Row",
                                    Reference = rowAdapter.RowIndex.ToString()
                                }
                             }
                            );
            }

            // The diagonal always gets one entry with the reference "0", whatever the number of
            // rows. For example, three row adapters produce a saved list of four entries.
            var lastDiagonalAdapter = _provider.GetLastDiagonalCells();

            entries.Add(new GraphSeriesEntry()
                        {
                            ChartType = GetChartType(lastDiagonalAdapter),
                            Reference = new GraphSeriesRef()
                            {
                                Kind      = "Diagonal",
                                Reference = "0"
                            }
                        });

            _configuration.UpdateSelectedSeries(entries);
        }

        public override void LoadSettings(bool reset)
        {
            foreach (var rowAdapter in _provider.GetRowsDataAdapters())
            {
                // Each row is keyed by its RowIndex under "Row", the same reference SaveSettings
                // writes. For example, RowIndex 4 pairs with Row/4.
                var entry = LookupEntry(rowAdapter, _configuration?.SelectedSeries,
                                                    "Row",
                                                    a => a.RowIndex,                                                    
                                                    out int order, out bool isVisible);

                SetupCommonAdapterSettings(rowAdapter, entry);
                rowAdapter.Order = order;
            }

            var lastDiagonalAdapter = _provider.GetLastDiagonalCells();

            // The constant 0 selector mirrors the fixed "0" reference written for the diagonal
            // entry.
            var lastDiagonalEntry = LookupEntry (lastDiagonalAdapter, _configuration?.SelectedSeries,
                                                                      "Diagonal",
                                                                      a => 0,
                                                                      out int lastDiagonalOrder,
                                                                      out bool lastDiagonalVisible);

            // Here Order is assigned before SetupCommonAdapterSettings, the reverse of the
            // sequence in the row loop above.
            lastDiagonalAdapter.Order = lastDiagonalOrder;
            SetupCommonAdapterSettings(lastDiagonalAdapter, lastDiagonalEntry);
        }
    }
}
