/*
 * Presents an input adapter as a single-value table model whose value sits at row 0, column 0 of
 * the adapter. Updated merges adapter updates, segment shape changes turned into Resize updates,
 * and local updates emitted after each cell note insert or delete. Through that merge, note edits
 * reach the same subscribers as data edits. Cell notes are kept in a block container obtained once
 * when the model is built.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Prirebex.Model.Interface;

namespace Prirebex.Model.ReservePro
{
    public class ScalarModel : IScalarModel, IFormatStringProvider
    {
        private IInputAdapter _adapter;
        private ISegmentModel _segment;
        private readonly IObservable<TableUpdate> _updated;
        private readonly Subject<TableUpdate> _localSubject = new Subject<TableUpdate>();
        readonly ICellNoteContainer _cellNoteContainer;

        public ScalarModel(ISegmentModel segment, IInputAdapter adapter, ICellNoteContainerProvider cellNoteContainer)
        {
            _segment = segment;
            _adapter = adapter;
            _cellNoteContainer = cellNoteContainer.GetBlockContainer(null);
            _updated = _adapter.Updated.Merge(
                         _segment.ShapeChanged.Select(_ => new TableUpdate(RpUpdateType.Resize, 0, 0)))
                         .Merge(_localSubject);
        }

        /// <summary>
        /// Implemented explicitly, and both accessors throw, so scalar models take no footnote
        /// through ITableModel.
        /// </summary>
        string ITableModel.Footnote
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public T Visit<T>(ITableModelVisitor<T> visitor) => 
            visitor.Visit(this);

        public void LoadLegacyCellNotes()
        {
        }

        public CatalogItemReference CatalogRef => _adapter.CatalogRef;

        public ITableReference GetReference()
        {
            return _segment.GetReference(CatalogRef.RPID);
        }

        /// <summary>
        /// Depends only on the adapter status being Input_Manual, not on whether Value is NaN.
        /// </summary>
        public bool HasValue => _adapter.Status == DataObjectStatus.Input_Manual;

        public bool IsReadOnly => _adapter.IsReadOnly;

        public ISegmentModel Segment => _segment;

        public double Value => _adapter.GetValue(0, 0);

        public IObservable<TableUpdate> Updated => _updated;

        public void ClearValue()
        {
            // Clears by writing NaN to the single cell. HasValue is not changed by this write,
            // since it reads the adapter status.
            _adapter.SetValue(0, 0, double.NaN);
        }

        public void SetValue(double value)
        {
            _adapter.SetValue(0, 0, value);
        }

        public void BeginUpdate()
        { }

        public void EndUpdate()
        { }

        public bool NotificationsDelayed => _adapter.NotificationsDelayed;

        public string NumberFormat => _adapter.NumberFormat;

        public void InsertOrUpdateCellNote(int row, int col, string note)
        {
            _cellNoteContainer.InsertOrUpdateCellNote(row, col, note);
            // The note change is pushed through the local subject so that it appears on Updated.
            // The adapter itself does not report note edits.
            _localSubject.OnNext(new TableUpdate(0, 0));
        }

        public void DeleteCellNote(int row, int col)
        {
            _cellNoteContainer.DeleteCellNote(row, col);
            _localSubject.OnNext(new TableUpdate(0, 0));
        }

        public string GetCellNote(int row, int col)
        {
            return _cellNoteContainer.GetCellNote(row, col);
        }

        public bool HasCellNote(int row, int col)
        {
            return _cellNoteContainer.HasCellNote(row, col);
        }
    }
}
