/*
 * Connects method, summary-report and column adapters to their engine objects and reads their
 * values. CMethodAdapter opens its CMethod object once and records how many columns it has. A
 * Column keeps no pointer of its own: every access goes through GetColumn, which asks the owning
 * adapter's GetNativeColumn for the column at its index. The axis and the ultimate column come
 * from the project's method definition, not from the engine object. CSummaryReportAdapter extends
 * the base Connect: after connecting it reads the report options and resolves one weights object
 * id for each included ultimate.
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
    partial class CMethodAdapter
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool Connect()
        {
            CheckIfCompleted();
            // The flag is set before opening, so it is true even when the engine object cannot be
            // opened.
            this.connectionInitialized = true;
            if (this.xObject == null)
            {
                var project = this.GetProject();
                this.xObject = (CMethod*)Module1.RPOpenObject(project.m_hProject, this.GetId(), project.CurrentLayer, this.GetNotifier());
                if (this.xObject == null)
                {
                    // xObject stays null, so the next Connect tries again.
                    return false;
                }
                // The column count is recorded only when the object is first opened, not on later
                // Connect calls.
                this.m_prevColCount = Module1.RPMethodColumnCount(this.xObject);
            }
            GC.KeepAlive(this);
            return true;
        }

        public virtual unsafe DataObjectStatus Status
        {
            get
            {
                // The method pointer is cast to the data-object pointer that GetDataStatus takes.
                var result = Module1.GetDataStatus((CDataObject*)this.GetNativeObject());
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual unsafe int ColumnCount
        {
            get
            {
                // The count is read from the engine on each access, not from the value recorded at
                // Connect.
                var result = Module1.RPMethodColumnCount(this.GetNativeObject());
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual unsafe int ColumnLength
        {
            get
            {
                var result = Module1.RPMethodColumnLength(this.GetNativeObject());
                GC.KeepAlive(this);
                return result;
            }
        }

        /// <summary>
        /// Exposure-based methods run down the exposure periods, the others down the development
        /// ages.
        /// </summary>
        public virtual AxisType GetAxisType()
        {
            var def = this.GetProject().GetMethodDefinition(this.GetId());
            // Only a definition whose Basis equals MethodBasis.Development gives Development. A
            // missing definition or any other basis gives Exposure.
            return def != null && def.Basis == MethodBasis.Development ? AxisType.Development : AxisType.Exposure;
        }

        /// <summary>
        /// The index of the ultimate column in the definition, or -1.
        /// </summary>
        public virtual int GetUltimateColumnIndex()
        {
            var def = this.GetProject().GetMethodDefinition(this.GetId());
            // A missing definition, or one without an ultimate index, gives -1.
            return def?.UltimateIndex ?? -1;
        }

        /// <summary>
        /// Copies the ultimate column into data; false when the method has none.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool GetUltimate(double[] data)
        {
            var index = this.GetUltimateColumnIndex();
            // The index is checked against the engine's column count as well as for -1. A
            // definition that points past the last column returns false and leaves data untouched.
            if (index < 0 || index >= this.ColumnCount)
            {
                return false;
            }
            var column = this.GetColumn(index).Data;
            // Copies as many values as both arrays hold. A 10-element array filled from a 12-row
            // column gets rows 0 to 9; a 12-element array filled from a 10-row column keeps its
            // last two entries.
            var count = Math.Min(data.Length, column.Count);
            for (int i = 0; i < count; i++)
            {
                data[i] = column.GetValue(i);
            }
            return true;
        }

        internal unsafe CDataObject* GetNativeColumn(int index)
        {
            var result = Module1.RPMethodGetColumn(this.GetNativeObject(), index);
            GC.KeepAlive(this);
            return result;
        }

        internal unsafe void UpdateCell(CDataObject* column, int row, int col, double val)
        {
            // The batch is tracked on the method object while the write goes to the column object,
            // so all column edits share the method's batch.
            this.EnsureBatchStarted(true, (CDataObject*)this.GetNativeObject());
            Module1.RPSetValue(column, row, col, val);
            GC.KeepAlive(this);
        }
    }

    partial class CSummaryReportAdapter
    {
        /// <summary>
        /// Connects, then reads the report's options: the number of included ultimates and the
        /// weights object of each.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Connect()
        {
            if (!base.Connect())
            {
                return false;
            }
            var owner = this.GetProject();
            this.options = owner.GetSummaryReportOptions(this.GetId());
            // With no options, the included list is empty, so methodCount is 0 and weightObjectIds
            // is an empty array.
            var included = this.options?.IncludedUltimates ?? new SelectedUltimate[0];
            this.methodCount = included.Length;
            // Builds one weights id per included ultimate, in the same order, from this report's
            // id and the ultimate's RPID.
            this.weightObjectIds = included.Select(u => Module1.RPWeightObjectId(this.GetId(), u.Ultimate.RPID)).ToArray();
            return true;
        }
    }

    partial class Column
    {
        internal virtual unsafe CDataObject* GetColumn()
        {
            // The pointer is fetched from the owner on every call, so a column always reads
            // whatever object the owner currently holds.
            return m_owner.GetNativeColumn(colIdx);
        }

        public virtual unsafe string Name
        {
            get
            {
                var result = Module1.RPGetName((CFormula*)this.GetColumn());
                GC.KeepAlive(this);
                return result;
            }
        }

        public virtual unsafe IList<FormulaToken> GetFormula()
        {
            var result = Module1.RPGetFormula((CFormula*)this.GetColumn());
            GC.KeepAlive(this);
            return result;
        }

        public virtual int[] GetSources()
        {
            var formula = this.GetFormula();
            // A null formula gives an empty array. Otherwise each referenced table id appears
            // once, at its first position.
            return formula == null ? new int[0] : formula.Where(t => t.RefId.HasValue).Select(t => t.RefId.Value).Distinct().ToArray();
        }

        public virtual unsafe SeriesType GetSeriesType()
        {
            var result = Module1.RPGetSeriesType((CFormula*)this.GetColumn());
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Aggregates of the column's values; blank cells are left out.
        /// </summary>
        public virtual double GetAggregateValue(AggregateFunctions aggregate, int subIndex)
        {
            // Each row is a separate engine read. NaN values are dropped, so a column of 2, NaN, 4
            // passes only 2 and 4 to Aggregate.
            var values = Enumerable.Range(0, this.Count).Select(this.GetValue).Where(v => !double.IsNaN(v)).ToList();
            return Module1.Aggregate(aggregate, values);
        }

        public virtual unsafe double GetValue(int idx)
        {
            // A column object has a single development column, so every read uses index 0.
            var result = Module1.RPGetValue(this.GetColumn(), idx, 0);
            GC.KeepAlive(this);
            return result;
        }

        public virtual unsafe CellState GetCellState(int idx)
        {
            var result = (CellState)Module1.RPGetCellState(this.GetColumn(), idx, 0);
            GC.KeepAlive(this);
            return result;
        }

        public virtual unsafe int Count
        {
            get
            {
                // The length is the column object's row count, read from the engine on each
                // access.
                var result = Module1.RPGetRows(this.GetColumn());
                GC.KeepAlive(this);
                return result;
            }
        }
    }
}
