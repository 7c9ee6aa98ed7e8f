/*
 * Token that adds a serial path and a segment id to the base Id and Name.
 */
namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class NavigationElementStochasticToken : NavigationCompositeElementToken
    {
        public string SerialPath { get; set; }

        public string SegmentId { get; set; }
    }
}
