/*
 * Shows one series of a method model as an input model. The series is turned into a single-column
 * data table, and that same table serves as both Cumulative and Incremental. The segment, lock
 * calls and fallback catalog reference come from the method, and the axes are whatever the
 * constructor was given, which may be null. Cell-note members keep nothing, returning empty
 * results or doing nothing.
 */
using Prirebex.Model.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace Prirebex.Model.ReservePro
{
	/// <summary>
	/// Wraps a table model and presents as an input
	/// </summary>
	public class MethodColumnToInputAdapter : IInputModel
	{
		private readonly IDataTable dataTable;
		private IMethodModel method;

		public MethodColumnToInputAdapter(IMethodModel methodModel, ISeriesModel seriesModel, IAbsoluteAxis exposureAxis = null, 
			IRelativeAxis developmentAxis = null, CatalogItemReference catalogRef = null)
		{
			method = methodModel;
			ExposureAxis = exposureAxis;
			DevelopmentAxis = developmentAxis;
			dataTable = DataTableHelper.AsColumn(seriesModel);
			// Without an explicit catalog reference, the method's own reference is used.
			CatalogRef = catalogRef ?? method.CatalogRef;
		}

		#region ITableModel Members

		public T Visit<T>(ITableModelVisitor<T> visitor)
		{
			 return visitor.Visit(this);
		}

		public CatalogItemReference CatalogRef { get; private set; }

		public ITableReference GetReference()
		{
			// Resolved through the method's segment by the RPID of this adapter's catalog
			// reference.
			return method.Segment.GetReference(CatalogRef.RPID);
		}

		#endregion

		#region IDataModel Members

		public IDataTable Cumulative
		{
			get { return dataTable; }
		}

		public int TranslateColumn(int row, int column)
		{
			// There is only one table layout, so columns map to themselves.
			return column;
		}

		#endregion

		#region IInputModel Members

		public IRelativeAxis DevelopmentAxis { get; private set; }

		public IAbsoluteAxis ExposureAxis { get; private set; }

		#endregion

		#region IInputDataModel Members

		public string Footnote
		{
			get { throw new NotImplementedException(); }
			set { throw new NotImplementedException(); }
		}

		public IList<FormulaToken> Formula
		{
			get { throw new NotImplementedException(); }
		}

		public IDataTable Incremental
		{
			get { return dataTable; }
		}

		public bool IsReadOnly
		{
			get { throw new NotImplementedException(); }
		}

		public bool IsResizable
		{
			get { throw new NotImplementedException(); }
		}

		public string NumberFormat
		{
			get { throw new NotImplementedException(); }
		}

		public ISegmentModel Segment
		{
			get { return method.Segment; }
		}

		public IEnumerable<ITableReference> SourceTables
		{
			get { throw new NotImplementedException(); }
		}

		public IObservable<TableUpdate> Updated
		{
			get { throw new NotImplementedException(); }
		}

		#endregion

		#region ILockable Members

		IObservable<TableUpdate> ITableModel.Updated
		{
			get { throw new NotImplementedException(); }
		}
		#endregion

		public void BeginUpdate()
		{
			// Locking goes through the method, so an update scope here covers the whole method
			// model.
			method.BeginUpdate();
		}

		public void EndUpdate()
		{
			method.EndUpdate();
		}

		public bool NotificationsDelayed
		{
			get { return method.NotificationsDelayed; }
		}

		public void FillBlanks(double value, bool allCells)
		{
		}

		public void InsertOrUpdateCellNote(int row, int col, string note)
		{
		}

		public void DeleteCellNote(int row, int col)
		{
		}

		public IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes()
		{
			return Enumerable.Empty<KeyValuePair<CellIndexes, string>>();
		}

		public void DeleteCellNotes()
		{
		}

		public string GetCellNote(int row, int col)
		{
			return string.Empty;
		}

		public bool HasCellNote(int row, int col)
		{
			return false;
		}

		public void AddRange(IEnumerable<KeyValuePair<CellIndexes, string>> notes)
		{
			throw new NotSupportedException();
		}

		public void ClearAll()
		{
		}

		public bool CanHaveCellNote(int row, int col)
		{
			return false;
		}

		public void LoadLegacyCellNotes()
		{
		}

		public void LoadLegacyCellNotes(IInputAdapter adapter)
		{
		}

		public void CopyTo(double[][] data, bool cumulative)
		{
			// The shape of the caller's jagged array decides which cells are read, not the size of
			// the table.
			for (int i = 0; i < data.Length; i++)
			{
				var t = data[i];
				for (int j = 0; j < t.Length; j++)
				{
					t[j] = dataTable.GetValue(i, j);
				}
			}
		}

		public void Refresh()
		{
		}

		public void SetFormulaDriven(bool enable)
		{
			throw new NotImplementedException();
		}

		public SourceSegmentReference SourceSegment
		{
			// There is no source segment, and assigning one is rejected.
			get { return null; }
			set { throw new InvalidOperationException(); }
		}

		public IObservable<string> SegmentFormulaChanged
		{
			// An observable that completes at once without emitting anything.
			get { return Observable.Empty<string>(); }
		}
	}
}
