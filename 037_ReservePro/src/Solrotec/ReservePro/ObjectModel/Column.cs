/*
 * Presents one column of a method adapter as a named, enumerable data series, addressed by the
 * owner and a column index. Reads and writes reach the native column through GetColumn, which
 * WeightColumn overrides to read a weights object instead.
 */
using System;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using System.Collections.Generic;
using System.Collections;

namespace Solrotec.ReservePro.ObjectModel
{
    partial class Column : INamedDataSeriesAdapter, IDataSeriesAdapter
    {
        protected CMethodAdapter m_owner;
        protected Int32 colIdx;

        public virtual IDataSeriesAdapter Data
        {
            get { return this; }
        }

        public virtual double this[int idx]
        {
            // The indexer reads through GetValue and has no setter; writes go through SetValue.
            get { return this.GetValue(idx); }
        }

        public virtual Int32 RPID
        {
            get { return 0; }
        }

        public virtual Boolean IsReferenceSource()
        {
            return true;
        }

        public virtual unsafe void SetValue(Int32 idx, Double val)
        {
            CDataObject* xp = this.GetColumn();
            // The owner performs the cell write, passing idx and a fixed 0 as the second index.
            m_owner.UpdateCell(xp, idx, 0, val);
        }

        public virtual IEnumerator GetEnumerator()
        {
            return this.GetTypedEnumerator();
        }

        public virtual IEnumerator<double> GetTypedEnumerator()
        {
            // KeepAlive holds the column reachable until the native enumerator has been created.
            IEnumerator<double> enum_ = Module1.GetSeriesEnumerator(this);
            GC.KeepAlive(this);
            return enum_;
        }

        IEnumerator<double> IEnumerable<double>.GetEnumerator()
        {
            return GetTypedEnumerator();
        }

        public virtual unsafe String NumberFormat
        {
            get
            {
                String format = Module1.CFormula_GetFormat((CFormula*)this.GetColumn());

                GC.KeepAlive(this);
                return format;
            }
        }


        internal Column(CMethodAdapter owner, Int32 colIdx)
        {
            m_owner = owner;
            // A negative index is rejected, although the owner has already been stored.
            if (colIdx < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            this.colIdx = colIdx;
        }
    }
}
