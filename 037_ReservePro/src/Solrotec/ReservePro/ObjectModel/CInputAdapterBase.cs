/*
 * Abstract base for input adapters that declares the value, cumulative, cell-state and dimension
 * members each concrete input must supply. It also gives read-only defaults: not resizable, not
 * read-only, not a historical array, no formula and no cell notes. Resizing is refused unless a
 * subclass overrides it.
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
    internal abstract partial class CInputAdapterBase : CAdapterBase, IInputAdapter
    {
        public abstract double GetValue(int expoIndex, int devIndex);

        public abstract void SetValue(int expoIndex, int devIndex, double val);

        public abstract int TranslateColumn(int expoIndex, int devIndex);

        public abstract double GetCumulativeValue(int expoIndex, int devIndex);

        public abstract void GetCumulativeValues(I2DDataTarget target);

        public abstract void SetCumulativeValue(int expoIndex, int devIndex, double val);

        public abstract void SetCumulativeValues(IDataTable source);

        public abstract CellState GetCellState(int expoIndex, int devIndex);

        public abstract string NumberFormat { get; }

        public abstract CatalogItemReference CatalogRef { get; }

        public abstract int ExposureCount { get; }

        public abstract int DevelopmentCount { get; }

        public abstract void FillBlanks(double value, [MarshalAs(UnmanagedType.U1)] bool allCells);

        /// <summary>
        /// By default the input reports itself as not resizable, and setting the flag throws
        /// NotImplementedException.
        /// </summary>
        public virtual bool IsResizable
        {
            set
            {
                throw new NotImplementedException();
            }
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Throws unless a subclass supplies resizing.
        /// </summary>
        public virtual void Resize(int exposureCount, int developmentCount)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Null signals that the input has no formula.
        /// </summary>
        public virtual IList<FormulaToken> GetFormula()
        {
            return null;
        }

        public virtual bool IsReadOnly
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returns an empty sequence, not null, so callers can enumerate without a check.
        /// </summary>
        public virtual IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes()
        {
            return Enumerable.Empty<KeyValuePair<CellIndexes, string>>();
        }

        public virtual bool IsHistoricalArray
        {
            get
            {
                return false;
            }
        }

        public CInputAdapterBase(Project owner, int id) : base(owner, id)
        {
        }

        /// <summary>
        /// The base version ignores syncLinked and only connects; subclasses may use the flag.
        /// </summary>
        internal virtual bool Connect([MarshalAs(UnmanagedType.U1)] bool syncLinked)
        {
            return Connect();
        }
    }
}
