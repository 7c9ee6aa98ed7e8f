using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	/// <summary>
	/// View model for one series; it must be disposed to release its bindings.
	/// </summary>
	public interface IChartSeriesBaseVM : INotifyPropertyChanged, IDisposable
	{
		bool IsSelected { get; set; }
		bool IsHighlighted { get; set; }

		/// <summary>
		/// By this number correspondent source data series is looked up.
		/// By default, it is a row (column or slice) number, but can by overridden, e.g. case of comparison chart
		/// </summary>
		int SourceIndex { get; set; }

		IChartBaseVM ChartVm { get; }

		ICommand SetHighlightedCommand { get; }

		ICommand SetSelectedCommand { get; }

		/// <summary>
		/// A null argument is left for the implementation to interpret.
		/// </summary>
		void SetHighlighted(bool? param);

		void SetSelected();
	}

	public interface IChartSeriesBaseVM<out TAdapter> : IChartSeriesBaseVM
	{
		TAdapter Adapter { get; }
	}
}
