/*
 * Gathers table values from data reader records, each with optional exposure and development
 * values, then applies them to a segment model.
 */
using Prirebex.Model.Interface;
using System;
using System.Data;

namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    public interface ITableDataCollector
    {
        int TableId { get; }
        void ReadRecord(IDataReader r, int? exposure, int? dev);
        void Apply(ISegmentModel segment);
        bool Locked { get; }
        Int32 DisplayId { get; }
        String Name { get; }
    }
}
