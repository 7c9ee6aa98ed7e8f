/*
 * Base class for series-provider configurations that matches data adapters to saved series entries
 * and converts between an adapter's display state and the chart-type string kept in an entry.
 * Subclasses supply the configuration source, the provider and the save and load logic. The
 * chart-type string combines an enum name with the optional markers "Hidden" and "Force";
 * SetupCommonAdapterSettings reads it and GetChartType writes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Classes;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;
using Solrotec.LossReserving.UI.Graphs.Data;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Configs
{
	abstract class SeriesProviderConfigBase : NotifiableBase, ISeriesProviderConfig
	{
		public abstract IChartConfiguration ConfigurationSource { get; }
		public abstract ISeriesProvider SeriesProvider { get; }

		public abstract void SaveSettings(bool reset);
		public abstract void LoadSettings(bool reset);

		public virtual ITableModelVisitor<IReadOnlyList<GraphSeriesEntry>> DefaultSeries => null;

		/// <summary>
		/// True when no default series exists or the configuration has an explicit selection.
		/// </summary>
		public virtual bool HasSeriesOverride => DefaultSeries == null || ConfigurationSource.SelectedSeries != null;

		/// <summary>
		/// Finds the first entry whose Kind equals kind and whose Reference equals the adapter's
		/// key as a string, returning its position in order; when nothing matches or series is
		/// null, it returns a new Column entry with order -1 and created set to true.
		/// </summary>
		protected GraphSeriesEntry LookupEntry<T>(T adapter, IReadOnlyList<GraphSeriesEntry> series, string kind, Func<T, object> getter, out int order, out bool created)
			where T : IDataAdapter
		{
			string reference = getter(adapter).ToString();
			created = false;

			var entryIndex = series?.Select((value, index) => new { value, index }).FirstOrDefault(a => a.value.Reference.Kind == kind && a.value.Reference.Reference == reference);
			if (entryIndex != null)
			{
				order = entryIndex.index;
				return entryIndex.value;
			}

			order = -1;
			created = true;
			return new GraphSeriesEntry
			{
				ChartType = "Column",
				Reference = new GraphSeriesRef
				{
					Kind = kind,
					Reference = reference,
				}
			};
		}

		protected static void SetupCommonAdapterSettings<TValue>(IDataAdapter<TValue> adapter, GraphSeriesEntry entry)
		{
			// A null entry or null ChartType counts as enabled but leaves the adapter's chart type
			// unchanged.
			bool isEnabled = !entry?.ChartType?.Contains("Hidden") ?? true;
			if (entry?.ChartType != null && isEnabled)
			{
				bool forceInclude = entry.ChartType.Contains("Force");

				string chartType = entry.ChartType;
				if (forceInclude)
				{
					adapter.ForceInclude = true;
					// For example, "LineForce" sets ForceInclude and parses "Line"; the remaining
					// text must name a ChartType member or Enum.Parse throws.
					chartType = chartType.Replace("Force", "");
				}

				adapter.ChartType = (ChartType)Enum.Parse(typeof(ChartType), chartType ?? "Line");
				adapter.IsEnabled = true;
			}
			else
			{
				adapter.IsEnabled = isEnabled;
			}
		}

		protected string GetChartType(IDataAdapter adapter)
		{
			// Produces the strings read above: "Hidden" when not visible, otherwise the type name
			// with "Force" appended when ForceInclude is set, for example "ColumnForce".
			return (adapter.IsVisible ? adapter.ChartType.ToString() : "Hidden") + ((adapter.ForceInclude && adapter.IsVisible) ? "Force" : "");

		}
	}
}
