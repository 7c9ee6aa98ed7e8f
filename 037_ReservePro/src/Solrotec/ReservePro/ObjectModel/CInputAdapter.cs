/*
 * Wraps a native input data object, following the same pattern: fetch the native pointer, call a
 * Module1 helper, then call GC.KeepAlive. The id sets two behaviours when the adapter is built. An
 * id whose id % 1000 falls between 33 and 39 marks historical-ultimate input, whose cell notes are
 * limited to cells in the default state. Ids accepted by ClassifyIdForCategory get a linked input
 * at id + 10, and SyncLinked copies cumulative values into it. A native cumulative object is built
 * lazily from the source and invalidated on disconnect and on every update.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;

using Belnevan.Client.Common;

using Prirebex.Model;
using Prirebex.Model.ReservePro;
using Prirebex.Model.Interface;

namespace Solrotec.ReservePro.ObjectModel
{
    internal partial class CInputAdapter : CInputAdapterBase, ILinkedInput
    {
        private unsafe CDataObject* xObject;
        /// <summary>
        /// Lazily built native cumulative object, created by GetCumulative from the connected
        /// source.
        /// </summary>
        private unsafe CDataObject* cumulative;
        /// <summary>
        /// Set from the id's last three digits. For example, 2035 gives 35, so the flag is true,
        /// while 2040 gives 40, so it is false.
        /// </summary>
        private bool m_isHistoricalUltimate;
        private DataObjectStatus m_beginStatus;
        /// <summary>
        /// Linked input at id + 10, set only when ClassifyIdForCategory is nonzero; otherwise null
        /// and SyncLinked does nothing.
        /// </summary>
        private ILinkedInput m_linked;

        public override unsafe string NumberFormat {
            get
            {
                var result = Module1.GetNumberFormat((CFormula*)GetNativeObject());
                GC.KeepAlive(this);
                return result;
            }
        }

        public override unsafe CatalogItemReference CatalogRef
        {
            get
            {
                if (GetNativeObject() == null)
                {
                    throw new InvalidOperationException();
                }

                var id = GetId();

                CatalogItem entry;

                // Data type 2 with DO type 1 or 2 is catalogued as a method keyed by the id's
                // remainder modulo 1000 (4021 becomes 21). Every other id is looked up in full as
                // DO_CINPUT.
                if (Module1.GetIDDataType(id) == 2
                    && (Module1.GetIDDOType(id) == 1 || Module1.GetIDDOType(id) == 2))
                {
                    entry = GetProject().GetCatalogEntry(id - id / 1000 * 1000, DataObjectType.DO_METHOD);
                }
                else
                {
                    entry = GetProject().GetCatalogEntry(id, DataObjectType.DO_CINPUT);
                }

                GC.KeepAlive(this);
                return entry.CatalogRef;
            }
        }

        public override unsafe bool IsResizable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                int number;
                // Any nonzero native value means resizable.
                if (Module1.GetResizable(GetNativeObject()) == 0)
                {
                    number = 0;
                }
                else
                {
                    number = 1;
                }
                var result = number != 0;
                GC.KeepAlive(this);
                return result;
            }

            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                // Maps true to 1 and false to 0 for the native setter.
                Module1.SetResizable(GetNativeObject(), value ? 1 : 0);
                GC.KeepAlive(this);
            }
        }

        public override unsafe DataObjectStatus Status
        {
            get
            {
                var result = Module1.GetDataStatus(GetNativeObject());
                GC.KeepAlive(this);
                return result;
            }
        }

        public override unsafe IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes()
        {
            var nc = CAdapterBase.GetCellNotes(GetNativeObject());

            if (m_isHistoricalUltimate)
            {
                // Where defers the filter, so GetCellState runs for each note only when the caller
                // enumerates the result.
                return nc.Where(HistoricalNotesFilter);
            }
            else
            {
                return nc;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Connect()
        {
            // The parameterless overload always passes false.
            return Connect(false);
        }

        public CInputAdapter(Project owner, int id) : base(owner, id)
        {
            bool success = false;
            try
            {
                // For example, id 1037 gives a remainder of 37, which lies in the range, so notes
                // are filtered.
                m_isHistoricalUltimate = (id % 1000 is >= 33 and <= 39) ? true : false;
                if (Module1.ClassifyIdForCategory(id) != 0)
                {
                    // Example: id 5012 links to the input with id 5022.
                    m_linked = (ILinkedInput)owner.GetInput(id + 10);
                }

                GC.KeepAlive(this);
                success = true;
            }
            finally
            {
                if (!success)
                {
                    Dispose(true);
                }
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        internal override unsafe bool Disconnect()
        {
            var result = false;
            var xObject = this.xObject;
            if (xObject != null)
            {
                GetProject().CloseObject((CFormula*)xObject, GetNotifier());
                this.xObject = null;
                result = true;
            }
            // The cumulative cache is invalidated even when no native object was open.
            InvalidateCumulative();

            return result;
        }

        internal override unsafe void NotifyDefinitionDeleted()
        {
            xObject = null;
            base.NotifyDefinitionDeleted();
        }

        protected override void OnUpdateInternal(int wParam, int lParam)
        {
            // The cumulative cache is dropped before the base update processing runs.
            InvalidateCumulative();
            base.OnUpdateInternal(wParam, lParam);
        }

        protected override unsafe void OnDataStatusChanged()
        {
            // The base status notification fires only when the native suppression flag is zero.
            if (Module1.IsStatusNotificationSuppressed((CFormula*)GetNativeObject()) == 0)
            {
                base.OnDataStatusChanged();
            }
            GC.KeepAlive(this);
        }

        protected override unsafe CFormula* GetFormulaObject()
        {
            return (CFormula*)xObject;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        private bool HistoricalNotesFilter(KeyValuePair<CellIndexes, string> note)
        {
            // only show notes for historical cells
            return GetCellState(note.Key.Row, note.Key.Col) == default(CellState);
        }

        /// <summary>
        /// Connects the linked input and copies column 0 of the cumulative values for every
        /// exposure into it. The writes are grouped in one BeginUpdate/EndUpdate batch, and the
        /// finally block closes the batch even if a copy throws.
        /// </summary>
        private void SyncLinked()
        {
            var linked = m_linked;
            if (linked is not null)
            {
                linked.Connect();
                linked.BeginUpdate();
                try
                {
                    for (int exposure = 0; exposure < ExposureCount; exposure++)
                    {
                        var val = GetCumulativeValue(exposure, 0);
                        linked.SetCumulativeValue(exposure, val);
                    }
                }
                finally
                {
                    linked.EndUpdate();
                }
            }
        }

        private unsafe CDataObject* GetCumulative()
        {
            // Built only on first use and reused until invalidated.
            if (cumulative == null)
            {
                var source = GetNativeObject();
                var memory = (CDataObject*)Module1.@new(928UL);
                CDataObject* created;
                bool constructed = false;
                try
                {
                    // If native allocation returns null, the result stays null and the next call
                    // tries again.
                    created = memory != null ? Module1.ConstructCumulative(source, memory) : null;
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        // If construction throws, the raw memory is freed and cumulative is left
                        // null.
                        Module1.FreeMemory((void*)memory);
                    }
                }
                cumulative = created;
            }

            GC.KeepAlive(this);
            return cumulative;
        }

        private unsafe CDataObject* GetNativeObject()
        {
            CheckIfCompleted();
            var xObject = this.xObject;
            if (xObject == null)
            {
                throw new InvalidOperationException();
            }
            return xObject;
        }
    }
}
