/*
 * Extends the paid ultimate view model into a paid time horizon variant for one segment. It adds a
 * CDR table and labels every component with one Mack name. The base constructor runs first and
 * already types the inherited tables as time horizon tables, because its runtime type check sees
 * this subclass.
 */
using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class PaidTimeHorizon : PaidUltimate
    {
        public PaidTimeHorizon() { }

        public PaidTimeHorizon(Segment segment)
            : base(segment)
        {
            // Gives the extra CDR table the same type values that the base initializer produces
            // for this subclass.
            Action<Table> init = t =>
                {
                    t.TableTypeEx = TableExtension.eMethodTableTypesEx.Mack;
                    t.TableType = TableExtension.eMethodTableTypes.Mack_Paid_Time_Horizon;
                };

            CDRTable = new CDRTable(segment, init);
            CDRTable.MackName = "MackPaidTH";
            // The inherited components were already created by the base constructor, so only their
            // MackName is overwritten here.
            DeterministicTable.MackName = "MackPaidTH";
            UnpaidGraph.MackName = "MackPaidTH";
            UnpaidTable.MackName = "MackPaidTH";
            CashFlow.MackName = "MackPaidTH";
            RunOff.MackName = "MackPaidTH";
            LossRatioTable.MackName = "MackPaidTH";
            IncrementalsTriangle.MackName = "MackPaidTH";
        }

        public CDRTable CDRTable { get; private set; }
        
        /// <summary>
        /// Hides rather than overrides the base method, so a call through a PaidUltimate reference
        /// runs the base version, which skips CDRTable. Returns false at the first exception, and
        /// any components loaded before it keep their new data.
        /// </summary>
        public bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex, bool runLocal = true)
        {
            var ok = true;

            try
            {
                CashFlow.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                CashFlow.Invalidate();
                CDRTable.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                CDRTable.Invalidate();
                DeterministicTable.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                DeterministicTable.Invalidate();
                IncrementalsTriangle.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                IncrementalsTriangle.Invalidate();
                LossRatioTable.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                LossRatioTable.Invalidate();
                RunOff.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                RunOff.Invalidate();
                UnpaidGraph.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                UnpaidGraph.Invalidate();
                UnpaidTable.LoadFromMatlabResults2(KVPInfo, SegmentIndex, runLocal);
                UnpaidTable.Invalidate();
            }
            catch (Exception)
            {
                ok = false;
            }

            return ok;
        }
    }
}
