namespace RVMService
{
    /// <summary>
    /// Creates a two-dimensional array of width integer-[width] and length [height] populated with zero values. 
    /// </summary>
    public static class FillZero
    {
        /// <summary>
        /// Creates a two-dimensional array with dimensions integer-[width][height] with zero values.
        /// </summary>
        /// <param name="width">Width (number of arrays) for matrix to have.</param>
        /// <param name="height">Height (length of arrays) for matrix to have.</param>
        /// <returns>Two-dimensional array populated with zero values.</returns>
        public static int[][] Size(int width, int height)
        {
            // Same jagged layout as FillNaN.Size: width arrays, each of length height.
            int[][] output = new int[width][];

            for (int i = 0; i < width; i++)
            {
                output[i] = new int[height];
                for (int j = 0; j < height; j++)
                {
                    // A new int array is already zero-filled, so this loop changes no values.
                    output[i][j] = 0;
                }
            }

            return output;
        }
    }
}
