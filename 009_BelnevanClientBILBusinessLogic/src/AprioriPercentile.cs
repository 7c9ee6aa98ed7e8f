/*
 * Builds one normal or lognormal distribution for each pair of a priori value and coefficient of
 * variation, and reads two quantiles from each. The constructor checks the arrays, stores them
 * with the two probability levels, and binds the distribution generator once. Each property read
 * then rebuilds one inverse-CDF function per element and evaluates it at the lower or upper level.
 * The result is an array as long as the inputs, with NaN wherever an input value or coefficient is
 * NaN.
 */
namespace Belnevan.Client.BIL.BusinessLogic {
    using System;
    using System.Linq;
    using System.Collections.Generic;

    using MathNet.Numerics.Distributions;

    internal class AprioriPercentile {
        #region Private Members

        private double[] _ap;
        private double[] _cv;
        private double lower;
        private double upper;

        // Definte a function to generate the distribution functions
        private readonly System.Func<double, double, System.Func<double, double>> generator;

        // Create list of functions
        private IEnumerable<Func<double, double>> GenerateFunctions() => _ap.Select((t, i) => generator(t, _cv[i]));

        #region Distribution Functions
        /// <summary>
        /// Takes ap as the mean and ap*cv as the standard deviation, so ap 100 with cv 0.2 gives a
        /// standard deviation of 20.
        /// </summary>
        private Func<double, double> Normal(double ap,double cv)
        {
            if (Double.IsNaN(ap) || Double.IsNaN(cv)) return NoValue;
            return new Normal(ap, ap * cv).InverseCumulativeDistribution;
        }

        private Func<double, double> LogNormal(double ap, double cv)
        {
            if (Double.IsNaN(ap) || Double.IsNaN(cv)) return NoValue;
            // Moment matching: sigma squared is ln(cv²+1) and mu is ln(ap) minus half of that, so
            // the lognormal keeps mean ap and coefficient cv. For cv 0.5, sigma is sqrt(ln 1.25),
            // about 0.472, and mu is ln(ap) − 0.112.
            double locparm = Math.Log(ap) - .5 * Math.Log(Math.Pow(cv, 2) + 1);
            double scale = Math.Pow(Math.Log(Math.Pow(cv, 2) + 1), .5);
            return new LogNormal(locparm, scale).InverseCumulativeDistribution;
        }
        #endregion
        
        private static double NoValue(double v) => double.NaN;
        #endregion

        #region Constructor
        public AprioriPercentile(
            double[] aplrV, 
            double[] bfcvV, 
            double erdlV, 
            double erduV, 
            string distV)
        {
            if (aplrV == null) { throw new ArgumentNullException("aplrV"); }
            if (bfcvV == null) { throw new ArgumentNullException("bfcvV"); }
            if (aplrV.Length != bfcvV.Length) { throw new ArgumentException("Lengths do not match", "bfcvV"); }

            _ap = aplrV;
            _cv = bfcvV;
            lower = erdlV;
            upper = erduV;

            //Determine distribution setting (normal or lognormal)
            if (string.Equals("normal", distV, StringComparison.InvariantCultureIgnoreCase))
            {
                generator = Normal;
            }
            else if (string.Equals("lognormal", distV, StringComparison.InvariantCultureIgnoreCase))
            {
                generator = LogNormal;
            }
            else
            {
                throw new System.ArgumentException("Distribution not supported", distV);
            }
        }
        #endregion


        #region Properties

        /// <summary>
        /// The functions are rebuilt on every read, and lower is passed as a cumulative
        /// probability, so element i is the lower quantile of distribution i.
        /// </summary>
        public double[] Percentile_1 => GenerateFunctions().Select(f => f(lower)).ToArray();

        public double[] Percentile_2 => GenerateFunctions().Select(f => f(upper)).ToArray();
        #endregion

    }
}
