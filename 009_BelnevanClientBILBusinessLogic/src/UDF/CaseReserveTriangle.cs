/*
 * Derives case reserves as the incurred cumulative triangle minus the paid one. It then divides
 * each paid increment and each incurred increment by the case reserve one development age earlier.
 * All three results are exposed as 2D arrays.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class CaseReserveTriangle
    {
        public double[,] CaseCumTri { get; private set; }
        public double[,] RatioCaseToPrevPaid { get; private set; }
        public double[,] RatioCaseToPrevIncd { get; private set; }

        public CaseReserveTriangle(LossTriangle Incd, LossTriangle Paid)
        {
            // F# matrix subtraction needs both triangles to have the same dimensions.
            var caseCumMatrix = Incd.cumTriangle - Paid.cumTriangle;
            // Increments from the second column onward, so column j here lines up with case
            // reserve column j, one age earlier.
            var PaidIncrTri = Paid.incrTriangle.GetSlice(FSharpOption<int>.Some(0), FSharpOption<int>.None, FSharpOption<int>.Some(1), FSharpOption<int>.None);
            var IncdIncrTri = Incd.incrTriangle.GetSlice(FSharpOption<int>.Some(0), FSharpOption<int>.None, FSharpOption<int>.Some(1), FSharpOption<int>.None);

            // The case reserve columns except the last are the ones that have a following
            // increment.
            var CaseCumL1toN = caseCumMatrix.GetSlice(FSharpOption<int>.Some(0), FSharpOption<int>.None, FSharpOption<int>.Some(0), FSharpOption<int>.Some(caseCumMatrix.NumCols - 2));
            // Taking reciprocals lets the element-wise product act as division; a zero reserve
            // gives infinity and a NaN stays NaN.
            var CaseInv = MatrixModule.map(FSharpFunc<double, double>.FromConverter(x => 1.0 / x), CaseCumL1toN);

            var CaseToPrevPaid = MatrixModule.cptMul(PaidIncrTri, CaseInv);
            var CaseToPrevIncd = MatrixModule.cptMul(IncdIncrTri, CaseInv);

            CaseCumTri = MatrixModule.toArray2D(caseCumMatrix);
            RatioCaseToPrevPaid = MatrixModule.toArray2D(CaseToPrevPaid);
            RatioCaseToPrevIncd = MatrixModule.toArray2D(CaseToPrevIncd);
        }
    }
}
