using System;
using System.Globalization;
namespace Belnevan.Client.Common
{
	/// <summary>
	///  Conversion of two-dimensional value arrays to arrays of doubles
	/// </summary>
	public static class ConvertSpecial
	{
		/// <summary>
		/// Convert an array to one specifically used for residual plotting
		/// </summary>
		/// <param name="MyValue">The array to convert</param>
		/// <returns>The coverted array, or null on error</returns>
		public static double[,] SpecialResidualPlotsConvert<T>(this T[,] MyValue)
		{
			// A null array returns null without reporting an error.
			if (MyValue == null)
			{ return null; }
			if (!MyValue.GetType().IsArray || MyValue.GetType().GetArrayRank() != 2)
			{
				ErrorHandler.Report("SpecialResidualPlotsConvert - Attempt to convert to 2d array, but data is a scalar or 1d array - no conversion done", null, ErrorHandler.ReportType.ERROR, null);
				return null; // Error
			}
			// The sizes come from GetUpperBound plus one, which assumes both dimensions start at
			// index 0.
			var newarray = new double[MyValue.GetUpperBound(0) + 1, MyValue.GetUpperBound(1) + 1];
			var DimensionOne = MyValue.GetUpperBound(0) + 1;
			var DimensionTwo = MyValue.GetUpperBound(1) + 1;
			for (var X = 0; X < DimensionOne; X++)
			{
				for (var Y = 0; Y < DimensionTwo; Y++)
				{
					// Conversion uses the invariant culture, so the string "1.5" becomes 1.5 on
					// any locale. An element that cannot be converted throws rather than yielding
					// null.
					newarray[X, Y] = Convert.ToDouble(MyValue[X, Y], CultureInfo.InvariantCulture);
				}
			}
			return newarray;
		}

		/// <summary>
		/// Convert a two-dimensional array to an array of doubles
		/// </summary>
		/// <param name="MyValue">The array to convert</param>
		/// <returns>The coverted array, or null on error</returns>
		public static double[,] SpecialConvert<T>(this T[,] MyValue)
		{
			if (MyValue == null)
			{ return null; }
			if (!MyValue.GetType().IsArray || MyValue.GetType().GetArrayRank() != 2)
			{
				ErrorHandler.Report("SpecialConvert - Attempt to convert to 2d array, but data is a scalar or 1d array - no conversion done", null, ErrorHandler.ReportType.ERROR, null);
				return null; // Error
			}
			// Produces the same values as SpecialResidualPlotsConvert for the same input.
			var myresult = new double[MyValue.GetUpperBound(0) + 1, MyValue.GetUpperBound(1) + 1];
			var DimensionOne = myresult.GetUpperBound(0) + 1;
			var DimensionTwo = myresult.GetUpperBound(1) + 1;
			for (var X = 0; X < DimensionOne; X++)
			{
				for (var Y = 0; Y < DimensionTwo; Y++)
				{
					myresult[X, Y] = Convert.ToDouble(MyValue[X, Y], CultureInfo.InvariantCulture);
				}
			}
			return myresult;
		}
	}
}
