// Stand-in for the F# PowerPack's Microsoft.FSharp.Math.MatrixModule and VectorModule (not served):
// the functions the project calls to build, convert and combine matrices and vectors of double.
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;

namespace Microsoft.FSharp.Math
{
    public static class MatrixModule
    {
        public static Matrix<double> create(int rows, int cols, double value)
        {
            var values = new double[rows, cols];
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    values[i, j] = value;
            return new Matrix<double>(values);
        }

        public static Matrix<double> ofArray2D(double[,] values) => new Matrix<double>((double[,])values.Clone());

        public static double[,] toArray2D(Matrix<double> m) => m.ToArray2D();

        public static Matrix<double> map(FSharpFunc<double, double> f, Matrix<double> m) => m.Zip(m, (x, _) => f.Invoke(x));

        /// <summary>Pointwise (cell by cell) product.</summary>
        public static Matrix<double> cptMul(Matrix<double> a, Matrix<double> b) => a.Zip(b, (x, y) => x * y);
    }

    public static class VectorModule
    {
        public static Vector<double> ofSeq(IEnumerable<double> values) => new Vector<double>(values.ToArray());

        public static Vector<double> ofArray(double[] values) => new Vector<double>((double[])values.Clone());

        public static class Generic
        {
            public static Vector<T> ofArray<T>(T[] values) => new Vector<T>((T[])values.Clone());
        }
    }
}
