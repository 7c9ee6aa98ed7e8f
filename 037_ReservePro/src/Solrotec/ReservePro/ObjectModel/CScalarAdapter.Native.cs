/*
 * Presents a single engine value as a one-by-one table behind the same adapter members that tables
 * use. CScalar_SetValue takes no indices, so a write at any expoIndex and devIndex lands on the
 * one value, and the cell state is always read at 0, 0. The bulk members copy only cell 0, 0, and
 * GetCumulativeValues turns a NaN value into null. As with the other adapters, every native call
 * is followed by GC.KeepAlive, and writes start a batch on the scalar's own object first.
 */
using System;
using System.Runtime.InteropServices;
using Prirebex.Model;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;

namespace Solrotec.ReservePro.ObjectModel
{
    partial class CScalarAdapter
    {
        public override unsafe DataObjectStatus Status
        {
            get
            {
                var result = Module1.GetDataStatus((CDataObject*)GetNativeObject());
                GC.KeepAlive(this);
                return result;
            }
        }

        public override bool IsReadOnly
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                unsafe
                {
                    // The scalar pointer is cast to a data object for the shared read-only query;
                    // any nonzero result means read-only.
                    var result = Module1.RPIsReadOnly((CDataObject*)GetNativeObject()) != 0;
                    GC.KeepAlive(this);
                    return result;
                }
            }
        }

        public override unsafe System.Collections.Generic.IList<FormulaToken> GetFormula()
        {
            var result = Module1.RPGetFormula((CFormula*)GetNativeObject());
            GC.KeepAlive(this);
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool Connect()
        {
            CheckIfCompleted();
            // Opening is tried only while no object is held. A failed attempt leaves xObject null,
            // so the next call tries again.
            if (this.xObject == null)
            {
                var project = GetProject();
                this.xObject = (CScalar*)Module1.RPOpenObject(project.m_hProject, GetId(), project.CurrentLayer, GetNotifier());
            }
            GC.KeepAlive(this);
            // The result is simply whether an object is now held.
            return this.xObject != null;
        }

        public override unsafe void SetValue(int expoIndex, int devIndex, double val)
        {
            var xp = GetNativeObject();
            // The batch is opened on the scalar's own object before the write.
            EnsureBatchStarted(true, (CDataObject*)xp);
            Module1.CScalar_SetValue(xp, val);
            GC.KeepAlive(this);
        }

        public override unsafe CellState GetCellState(int expoIndex, int devIndex)
        {
            // The indices given are ignored in favour of 0, 0, the only cell.
            var result = (CellState)Module1.RPGetCellState((CDataObject*)GetNativeObject(), 0, 0);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// The single value as a one-by-one table; a blank scalar gives null.
        /// </summary>
        public override void GetCumulativeValues(I2DDataTarget target)
        {
            target.InitDimension(1, 1);
            var v = this.GetValue(0, 0);
            target.SetElement(0, 0, double.IsNaN(v) ? (double?)null : v);
        }

        public override void SetCumulativeValues(IDataTable source)
        {
            // An empty source in either dimension writes nothing. Otherwise only its first cell is
            // copied.
            if (source.GetCount(0) > 0 && source.GetCount(1) > 0)
            {
                this.SetValue(0, 0, source.GetValue(0, 0));
            }
        }
    }
}
