/*
 * Declares a contract with four parts: registering, per series-provider type, a factory that
 * builds an ISeriesProviderConfig from a provider and a chart configuration; registering and
 * unregistering provider instances; looking up a provider's settings; and exposing a default
 * visitor that yields graph series entries.
 */
using System;
using System.Collections.Generic;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Interfaces
{
    public interface IChartConfigurationService
    {
        void RegisterSeriesSettingsProvider<TSeriesProvider>(
            Func<TSeriesProvider, IChartConfiguration, ISeriesProviderConfig> config)
            where TSeriesProvider : ISeriesProvider;

        void RegisterDataSeriesProviderInstance(ISeriesProvider provider, IChartConfiguration configuration);

        bool UnregisterDataSeriesProviderInstance(ISeriesProvider provider);

        ISeriesProviderConfig GetSettingsProvider(ISeriesProvider provider);

        ITableModelVisitor<IReadOnlyList<GraphSeriesEntry>> DefaultSeriesProvider { get; }
    }
}
