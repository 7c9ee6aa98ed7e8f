/*
 * Base of the input, method and scalar tables: an update stream, a catalog reference, the owning
 * segment, a footnote and a Visit hook for ITableModelVisitor.
 */
using System;
using Prirebex.Model.ReservePro;

namespace Prirebex.Model.Interface
{
    public interface ITableModel : ILockable
    {
        IObservable<TableUpdate> Updated { get; }

        CatalogItemReference CatalogRef { get; }

        ISegmentModel Segment { get; }

        string Footnote { get; set; }

        void LoadLegacyCellNotes();
        ITableReference GetReference();

        T Visit<T>(ITableModelVisitor<T> visitor);
    }
}
