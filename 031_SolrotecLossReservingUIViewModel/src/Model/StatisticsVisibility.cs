/*
 * Pairs an Rpid with a flag saying whether it is visible.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    public class StatisticsVisibility
    {
        public int Rpid { get; set; }
        public bool Visible { get; set; }
    }
}
