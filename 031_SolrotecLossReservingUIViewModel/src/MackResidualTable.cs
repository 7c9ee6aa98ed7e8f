/*
 * Loads the Mack paid residual matrix into DataPart, then runs the inherited residual-table load
 * with the same map and segment index. The literal tag equals MackTag.Residuals.
 */
using System.Collections.Generic;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Utility;

// ReSharper disable once CheckNamespace
namespace Solrotec.LossReserving.UI.ViewModel
{
    public class MackResidualTable : HayneResidualTable
    {
        public MackResidualTable(Segment segment, System.Action<Table> action) : base(segment, action) { }

        public override bool LoadFromMatlabResults(Dictionary<string, string> kvpInfo, int segmentIndex = -1)
        {
            MackTag.CreateDataTransformer(kvpInfo, segmentIndex).TransformMatrix2("MackPaid_Residuals", (d) => DataPart = d);

            return base.LoadFromMatlabResults(kvpInfo, segmentIndex);
        }
    }
}
