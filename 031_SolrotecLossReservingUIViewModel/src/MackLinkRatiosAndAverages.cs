/*
 * Reads Mack link ratios into DataPart and the A2A row, converted to matrix form, into
 * VolWtdAverage, then runs the LinkRatiosAndAverages load.
 */
using System.Collections.Generic;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Utility;
using static SyvaLio.NovusShapeConversions;

// ReSharper disable once CheckNamespace
namespace Solrotec.LossReserving.UI.ViewModel
{
    public class MackLinkRatiosAndAverages : LinkRatiosAndAverages
    {
        public MackLinkRatiosAndAverages(Segment theMyLOB, System.Action<Table> action) : base(theMyLOB, action) { }

        public override bool LoadFromMatlabResults(Dictionary<string, string> kvpInfo, int segmentIndex = -1)
        {
            ITagDataTransformer dt = MackTag.CreateDataTransformer(kvpInfo, segmentIndex);

            // LINKRATIOS EXPORT
            dt.TransformMatrix2(MackTag.LinkRatios, (d) => DataPart = d);

            // VOLUME WEIGHTED AVERAGE EXPORT
            dt.TransformRow(MackTag.A2A, (d) => VolWtdAverage = SyvaLio.NovusShapeConversions.N_ToMatrixWithTranspose(d));

            // The base load runs after the Mack reads, so if its own LinkRatios or Averages keys
            // exist in the map, they overwrite DataPart or VolWtdAverage set here.
            return base.LoadFromMatlabResults(kvpInfo, segmentIndex);
        }
    }
}
