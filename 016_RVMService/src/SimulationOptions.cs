namespace RVMService
{
    /// <summary>
    /// Options set for configuring simulations
    /// </summary>
    public struct SimulationOptions
    {
        /// <summary>
        /// Short name for the job, used for naming files
        /// </summary>
        public string JobShortName;

        /// <summary>
        /// Number of simulations to run
        /// </summary>
        public int nSimulations;

        /// <summary>
        /// Seed for the random number generator
        /// </summary>
        public int Seed;

        public bool Process;

        /// <summary>
        /// Percentiles requested
        /// </summary>
        public double[] Percentiles;

        /// <summary>
        /// Output flags
        /// </summary>
        public bool[] Foutput;

        public string EnableDiscountRate;
        /// <summary>
        /// Term structure
        /// </summary>
        public double[][] TermStructure;
        public double DiscountRate;

        /// <summary>
        /// Constructor for setting simulation options based on a seed
        /// </summary>
        /// <param name="iSeed">Seed for the random number generator</param>
        public SimulationOptions(int iSeed)
        {
            // These defaults apply only through this constructor; the struct's implicit
            // parameterless constructor leaves every field null or zero.
            JobShortName = "Novus_Ex";
            nSimulations = 500;
            Seed = iSeed;
            Process = false;
            // Percentiles are fractions in the range 0 to 1, so 0.995 means the 99.5th percentile.
            Percentiles = new double[] {0.5,0.75,0.9,0.95,0.975,0.99};
            // Four output flags, all false by default.
            Foutput = new bool[4];
            // Discounting is switched by the string "No" rather than a bool, so callers must
            // compare against the same spelling.
            EnableDiscountRate = "No";
            // The term structure is three parallel rows of two entries each; all rows must keep
            // the same length.
            TermStructure = new double[3][];
            TermStructure[0] = new double[] {1.0, 2.0};
            TermStructure[1] = new double[] { 0.0, 0.0 };
            TermStructure[2] = new double[] {12.0, 0.0 };
            // A flat rate of 5% is used when discounting is enabled.
            DiscountRate =.05;
        }
    }
}
