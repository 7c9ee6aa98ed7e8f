/*
 * Contract for a method table: a read-only list of series columns, an auto selector, a date axis,
 * the ultimate column's index and the aggregates on offer. It also has a SourcesUpdated stream
 * beside the inherited Updated one.
 */
using System;
using System.Collections.Generic;
using Prirebex.Model.ReservePro;

namespace Prirebex.Model.Interface
{
    public interface IMethodModel : ITableModel, ILockable
    {
        IReadOnlyList<ISeriesModel> Columns { get; }
        IAutoSelector AutoSelector { get; }
        IDateAxis Axis { get; }
        int UltimateColumnIndex { get; }
        bool IsSummaryReport { get; }
        /// <summary>
        /// A [Flags] set, so test one function with a bitwise and: Total | Average is 5, and 5
        /// &amp; Average is nonzero.
        /// </summary>
        AggregateFunctions AvailableAggregates { get; }

        bool GetUltimate(double[] columnData);
        void ClearManualOverrides();

        bool DisplayTotals { get; set; }

        List<CatalogItemReference> GetSelectedUltimatesReferences();
        void UpdateDisplayTotals();
        bool IsDisposed();

        IObservable<TableUpdate> SourcesUpdated { get; }
    }
}
