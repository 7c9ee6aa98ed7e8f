using System;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel
{
	/// <summary>
	/// Extension methods for Arrays.
	/// </summary>
	public static class ArrayExtension
	{
		/// <summary>
		/// Gets a submatrix.
		/// </summary>
		/// <returns>An object representing the submatrix.</returns>
		/// <param name="obj">Object.</param>
		/// <param name="startCol">Start col.</param>
		public static T GetSubMatrix<T>(this T obj, int startCol, int endCol = -1) where T : class
		{
			// Copies columns startCol through endCol inclusive and keeps every row; with endCol =
			// -1 it copies the single column startCol.
			Array				theMatrixAsArray;

			theMatrixAsArray = obj as Array;
			if (theMatrixAsArray == null)
				return null;

			if (endCol == -1)
				endCol = startCol;

			int				MaxRow, MaxColumn;

			MaxRow = theMatrixAsArray.GetUpperBound (0);
			// For example, startCol 2 and endCol 4 give a width of 2 here, so 3 columns are
			// copied.
			MaxColumn = endCol - startCol;

			Array				newValues;

			newValues = Array.CreateInstance (theMatrixAsArray.GetType ().GetElementType (), MaxRow + 1, MaxColumn + 1);

			for (int Item = 0; Item <= MaxColumn; Item++) {
				for (int Num = 0; Num <= MaxRow; Num++) {
					newValues.SetValue (theMatrixAsArray.GetValue (Num, Item + startCol), Num, Item);
					}
				}

			return newValues as T;
			}

		/// <summary>
		/// Gets a sub row for one line arrays.
		/// </summary>
		/// <returns>An object representing the sub row.</returns>
		/// <param name="obj">Object.</param>
		/// <param name="startCol">Start col.</param>
		/// <param name="endCol">End col.</param>
		public static T GetSubRow<T>(this T obj, int startCol, int endCol = -1) where T : class
		{
			// The one-dimensional version: copies elements startCol through endCol inclusive, so
			// 1..3 gives 3 items.
			Array				theMatrixAsArray;

			theMatrixAsArray = obj as Array;
			if (theMatrixAsArray == null)
				return default(T);

			if (endCol == -1)
				endCol = startCol;

			int				MaxColumn;

			MaxColumn = endCol - startCol;

			Array				newValues;

			//  the second "dimension" is ignored...
			newValues = Array.CreateInstance (theMatrixAsArray.GetType ().GetElementType (), MaxColumn + 1);

			for (int Item = 0; Item <= MaxColumn; Item++) {
				newValues.SetValue (theMatrixAsArray.GetValue (Item + startCol), Item);
				}

			return newValues as T;
			}


		/// <summary>
		/// Convert a boolean array to string, with conversion of True/False to 1/0.
		/// </summary>
		/// <returns>A string based on 0/1.</returns>
		/// <param name="array">Array.</param>
		public static string ToString0_1(this Boolean[] array)
		{
			// For example, {true,false,true} becomes "1,0,1"; an empty array gives an empty
			// string.
			return string.Join(",", array.Select(b => b ? "1" : "0").ToArray());
		}
		}
	}
