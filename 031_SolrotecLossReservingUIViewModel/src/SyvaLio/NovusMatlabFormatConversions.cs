namespace SyvaLio
{
    /// <summary>
    /// The engine text formats of <see cref="CalsavexMatlabFormatConversions"/> in the extension
    /// forms the tables call them in.
    /// </summary>
    public static class NovusMatlabFormatConversions
    {
        /// <summary>One matrix in the multi-matrix text format.</summary>
        public static string NN_ToMatrixString<T>(this T[,] matrix)
        {
            return CalsavexMatlabFormatConversions.NN_ToMatrixString(matrix);
        }

        public static string NN_ToMatrixString<T>(this T[][,] matrices)
        {
            return CalsavexMatlabFormatConversions.NN_ToMatrixString(matrices);
        }
    }

    /// <summary>
    /// <see cref="CalsavexReDimensioning"/> without a row offset: existing elements keep their
    /// places.
    /// </summary>
    public static class NovusReDimensioning
    {
        public static T[] N_ReDim<T>(this T[] source, int newLength, T defaultNewElementsTo)
        {
            return CalsavexReDimensioning.N_ReDim(source, newLength, defaultNewElementsTo, 0);
        }
    }
}
