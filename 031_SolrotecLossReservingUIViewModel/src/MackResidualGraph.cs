/*
 * Shows Mack residual graphs from series read out of Mack-tagged Matlab results rather than
 * through an export ID. Each loaded tag fills its fields and marks the graph as stale. Invalidate
 * later rebuilds the graph data once and clears the mark, so a repeated Invalidate with no new
 * data does nothing.
 */
using System;
using System.Collections.Generic;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Utility;

// ReSharper disable once CheckNamespace
namespace Solrotec.LossReserving.UI.ViewModel
{
    public class MackResidualGraph : HayneResidualGraph
    {
        private bool needsUpdate;

        public MackResidualGraph(Segment segment, System.Action<Table> action) : base(segment, action, null)
        {
            this.UsesAgeToAgeDevelopment = true;
        }

        /// <summary>
        /// Not_Set means no export ID of its own; loading goes through MackTag keys instead.
        /// </summary>
        protected override eDataObjectType _ExportID => eDataObjectType.Not_Set;

        public override bool LoadFromMatlabResults(Dictionary<string, string> kvpInfo, int segmentIndex = -1)
        {
            // Reads the development, exposure and calendar mean-residual series first, then the
            // residual plot matrix, and runs the base load last.
            ITagDataTransformer dt = MackTag.CreateDataTransformer(kvpInfo, segmentIndex);

            this.LoadFromMatlabResults(dt, MackTag.MeanResidDevl,
                (d, v) =>
                {
                    this.DevDate = d;
                    this.MeanResidDevl = v;
                });
            this.LoadFromMatlabResults(dt, MackTag.MeanResidExpo,
                (d, v) =>
                {
                    this.AccDate = d;
                    this.MeanResidExpo = v;
                });
            this.LoadFromMatlabResults(dt, MackTag.MeanResidCalr,
                (d, v) =>
                {
                    this.CalDate = d;
                    this.MeanResidCalr = v;
                });

            this.LoadFromMatlabResplotResults(dt, MackTag.ResPlots1);

            return base.LoadFromMatlabResults(kvpInfo, segmentIndex);
        }

        public override void Invalidate()
        {
            if (this.needsUpdate)
            {
                this.UpdateGraphData();
                this.needsUpdate = false;
            }
        }

        /// <summary>
        /// A null result leaves the fields and the stale mark untouched. Otherwise a 3x2 result
        /// yields two three-element arrays, handed to action as dates and then values.
        /// </summary>
        private void LoadFromMatlabResults(ITagDataTransformer dt, string tagName, Action<double[], double[]> action)
        {
            dt.TransformMatrix1(tagName, (result) =>
            {

                if (result == null)
                {
                    return;
                }

                this.needsUpdate = true;
                int pointCount = result.GetLength(0);
                double[] xValues = new double[pointCount];
                double[] yValues = new double[pointCount];
                for (int i = 0; i < pointCount; i++)
                {
                    // X is in column 0 and Y is in column 1
                    xValues[i] = result[i, 0];
                    yValues[i] = result[i, 1];
                }
                action(xValues, yValues);
            });
        }

        /// <summary>
        /// Each row is one point, with columns 0 to 4 giving development, exposure and calendar
        /// period, the predicted value and the residual. All five arrays are replaced together, so
        /// they share one length.
        /// </summary>
        private void LoadFromMatlabResplotResults(ITagDataTransformer dt, string tagName)
        {
            dt.TransformMatrix1(tagName, (result) =>
            {

                this.needsUpdate = true;

                int num = result.GetLength(0);
                this.DevlPer = new double[num];
                this.ExpoPer = new double[num];
                this.CalrPer = new double[num];
                this.PredIncTri = new double[num];
                this.Residuals = new double[num];
                for (int i = 0; i < num; i++)
                {
                    this.DevlPer[i] =      result[i, 0];
                    this.ExpoPer[i] =      result[i, 1];
                    this.CalrPer[i] =      result[i, 2];
                    this.PredIncTri[i] =   result[i, 3];
                    this.Residuals[i] =    result[i, 4];
                }
                
            });
        }

        protected override string InternalTitle => "Mack Bootstrap Residual Graphs – Paid Loss";
    }
}
