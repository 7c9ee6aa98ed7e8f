/*
 * A summary-report column backed by a weights object rather than a method column. GetColumn looks
 * the weights up by id through the owner's project on every access. The overrides mark it as an
 * average-weights series that is not a reference source, report the weight object id as RPID, and
 * format values as "N".
 */
using System;
using Prirebex.Model.ReservePro;
using Prirebex.Model.Interface;
using System.Reflection;

namespace Solrotec.ReservePro.ObjectModel
{
    [DefaultMember("Item")]
    partial class WeightColumn : Column
    {
        private Int32 weightObjectId;

        internal WeightColumn(CSummaryReportAdapter owner, Int32 weightObjectId, Int32 colIdx)
            : base(owner, colIdx)
        {
            this.weightObjectId = weightObjectId;
        }

        internal override unsafe CDataObject* GetColumn()
        {
            CDataObject* xo = m_owner.GetProject().LookupWeights(this.weightObjectId);
            // A missing weights object is an error rather than a blank column.
            if (xo == null)
            {
                throw new InvalidOperationException("Cannot find weights object");
            }
            return xo;
        }

        public override Int32 RPID
        {
            get { return this.weightObjectId; }
        }

        public override double GetAggregateValue(AggregateFunctions aggregate, Int32 subIndex)
        {
            // No aggregates are defined for weights, so every aggregate reads NaN.
            return Double.NaN;
        }

        public override String NumberFormat
        {
            get { return "N"; }
        }

        public override Boolean IsReferenceSource()
        {
            return false;
        }

        public override SeriesType GetSeriesType()
        {
            return SeriesType.AverageWeights;
        }
    }
}
