/*
 * Builds three exposure-by-development masks from a DataStructure. A cell holds 1.0 when its
 * evaluation date is on or before, exactly at, or strictly before the as-of date; every other cell
 * stays NaN.
 */
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class IsValidTriangle
    {
        public Matrix<double> IsValidTri { get; private set; }
        public Matrix<double> IsLatestDiag { get; private set; }
        public Matrix<double> IsFactorMatrix { get; private set; }

        public IsValidTriangle(DataStructure DS)
        {
            var numexp = DS.numexp;
            var numdev = DS.numdev;
            var devAges = DS.devAges;
            var lendev = DS.lendev;
            var expDates = DS.expDates;
            var asofdate = DS.asofdate;
            var isValidTri = MatrixModule.create(numexp, numdev, double.NaN);
            var isLatestDiag = MatrixModule.create(numexp, numdev, double.NaN);
            var isFactorMatrix = MatrixModule.create(numexp, numdev, double.NaN);

            for (int i = 0; i < numexp; i++)
            {
                for (int j = 0; j < numdev; j++)
                {
                    // Evaluation date is the exposure date plus age minus one development length;
                    // for example 31 Dec 2020 at age 12 with lendev 12 is 31 Dec 2020, so that
                    // cell is on the diagonal when that is the as-of date.
                    var evalDate = expDates[i].AddMonths(devAges[j] - lendev);
                    if (evalDate <= asofdate) isValidTri[i, j] = 1.0;
                    if (evalDate == asofdate) isLatestDiag[i, j] = 1.0;
                    if (evalDate < asofdate) isFactorMatrix[i, j] = 1.0;
                }
            }

            IsValidTri = isValidTri;
            IsLatestDiag = isLatestDiag;
            IsFactorMatrix = isFactorMatrix;
        }
    }
}
