/*
 * Pairs a segment's cumulative incurred-loss triangle with an incremental triangle built from it,
 * and links the cumulative triangle to a catalog table chosen by a stochastic table mapper.
 */
using Solrotec.LossReserving.UI.ViewModel.Model;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.ViewModel
{   
    public class IncurredData
    {
        public Triangle CumIncdLoss { get; set; }
        public Triangle IncremIncdLoss { get; set; }

        public IncurredData()
        {
        }

        public IncurredData(Segment MyLOB)
        {
            this.CumIncdLoss = new CumIncdLossTriangle(MyLOB);
            this.IncremIncdLoss = new IncremIncdLossTriangle(MyLOB, (CumIncdLossTriangle)this.CumIncdLoss);
        }
        public void SetMapping(StochasticTableMapper tm)
        {
            // A null mapper leaves the link unchanged.
            if (tm == null) { return; }

            ((CumIncdLossTriangle)this.CumIncdLoss).LinkedTableId = tm.GetMappedCatalogId(Inputs.IncdLoss);
        }
    }

}
