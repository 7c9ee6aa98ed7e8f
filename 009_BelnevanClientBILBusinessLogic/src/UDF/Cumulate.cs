/*
 * Converts an incremental triangle to cumulative form using a running sum along each row; for
 * example 100, 20, 30 gives 100, 120, 150.
 */
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public static class Cumulate
    {
        public static Matrix<double> cumulateTri(Matrix<double> LT)
        {
            var incLossTri = LT;
            var retCumTri = MatrixModule.create(incLossTri.NumRows, incLossTri.NumCols, double.NaN);
            for (int i = 0; i < incLossTri.NumRows; i++)
            {
                var sum = 0.0;
                for (int j = 0; j < incLossTri.NumCols; j++)
                {
                    // After a NaN the running sum becomes the cell's own value, so the next cell
                    // restarts from its increment: 100, NaN, 50 gives 100, NaN, 50.
                    retCumTri[i, j] = (double.IsNaN(sum) || double.IsNaN(incLossTri[i, j])) ? incLossTri[i, j] : incLossTri[i, j] + sum;
                    sum = retCumTri[i, j];
                }
            }
            return retCumTri;
        }
    }
}
