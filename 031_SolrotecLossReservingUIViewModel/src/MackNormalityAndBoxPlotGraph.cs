/*
 * Fills the inherited normality and box-plot graph properties from Mack result tags before the
 * inherited load runs. Scalars cover Aic, Bic, Mu, Sigma, N, PValue and RSqr. The BoxOutlierList
 * and BoxPlotInfo tags are read as matrices into OutlierList and PlotInfo. The two line end points
 * and the X and Y line data are read as columns into Line1, Line2, LineX and LineY.
 */
using System.Collections.Generic;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Utility;

// ReSharper disable once CheckNamespace
namespace Solrotec.LossReserving.UI.ViewModel
{
    public class MackNormalityAndBoxPlotGraph : HayneNormalityAndBoxPlotGraph
    {
        public MackNormalityAndBoxPlotGraph(Segment segment, System.Action<Table> action) : base(segment, action) { }

        public override bool LoadFromMatlabResults(Dictionary<string, string> kvpInfo, int segmentIndex = -1)
        {
            ITagDataTransformer dt = MackTag.CreateDataTransformer(kvpInfo, segmentIndex);

            dt.TransformScalar(MackTag.Aic, (v) => Aic = v);
            dt.TransformScalar(MackTag.Bic, (v) => Bic = v);
            dt.TransformScalar(MackTag.Mu, (v) => Mu = v);
            dt.TransformScalar(MackTag.Sigma, (v) => Sigma = v);
            
            dt.TransformMatrix1(MackTag.BoxOutlierList, (v) => OutlierList = v);
            dt.TransformMatrix1(MackTag.BoxPlotInfo, (v) => PlotInfo = v);
            dt.TransformScalar(MackTag.N, (v) => N = v);

            dt.TransformColumn(MackTag.NormDataLineEnd1, (v) => Line1 = v);
            dt.TransformColumn(MackTag.NormDataLineEnd2, (v) => Line2 = v);
            dt.TransformColumn(MackTag.NormDataLineX, (v) => LineX = v);
            dt.TransformColumn(MackTag.NormDataLineY, (v) => LineY = v);
            dt.TransformScalar(MackTag.NormDataPValue, (v) => PValue = v);
            dt.TransformScalar(MackTag.NormDataRSqr, (v) => RSqr = v);

            // The base load runs last, with the same map and segment index.
            return base.LoadFromMatlabResults(kvpInfo, segmentIndex);
        }
    }
}
