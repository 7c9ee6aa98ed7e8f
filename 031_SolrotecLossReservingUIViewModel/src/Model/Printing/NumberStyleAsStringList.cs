/*
 * Lists the display strings of the three number styles in the order Integer, capital letters,
 * lower letters, and maps between style and string. MapNumberStyleToString returns the digit form
 * for any style that is not a letter style. MapStringToNumberStyle throws ArgumentException for
 * any other text.
 */
using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
	public class NumberStyleAsStringList : List<string>
	{
		#region Constructors
		public NumberStyleAsStringList()
		{
			Add(MapNumberStyleToString(NumberStyle.Integer));
			Add(MapNumberStyleToString(NumberStyle.CapitalLetter));
			Add(MapNumberStyleToString(NumberStyle.Lowerletter));
		}
		#endregion

		#region Public Static Methods
		public static string MapNumberStyleToString(NumberStyle ns)
		{
			if (ns == NumberStyle.CapitalLetter) return "A,B,C...";
			if (ns == NumberStyle.Lowerletter) return "a,b,c...";
			return "1,2,3...";
		}
		public static NumberStyle MapStringToNumberStyle(string style)
		{
			if (style == "A,B,C...") return NumberStyle.CapitalLetter;
			if (style == "a,b,c...") return NumberStyle.Lowerletter;
			if (style == "1,2,3...") return NumberStyle.Integer;
			throw new ArgumentException("");
		}

		#endregion
	}
}
