/*
 * Builds a same-sized matrix where each row cell becomes its value plus its right neighbour's,
 * with the last column copied unchanged.
 */
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public static class CumulateTri
    {
        public static double[,] cumulateTri(double[,] LT)
        {
            var tagMatrix = MatrixModule.ofArray2D(LT);
            var result = new double[tagMatrix.NumRows, tagMatrix.NumCols];
            for (int i = 0; i < tagMatrix.NumRows; i++)
            {
                var n = tagMatrix[i, 0];
                int j = 0;
                for (int k = 1; k < tagMatrix.NumCols; k++)
                {
                    var m = tagMatrix[i, k];
                    // If either value is NaN the left value is kept, so row [1, 2, NaN] gives [3,
                    // 2, NaN].
                    result[i, j] = (double.IsNaN(n) || double.IsNaN(m)) ? n : n + m;
                    n = tagMatrix[i, k];
                    j++;
                }
                // The last column has no right neighbour, so its value is copied as is.
                result[i, j] = n;
            }
            return result;
        }
    }
}
