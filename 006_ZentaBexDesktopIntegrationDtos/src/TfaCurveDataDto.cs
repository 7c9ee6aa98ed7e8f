/*
 * Describes one curve: its type, point count, starting age and step, actual and modified point
 * lists, per-point exclusions, a cutoff, a constant and enable and negative-fit flags. The lists
 * are not created here and may be null.
 */
using System.Collections.Generic;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class TfaCurveDataDto
    {
        public string CurveType { get; set; }

        public int NumPoints { get; set; }

        public double InitialAge { get; set; }

        public double AgeInc { get; set; }

        public IList<double> ActualPoints { get; set; }

        public IList<double> ModifiedPoints { get; set; }

        public IList<bool> Exclude { get; set; }

        public double Cutoff { get; set; }

        public double Constant { get; set; }

        public bool Enabled { get; set; }

        public bool FitNegative { get; set; }
    }
}
