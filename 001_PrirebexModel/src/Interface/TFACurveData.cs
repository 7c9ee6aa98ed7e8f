using System.Collections.Generic;

namespace Prirebex.Model.Interface
{
    public class TFACurveData
    {
        public TFACurveType CurveType { get; set; }
        /// <summary>
        /// Number of points on the curve.
        /// </summary>
        public int NumPoints { get; set; }

        public double InitialAge { get; set; }
        public double AgeInc { get; set; } 
        /// <summary>
        /// Actual points are the data points in the source table. The sequence of these corresponds to the full diagonal range.
        /// </summary>
        public IList<double> ActualPoints { get; set; }
        /// <summary>
        /// Modified points are modified in some way by means of applying a curve type.
        /// The sequence of modified point ranges in the cut-off range. 
        /// The index shift of 0 in this sequence correspond to the diagonal next to the cut-off diagonal. 
        /// Cut-off diagonal itself is in the actual points sequence at index equal to cut-off plus one. 
        /// </summary>
        public IList<double> ModifiedPoints { get; set; }
        /// <summary>
        /// Exclusions sequnece corresponds to cut-off range, see comment on ModifiedPoints. 
        /// </summary>
        public IList<bool> Exclude { get; set; }
        /// <summary>
        /// Cut-off diagonal; ModifiedPoints and Exclude are indexed from the diagonal after it.
        /// </summary>
        public double Cutoff { get; set; }
        public double Constant { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// Whether negative values take part in the fit.
        /// </summary>
        public bool FitNegative { get; set; }
    }
}
