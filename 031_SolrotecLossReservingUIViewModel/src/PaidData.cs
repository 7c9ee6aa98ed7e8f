/*
 * Holds a segment's cumulative and incremental paid loss triangles, with the incremental one built
 * on top of the cumulative instance. It can also link the cumulative triangle to a mapped catalog
 * id.
 */
using Solrotec.LossReserving.UI.ViewModel.ReservePro;
using Solrotec.LossReserving.UI.ViewModel.Model;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class PaidData
    {
        //----------------------------------------------------------
        //User Input Data
        //----------------------------------------------------------     
        public Triangle CumPaidLoss { get; set; }
        public Triangle IncremPaidLoss { get; set; }

        //----------------------------------------------------------

        public PaidData()
        {
        }

        public PaidData(Segment MyLOB)
        {
            CumPaidLoss = new CumPaidLossTriangle(MyLOB);
            // Receives the cumulative triangle object created on the line above.
            IncremPaidLoss = new IncremPaidLossTriangle(MyLOB, (CumPaidLossTriangle)CumPaidLoss);
        }

        public void SetMapping(StochasticTableMapper tm)
        {
            // A null mapper returns at once and leaves LinkedTableId unchanged.
            if (tm == null)
            {
                return;
            }

            // The cast throws InvalidCastException if CumPaidLoss was replaced through its setter
            // with another Triangle type. It yields null, and the next line throws, if CumPaidLoss
            // is null.
            var cumPaidLossTriangle = (CumPaidLossTriangle)CumPaidLoss;

            cumPaidLossTriangle.LinkedTableId = tm.GetMappedCatalogId(Inputs.PaidLoss);
        }
    }
}
