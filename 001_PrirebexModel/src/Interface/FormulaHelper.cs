namespace Prirebex.Model.Interface {
	using System;
	using System.Collections.Generic;
	using System.Linq;

	public static class FormulaHelper {
		public static IList<FormulaToken> Empty = new FormulaToken[0];

		public static string ToFormulaString(this IList<FormulaToken> formula) {
			if (formula == null || formula.Count == 0) 
				return string.Empty;
			formula = GetModifiedInputFormulaForDisplay(formula).Item2;
			// A token whose user text differs from its internal text is shown in quotes.
			return string.Join(" ", formula.Select(t => (t.User == t.Internal ? t.User : "\"" + t.User + "\"")));
		}

		public static bool IsEmpty(this IList<FormulaToken> formula) {
			return formula == null || formula.Count == 0;
		}
		public static bool IsHistoricalOrEmpty(this IList<FormulaToken> formula) {
			return formula.IsEmpty() || formula.Contains(FormulaToken.Historical);
		}
		/// <summary>
		/// Null and zero-length formulas count as equal to each other.
		/// </summary>
		public static bool Equals(this IList<FormulaToken> f1, IList<FormulaToken> f2) {
			if (f1.IsEmpty()) return f2.IsEmpty();
			if (f2.IsEmpty())
				return false;
			if (f1.Count != f2.Count)
				return false;
			return !f1.Where((t, i) => !t.Equals(f2[i])).Any();
		}

		/// <summary>
		/// To view a formula for user.  Remove the leading history and surrounding parenthesis.
		/// <div>The caller must determine whether the formula has leading history based on the context</div>
		/// </summary>
		public static (bool removedHistory, IList<FormulaToken> formula) GetModifiedInputFormulaForDisplay(IList<FormulaToken> formula) {
			// Only formulas starting with Historical are stripped. Anything else comes back
			// unchanged, including null.
			if (formula == null || formula.Count == 0 || formula[0] != FormulaToken.Historical) 
				return (false, formula);
			// remove the first two tokens and the last one: leading Historical, leading parenthesis, and trailing parenthesis
			var excludeIndexes = new List<int> {0,1, formula.Count-1 };
			// Assumes the shape made by GetModifiedInputFormulaForInternalUse, so the two methods
			// are inverses for display.
			formula = formula
				.Select((token, i) => excludeIndexes.Contains(i) ? null : token).Where(NotNull)
				.ToList();
			bool NotNull(FormulaToken token) => token != null;
			return (true, formula);
		}
		public static IList<FormulaToken> GetModifiedInputFormulaForInternalUse(IList<FormulaToken> formula) {
			// Wraps the formula as Historical ( ... ), which is the form the display method strips
			// off.
			var list =  new List<FormulaToken> { FormulaToken.Historical, FormulaToken.LeftParen };
			list.AddRange(formula);
			list.Add(FormulaToken.RightParen);
			return list;
		}
	}
}
