/*
 * Wraps a native CScalar pointer as a single-cell input adapter. It reports one exposure and one
 * development, ignores the indices and reads the value through Module1 calls on the pointer.
 * Disconnect closes the pointer through the project and clears it, and NotifyDefinitionDeleted
 * clears it. After either, GetNativeObject throws. GC.KeepAlive after each native call keeps the
 * adapter reachable until the call returns.
 */
using System;
using Prirebex.Model.Interface;
using Prirebex.Model.ReservePro;
using Belnevan.Client.Common.Interfaces;
using DisplayType = Prirebex.Model.Interface.DisplayType;
using Belnevan.Client.Common;
using Prirebex.Model;

namespace Solrotec.ReservePro.ObjectModel
{
    partial class CScalarAdapter : CInputAdapterBase
    {
        private unsafe CScalar* xObject;

        public override Int32 ExposureCount
        {
            get { return 1; }
        }

        public override Int32 DevelopmentCount
        {
            get { return 1; }
        }

        public override unsafe double GetValue(Int32 expoIndex, Int32 devIndex)
        {
            // A blank scalar reads as NaN instead of its stored value.
            if (Module1.CScalar_IsBlank(this.xObject) != 0)
            {
                GC.KeepAlive(this);
                return Double.NaN;
            }
            Double result = Module1.CScalar_GetValue(this.xObject);

            GC.KeepAlive(this);
            return result;
        }

        public override unsafe double GetCumulativeValue(Int32 expoIndex, Int32 devIndex)
        {
            // Reads the stored value directly, without the blank test made in GetValue.
            Double result = Module1.CScalar_GetValue(this.xObject);

            GC.KeepAlive(this);
            return result;
        }

        public override void SetCumulativeValue(Int32 expoIndex, Int32 devIndex, Double val)
        {
            // Cumulative writes go through SetValue, since one cell has no earlier cells to
            // accumulate.
            this.SetValue(expoIndex, devIndex, val);
        }

        public override unsafe String NumberFormat
        {
            get
            {
                // GetNativeObject throws InvalidOperationException when the pointer is null.
                String retValue = Module1.CFormula_GetFormat((CFormula*)GetNativeObject());
                GC.KeepAlive(this);
                return retValue;
            }
        }

        public override unsafe Prirebex.Model.CatalogItemReference CatalogRef
        {
            get
            {
                if (this.GetNativeObject() == null)
                {
                    throw new InvalidOperationException();
                }
                // Looks up the catalog entry by id as a Scalar, and a missing entry yields null.
                return this.GetProject().GetCatalogEntry(this.GetId(), DataObjectType.Scalar)?.CatalogRef;
            }
        }

        public override void FillBlanks(Double value, Boolean allCells)
        {
            // noop on ReservePro
        }

        public override Int32 TranslateColumn(Int32 expoIndex, Int32 devIndex)
        {
            // Every index pair maps to column 0.
            return 0;
        }

        public CScalarAdapter(Project owner, Int32 id)
            : base(owner, id)
        {
        }

        internal override unsafe Boolean Disconnect()
        {
            CScalar* xp = this.xObject;
            if (xp != null)
            {
                // Returns true only when an open pointer was closed, and a second call returns
                // false.
                this.GetProject().CloseObject((CFormula*)xp, this.GetNotifier());
                this.xObject = null;
                return true;
            }
            return false;
        }

        internal override unsafe void NotifyDefinitionDeleted()
        {
            base.NotifyDefinitionDeleted();
            // The pointer is dropped without closing, after the base handling runs.
            this.xObject = null;
        }

        protected override unsafe CFormula* GetFormulaObject()
        {
            return (CFormula*)this.xObject;
        }

        private unsafe CScalar* GetNativeObject()
        {
            this.CheckIfCompleted();

            CScalar* cp = this.xObject;
            if (cp == null)
            {
                throw new InvalidOperationException();
            }

            return cp;
        }
    }
}
