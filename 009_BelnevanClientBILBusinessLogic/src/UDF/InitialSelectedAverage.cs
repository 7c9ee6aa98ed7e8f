/*
 * Averages each row over the columns picked by Columns(0, 5), then returns those row averages
 * followed by their total.
 */
using System;
using System.Linq;
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class InitialSelectedAverage
    {
        public double[] SelectedTotalUnpaidAverage { get; private set; }

        public InitialSelectedAverage(double[,] summaryMatrix)
        {
            Matrix<double> summDataInFSharp = MatrixModule.ofArray2D(summaryMatrix);
            Matrix<double> summaryColsMatrix = summDataInFSharp.Columns(0, 5);
            // "Summary" machinations
            var rowCount = summDataInFSharp.NumRows;
            var Averages = new double [rowCount];
            for (int row = 0; row < rowCount; row++)
            {
                // A NaN in a row makes that row's average, and so the total, NaN.
                Averages[row] = Enumerable.Average(summaryColsMatrix.Row(row));
            }   // Average array

            var SummaryAvgSum = Averages.Sum(); 
            // Putting the total in front of the reversed averages and then reversing everything
            // leaves the averages in row order with the total last; for example 10 and 20 give 10,
            // 20, 30.
            var SummaryAvgMatrixBits = new[] { SummaryAvgSum }.Concat(Enumerable.Reverse(Averages)); 
            var summaryslashed = Enumerable.Reverse(SummaryAvgMatrixBits);
            SelectedTotalUnpaidAverage = Enumerable.ToArray(summaryslashed);
        }
    }
}
