/*
 * Pairs a saved series entry with its adapter's Order so the entries can be sorted before storing.
 */
using Solrotec.LossReserving.UI.ViewModel.Options;

namespace Solrotec.LossReserving.UI.Graphs.Configs.SeriesProviders
{
    internal class GraphSeriesEntryOrdered
    {
        public int                 Order;
        public GraphSeriesEntry    GraphSeriesEntry;
    }
}
