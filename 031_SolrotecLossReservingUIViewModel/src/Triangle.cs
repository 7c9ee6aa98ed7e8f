using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Prirebex.ViewModel;
using SyvaLio;

namespace Solrotec.LossReserving.UI.ViewModel
{
	public abstract class Triangle : Table
	{
		//  variable to disable cell editing for specific derivations...
		protected bool _usesAgetoAgeLabels = false;

		public int NumDev
		{
			get { return ObjectManager.ProjectStructure == null? 0: ObjectManager.ProjectStructure.NumDevPeriods; }
		}

		public bool[,] DataInputMask {
			get {
				var s = ObjectManager.ProjectStructure;
				// Reads ProjectStructure without a null check, so it must be set before this is
				// called.
				return GetDataInputMask (s.NumExpPeriods, s.NumDevPeriods, s.LenExpPeriod, s.LenDevPeriod);
			}
		}

		protected static bool[,] GetDataInputMask(int numExpPeriods, int numDevPeriods, int lenExpPeriod, int lenDevPeriod) {
			var retVal = new bool[numExpPeriods, numDevPeriods];
			for (var i = 0; i < numExpPeriods; i++) {
				for (var j = 0; j < numDevPeriods; j++) {
					// Want fractional part of the j/num ratio, then 
					// add numExpPeriods -1 so that I reach end of development range.
					var AgeOffset = (lenDevPeriod == 0 ? 1 : lenExpPeriod / lenDevPeriod) * i;
					// For example, with 4 dev periods and a ratio of 1, row 0 keeps 4 cells, row 1
					// keeps 3 and row 3 keeps 1, which gives the triangle shape.
					retVal[i, j] = j < (numDevPeriods - AgeOffset) ? true : false;
				}
			}
			return retVal;
		}

		protected void ScrubDataPart (double[,] part) {
			if ((part != null) && (NumExp != 0) && (NumDev != 0)) {
				var changeMade = false;
				var mask = DataInputMask;
				// A part sized differently from the mask is left as it is, not scrubbed.
				if ((mask.GetLength(0) != part.GetLength(0)) || (mask.GetLength(1) != part.GetLength(1))) {
					return;
				}
				for (var i = 0; i < part.GetLength(0); i++) {
					for (var j = 0; j < part.GetLength(1); j++) {
						// Only cells outside the mask that hold a value are changed to NaN; NaN
						// cells already there don't count as a change.
						if (!mask[i, j] && !double.IsNaN (part[i, j])) {
							part[i, j] = double.NaN;
							changeMade = true;
						}
					}
				}
				if (changeMade) {
					// call reflection to look for and call UpdateSource if available
					var mi = this.GetType().GetMethod("UpdateSource");
					if (mi != null)
						mi.Invoke (this, null);
				}
			}
		}

		/// <summary>
		/// Retrieves or sets the column header for "DataPart".
		/// </summary>
		public string[] ColumnHeaderPart { get; set; }

		protected string[] _ColHdr { get; set; }

		public virtual string[] ColHdr {
			get { return _ColHdr; }
			set { _ColHdr = value; }
		}

		protected double[,] _DataPart { get; set; }

		/// <Summary>
		/// Retrieves or sets (duh) the "DataPart" member.
		/// </Summary>
		public virtual double[,] DataPart {
			get { return _DataPart; }
			set { _DataPart = value; }
		}

		public Triangle()
		{ }

		public Triangle(Segment theMyLOB, Action<Table> initAction) : base (theMyLOB, initAction)
		{
			SetToDefaultValues();
		}

		/// <summary>
		/// Applies the triangular shape to incremental data types
		/// </summary>
		/// <param name="ShapedDataPart"></param>
		/// <param name="dataInputMask">the maks to apply to the incremental data</param>
		protected void EnforceSymTriangleShapeRule(ref double[,] ShapedDataPart,
			bool[,] dataInputMask)
		{
			//  Replaces values outside a diagonally shaped triangle (such as Forecast triangle) with nan.
			if ((ShapedDataPart != null) && (dataInputMask != null)) {
				var Rows = ShapedDataPart.GetLength(0);
				var Columns = ShapedDataPart.GetLength(1);

				for (var i = 0; i < Rows; i++) {
					for (var j = 0; j < Columns; j++) {
						// Mask may not actually be sized the same as data
						if ((i < dataInputMask.GetLength(0)) && (j < dataInputMask.GetLength(1)) &&
							dataInputMask[i, j]) {
							// If in the mask, and, if value is nan, replace with 0.0 to make
							// the cell editable in the UI.
							if (double.IsNaN(ShapedDataPart[i, j]))
								ShapedDataPart[i, j] = 0.0d;
						} else {
							//  do this no matter what, since the cell is not in the mask,
							//  and should no longer be editable...
							ShapedDataPart[i, j] = double.NaN;
						}
					}
				}
			}
		}

		/// <summary>
		/// Reset to factory defaults this LinkedTable derived object--most of these do not include assumptions
		/// (i.e., a call to remove service provided data).
		/// </summary>
		public override void SetToDefaultValues()
		{
			//  this one doesn't calculate...
			base.SetToDefaultValues();

			//  There's no guarantee YET that the projectstructure is non-null...
			UpdateLabels();
		}


