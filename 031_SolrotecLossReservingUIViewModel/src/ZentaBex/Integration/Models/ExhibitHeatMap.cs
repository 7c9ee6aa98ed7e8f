/*
 * Pairs an Rpid value with a flag for showing a heat map.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class ExhibitHeatMap
    {
		public int Rpid { get; set; }
		public bool ShowHeatMap { get; set; }
	}
}
