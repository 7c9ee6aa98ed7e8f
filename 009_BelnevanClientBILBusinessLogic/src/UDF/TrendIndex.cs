/*
 * Turns per-period rates into a cumulative trend index: each entry compounds (1 + rate/12) over
 * the DS.lendev interval, for its own period and every later one.
 */
using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;


namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class TrendIndex
    {
        public double[] trendIndx { get; private set; }

        public TrendIndex(double[] DC, DataStructure DS)
        {

            List<Tuple<int, double>> decayRateWithIndex = new List<Tuple<int, double>>();
            for (int i = 0; i < DC.Length; i++)
            {
                decayRateWithIndex.Add(new Tuple<int, double>(i, DC[DC.Length - i - 1]));
            }

            double interval = DS.lendev;

            // Only the last rate (pair index 0) gets half the interval, so the final period is
            // compounded half as long.
            Func<Tuple<int, double>, double> aggFunction = (pair) => pair.Item1 != 0 ? Math.Pow(1 + (pair.Item2 / 12), interval) : Math.Pow(1 + (pair.Item2 / 12), interval / 2);

            trendIndx = new double[DC.Length];
            double exponentStep = 1;
            int indexPrev = 0;
            int indexCurr = DC.Length - 1;

            while (indexPrev < DC.Length)
            {
                //Progressive accumulation (by definition)
                exponentStep = aggFunction(decayRateWithIndex[indexPrev]) * exponentStep;
                // Example: DC = {0.12, 0.12} with lendev 12 gives trendIndx[1] = 1.01^6 ≈ 1.0615
                // and trendIndx[0] = 1.0615 × 1.01^12 ≈ 1.1961.
                trendIndx[indexCurr] = exponentStep;
                indexPrev++;
                indexCurr--;
            }
        }

    }

}
