/*
 * Declares a disposable settings holder tying one series provider to its chart configuration. It
 * exposes the default series visitor and whether series are overridden. SaveSettings and
 * LoadSettings each take a reset flag.
 */
using System;
using System.Collections.Generic;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Configs.Interfaces
{
    public interface ISeriesProviderConfig : IDisposable
    {
        IChartConfiguration ConfigurationSource { get; }
        ISeriesProvider SeriesProvider { get; }
        ITableModelVisitor<IReadOnlyList<GraphSeriesEntry>> DefaultSeries { get; }
        bool HasSeriesOverride { get; }

        void SaveSettings(bool reset);
        void LoadSettings(bool reset);
    }
}
