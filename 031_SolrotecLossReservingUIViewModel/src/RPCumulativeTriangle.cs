/*
 * Shows one project cumulative table, chosen by LinkedTableId, as this triangle's DataPart. Reads
 * copy it into a new matrix, with null cells stored as NaN. Writes go back through a
 * TableArrayAdapter.
 */
using System;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using JetBrains.Annotations;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public class RPCumulativeTriangle : Triangle
	{
		private int _linkedTableId;
		public int LinkedTableId
		{
			get { return _linkedTableId; }
			set { _linkedTableId = value; }
		}

		public RPCumulativeTriangle() { }

		public RPCumulativeTriangle([NotNull] Segment theMyLOB, [CanBeNull] Action<Table> initAction) : base(theMyLOB, initAction) { }

		/// <summary>
		/// Each get builds a new array, so changing a returned array does not touch the project
		/// until the array is assigned back.
		/// </summary>
		public override double[,] DataPart
		{
			get
			{
				var target = new _2DDataTarget();
				RPProject.GetCumulativeData(LinkedTableId, target);
				return target.Data;
			}
			set { RPProject.SetCumulativeData(LinkedTableId, new TableArrayAdapter(value)); }
		}

		class _2DDataTarget : I2DDataTarget
		{
			public double[,] Data { get; set; }
			public void InitDimension(int numRows, int numCols) { Data = new double[numRows, numCols]; }
			public void SetElement(int row, int col, double? value) { Data[row, col] = value ?? double.NaN; }
		}
	}
}
