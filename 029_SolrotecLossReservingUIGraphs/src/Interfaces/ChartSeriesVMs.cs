namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	/// <summary>
	/// A series of the input chart over its data adapter.
	/// </summary>
	public interface IInputChartSeriesVM<out TAdapter> : IChartSeriesBaseVM<TAdapter>
	{
	}

	/// <summary>
	/// A series of the ratio-to-ultimate chart over its data adapter.
	/// </summary>
	public interface IRatioToUltimateChartSeriesVM<out TAdapter> : IChartSeriesBaseVM<TAdapter>
	{
	}

	/// <summary>
	/// A series of the chart that pages through exhibit rows, over its data adapter.
	/// </summary>
	public interface ISeriesAsRowsChartSeriesVM<out TAdapter> : IChartSeriesBaseVM<TAdapter>
	{
	}

	/// <summary>
	/// The box-and-whisker chart; its series report errors through it.
	/// </summary>
	public interface IBoxWhiskerChartVM : IChartBaseVM
	{
	}
}
