/*
 * Reads and writes one column of values per row for the segment's project. Whole cumulative
 * columns are gathered through the nested one-column collector, while last-diagonal values are
 * read and written row by row for each exposure. Diagonal writes are wrapped in BeginUpdate and
 * EndUpdate.
 */
using System;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using JetBrains.Annotations;
using Solrotec.LossReserving.UI.ViewModel.ReservePro;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public class RPColumnInputs : Table
	{
		public RPColumnInputs() { }

		public RPColumnInputs([NotNull] Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction) { }

		protected double[] GetColumnInput(Inputs rpid)
		{
			// The collector sizes its array in InitDimension, which has to run before any
			// SetElement call fills it.
			var target = new _2DDataTargetForColumn();
			RPProject.GetCumulativeData((int) rpid, target);
			return target.Data;
		}

		protected void SetColumnInput(Inputs rpid, double[] data)
		{
			SegmentOwner.SetColumnData(rpid, data);
		}

		protected double[] GetLastDiagonal(Inputs rpid)
		{
			var input = RPProject.GetInput((int)rpid);
			// Returns null when the project has no input for this id, so callers must check the
			// result.
			if (input == null) return null;

			var lastDiagonal = new double[input.ExposureCount];
			for (int i = 0; i < input.ExposureCount; i++)
				lastDiagonal[i] = input.GetCumulativeValue(i, -1);
			return lastDiagonal;
		}

		protected void SetLastDiagonal(Inputs rpid, double[] data)
		{
			var input = RPProject.GetInput((int)rpid);
			// EndUpdate sits in finally, so the input is still closed if data is shorter than
			// ExposureCount and indexing throws.
			input.BeginUpdate();
			try
			{
				for (int i = 0; i < input.ExposureCount; i++)
					input.SetCumulativeValue(i, -1, data[i]);
			}
			finally
			{
				input.EndUpdate();
			}
		}

		class _2DDataTargetForColumn : I2DDataTarget
		{
			public double[] Data { get; set; }
			public void InitDimension(int numRows, int numCols)
			{
				// Accepts only single-column data; a wider shape throws instead of being
				// truncated.
				if (numCols != 1) throw new InvalidOperationException();
				Data = new double[numRows];
			}
			public void SetElement(int row, int col, double? value)
			{
				if (col != 0) throw new IndexOutOfRangeException();
				// Null elements are stored as NaN, so the returned array always has one slot per
				// row.
				Data[row] = value ?? double.NaN;
			}
		}
	}
}
