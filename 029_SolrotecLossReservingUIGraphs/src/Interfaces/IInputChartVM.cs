/*
 * Input chart view model that adds a cumulative display toggle.
 */
namespace Solrotec.LossReserving.UI.Graphs.Interfaces
{
	public interface IInputChartVM : IChartBaseVM
	{
		bool ShowCumulative { get; set; }
	}
}
