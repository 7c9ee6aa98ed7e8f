/*
 * Sends each data-reader record to one table collector per data field, then applies each collector
 * to a segment's model and records the names of locked tables.
 */
using Solrotec.LossReserving.UI.ViewModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    class SegmentDataCollector
    {
        List<ITableDataCollector> tables;
        public List<string> LockedTables { get; private set; } = new List<string>();

        public SegmentDataCollector(IEnumerable<DataFieldDescriptor> dataFields, Func<DataFieldDescriptor, ITableDataCollector> factory)
        {
            // The factory may return null for a field; those entries are kept but skipped in
            // ReadRecord and Apply.
            tables = dataFields.Select(df => factory(df)).ToList();
        }

        public void ReadRecord(IDataReader r, int? exposure, int? dev)
        {
            foreach (var table in tables)
                table?.ReadRecord(r, exposure, dev);
        }

        internal void Apply(Segment segment)
        {
            foreach (var t in tables.Where(x => x != null))
            {
                t.Apply(segment.Model);
                // LockedTables is never cleared, so applying twice adds each locked name again.
                if (t.Locked)
                    LockedTables.Add(t.Name);
            }
        }
    }
}
