using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Prirebex.Model.Interface;
using TableUpdate = Prirebex.Model.ReservePro.TableUpdate;

namespace Solrotec.ReservePro.ObjectModel
{
    /// <summary>
    /// Engine callback for a change of an adapter's native object: the update code and the cell,
    /// packed as row * 10000 + column.
    /// </summary>
    internal delegate void UpdateDelegate(int wParam, int lParam);

    internal abstract partial class CAdapterBase
    {
        /// <summary>
        /// The native object a batch was opened on, closed again by EndUpdateInternal.
        /// </summary>
        private unsafe CDataObject* m_batchObject;

        protected unsafe CAdapterBase(Project owner, int id)
        {
            m_owner = owner;
            m_id = id;
            // Updates flow from the start; MarkForRefresh narrows them to one during a refresh.
            _refreshRequested = -1;
            m_updateSubject = new Subject<TableUpdate>();
            m_debounced = m_updateSubject.AsObservable();
            m_updateDelegate = new UpdateDelegate(this.OnNativeUpdate);
            m_notify = Module1.RPCreateNotify(m_updateDelegate);
        }

        private void OnNativeUpdate(int wParam, int lParam)
        {
            // A status change is told to the project, not to the table's subscribers.
            if (wParam == Module1.UPDATE_STATUS)
            {
                this.OnDataStatusChanged();
                return;
            }
            this.OnUpdateInternal(wParam, lParam);
        }

        /// <summary>
        /// Opens the engine's batch on the object; its changes are announced once when it closes.
        /// </summary>
        protected unsafe void BeginUpdateInternal(bool wasInitialized, CDataObject* pdo)
        {
            if (pdo == null)
            {
                return;
            }
            Module1.RPBeginBatch(pdo);
            m_batchObject = pdo;
        }

        protected unsafe void EndUpdateInternal()
        {
            var pdo = m_batchObject;
            m_batchObject = null;
            if (pdo != null)
            {
                Module1.RPEndBatch(pdo);
            }
        }

        /// <summary>
        /// Releases the notifier; the native object itself is closed by Disconnect.
        /// </summary>
        protected unsafe void ReleaseNative()
        {
            var notify = m_notify;
            m_notify = null;
            if (notify != null)
            {
                Module1.RPDeleteNotify(notify);
            }
        }

        /// <summary>
        /// The notes the engine keeps on the cells of a data object (legacy notes of the project
        /// file).
        /// </summary>
        internal static unsafe IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes(CDataObject* pdo)
        {
            if (pdo == null)
            {
                return new KeyValuePair<CellIndexes, string>[0];
            }
            return Module1.RPGetCellNotes(pdo);
        }
    }
}
