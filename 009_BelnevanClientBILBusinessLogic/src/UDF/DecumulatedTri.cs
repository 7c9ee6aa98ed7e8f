/*
 * Recovers increments from each row of a cumulative triangle by subtracting the previous column,
 * keeping the first column as it is.
 */
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public static class DecumulatedTri
    {
        // Converts cumulative loss triangle to incremental-over-time
        public static Matrix<double> DecumulateTri(Matrix<double> LT)
        {
            var newLT = LT;
            var maxN = newLT.NumRows - 1;
            var maxM = newLT.NumCols - 1;

            var decumulatedTri = MatrixModule.create(newLT.NumRows, newLT.NumCols, double.NaN);
            for (int i = 0; i <= maxN; i++)
            {
                for (int j = 0; j <= maxM; j++)
                {
                    // Unlike Cumulate, NaN is not stepped over: 100, NaN, 150 gives 100, NaN, NaN,
                    // so every value after a gap becomes NaN.
                    decumulatedTri[i, j] = j == 0 ? newLT[i, j] : newLT[i, j] - newLT[i, j - 1];
                }
            }
            return decumulatedTri;
        }
    }
}
