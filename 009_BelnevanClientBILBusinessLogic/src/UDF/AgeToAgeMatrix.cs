/*
 * Computes age-to-age factors from a cumulative triangle by dividing each cell into its right-hand
 * neighbour. The result has one fewer row and one fewer column than the input, so the last
 * exposure row is dropped.
 */
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public static class AgeToAgeMatrix
    {
        public static Matrix<double> AgeToAgeFact(Matrix<double> LT)
        {
            var retFacMatrix = LT;
            var retMatx = MatrixModule.create(retFacMatrix.NumRows - 1, retFacMatrix.NumCols - 1, double.NaN);
            for (int i = 0; i <= retFacMatrix.NumRows - 2; i++)
            {
                for (int j = 0; j <= retFacMatrix.NumCols - 2; j++)
                {
                    var numer = retFacMatrix[i, j + 1];
                    var denom = retFacMatrix[i, j];
                    // A NaN on either side gives NaN; for example 150 followed by 180 gives 1.2.
                    retMatx[i, j] = (double.IsNaN(numer) || double.IsNaN(denom)) ? double.NaN : numer / denom;
                }
            }
            return retMatx;
        }
    }
}
