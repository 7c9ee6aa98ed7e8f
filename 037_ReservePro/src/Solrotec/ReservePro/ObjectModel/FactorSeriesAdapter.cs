/*
 * Reads one development-indexed series from three native data objects, each chosen by a subclass:
 * plain values, cumulative values and ratios. All three go through a shared GetValue(CDataObject*,
 * int) helper. The indexer and the typed enumerator both read plain values, and writes go to the
 * subclass's SetValue.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Belnevan.Client.Common;

using Prirebex.Model;
using Prirebex.Model.ReservePro;
using Prirebex.Model.Interface;
using static Prirebex.Model.ReservePro.IFactorSeriesAdapter;


namespace Solrotec.ReservePro.ObjectModel
{
    internal abstract partial class FactorSeriesAdapter : IFactorSeriesAdapter
    {
        protected abstract unsafe CDataObject* GetDataObject();

        protected abstract unsafe CDataObject* GetCumulativeObject();

        protected abstract unsafe CDataObject* GetRatioObject();

        public abstract void SetValue(int i, double val);

        public virtual unsafe double GetValue(int devIndex)
        {
            return GetValue(GetDataObject(), devIndex);
        }

        /// <summary>
        /// The non-generic enumerator comes from GetTypedEnumerator rather than from the explicit
        /// generic implementation below.
        /// </summary>
        public virtual IEnumerator GetEnumerator()
        {
            return GetTypedEnumerator();
        }

        /// <summary>
        /// Gets its enumerator from Module1.GetSeriesEnumerator for this adapter.
        /// </summary>
        IEnumerator<double> IEnumerable<double>.GetEnumerator()
        {
            var result = Module1.GetSeriesEnumerator(this);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Read-only indexer; the same as GetValue for the plain data object.
        /// </summary>
        public virtual double this[int idx]
        {
            get
            {
                return GetValue(idx);
            }
        }

        public virtual unsafe double GetCumulative(int devIndex)
        {
            return GetValue(GetCumulativeObject(), devIndex);
        }

        public virtual unsafe double GetRatio(int devIndex)
        {
            return GetValue(GetRatioObject(), devIndex);
        }

        public virtual unsafe IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes()
        {
            return CAdapterBase.GetCellNotes(GetDataObject());
        }
    }
}