		protected void UpdateLabels()
		{
			// Labels are not refreshed during automation runs or when there is no project
			// structure.
			if (ObjectManager.ProjectStructure != null && !ObjectManager.isFromAutomation) {
				if (_usesAgetoAgeLabels)
				{
					ColumnHeaderPart = ObjectManager.ProjectStructure.LiveCalculations.DevAgeToAgeProcessor();
				}
				else {
					ColumnHeaderPart = ObjectManager.ProjectStructure.LiveCalculations.DevAgeProcessor()
						.Select(v => v.ToString()).ToArray();
				}

				// ColHdr always holds the age-to-age labels, whatever _usesAgetoAgeLabels is set
				// to.
				ColHdr = ObjectManager.ProjectStructure.LiveCalculations.DevAgeToAgeProcessor();
			}
		}

		/// <Summary>
		/// Load object values from the matlab service...
		/// </Summary>
		/// <param name="KVPInfo">content.</param>
		/// <param name="SegmentIndex">Segment index.</param>
		public override bool LoadFromMatlabResults(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
		{
			bool RetVal;

			// Labels are refreshed before the base load so they match the current project
			// structure.
			UpdateLabels();

			RetVal = base.LoadFromMatlabResults(KVPInfo, SegmentIndex);

			return RetVal;
		}

		/// <Summary>
		/// As a part of the LinkedTable, need to be able to resize ourselves...
		/// </Summary>
		/// <param name="NumberExposures">Number exposures.</param>
		/// <param name="NumberDevelopmentPeriods">Number development periods.</param>
		public override bool Resize(Int32 NumberExposures, Int32 NumberDevelopmentPeriods,
			Int32 NumberSegments, Int32 rowOffset)
		{
			//  flag to the UI that, if it's not there, now it needs to be forked off...
			NeedsCalculating = true;

			//  redimension the data needed...
			_DataPart = _DataPart.N_ReDim(NumberExposures, NumberDevelopmentPeriods, double.NaN, rowOffset);

			//  call the base
			return base.Resize(NumberExposures, NumberDevelopmentPeriods, NumberSegments, rowOffset);
		}

		/// <summary>
		/// Recalculate the specified OverrideDirtyFlag.
		/// </summary>
		/// <param name="OverrideDirtyFlag">If set to <c>true</c> override dirty flag.</param>
		public override bool ReCalculate(bool OverrideDirtyFlag = false)
		{
			if (NeedsCalculating || OverrideDirtyFlag)
				UpdateLabels();

			return base.ReCalculate(OverrideDirtyFlag);
		}

		/// <summary>
		/// Reads the Dictionary-based information from XML input.
		/// </summary>
		/// <returns><c>true</c> if loading succeeded, <c>false</c> otherwise.</returns>
		/// <param name="KVPInfo">KVP info.</param>
		/// <param name="SegmentIndex">Segment index.</param>
		public override bool LoadFromProjectKVPs(Dictionary<string, string> KVPInfo, int SegmentIndex = ModelExtensions.NoneIndex)
		{
			//  Load from the XML (all incremental triangles for this object type HAVE to be loaded, as
			//  their deviations are bona fide service output collected during simulation)...
			//
			return LoadFromMatlabResults(KVPInfo, SegmentIndex);
		}

		public bool[] AnyRowsWhereDataPart(Func<double, bool> predicate) {
			bool[] retVal = null;
			var part = DataPart;
			int rows;
			int cols;
			// A null or empty DataPart returns an empty array, never null.
			if (part != null && (rows = part.GetLength(0)) > 0 && (cols = part.GetLength(1)) > 0) {
				retVal = new bool[rows];
				for (var i = 0; i < rows; i++) {
					retVal[i] = false;
					for (var j = 0; j < cols; j++) {
						// Stops at the first match in each row, so the predicate is called as few
						// times as possible.
						if (predicate(part[i, j])) {
							retVal[i] = true;
							break;
						}
					}
				}
			}
			return retVal ?? new bool[0];
		}

		public int FirstRowNumberWhereDataPart(Func<double, bool> predicate) {
			var part = DataPart;
			int rows;
			int cols;
			if (part != null && (rows = part.GetLength(0)) > 0 && (cols = part.GetLength(1)) > 0) {
				for (var i = 0; i < rows; i++) {
					for (var j = 0; j < cols; j++) {
						if (predicate(part[i, j])) {
							return i;
						}
					}
				}
			}
			// -1 means no cell matched, or DataPart is null or empty.
			return -1;
		}

		public void ResyncDataPart() {
			Resync(() => DataPart);
		}

		public override object[,] GetObjectData()
		{
			return DataPart.MatrixFromTtoObjectMatrix();
		}

		public override bool SetObjectData(object[,] Values)
		{
			var retVal = false;
			try {
				DataPart = DataPart.UpdateDataPartMatrix(Values);
				retVal = true;
			} catch(Exception eX) {
				// Rethrows with only the message, so the original exception type and stack trace
				// are dropped.
				throw new Exception(eX.Message);
			}
			return retVal;
		}


		public override bool CopyObjectData(object[,] toData)
		{
			var retVal = false;
			int dpRow = DataPart.GetLength(0);
			int dpCol = DataPart.GetLength(1);
			int tRow = toData.GetLength(0);
			int tCol = toData.GetLength(1);

			// Copies only when the dimensions match exactly; otherwise it returns false and
			// DataPart stays as it was.
			if (dpRow == tRow && dpCol == tCol) {
				try {
					DataPart = DataPart.CopyDataPartMatrix(toData);
					retVal = true;
				} catch (Exception eX) {
					throw new Exception(eX.Message);
				}
			}
			return retVal;
		}

		public virtual string GetDataFormat()
		{
			return string.Empty;
		}
		}
	}
