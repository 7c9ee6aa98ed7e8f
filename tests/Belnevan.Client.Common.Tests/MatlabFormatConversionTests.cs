/*
 * Tests the extension methods that turn arrays into text and back. Commas separate columns and
 * semicolons separate rows, so a 2×2 matrix becomes two comma lists joined by a semicolon. The
 * tests cover null and empty cells, Inf, boolean spellings, padding of short rows, rejection of
 * text with the wrong shape, side-by-side matrices, and N_ReDim.
 */
using System;
using SyvaLio;
using Xunit;

namespace Belnevan.Client.Common.Tests
{
    public class MatlabFormatConversionTests
    {
        [Fact]
        public void Values_round_trip_through_the_matrix_strings()
        {
            var matrix = new[,] { { 1.5, -2 }, { 3, 1e-3 } };
            // Rows {1.5, -2} and {3, 0.001} give "1.5,-2;3,0.001", and parsing that text restores
            // the same values.
            Assert.Equal("1.5,-2;3,0.001", matrix.N_ToMatrixString());
            Assert.Equal(matrix, matrix.N_ToMatrixString().N_FromMatrixString<double>());

            Assert.Equal(new[] { 1.5, 2, 3 }, new[] { 1.5, 2, 3 }.N_ToRowVectorString().N_FromRowVectorString<double>());
            Assert.Equal(new[] { 4, 5 }, new[] { 4, 5 }.N_ToColumnVectorString().N_FromColVectorString<int>());
            Assert.Equal(new[,] { { "a", "b" }, { "c", "d" } }, "a,b;c,d".N_FromMatrixString<string>());
            Assert.Equal(new[,] { { 1, 2 }, { 3, 4 } }, new[,] { { 1, 2 }, { 3, 4 } }.N_ToMatrixString().N_FromMatrixString<int>());
        }

        [Fact]
        public void A_null_element_leaves_an_empty_slot_in_rows_and_columns()
        {
            // A null element leaves nothing between its two separators.
            Assert.Equal("a,,c", new[] { "a", null, "c" }.N_ToRowVectorString());
            Assert.Equal("a;;c", new[] { "a", null, "c" }.N_ToColumnVectorString());
        }

        /// <summary>
        /// An empty cell reads as NaN and Inf/-Inf as infinities. Spaces around a number and
        /// exponent notation ("1e3" gives 1000) are accepted.
        /// </summary>
        [Theory]
        [InlineData("1,,Inf,-Inf", new[] { 1, double.NaN, double.PositiveInfinity, double.NegativeInfinity })]
        [InlineData(" 2.5 ,1e3", new[] { 2.5, 1000 })]
        public void Row_vectors_read_empty_cells_as_NaN_and_Inf_as_infinity(string text, double[] expected)
        {
            Assert.Equal(expected, text.N_FromRowVectorString<double>());
        }

        [Fact]
        public void Booleans_read_as_the_project_reads_flags()
        {
            // "True", "0", "yes" and "F" read as true, false, true, false.
            Assert.Equal(new[] { true, false, true, false }, "True,0,yes,F".N_FromRowVectorString<bool>());
        }

        [Fact]
        public void A_short_row_is_padded()
        {
            // The second row has one cell, so it is padded to two: with NaN for double and with ""
            // for string.
            Assert.Equal(new[,] { { 1, 2 }, { 3, double.NaN } }, "1,2;3".N_FromMatrixString<double>());
            Assert.Equal(new[,] { { "1", "2" }, { "3", "" } }, "1,2;3".N_FromMatrixString<string>());
        }

        [Fact]
        public void Vectors_refuse_text_that_would_lose_values()
        {
            // Two rows of two cells cannot fit one vector. Assert.Throws requires exactly
            // Exception, not a subclass.
            Assert.Throws<Exception>(() => "1,2;3,4".N_FromRowVectorString<double>());
            Assert.Throws<Exception>(() => "1,2;3,4".N_FromColVectorString<double>());
        }

        [Fact]
        public void Empty_text_gives_null()
        {
            Assert.Null("".N_FromRowVectorString<double>());
            Assert.Null(((string)null).N_FromMatrixString<string>());
        }

        [Fact]
        public void Side_by_side_matrices_and_redimensioning()
        {
            // Two 2×1 columns are set side by side, giving the rows "1,3" and "2,4".
            Assert.Equal("1,3;2,4", CalsavexMatlabFormatConversions.NN_ToMatrixString(new double[,] { { 1 }, { 2 } }, new double[,] { { 3 }, { 4 } }));
            // Traced: {7,8} placed in length 4 moves one place on, with zeros around it. In 2D,
            // the 7 lands in row 1, column 0.
            Assert.Equal(new[] { 0, 7, 8, 0 }, new[] { 7, 8 }.N_ReDim(4, 0, 1));
            Assert.Equal(new[,] { { 0, 0 }, { 7, 0 } }, new[,] { { 7 } }.N_ReDim(2, 2, 0, 1));
        }

        [Fact]
        public void Redimensioning_to_the_same_shape_still_shifts_the_rows()
        {
            // At the same size the shift still applies: {7,8} becomes {0,7}, and the last row of
            // the 2×2 drops off.
            Assert.Equal(new[] { 0, 7 }, new[] { 7, 8 }.N_ReDim(2, 0, 1));
            Assert.Equal(new[,] { { 0, 0 }, { 7, 8 } }, new[,] { { 7, 8 }, { 9, 10 } }.N_ReDim(2, 2, 0, 1));
        }
    }
}
