/*
 * Loads the two extrapolation rows of a Mack table from Mack result tags, with ExtrapExtMean
 * feeding Row1Data and ExtrapCumMean feeding Row2Data. The inherited load then runs with the same
 * map and segment index.
 */
using System.Collections.Generic;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Utility;

// ReSharper disable once CheckNamespace
namespace Solrotec.LossReserving.UI.ViewModel
{
    public class MackExtrapolationTable : ExtrapolationTable
    {
        public MackExtrapolationTable(Segment theMyLOB, System.Action<Table> initAction) : base(theMyLOB, initAction) { }

        public override bool LoadFromMatlabResults(Dictionary<string, string> kvpInfo, int segmentIndex = -1)
        {
            ITagDataTransformer dt = MackTag.CreateDataTransformer(kvpInfo, segmentIndex);

            dt.TransformRow(MackTag.ExtrapExtMean, (d) => Row1Data = d);
            dt.TransformRow(MackTag.ExtrapCumMean, (d) => Row2Data = d);

            return base.LoadFromMatlabResults(kvpInfo, segmentIndex);
        }
    }
}
