/*
 * Computes the quantiles at probabilities P_1 and P_2 of a tail factor with the given mean and
 * standard deviation. It uses MathNet's normal or lognormal inverse CDF, as DIST names it with
 * case ignored. Any other DIST leaves both values NaN.
 */
using System;
using MathNet.Numerics.Distributions;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class TFPercentile
    {
        public double Percentile_1 { get; private set; }
        public double Percentile_2 { get; private set; }

        public TFPercentile(double TFMEAN, double TFSTD, double P_1, double P_2, string DIST)
        {
            Func<double, double> normal = p => new Normal(TFMEAN, TFSTD).InverseCumulativeDistribution(p);
            Func<double, double> lognormal = p =>
            {
                // Moment matching, sigma² = ln(1 + (std/mean)²) and mu = ln(mean) − sigma²/2,
                // keeps the lognormal's mean and standard deviation equal to the inputs; a zero
                // std gives sigma 0.
                var mu = Math.Log(TFMEAN) - (Math.Log(1.0 + Math.Pow(TFSTD / TFMEAN, 2.0)) / 2.0);
                var sigma = Math.Sqrt(Math.Log(1.0 + Math.Pow(TFSTD / TFMEAN, 2.0)));
                if (sigma == 0.0)
                    return TFMEAN; // NaN here would be bad
                return new LogNormal(mu, sigma).InverseCumulativeDistribution(p);
            };

            var Critical_1 = double.NaN;
            var Critical_2 = double.NaN;
            if (string.Equals(DIST, "normal", StringComparison.OrdinalIgnoreCase))
            {
                Critical_1 = normal(P_1);
                Critical_2 = normal(P_2);
            }
            else if (string.Equals(DIST, "lognormal", StringComparison.OrdinalIgnoreCase))
            {
                Critical_1 = lognormal(P_1);
                Critical_2 = lognormal(P_2);
            }

            Percentile_1 = Critical_1;
            Percentile_2 = Critical_2;
        }
    }
}
