/*
 * Judges whether a token list forms a valid formula.
 */
using System.Collections.Generic;

using Prirebex.Model.Interface;

namespace Belnevan.Client.Common.Interfaces
{
	public interface IFormulaValidator
	{
		bool IsFormulaValid(IList<FormulaToken> formula);
	}
}
