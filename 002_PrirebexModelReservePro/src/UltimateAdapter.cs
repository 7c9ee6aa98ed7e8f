/*
 * Shows column 0 of the target input's cumulative table as a series. Values, row count, sum,
 * number format and title are read from the target on each call, with fallbacks when it is null.
 * Cell notes are read from the supplied container at column 0, and writes of values or notes are
 * ignored.
 */
using Prirebex.Model.Interface;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prirebex.Model.ReservePro
{
	internal class UltimateAdapter : ISeriesModel
	{
		private readonly IInputModel _target;
		private ICellNoteContainer _notes;

		public UltimateAdapter(IInputModel target, ICellNoteContainer notes)
		{
			_target = target;
			_notes = notes;
		}

		IInputModel GetUltimate()
		{
			return _target;
		}

		public bool IsReferenceSource { get { return false; } }
		public CellState GetCellState(int x)
		{
			return CellState.Editable;
		}

		public void Compress(Compression compression)
		{
		}

		public DoubleValue GetValue(int x)
		{
			var u = GetUltimate();
			// A null target reads as NaN for every row.
			return u == null ? double.NaN : u.Cumulative.GetValue(x, 0);
		}

		public void SetValue(int x, double val)
		{
		}

		public IList<FormulaToken> Formula
		{
			get
			{
				return null;
			}
		}

		public int GetCount()
		{
			var u = GetUltimate();
			// The row count is that of column 0, so the count and GetAllValues agree.
			if (u != null)
				return u.Cumulative.GetCount(0);
			else
				return 0;
		}

		public bool IsHidden { get { return false; } }

		public SeriesType Type { get { return SeriesType.Actual; } }

		public IEnumerable<ITableReference> SourceTables
		{
			get
			{
				return Enumerable.Empty<ITableReference>();
			}
		}

		private IEnumerable<double> GetAllValues()
		{
			var u = GetUltimate();
			if (u != null)
			{
				var data = u.Cumulative;
				var rows = data.GetCount(0);
				for (int k = 0; k < rows; k++)
				{
					yield return data.GetValue(k, 0);
				}
			}
		}

		public double GetAggregate(AggregateFunctions agFunc, int subIndex)
		{
			// The function and sub-index are not checked, so any aggregate request returns the sum
			// of column 0.
			return AggregateCalculator.Sum(GetAllValues());
		}

		public string NumberFormat
		{
			get
			{
				var u = GetUltimate();
				if (u != null)
					return u.NumberFormat;
				// Falls back to "N" when there is no target.
				return "N";
			}
		}

		public string Title
		{
			get
			{
				var u = GetUltimate();
				if (u != null)
					return u.CatalogRef.ShortName;
				return string.Empty;
			}
		}

		public void InsertOrUpdateCellNote(int x, string note)
		{
		}

		public void DeleteCellNote(int x)
		{
		}

		public string GetCellNote(int x)
		{
			// Notes come from the note container given at construction, at column 0.
			return _notes.GetCellNote(x, 0);
		}

		public bool HasCellNote(int x)
		{
			return _notes.HasCellNote(x, 0);
		}

		public int GetCurrentCount()
		{
			throw new System.NotImplementedException();
		}
	}
}
