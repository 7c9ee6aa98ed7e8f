/*
 * Read-only description of a data object that formulas can reference, able to produce its
 * FormulaToken.
 */
using System;
using Prirebex.Model.Interface;

namespace Belnevan.Client.Common.Interfaces
{
	public interface IFormulaDataItem
	{
		Int32 Id { get; }
		string Name { get; }
		string Prefix { get; }
		string UniqueName { get; }
		bool HasData { get; }
		DataObjectCategory Category { get; }
		FormulaToken GetToken();
	}
}
