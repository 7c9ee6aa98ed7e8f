/*
 * Base for adapters that wrap a native model object and publish its changes to subscribers as a
 * stream of TableUpdate values. Changes pass through OnUpdateInternal, which forwards them to
 * m_updateSubject according to the refresh gate in _refreshRequested. BeginUpdate and EndUpdate
 * nest a batch counter, and EnsureBatchStarted opens the native batch only when a change arrives
 * during a batch. Completing the stream marks the adapter finished, after which CheckIfCompleted
 * throws. Disposal completes the stream, closes the native object through the derived Disconnect,
 * and then releases native resources.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

using Belnevan.Client.Common;

using Prirebex.Model;
using Prirebex.Model.ReservePro;

using System.Reactive.Linq;
using System.Reactive.Subjects;
using TableUpdate = Prirebex.Model.ReservePro.TableUpdate;

namespace Solrotec.ReservePro.ObjectModel
{
    internal abstract partial class CAdapterBase : IDisposable
    {
        private Project m_owner;
        private int m_id;
        /// <summary>
        /// Native notifier passed to the project when objects are closed; GetNotifier throws
        /// ObjectDisposedException once this is null.
        /// </summary>
        private unsafe CNotify* m_notify;
        private UpdateDelegate m_updateDelegate;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; NotificationsDelayed is true while it is above zero.
        /// </summary>
        private int _batchUpdateRequested;
        /// <summary>
        /// Set once EnsureBatchStarted has opened the native batch, so EndUpdate calls
        /// EndUpdateInternal only when a batch really began.
        /// </summary>
        private bool _batchUpdateStarted;
        /// <summary>
        /// Refresh gate read by OnUpdateInternal: 0 suppresses updates, 1 lets the next update
        /// through and drops back to 0, and any other value (RefreshIfMarked leaves -1) forwards
        /// every update.
        /// </summary>
        private int _refreshRequested;

        /// <summary>
        /// Null after CompleteUpdateSource; CheckIfCompleted treats a null subject as a disposed
        /// adapter.
        /// </summary>
        private Subject<TableUpdate> m_updateSubject;

        private IObservable<TableUpdate> m_debounced;

        internal abstract bool Disconnect();
        public abstract bool Connect();
        protected abstract unsafe CFormula* GetFormulaObject();

        /// <summary>
        /// Disconnect runs before ReleaseNative because the shown Disconnect overrides call
        /// GetNotifier, which needs m_notify still set.
        /// </summary>
        private void DisposeManaged()
        {
            CompleteUpdateSource();
            Disconnect();
            ReleaseNative();
        }

        public virtual string Footnote
        {
            get
            {
                return m_owner.GetObjectFootnoteString(GetId());
            }
            set
            {
                m_owner.SetObjectFootnoteString(GetId(), value);
            }
        }

        public void BeginUpdate()
        {
            _batchUpdateRequested++;
        }

        /// <summary>
        /// With two BeginUpdate calls, the first EndUpdate only brings the count to 1; the second
        /// reaches 0 and, if a change opened the batch, resets both fields and closes it.
        /// </summary>
        public void EndUpdate()
        {
            if (--_batchUpdateRequested <= 0)
            {
                if (_batchUpdateStarted)
                {
                    _batchUpdateRequested = 0;
                    _batchUpdateStarted = false;
                    EndUpdateInternal();
                }
            }
        }

        public bool NotificationsDelayed
        {
            get
            {
                return _batchUpdateRequested > 0;
            }
        }

        public virtual int GetId()
        {
            return (m_id);
        }

        /// <summary>
        /// Arms the gate so that exactly one further update is forwarded by OnUpdateInternal.
        /// </summary>
        public void MarkForRefresh()
        {
            _refreshRequested = 1;
        }

        /// <summary>
        /// If a refresh was marked, pushes an empty update, which also sets the gate to 0; the gate
        /// then ends at -1 either way, so every later update is forwarded.
        /// </summary>
        public void RefreshIfMarked()
        {
            if (_refreshRequested == 1)
            {
                OnUpdateInternal(0, 0);
            }
            _refreshRequested = -1;
        }

        /// <summary>
        /// Subscribers observe m_debounced rather than the subject itself.
        /// </summary>
        public virtual IObservable<TableUpdate> Updated
        {
            get
            {
                return m_debounced;
            }
        }

        /// <summary>
        /// The 0x1001 update is sent before completion, so subscribers receive it before
        /// OnCompleted.
        /// </summary>
        internal virtual void NotifyDefinitionDeleted()
        {
            OnUpdateInternal(0x1001, 0);
            CompleteUpdateSource();
        }

        internal virtual void OnDefinitionChanged()
        {
            OnUpdateInternal(0x1000, 0);
        }

        internal Project GetProject()
        {
            return m_owner;
        }

        /// <summary>
        /// Goes straight to the subject, bypassing the refresh gate in OnUpdateInternal; does
        /// nothing once the stream is completed.
        /// </summary>
        internal virtual void ForceUpdate(RpUpdateType updateType)
        {
            if (m_updateSubject is not null)
            {
                m_updateSubject.OnNext(new TableUpdate(updateType, 0, 0));
            }
        }

        internal void CheckIfCompleted()
        {
            if (m_updateSubject is null)
            {
                throw new ObjectDisposedException(string.Format("Table({0})", m_id));
            }
        }

        protected virtual void OnDataStatusChanged()
        {
            // Only SourceId is set; every other status field keeps its default value.
            var status = new Prirebex.Model.ReservePro.RpDataStatus();
            status.SourceId = m_id;
            m_owner.PublishDataStatusChanged(status);
        }

        /// <summary>
        /// Reads the gate once: at 0 the update is dropped, at 1 it is forwarded and the gate
        /// closes again, and at -1 every update is forwarded.
        /// </summary>
        protected virtual void OnUpdateInternal(int wParam, int lParam)
        {
            var refreshRequested = _refreshRequested;
            if (refreshRequested != 0)
            {
                if (refreshRequested == 1)
                {
                    _refreshRequested = 0;
                }
                var update = new TableUpdate(wParam, lParam);
                var updateSubject = m_updateSubject;
                if (updateSubject is not null)
                {
                    updateSubject.OnNext(update);
                }
            }
        }

        protected unsafe CNotify* GetNotifier()
        {
            var notifier = m_notify;

            if (notifier == null)
            {
                throw new ObjectDisposedException("InputAdapter");
            }

            return notifier;
        }

        protected bool AbbreviateLabels
        {
            get
            {
                return m_owner.AbbreviateStatisticsLabels;
            }
        }

        /// <summary>
        /// Opens the native batch on the first change made while BeginUpdate is outstanding; later
        /// changes in the same batch skip it because the flag is set.
        /// </summary>
        protected unsafe void EnsureBatchStarted(bool wasInitialized, CDataObject* pdo)
        {
            if (_batchUpdateRequested != 0 && !_batchUpdateStarted)
            {
                BeginUpdateInternal(wasInitialized, pdo);
                _batchUpdateStarted = true;
            }
        }

        protected void CompleteUpdateSource()
        {
            // closes off the update source and completes all subscribers
            var updateSubject = m_updateSubject;
            if (updateSubject is not null)
            {
                updateSubject.OnCompleted();
                var disposable = m_updateSubject;
                if (disposable is not null)
                {
                    disposable.Dispose();
                }
                // Clearing the field makes ForceUpdate a no-op, makes CheckIfCompleted throw, and
                // lets a second call return without completing twice.
                m_updateSubject = null;
            }
        }

        /// <summary>
        /// Only when disposing are the subject and the native connection torn down; from the
        /// finalizer, other managed objects may already be finalized, so just the native resources
        /// are released.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                CompleteUpdateSource();
                Disconnect();
                ReleaseNative();
            }
            else
            {
                ReleaseNative();
            }
        }

        public void Dispose()
        {
            // dispose fully if .Close() or .Dispose() are called
            Dispose(true);

            // and supress finalization for this object instance
            GC.SuppressFinalize(this);
        }

        ~CAdapterBase()
        {
            Dispose(false);
        }
    }
}
