/*
 * Wraps an engine data object as a two-dimensional input table. Each reader gets the native
 * pointer from GetNativeObject, makes one Module1 call and then calls GC.KeepAlive, so the adapter
 * stays reachable until the engine has finished with the pointer. Each writer first calls
 * EnsureBatchStarted on the main object, so writes to both the plain and the cumulative view go
 * through one batch. The bulk copy also wraps its loops in BeginUpdate and EndUpdate. The
 * cumulative view is a second native object held in the cumulative field; after the engine resizes
 * the table, Resize drops that object through InvalidateCumulative. Connect opens the object of
 * the current layer only when none is held yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;

namespace Solrotec.ReservePro.ObjectModel
{
    /// <summary>
    /// The input a table copies its first development column into (see CInputAdapter.SyncLinked).
    /// </summary>
    internal interface ILinkedInput
    {
        bool Connect();
        void BeginUpdate();
        void EndUpdate();
        /// <summary>
        /// The signature matches CInputAdapter.SetCumulativeValue(int, double), which writes the
        /// value into development column 0 of the cumulative view.
        /// </summary>
        void SetCumulativeValue(int expoIndex, double val);
    }

    internal abstract partial class CInputAdapterBase
    {
        public abstract DataObjectStatus Status { get; }

        /// <summary>
        /// The tables the formula refers to, each once; none without a formula.
        /// </summary>
        public virtual IEnumerable<int> GetSources()
        {
            var formula = this.GetFormula();
            if (formula == null)
            {
                return Enumerable.Empty<int>();
            }
            // Only tokens that carry a RefId count. Distinct keeps each id at its first position,
            // so references to 1005, 1002 and 1005 give 1005 then 1002. ToList fixes the result,
            // so the formula query is not run again each time the result is read.
            return formula.Where(t => t.RefId.HasValue).Select(t => t.RefId.Value).Distinct().ToList();
        }
    }

    /// <summary>
    /// Values are read and written through the engine's data object; the cumulative view is a
    /// second engine object built from it on first use.
    /// </summary>
    internal partial class CInputAdapter
    {
        /// <summary>
        /// Rows are read from the main object, not the cumulative one, on every access, so the
        /// count reflects a Resize at once.
        /// </summary>
        public override int ExposureCount
        {
            get
            {
                unsafe
                {
                    var result = Module1.RPGetRows(GetNativeObject());
                    // Keeps this adapter reachable until the native call has returned, so it
                    // cannot be collected while the engine still uses the pointer taken from it.
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }

        public override int DevelopmentCount
        {
            get
            {
                unsafe
                {
                    var result = Module1.RPGetCols(GetNativeObject());
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }

        public override bool IsReadOnly
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                unsafe
                {
                    // The engine reports read-only as an integer; any nonzero value means
                    // read-only.
                    var result = Module1.RPIsReadOnly(GetNativeObject()) != 0;
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }

        public override unsafe IList<FormulaToken> GetFormula()
        {
            var result = Module1.RPGetFormula((CFormula*)GetNativeObject());
            GC.KeepAlive(this);
            return result;
        }

        public override unsafe double GetValue(int expoIndex, int devIndex)
        {
            var result = Module1.RPGetValue(GetNativeObject(), expoIndex, devIndex);
            GC.KeepAlive(this);
            return result;
        }

        public override unsafe void SetValue(int expoIndex, int devIndex, double val)
        {
            var pdo = GetNativeObject();
            // The batch is opened or joined on the main object before the write, so a SetValue
            // made outside BeginUpdate still goes through a batch.
            EnsureBatchStarted(true, pdo);
            Module1.RPSetValue(pdo, expoIndex, devIndex, val);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The stored column of a displayed one; a negative column names a diagonal (see the
        /// engine's column addressing).
        /// </summary>
        public override unsafe int TranslateColumn(int expoIndex, int devIndex)
        {
            var result = Module1.RPTranslateColumn(GetNativeObject(), expoIndex, devIndex);
            GC.KeepAlive(this);
            return result;
        }

        public override unsafe double GetCumulativeValue(int expoIndex, int devIndex)
        {
            // GetCumulative supplies the separate cumulative object, so this reads a different
            // object than GetValue does.
            var result = Module1.RPGetValue(GetCumulative(), expoIndex, devIndex);
            GC.KeepAlive(this);
            return result;
        }

        public override unsafe void SetCumulativeValue(int expoIndex, int devIndex, double val)
        {
            var pdo = GetNativeObject();
            // The batch is tracked on the main object even though the write goes to the cumulative
            // object, so both views share one batch.
            EnsureBatchStarted(true, pdo);
            Module1.RPSetValue(GetCumulative(), expoIndex, devIndex, val);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The linked form: the value for the row's first development column.
        /// </summary>
        public void SetCumulativeValue(int expoIndex, double val)
        {
            // Column 0 is the first development column, which is the only one the linked form
            // writes.
            this.SetCumulativeValue(expoIndex, 0, val);
        }

        /// <summary>
        /// The whole cumulative table; blank cells are passed as null.
        /// </summary>
        public override void GetCumulativeValues(I2DDataTarget target)
        {
            var rows = this.ExposureCount;
            var cols = this.DevelopmentCount;
            // The target is sized before any element is set. A 3 by 4 table then gets twelve
            // SetElement calls.
            target.InitDimension(rows, cols);
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    var v = this.GetCumulativeValue(r, c);
                    // NaN marks a blank cell, so it reaches the target as null; any other value is
                    // passed as it is.
                    target.SetElement(r, c, double.IsNaN(v) ? (double?)null : v);
                }
            }
        }

        /// <summary>
        /// Copies the source's cumulative values in one batch; cells outside either table are
        /// left as they are.
        /// </summary>
        public override void SetCumulativeValues(IDataTable source)
        {
            BeginUpdate();
            try
            {
                // Only the overlap is copied. A 10 by 10 table given a 12 by 8 source writes rows
                // 0 to 9 and columns 0 to 7, and its columns 8 and 9 keep their values.
                var rows = Math.Min(this.ExposureCount, source.GetCount(0));
                var cols = Math.Min(this.DevelopmentCount, source.GetCount(1));
                for (int r = 0; r < rows; r++)
                {
                    for (int c = 0; c < cols; c++)
                    {
                        // Each call still reaches EnsureBatchStarted, but it runs inside the
                        // update opened above.
                        this.SetCumulativeValue(r, c, source.GetValue(r, c));
                    }
                }
            }
            finally
            {
                // EndUpdate runs even when a write throws, so the update is never left open.
                EndUpdate();
            }
        }

        public override unsafe CellState GetCellState(int expoIndex, int devIndex)
        {
            // The engine returns a plain integer code, which is cast to CellState.
            var result = (CellState)Module1.RPGetCellState(GetNativeObject(), expoIndex, devIndex);
            GC.KeepAlive(this);
            return result;
        }

        public override unsafe void FillBlanks(double value, [MarshalAs(UnmanagedType.U1)] bool allCells)
        {
            var pdo = GetNativeObject();
            EnsureBatchStarted(true, pdo);
            Module1.RPFillBlanks(pdo, value, allCells);
            GC.KeepAlive(this);
        }

        public override unsafe void Resize(int exposureCount, int developmentCount)
        {
            // A fixed-size table throws before the engine is touched, and nothing changes.
            if (!this.IsResizable)
            {
                throw new InvalidOperationException("Table " + GetId() + " is not resizable.");
            }
            // ThrowOnError receives the engine's return code. If it throws, the following lines
            // are not reached, and the cumulative object is kept.
            Module1.ThrowOnError(Module1.RPResize(GetNativeObject(), exposureCount, developmentCount), "Cannot resize table " + GetId());
            // The cumulative object was built at the old size. Clearing it lets GetCumulative
            // build a new one on next use.
            InvalidateCumulative();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Opens the engine object of the current layer; with syncLinked the linked input gets the
        /// first development column.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal override unsafe bool Connect([MarshalAs(UnmanagedType.U1)] bool syncLinked)
        {
            CheckIfCompleted();
            // The object is opened only once. A later Connect reuses xObject and only repeats
            // SyncLinked when asked.
            if (xObject == null)
            {
                var project = GetProject();
                xObject = (CDataObject*)Module1.RPOpenObject(project.m_hProject, GetId(), project.CurrentLayer, GetNotifier());
                if (xObject == null)
                {
                    // xObject stays null here, so the next Connect tries to open the object again.
                    return false;
                }
                // The status is recorded only when the object is first opened, not on later
                // Connect calls.
                m_beginStatus = Module1.GetDataStatus(xObject);
            }
            if (syncLinked)
            {
                SyncLinked();
            }
            GC.KeepAlive(this);
            return true;
        }

        internal unsafe void InvalidateCumulative()
        {
            // The field is cleared before the native calls. If they throw, the field is already
            // null, and a second call finds null and does nothing.
            var c = cumulative;
            cumulative = null;
            if (c != null)
            {
                // The engine object is destroyed first, and only then is its memory freed.
                Module1.RPDestroyDataObject(c);
                Module1.FreeMemory((void*)c);
            }
        }
    }
}
