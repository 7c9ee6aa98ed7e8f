/*
 * Resolves formula references: tokens by id, refreshed token names, data objects of a category
 * from the catalog, and category suffixes.
 */
using System;
using System.Collections.Generic;

using Prirebex.Model;
using Prirebex.Model.Interface;

namespace Belnevan.Client.Common.Interfaces
{
	public interface IFormulaNamespace
	{
		FormulaToken GetDataItem(Int32 id);
		FormulaToken UpdateName(FormulaToken original);
		IEnumerable<Tuple<CatalogItem,DataObjectStatus>> LoadDataObjects(DataObjectCategory category);
		string GetSuffix(DataObjectCategory cat);
	}
}
