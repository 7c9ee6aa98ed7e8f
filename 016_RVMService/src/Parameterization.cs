using System;

namespace RVMService
{
    /// <summary>
    /// RVM parameterization data
    /// </summary>
    public struct Parameterization
    {
        /// <summary>
        /// Cumulative triangle for the parameterization
        /// </summary>
        public double[][] CumTri;

        /// <summary>
        /// Which type of analysis to run: loss, loss costs, predicted loss ratios, severity, or frequency
        /// </summary>
        public int Analysis;

        /// <summary>
        /// Tells the parameterization which model to use when doing simulation and optimization
        /// </summary>
        public string Model;

        /// <summary>
        /// Number of diagonals to include in chainladder or Mack calculations.
        /// Defaults to 99.
        /// </summary>
        public int ChainLatestN;

        /// <summary>
        /// Handling of zero-value residuals; defaults to 0.
        /// </summary>
        public int ResZero;

        public string EnableExtrapTail;

        public string EnableTFDist;
        public string TFDist;
        public string EnableTFCaps;
        public double TFStDev;
        public double TFMean;
        public double TFMin;
        public double TFMax;
        public double DecayFactor;
        public double ExtrapNYears;

        /// <summary>
        /// Array of data points flagged as outliers
        /// </summary>
        public int[][] Outliers;

        /// <summary>
        /// Array of data points flagged as heteroscedastic
        /// </summary>
        public int[][] HeteroGrps;

        /// <summary>
        /// Decide if dealing with expected or observed information matrix
        /// </summary>
        public string InformationMatrix;

        /// <summary>
        /// Constructor for the parameterization object; populates defaults and uses the ODP model.
        /// </summary>
        /// <param name="ct">Cumulative triangle to be parameterized.</param>
        public Parameterization(double[][] ct)
        {
            // The triangle is stored by reference, not copied, so later changes to ct are seen
            // through CumTri.
            this.CumTri = ct;

            this.Analysis = 0;

            // Convert.ToInt16 throws OverflowException if the triangle has more than 32767 rows or
            // columns; an empty ct makes ct[0] throw.
            int width = System.Convert.ToInt16(ct.GetLength(0));
            // The height is taken from the first row only, so every row is assumed to have that
            // length.
            int height = System.Convert.ToInt16(ct[0].GetLength(0));

            this.ChainLatestN = 99;
            this.ResZero = 0;
            this.EnableExtrapTail = "No";
            this.EnableTFDist = "No";
            this.TFDist = "None";
            this.EnableTFCaps = "No";
            // NaN marks the tail-factor settings as unset until tail fitting is enabled.
            this.TFStDev = double.NaN;
            this.TFMean = 1.0;
            this.TFMin = double.NaN;
            this.TFMax = double.NaN;
            this.DecayFactor = double.NaN;
            this.ExtrapNYears = 0.0;
            // Outlier flags start at zero, meaning no point is excluded, and must match the
            // triangle's shape.
            this.Outliers = FillZero.Size(width, height);
            // Only one heteroscedastic group row is made by default, so every development column
            // starts in group zero.
            this.HeteroGrps = FillZero.Size(1, height);
            this.Model = "ODP";
            this.InformationMatrix = "E";

        }

        /// <summary>
        /// Same defaults as the single-argument constructor, except that the model name is taken
        /// from mdl instead of "ODP"; keep the two in step.
        /// </summary>
        public Parameterization(double[][] ct, string mdl)
        {
            this.CumTri = ct;

            this.Analysis = 0;

            int width = System.Convert.ToInt16(ct.GetLength(0));
            int height = System.Convert.ToInt16(ct[0].GetLength(0));

            this.ChainLatestN = 99;
            this.ResZero = 0;
            this.EnableExtrapTail = "No";
            this.EnableTFDist = "No";
            this.TFDist = "None";
            this.EnableTFCaps = "No";
            this.TFStDev = double.NaN;
            this.TFMean = 1.0;
            this.TFMin = double.NaN;
            this.TFMax = double.NaN;
            this.DecayFactor = double.NaN;
            this.ExtrapNYears = 0.0;
            this.Outliers = FillZero.Size(width, height);
            this.HeteroGrps = FillZero.Size(1, height);
            this.Model = mdl;
            this.InformationMatrix = "E";

        }

        public override string ToString()
        {
            // Only Analysis and ResZero are shown, which is not enough to tell two
            // parameterizations apart.
            return "Analysis: " + Analysis.ToString() + " ResZero: " + ResZero.ToString();
        }



    }
}
