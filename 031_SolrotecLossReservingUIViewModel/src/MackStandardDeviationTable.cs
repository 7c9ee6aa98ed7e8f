/*
 * Loads the Mack PaidStDevA2ADataO row into DataPart1, then runs the inherited standard-deviation
 * load with the same map and segment index.
 */
using System.Collections.Generic;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;

// ReSharper disable once CheckNamespace
namespace Solrotec.LossReserving.UI.ViewModel
{
    public class MackStandardDeviationTable : StandardDeviationTable
    {
        public MackStandardDeviationTable(Segment theMyLOB, System.Action<Table> initAction) : base(theMyLOB, initAction) { }

        public override bool LoadFromMatlabResults(Dictionary<string, string> kvpInfo, int segmentIndex = -1)
        {
            ITagDataTransformer dt = MackTag.CreateDataTransformer(kvpInfo, segmentIndex);
            dt.TransformRow(MackTag.PaidStDevA2ADataO, (d) => DataPart1 = d);

            return base.LoadFromMatlabResults(kvpInfo, segmentIndex);
        }
    }
}
