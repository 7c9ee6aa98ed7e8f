/*
 * Wraps the column definitions that have a formula as ColumnDefinitionVM items, renaming each
 * formula element through the namespace's UpdateName.
 */
using System.Collections.Generic;
using System.Linq;
using Belnevan.Client.Common;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
	public class ColumnDefinitionCollectionVM : System.Collections.ObjectModel.ObservableCollection<ColumnDefinitionVM>
	{
		public ColumnDefinitionCollectionVM(IEnumerable<ColumnDefinition> collection, IFormulaNamespace fns)
		{
			int displayOrder = 0;
			foreach (ColumnDefinition col in collection)
			{
				if (col.Formula == null)
				{
					continue;
				}

				// displayOrder advances only for kept columns, so if the first of three columns
				// has no formula, the other two get 0 and 1.
				Add(new ColumnDefinitionVM(col, displayOrder++, col.Formula.Select(fns.UpdateName).ToList()));
			}
		}
	}
}
