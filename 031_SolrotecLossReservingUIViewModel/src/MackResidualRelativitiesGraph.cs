/*
 * Displays Mack residual relativities: it reads the HeteroRelativities matrix from Mack-tagged
 * Matlab results and then runs the base load. In this matrix each column is one point, with row 0
 * holding the relative standard deviation and row 1 the relative range. Both extracted rows are
 * passed to SetGraphData together with the full matrix.
 */
using System;
using System.Collections.Generic;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using Solrotec.LossReserving.UI.ViewModel.Utility;

// ReSharper disable once CheckNamespace
namespace Solrotec.LossReserving.UI.ViewModel
{
    public class MackResidualRelativitiesGraph : ResidualRelativitiesGraph
    {
        public MackResidualRelativitiesGraph(Segment segment, System.Action<Table> action) : base(segment, action) { }

        public override bool LoadFromMatlabResults(Dictionary<string, string> kvpInfo, int segmentIndex = -1)
        {
            ITagDataTransformer dt = MackTag.CreateDataTransformer(kvpInfo, segmentIndex);
            
            this.LoadFromMatlabRelativitiesResults(dt, MackTag.HeteroRelativities);

            return base.LoadFromMatlabResults(kvpInfo, segmentIndex);
        }

        private void LoadFromMatlabRelativitiesResults(ITagDataTransformer dt, string tagName)
        {
            dt.TransformMatrix2(tagName, result =>
            {
                // The point count is the column count (GetLength(1)), because points run along
                // columns here. For example, a 2x8 result gives eight points.
                int pointCount = result.GetLength(1);
                double[] relativeStDev = new double[pointCount];
                double[] relativeRange = new double[pointCount];
                for (int i = 0; i < pointCount; i++)
                {
                    // X is in row 0 and Y is in row 1
                    relativeStDev[i] = result[0,i];
                    relativeRange[i] = result[1,i];
                }
                this.SetGraphData(result, relativeStDev, relativeRange);
            });
        }
    }
}
