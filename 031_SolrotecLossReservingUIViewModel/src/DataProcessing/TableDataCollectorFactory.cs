/*
 * Builds collectors that buffer one numeric field from data records and later write it into a
 * segment's input tables or exhibit series. The factory picks a collector from the field's table
 * type and shape, and sizes it with the exposure and development counts it was given. Each
 * collector's ReadRecord parses the field into a buffer keyed by exposure and/or development
 * index. Apply then writes the buffered values into the segment under a TableUpdateLock, so only
 * records read before Apply reach the model. Input-table collectors set Locked and write nothing
 * when the segment reports the table's catalog as locked.
 */
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    internal class TableDataCollectorFactory
    {
        private readonly int _expoCount;
        private readonly int _devCount;

        public TableDataCollectorFactory(int expoCount, int devCount)
        {
            _expoCount = expoCount;
            _devCount = devCount;
        }

        /// <summary>
        /// Exhibit definition objects are checked before the shape, so they get a
        /// FactorDataCollector whatever their shape. Otherwise, Full buffers exposure-development
        /// cells. Row and DevelopmentMap get a ColumnDataCollector indexed by exposure, and Column
        /// gets a RowDataCollector indexed by development. Any other shape yields null, which
        /// callers must handle.
        /// </summary>
        public ITableDataCollector Create(DataFieldDescriptor fieldDescr)
        {
            if (fieldDescr.TableRef.DataObjectType == Prirebex.Model.DataObjectType.ExhibitDefinitionObject)
                return new FactorDataCollector(fieldDescr, _devCount);

            switch (fieldDescr.TableDef.Shape)
            {
                case ValueShape.Full:
                    return new FullTableDataCollector(fieldDescr, _expoCount, _devCount);
                case ValueShape.Row:
                    return new ColumnDataCollector(fieldDescr, _expoCount); 
                case ValueShape.Column:
                    return new RowDataCollector(fieldDescr, _devCount);
                case ValueShape.DevelopmentMap:
                    return new ColumnDataCollector(fieldDescr, _expoCount);
                default:
                    return null;
            }
        }

        private abstract class TableDataCollector : ITableDataCollector
        {
            private DataFieldDescriptor _fieldDescriptor;
            /// <summary>
            /// Ordinal of the field within each record, taken from the descriptor's FieldIndex.
            /// </summary>
            private int i_value;

            public int TableId => _fieldDescriptor.TableRef.Id;
            protected DataObjectCategory Category => _fieldDescriptor.Category;

            public bool Locked { get; protected set; }
            public int DisplayId { get; protected set; }
            public string Name { get; protected set; }

            protected TableDataCollector(DataFieldDescriptor fieldDescr)
            {
                _fieldDescriptor = fieldDescr;
                i_value = fieldDescr.FieldIndex;
                DisplayId = fieldDescr.TableRef.DisplayId;
                Name = fieldDescr.TableRef.Name;
            }

            /// <summary>
            /// Parses the field's text with the current culture. Text that fails to parse becomes
            /// NaN rather than null, so it still counts as a value and Apply writes it.
            /// </summary>
            protected double GetDouble(System.Data.IDataRecord rec)
            {
                double dbl;
                if (!double.TryParse(rec.GetString(i_value), out dbl))
                    return double.NaN;
                return dbl;
            }

            public abstract void ReadRecord(System.Data.IDataReader r, int? exposure, int? dev);
            public abstract void Apply(ISegmentModel segment);
        }

        private class FullTableDataCollector : TableDataCollector
        {
            /// <summary>
            /// Each entry is (exposure, development, value), kept in read order, so a later record
            /// for the same cell overwrites an earlier one when applied.
            /// </summary>
            private readonly System.Collections.Generic.List<System.Tuple<int, int, double?>> _values = new System.Collections.Generic.List<System.Tuple<int, int, double?>>();

            public FullTableDataCollector(DataFieldDescriptor fieldDescr, int expoSize, int devSize) : base(fieldDescr)
            {

            }

            public override void Apply(ISegmentModel segment)
            {
                var iModel = segment.GetInput(TableId);
                if (iModel == null) return;

                if (segment.IsLocked(iModel.CatalogRef))
                {
                    base.Locked = true;
                    return;
                }

                using (Prirebex.Model.TableUpdateLock.Lock(iModel))
                {
                    // Writes go to the cumulative table when there is one, otherwise to the
                    // incremental one.
                    var table = iModel.Cumulative ?? iModel.Incremental;
                    foreach (var t in _values)
                    {
                        if (!t.Item3.HasValue)
                            continue;

                        table.SetValue(t.Item1, t.Item2, t.Item3.Value);
                    }
                }
            }

            public override void ReadRecord(System.Data.IDataReader r, int? exposure, int? dev)
            {
                // Both indices are needed to address a cell, so a record with no exposure index is
                // ignored.
                if (!exposure.HasValue)
                    return;

                var i_exponential = exposure.Value;
                // A record with no development index is ignored.
                if (!dev.HasValue)
                    return;
                var i_development = dev.Value;
                var value = base.GetDouble(r);
                _values.Add(new System.Tuple<int, int, double?>(i_exponential, i_development, value));
            }
        }

        private class ColumnDataCollector : TableDataCollector
        {
            /// <summary>
            /// One slot per exposure; a slot stays null until a record for that exposure is read.
            /// </summary>
            private double?[] _column;

            public ColumnDataCollector(DataFieldDescriptor fieldDescr, int size) : base(fieldDescr)
            {
                _column = new double?[size];
            }

            public override void Apply(ISegmentModel segment)
            {
                var iModel = segment.GetInput(TableId);
                if (iModel == null) return;

                if (segment.IsLocked(iModel.CatalogRef))
                {
                    base.Locked = true;
                    return;
                }

                using (Prirebex.Model.TableUpdateLock.Lock(iModel))
                {
                    // This collector writes only to the cumulative table, with no incremental
                    // fallback. It then copies the same column into the auto-selector's override
                    // when the segment has a summary report with an auto-selector.
                    Prirebex.Model.Interface.DataTableHelper.SetColumn(iModel.Cumulative, _column);
                }
                var method = segment.GetSummaryReportForInput(TableId);
                if (method?.AutoSelector != null)
                {
                    using (Prirebex.Model.TableUpdateLock.Lock(method.AutoSelector))
                    {
                        Prirebex.Model.Interface.DataTableHelper.SetValues(method.AutoSelector.Override, _column);
                    }
                }
            }

            public override void ReadRecord(System.Data.IDataReader r, int? exposure, int? dev)
            {
                if (!exposure.HasValue)
                    return;

                var i_exponential = exposure.Value;
                var value = base.GetDouble(r);
                // An exposure outside 0 to size-1 throws IndexOutOfRangeException, and a repeated
                // exposure replaces the earlier value.
                _column[i_exponential] = value;
            }
        }

        private class RowDataCollector : TableDataCollector
        {
            /// <summary>
            /// Protected so that FactorDataCollector can apply the same development-indexed buffer
            /// to an exhibit.
            /// </summary>
            protected double?[] _row;

            public RowDataCollector(DataFieldDescriptor fieldDescr, int size) : base(fieldDescr)
            {
                _row = new double?[size];
            }

            public override void Apply(ISegmentModel segment)
            {
                var iModel = segment.GetInput(TableId);
                if (iModel == null) return;

                if (segment.IsLocked(iModel.CatalogRef))
                {
                    base.Locked = true;
                    return;
                }

                // j is the development position and advances even past null slots, so each value
                // keeps its index. Every value lands in row 0.
                var j = 0;
                using (Prirebex.Model.TableUpdateLock.Lock(iModel))
                {
                    var table = iModel.Cumulative ?? iModel.Incremental;
                    // Only the first GetCount(1) entries are used. For example, with a 10-slot row
                    // and GetCount(1) returning 8, slots 8 and 9 are dropped.
                    foreach (var value in _row.Take(table.GetCount(1)))
                    {
                        if (value.HasValue)
                            table.SetValue(0, j, value.Value);
                        j++;
                    }
                }
            }

            public override void ReadRecord(System.Data.IDataReader r, int? exposure, int? dev)
            {
                if (!dev.HasValue)
                    return;

                var i_development = dev.Value;
                var value = base.GetDouble(r);
                // A development index outside 0 to size-1 throws IndexOutOfRangeException, and a
                // repeated index replaces the earlier value.
                _row[i_development] = value;
            }
        }

        /// <summary>
        /// Reuses the development-indexed buffer but writes into an exhibit series instead of an
        /// input table. It does no catalog lock check, so Locked is never set here.
        /// </summary>
        private class FactorDataCollector : RowDataCollector
        {
            public FactorDataCollector(DataFieldDescriptor fieldDescr, int size) : base(fieldDescr, size)
            {
                
            }

            public override void Apply(ISegmentModel segment)
            {
                var eModel = segment.GetExhibit(TableId);

                using (Prirebex.Model.TableUpdateLock.Lock(eModel))
                {
                    // Fields of the Interpolated category go to the interpolated series; every
                    // other category goes to the selected series.
                    var series = Category == DataObjectCategory.Interpolated ?
                        eModel.Interpolated :
                        eModel.Selected;

                    int j = 0;
                    // Writes stop at the development axis length, and null slots are skipped but
                    // still counted so that positions stay aligned.
                    foreach (var value in _row.Take(eModel.DevelopmentAxis.Count))
                    {
                        if (value.HasValue)
                            series.SetValue(j, value.Value);
                        j++;
                    }
                }
            }
        }
    }
}
