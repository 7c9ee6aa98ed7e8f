/*
 * Adjusts cell lists for binding. On the way in, a single-cell list is padded with a second
 * reference to that cell; on the way back, repeated references are removed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Converters
{
	internal class DataCellsConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var cells = value as IList<ICellData>;
			if (cells == null || cells.Count != 1)
			{
				return value;
			}

			var c = cells.FirstOrDefault();
			if (c == null)
			{
				return value;
			}

			// Mutates the bound list itself, so [A] becomes [A, A].
			cells.Add(c);
			return cells;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var selectedCells = value as IList<ICellData>;
			if (selectedCells == null)
			{
				return value;
			}

			for (int i = 0; i < selectedCells.Count; i++)
			{
				var firstListCell = selectedCells[i];
				for (int j = 0; j < selectedCells.Count; j++)
				{
					var secondListCell = selectedCells[j];
					// Compared by reference, since == on an interface type is reference equality.
					if (i != j && firstListCell == secondListCell)
					{
						selectedCells.RemoveAt(j);
					}
				}
			}

			return selectedCells;
		}
	}
}
