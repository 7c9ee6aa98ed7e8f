/*
 * Holds a loss triangle in both incremental and cumulative form, deriving whichever one was not
 * supplied through Cumulate or DecumulatedTri. Each form is exposed as an F# matrix and as a 2D
 * array, along with the age-to-age link ratios from AgeToAgeMatrix.
 */
using Microsoft.FSharp.Math;

namespace Belnevan.Client.BIL.BusinessLogic.UDF
{
    public class LossTriangle
    {
        public Matrix<double> incrTriangle { get; }
        public double[,] incrTArray { get; }
        public Matrix<double> cumTriangle { get; }
        public double[,] cumTArray { get; }
        public double[,] linkRatios { get; }
        public double[,] linkRatiosRounded { get; }

        public LossTriangle(double[,] triMatrix, bool isIncrementalForm, DataStructure DS)
        {

            Matrix<double> triangleInFSharp = MatrixModule.ofArray2D(triMatrix);

            IsValidTriangle validityOfIndividualCellsInTri = new IsValidTriangle(DS);
            Matrix<double> validTriangle = validityOfIndividualCellsInTri.IsValidTri;

            // The supplied matrix serves directly as its own form; only the other form is
            // computed.
            Matrix<double> cumTriangle = isIncrementalForm == false ? triangleInFSharp : Cumulate.cumulateTri(triangleInFSharp);
            Matrix<double> incrTriangle =  isIncrementalForm ? triangleInFSharp : DecumulatedTri.DecumulateTri(triangleInFSharp);

            this.incrTriangle = incrTriangle;
            this.incrTArray = MatrixModule.toArray2D(incrTriangle);

            this.cumTriangle = cumTriangle;
            this.cumTArray = MatrixModule.toArray2D(cumTriangle);

            // Link ratios have one fewer row and column than the triangle; linkRatiosRounded is
            // computed the same way.
            this.linkRatios = MatrixModule.toArray2D(AgeToAgeMatrix.AgeToAgeFact(this.cumTriangle));
            this.linkRatiosRounded = MatrixModule.toArray2D(AgeToAgeMatrix.AgeToAgeFact(this.cumTriangle));
        }
    }
}
