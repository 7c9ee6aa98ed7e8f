using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;


namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    /// <summary>
    /// Volume Weighted Average: This class outputs a volume weighted average over a number of periods specified 
    /// specified by the latest argument. This has a number of uses when applied globally or by row. For example
    /// the average severity by accident year or the averge frequncey by accident year over a number of accident
    /// years specified by the latest vector.
    /// </summary>
    /// <example>
    /// Say we wish to find a volume weighted average over three and four accident years for matrix A:
    /// A &lt;- matrix(rgamma(20, 200, .1) , nrow = 4, ncol = 5)
    /// A.sevWtdAVG &lt;- VolWtdAverageLinkRatioMatrix(A, c(3,4))
    /// 
    /// The volume weighted average outputs are then:
    /// A.sevWtdAVG$VolumeWeightedAverage
    ///           [,1]     [,2]     [,3]     [,4]
    /// [1,] 2364.9870 2602.589 2027.376 2750.325
    /// [2,] 0.0000000 2516.097 2319.196 2657.161
    /// 
    /// A.sevWtdAVG$VolumeWeightedAverageToUltimate
    ///          [,1]  [,2]     [,3]     [,4]     [,5]
    /// [1,] 1.000000 1.000 2027.376 4064.142 3993.265
    /// [2,] 1.000000 1.000 2027.376 2027.376 2046.685
    /// </example>
    public class VolWtdAverageLinkRatioMatrix
    {
        public double[,] VolumeWeightedAverage { get; private set; }

        public double[,] VolumeWeightedAverageToUltimate { get; private set; }

        public VolWtdAverageLinkRatioMatrix(LossTriangle LT, int[] latest, double? tf = null)
        { 
            var data = LT.cumTriangle;
            int numAccidents = data.NumCols;
            var ATAMatrix = AgeToAgeMatrix.AgeToAgeFact(LT.cumTriangle);
            var ATAMatrixTranspose = ATAMatrix.Transpose;

            var latestIndex = 0;
            var column = 0;
            double[,] Denominator = new double[latest.Length, numAccidents - 1];

            for (latestIndex = 0; latestIndex < latest.Length; latestIndex++)
            {
                for (column = 0; column < numAccidents - 1; column++)
                {
                    // Reading each column bottom-up with NaN cells dropped, Skip(1) removes the
                    // latest diagonal cell, which has no next-age value. The denominator then uses
                    // only cells that the next column's sum can pair with.
                    var columnValues = data.Column(column).ToArray().Reverse().Where(n => !double.IsNaN(n)).Skip(1);
                    // A latest value of 0 means use every available period; any other value is
                    // capped at what the column holds. With no usable cells the denominator
                    // becomes NaN, and so does the ratio.
                    var numTempRows = latest[latestIndex] == 0 ? columnValues.Count() : Math.Min(latest[latestIndex], columnValues.Count());
                    Denominator[latestIndex, column] = numTempRows > 0 ? columnValues.Take(numTempRows).Sum() : double.NaN;
                }
            }

            double[,] Output = new double[latest.Length, numAccidents - 1];

            //Index
            for (int index = 0; index < latest.Length; index++)
            {
                for (int indexx = 1; indexx < numAccidents; indexx++)
                {
                    var columnValues = data.Column(indexx).ToArray().Reverse().Where(n => !double.IsNaN(n));
                    // The same count rule as the denominator applies here. Column indexx is paired
                    // with denominator column indexx - 1, so each ratio divides age k+1 volume by
                    // age k volume.
                    var numTempRows = latest[index] == 0 ? columnValues.Count() : Math.Min(latest[index], columnValues.Count());
                    var NumbWithIndex = columnValues.Take(numTempRows).Sum();
                    Output[index, indexx - 1] = NumbWithIndex / Denominator[index, indexx - 1];
                }
            }

            var CombLastAvgLDF = Microsoft.FSharp.Math.MatrixModule.ofArray2D(Output);
            var tailFactor = new double[] { tf ?? 1.0 };

            var fullAvgLDF = new double[CombLastAvgLDF.NumRows, numAccidents];
            var cumAvgLDF = new double[CombLastAvgLDF.NumRows, numAccidents - 1];

            for (var i = 0; i < CombLastAvgLDF.NumRows; i++)
            {
                var ccLDF = CombLastAvgLDF.Row(i).ToArray();
                // The tail factor (1.0 when tf is null) goes in front of the reversed ratios.
                // Reversing again puts it last, so each VolumeWeightedAverage row is the ratios
                // followed by the tail, numAccidents entries wide.
                var fullRow = tailFactor.Concat(ccLDF.Reverse()).ToArray();
                var cumRow = fullRow.Reverse().ToArray();
                for (int i2 = 0; i2 < fullRow.Length; i2++)
                {
                    fullAvgLDF[i, i2] = cumRow[i2];
                }

                Double accFactor = 1.0;
                var index = 0;
                var index1 = ccLDF.Length - 1;
                // This is a running product from the last ratio backwards, so cumAvgLDF[i, k] is
                // the product of ratios k through the end. The tail factor is not included. For
                // example, ratios 1.5, 1.2 give 1.8, 1.2.
                while (index < ccLDF.Length)
                {
                    accFactor = ccLDF[index1] * accFactor;
                    cumAvgLDF[i, index1] = accFactor;
                    index++;
                    index1--;
                }

            }

            VolumeWeightedAverage = fullAvgLDF;
            VolumeWeightedAverageToUltimate = cumAvgLDF;
        }

    }


}
