/*
 * Adapts a native method object for the object model, opening the native pointer lazily and
 * reopening it when the definition changes. GetNativeObject and GetFormulaObject both reach the
 * pointer through Connect. Disconnect closes it through the owning project, while
 * NotifyDefinitionDeleted only forgets it. The update paths share m_prevColCount, so a change in
 * ColumnCount is reported as one special update in place of the regular one. Native calls are
 * followed by GC.KeepAlive so the adapter stays reachable until they return.
 */
using System;
using Prirebex.Model.ReservePro;

using I8 = System.Int64;

namespace Solrotec.ReservePro.ObjectModel
{
    partial class CMethodAdapter : CAdapterBase, IMethodAdapter
    {
        /// <summary>
        /// -1 means no column count has been recorded yet, so the first count seen sets the
        /// baseline without raising a column-change update.
        /// </summary>
        protected Int32 m_prevColCount = -1;

        public virtual INamedDataSeriesAdapter GetColumn(Int32 index)
        {
            return new Column(this, index);
        }

        public virtual Prirebex.Model.CatalogItemReference CatalogRef
        {
            get
            {
                // Yields null when the project has no catalog entry for this id under the method
                // object type.
                Belnevan.Client.Common.CatalogItem catalogRef = this.GetProject().GetCatalogEntry(this.GetId(), Prirebex.Model.DataObjectType.Method);
                return catalogRef == null ? null : catalogRef.CatalogRef;
            }
        }

        /// <summary>
        /// Builds a flag mask from the native capability checks; for example, if only min and sum
        /// are supported the result is MIN | SUM. Boolean support is reported as BITWISE_OR.
        /// </summary>
        public virtual Prirebex.Model.ReservePro.AggregateFunctions GetAvailableAggregates()
        {
            unsafe
            {
                Int32 aggr = 0;
                CMethod* xp = this.GetNativeObject();
                if (Module1.CMethod_MinSupported(xp) != 0)
                {
                    aggr |= (Int32)Prirebex.Model.ReservePro.AggregateFunctions.MIN;
                }
                if (Module1.CMethod_MaxSupported(xp) != 0)
                {
                    aggr |= (Int32)Prirebex.Model.ReservePro.AggregateFunctions.MAX;
                }
                if (Module1.CMethod_SumSupported(xp) != 0)
                {
                    aggr |= (Int32)Prirebex.Model.ReservePro.AggregateFunctions.SUM;
                }
                if (Module1.CMethod_BooleanSupported(xp) != 0)
                {
                    aggr |= (Int32)Prirebex.Model.ReservePro.AggregateFunctions.BITWISE_OR;
                }
                GC.KeepAlive(this);
                return (Prirebex.Model.ReservePro.AggregateFunctions)aggr;
            }
        }

        public virtual Boolean IsSummaryReport()
        {
            return this.GetProject().IsSummaryReport(this.GetId());
        }

        /// <summary>
        /// -1 means there is no average column; CSummaryReportAdapter overrides this.
        /// </summary>
        public virtual Int32 GetAverageIndex()
        {
            return -1;
        }

        public virtual Int32 GetWeightedAverageIndex()
        {
            return -1;
        }

        private unsafe CMethod* xObject;
        private Boolean connectionInitialized;

        public CMethodAdapter(Project owner, Int32 id)
            : base(owner, id)
        {
            // The finally disposes the base only when the body did not reach its end.
            Boolean success = false;
            try
            {
                this.connectionInitialized = false;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Connects on first use. It throws when the pointer is still null and either a connection
        /// was already initialized or Connect reports failure.
        /// </summary>
        internal unsafe CMethod* GetNativeObject()
        {
            this.CheckIfCompleted();
            if (this.xObject == null)
            {
                if (this.connectionInitialized || !this.Connect())
                {
                    throw new InvalidOperationException();
                }
            }
            return this.xObject;
        }

        internal unsafe CMethod* GetDefinition()
        {
            return this.GetProject().GetMethodDefinitionObject(this.GetId());
        }

        /// <summary>
        /// Returns true only when an open native object was closed. The pointer is cleared so that
        /// a later access connects again.
        /// </summary>
        internal override unsafe Boolean Disconnect()
        {
            CMethod* xp = this.xObject;
            if (xp != null)
            {
                this.GetProject().CloseObject((CFormula*)xp, this.GetNotifier());
                this.xObject = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forgets the pointer without closing it through the project, then notifies the base.
        /// </summary>
        internal override unsafe void NotifyDefinitionDeleted()
        {
            this.xObject = null;
            base.NotifyDefinitionDeleted();
        }

        /// <summary>
        /// Disconnect runs before Connect, and both run before the base handler, so the base sees
        /// the newly opened native object.
        /// </summary>
        internal override void OnDefinitionChanged()
        {
            this.Disconnect();
            this.Connect();
            base.OnDefinitionChanged();
        }

        /// <summary>
        /// A column-count change replaces the requested update; otherwise the base update runs as
        /// usual.
        /// </summary>
        internal override void ForceUpdate(Prirebex.Model.ReservePro.RpUpdateType updateType)
        {
            if (!this.NotifyDefinitionUpdateIfNeeded())
            {
                base.ForceUpdate(updateType);
            }
        }

        /// <summary>
        /// Connects only if no connection was initialized yet, and may return null when none is
        /// open.
        /// </summary>
        protected override unsafe CFormula* GetFormulaObject()
        {
            if (!this.connectionInitialized)
            {
                this.Connect();
            }
            return (CFormula*)this.xObject;
        }

        protected override void OnUpdateInternal(Int32 wParam, Int32 lParam)
        {
            if (!this.NotifyDefinitionUpdateIfNeeded())
            {
                base.OnUpdateInternal(wParam, lParam);
            }
        }

        /// <summary>
        /// Worked example: with m_prevColCount at -1 and ColumnCount 5, it records 5 and returns
        /// false, so the caller runs its normal update. A later count of 7 records 7, sends update
        /// code 4096 through the base and returns true, so the caller skips its own base call.
        /// Without a native object it returns false.
        /// </summary>
        private unsafe Boolean NotifyDefinitionUpdateIfNeeded()
        {
            if (this.xObject != null)
            {
                Int32 newColCount = this.ColumnCount;
                Int32 prevColCount = m_prevColCount;
                if (prevColCount != newColCount)
                {
                    m_prevColCount = newColCount;
                    if (prevColCount != -1)
                    {
                        base.OnUpdateInternal(4096, 0);
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
