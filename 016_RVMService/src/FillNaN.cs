namespace RVMService
{
    /// <summary>
    /// Creates a two-dimensional array of width double-[width] and length [height] populated with NaN values. 
    /// </summary>
    public static class FillNaN
    {
        /// <summary>
        /// Creates a two-dimensional array with dimensions double-[width][height] with NaN values.
        /// </summary>
        /// <param name="width">Width (number of arrays) for matrix to have.</param>
        /// <param name="height">Height (length of arrays) for matrix to have.</param>
        /// <returns>Two-dimensional array populated with NaN values.</returns>
        public static double[][] Size(int width, int height)
        {
            // The outer index is the width and each inner array is one column of length height;
            // rows are allocated separately so they are jagged and could later differ in length.
            double[][] output = new double[width][];

            for (int i = 0; i < width; i++)
            {
                output[i] = new double[height];
                for (int j = 0; j < height; j++)
                {
                    // NaN rather than zero marks a cell as having no data, so missing points stay
                    // distinguishable from real zero values.
                    output[i][j] = double.NaN;
                }
            }

            return output;
        }

        /// <summary>
        /// Creates a vector with length [width] with NaN values.
        /// </summary>
        /// <param name="width">Length for vector.</param>
        /// <returns>An array with width [width] with NaN values</returns>
        public static double[] Size(int width)
        {
            double[] output = new double[width];

            // A zero width yields an empty array; a negative width throws before this loop is
            // reached.
            for (int i = 0; i < width; i++)
            {
                output[i] = double.NaN;
            }

            return output;
        }
    }

    /// <summary>
    /// Boolean counterpart of FillNaN, laid out as width arrays of length height.
    /// </summary>
    public static class FillFalse
    {
        /// <summary>
        /// Creates a two-dimensional boolean array of width boolean-[width] and length [height] populated with False values. 
        /// </summary>
        /// <param name="width">Width (number of arrays) for matrix to have.</param>
        /// <param name="height">Height (length of arrays) for matrix to have.</param>
        /// <returns>Two-dimensional array populated with False values.</returns>
        public static bool[][] Size(int width, int height)
        {
            bool[][] output = new bool[width][];

            for (int i = 0; i < width; i++)
            {
                output[i] = new bool[height];
                for (int j = 0; j < height; j++)
                {
                    // Freshly allocated bool arrays already hold false, so this assignment only
                    // makes the intent explicit.
                    output[i][j] = false;
                }
            }

            return output;
        }
    }
}
