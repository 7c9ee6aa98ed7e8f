/*
 * Exposes a native exhibit object to managed callers. Members fetch the native pointer through
 * GetNativeObject, call a Module1 helper, then call GC.KeepAlive so the adapter stays reachable
 * until that call returns. Two nested factor-series adapters send their writes back to this
 * exhibit's SetFactor and SetInterpolatedFactor. Interpolated values are held in a [row, column]
 * cache that is refreshed before each read and dropped when an update arrives outside an
 * interpolation batch. Disconnect closes the native object through the project, and a definition
 * change disconnects and then reconnects.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;

using Belnevan.Client.Common;

using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;

namespace Solrotec.ReservePro.ObjectModel
{
    internal partial class CExhibitAdapter : CAdapterBase, IExhibitAdapter
    {
        private partial class SelectedAdapter : FactorSeriesAdapter
        {
            /// <summary>
            /// Exhibit that receives every value written through this series.
            /// </summary>
            private CExhibitAdapter m_owner;

            public override void SetValue(int i, double val)
            {
                // The write goes to the owner's SetFactor, not into the series itself.
                m_owner.SetFactor(i, val);
            }
        }

        private partial class SelectedInterpolatedAdapter : FactorSeriesAdapter
        {
            private CExhibitAdapter m_owner;

            public override void SetValue(int i, double val)
            {
                // Writes to the interpolated series go to the owner's SetInterpolatedFactor.
                m_owner.SetInterpolatedFactor(i, val);
            }
        }

        /// <summary>
        /// Native exhibit pointer. It is null while disconnected or after the definition is
        /// deleted, and GetNativeObject throws in that case.
        /// </summary>
        private unsafe CExhibit* xObject;
        private FactorSeriesAdapter m_selected;
        private FactorSeriesAdapter m_selectedInterpolated;
        /// <summary>
        /// Cached interpolated values indexed [row, column]. Null means there is no cache, and
        /// OnUpdateInternal sets it back to null.
        /// </summary>
        private double[,] m_interpolatedResults;
        /// <summary>
        /// While this is nonzero, OnUpdateInternal keeps the cache and reports only
        /// InterpolatedFactorUpdated.
        /// </summary>
        private int m_InterpolationUpdateNestCounter;

        // batch-state flags
        private bool _selectedUpdateStarted;
        private bool _interpolatedUpdateStarted;
        private bool _outliersUpdateStarted;

        public virtual unsafe string NumberFormat {
            get
            {
                var result = Module1.GetNumberFormat((CFormula*)GetNativeObject());
                // Keeps this adapter reachable until the native call that uses its pointer has
                // returned.
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual CatalogItemReference CatalogRef
        {
            get
            {
                return GetProject().GetCatalogEntry(GetId(), DataObjectType.DO_EXHIBIT).CatalogRef;
            }
        }

        public virtual unsafe IFactorSeriesAdapter SelectedInterpolated
        {
            get
            {
                FactorSeriesAdapter result;
                // The native flag decides whether the interpolated series is exposed; when the
                // flag is zero, callers get null.
                if (Module1.HasSelectedInterpolated(GetNativeObject()) != 0)
                {
                    result = m_selectedInterpolated;
                }
                else
                {
                    result = null;
                }
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual string GetStatisticsTitle(int statIndex, int statRow)
        {
            return InternalGetStatisticsTitle(statIndex, statRow, AbbreviateLabels);
        }

        public virtual string GetAlternateStatisticsTitle(int statIndex, int statRow)
        {
            // Inverts the current setting: AbbreviateLabels true gives 0, which passes false to
            // InternalGetStatisticsTitle.
            byte abbreviateChosen = (AbbreviateLabels ? (byte)0 : (byte)1);
            return InternalGetStatisticsTitle(statIndex, statRow, abbreviateChosen != 0);
        }

        public virtual unsafe void KeepTailAnalysis([MarshalAs(UnmanagedType.U1)] bool val)
        {
            Module1.SetKeepTailAnalysis(GetNativeObject(), val);
            GC.KeepAlive(this);
        }

        public virtual int InterpolationCount
        {
            get
            {
                return GetProject().GetInterpolationCount();
            }
        }

        public virtual double GetInterpolated(int rowIndex, int devIndev)
        {
            // The cache is refreshed first, so the bounds check below runs against current data.
            RefreshInterpolation();

            var results = m_interpolatedResults;
            if (results != null && rowIndex < results.GetLength(0) && devIndev < m_interpolatedResults.GetLength(1))
            {
                return m_interpolatedResults[rowIndex, devIndev];
            }

            // A missing cache or an index at or past either dimension gives NaN instead of an
            // exception.
            return Double.NaN;
        }

        public virtual string GetInterpolatedTitle(int rowIndex)
        {
            return GetProject().GetInterpolationLabel(rowIndex);
        }

        public CExhibitAdapter(Project owner, int id) : base(owner, id)
        {
            bool success = false;
            // If building either series adapter throws, the finally block calls Dispose(true)
            // before the exception leaves the constructor.
            try
            {
                m_selected = new SelectedAdapter(this);
                m_selectedInterpolated = new SelectedInterpolatedAdapter(this);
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
            // Returns true only when an object was actually closed. Clearing the field makes a
            // repeated call return false.
            var xObject = this.xObject;
            if (xObject != null)
            {
                GetProject().CloseObject((CFormula*)xObject, GetNotifier());
                this.xObject = null;
                return true;
            }
            return false;
        }

        internal override unsafe void NotifyDefinitionDeleted()
        {
            // Only drops the pointer; unlike Disconnect, it does not call CloseObject.
            xObject = null;
            base.NotifyDefinitionDeleted();
        }

        internal override void OnDefinitionChanged()
        {
            // Rebinds to the changed definition before the base class handles the change.
            Disconnect();
            Connect();
            base.OnDefinitionChanged();
        }

        public virtual unsafe IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes()
        {
            var n = Module1.GetExhibitDataObject(GetNativeObject());
            GC.KeepAlive(this);

            return CAdapterBase.GetCellNotes(n);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ExcludesPriorRowFromStatistics()
        {
            return GetProject().IsExcludingFirstRow;
        }

        protected override unsafe CFormula* GetFormulaObject()
        {
            return (CFormula*)xObject;
        }

        protected override void OnUpdateInternal(int wParam, int lParam)
        {
            // With no batch open, InterpolationUpdated is raised only if a cache existed, and then
            // the base handler runs. Inside a batch, the base handler is skipped and the cache is
            // kept.
            if (m_InterpolationUpdateNestCounter == 0)
            {
                if (m_interpolatedResults != null)
                {
                    m_interpolatedResults = null;
                    ForceUpdate(RpUpdateType.InterpolationUpdated);
                }
                base.OnUpdateInternal(wParam, lParam);
            }
            else
            {
                ForceUpdate(RpUpdateType.InterpolatedFactorUpdated);
            }
        }

        private unsafe CExhibit* GetNativeObject()
        {
            // CheckIfCompleted runs first, then a null pointer raises InvalidOperationException.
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
