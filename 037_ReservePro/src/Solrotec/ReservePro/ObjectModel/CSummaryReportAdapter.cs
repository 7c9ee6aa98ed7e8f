/*
 * Extends the method adapter for summary reports, where per-method columns may be paired with
 * weight columns and followed by average columns. Disconnect refreshes the cached report options
 * that GetAverageIndex and GetWeightedAverageIndex read. Until a disconnect has stored them, the
 * cache is null and both return -1.
 */
using System;
using Prirebex.Model.ReservePro;

namespace Solrotec.ReservePro.ObjectModel
{
    partial class CSummaryReportAdapter : CMethodAdapter
    {
        private Int32 methodCount;
        private Int32[] weightObjectIds;
        private Prirebex.Model.ReservePro.SummaryReportOptions options;

        public CSummaryReportAdapter(Project owner, Int32 id)
            : base(owner, id)
        {
        }

        /// <summary>
        /// With weighted averages shown, display indices interleave: even 2k is method column k,
        /// and odd 2k+1 is the weight column for method k. Indices from 2*methodCount on map to
        /// average columns. Example with methodCount 3: 4 gives Column 2, 5 gives
        /// WeightColumn(weightObjectIds[2], 2), and 6 gives Column 3.
        /// </summary>
        public override INamedDataSeriesAdapter GetColumn(Int32 index)
        {
            if (this.GetProject().GetShowWeightedAverages(this.GetId()))
            {
                Int32 minMax = this.methodCount << 1;
                Int32 average = index - minMax;
                if (average >= 0)
                {
                    return new Column(this, methodCount + average);
                }
                Int32 result = index >> 1;
                if ((index & 1) == 0)
                {
                    return new Column(this, result);
                }
                return new WeightColumn(this, weightObjectIds[result], result);
            }
            return new Column(this, index);
        }

        public override Int32 GetAverageIndex()
        {
            Prirebex.Model.ReservePro.SummaryReportOptions options = this.options;
            if (options != null && options.ShowAverage && this.ColumnCount > 0)
            {
                // The average sits last, or second to last when a weighted average follows; for
                // example, ColumnCount 8 with both shown gives 6.
                return this.ColumnCount - (options.ShowWeightedAverage ? 2 : 1);
            }
            return -1;
        }

        public override Int32 GetWeightedAverageIndex()
        {
            Prirebex.Model.ReservePro.SummaryReportOptions options = this.options;
            if (options != null && options.ShowWeightedAverage)
            {
                return this.ColumnCount - 1;
            }
            return -1;
        }

        internal override Boolean Disconnect()
        {
            Project owner = this.GetProject();
            if (base.Disconnect())
            {
                Prirebex.Model.ReservePro.SummaryReportOptions op = owner.GetSummaryReportOptions(this.GetId());
                options = op;
                // After a successful base disconnect, the options just read are cached and also
                // written back to the project.
                owner.SetSummaryReportOptions(this.GetId(), op);
                return true;
            }
            return false;
        }
    }
}
