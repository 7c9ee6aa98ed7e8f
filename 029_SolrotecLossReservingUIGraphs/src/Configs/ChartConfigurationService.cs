using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Configs
{
	/// <summary>
	/// Keeps the chart configuration of every live series provider and, per provider interface,
	/// the factory of its settings object (registered by the Module). A settings object is built
	/// anew for each request; the caller disposes it.
	/// </summary>
	[Export(typeof(IChartConfigurationService))]
	internal class ChartConfigurationService : IChartConfigurationService
	{
		private readonly Dictionary<Type, Func<ISeriesProvider, IChartConfiguration, ISeriesProviderConfig>> _settingsFactories =
			new Dictionary<Type, Func<ISeriesProvider, IChartConfiguration, ISeriesProviderConfig>>();

		private readonly Dictionary<ISeriesProvider, IChartConfiguration> _configurations = new Dictionary<ISeriesProvider, IChartConfiguration>();

		public ITableModelVisitor<IReadOnlyList<GraphSeriesEntry>> DefaultSeriesProvider { get; } = new DefaultSeries();

		public void RegisterSeriesSettingsProvider<TSeriesProvider>(Func<TSeriesProvider, IChartConfiguration, ISeriesProviderConfig> config)
			where TSeriesProvider : ISeriesProvider
		{
			_settingsFactories[typeof(TSeriesProvider)] = (provider, configuration) => config((TSeriesProvider)provider, configuration);
		}

		public void RegisterDataSeriesProviderInstance(ISeriesProvider provider, IChartConfiguration configuration)
		{
			_configurations[provider] = configuration;
		}

		public bool UnregisterDataSeriesProviderInstance(ISeriesProvider provider)
		{
			return provider != null && _configurations.Remove(provider);
		}

		/// <summary>
		/// The settings of a registered provider, from the factory of the most derived interface it
		/// implements; null for a provider that isn't registered or has no factory.
		/// </summary>
		public ISeriesProviderConfig GetSettingsProvider(ISeriesProvider provider)
		{
			if (provider == null || !_configurations.TryGetValue(provider, out var configuration))
				return null;

			var types = _settingsFactories.Keys.Where(t => t.IsInstanceOfType(provider)).ToList();
			var type = types.FirstOrDefault(t => types.All(other => other.IsAssignableFrom(t)));
			return type == null ? null : _settingsFactories[type](provider, configuration);
		}

		/// <summary>
		/// The series a method graph shows before any are chosen: every method column (weights
		/// aside) as columns, in column order, the ultimate column by name. Other tables have no
		/// defaults.
		/// </summary>
		private class DefaultSeries : ITableModelVisitor<IReadOnlyList<GraphSeriesEntry>>
		{
			public IReadOnlyList<GraphSeriesEntry> Visit(IMethodModel method)
			{
				return Enumerable.Range(0, method.Columns.Count)
					.Where(c => method.Columns[c].Type != SeriesType.Weight)
					.Select(c => new GraphSeriesEntry
					{
						ChartType = ChartType.Column.ToString(),
						Reference = new GraphSeriesRef { Kind = "Column", Reference = c == method.UltimateColumnIndex ? "Ultimate" : c.ToString() }
					})
					.ToList();
			}

			public IReadOnlyList<GraphSeriesEntry> Visit(IInputModel input) => null;

			public IReadOnlyList<GraphSeriesEntry> Visit(IExhibitModel input) => null;

			public IReadOnlyList<GraphSeriesEntry> Visit(IScalarModel input) => null;

			public IReadOnlyList<GraphSeriesEntry> Visit(IAdjustmentModel input) => null;
		}
	}
}
