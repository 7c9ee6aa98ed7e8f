using System;
using System.Collections.Generic;
using System.Windows;

using Syncfusion.UI.Xaml.Charts;
using Solrotec.LossReserving.UI.Graphs.Classes;

using Solrotec.LossReserving.UI.Graphs.Configs;
using Solrotec.LossReserving.UI.Graphs.Configs.Interfaces;


namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	/// <summary>
	/// Base chart view model; it owns its series and must be disposed.
	/// </summary>
	public interface IChartBaseVM : IDisposable
	{
		string ChartTitle { get; }
		string CompositeTitle { get; }
		string PrimaryAxisName { get; }
		string Type { get; }

		/// <summary>
		/// The series objects handed to the chart control, built by CreateChartSeries from Series.
		/// </summary>
		ChartSeriesCollection ChartSeries { get; }

		NotifyCollection<IChartSeriesBaseVM> Series { get; }

		IStyleConfigModelAdapter StyleConfig { get; set; }

		IChartSeriesBaseVM SelectedSeries { get; set; }

		/// <summary>
		/// Highlighting is separate from selection; both may be set at the same time.
		/// </summary>
		IChartSeriesBaseVM HighlightedSeries { get; set; }

		/// <summary>
		/// Top level graph control which this VM belongs to. Must be present for charts that cannot exists out of the graph.
		/// Is optional for other types of charts.
		/// </summary>
		IGraphControlVM Graph { get; }

		List<ColorEntry> Palette { get; set; }

		IDisplaySettings DisplaySettings { get; }

		void CreateChartSeries();

		/// <summary>
		/// Call after data or labels change so that the axis fits the current points.
		/// </summary>
		void UpdatePrimaryAxisRange();

		void UpdateChartTitles();

		IPaletteSource GetPaletteSource();

		void SaveSettings();

		object HelpToolTip { get; }
	}
}
