using System;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel
{
    // The result tables of a compilation: the aggregate tables of an Aggregation, each tied to the
    // compilation whose results it shows (TableExtension.GenerateTables(CompilationModel)).

    /// <summary>
    /// The aggregate UnpaidTable of a compilation.
    /// </summary>
    public class CompilationUnpaidTable : UnpaidTable, ICompilationResultTable
    {
        public CompilationUnpaidTable()
        {
        }

        public CompilationUnpaidTable(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
        }

        /// <summary>The <see cref="ViewModel.CompilationModel"/> the table belongs to.</summary>
        public object CompilationModel { get; set; }
    }

    /// <summary>
    /// The aggregate CDRTable of a compilation.
    /// </summary>
    public class CompilationCDRTable : CDRTable, ICompilationResultTable
    {
        public CompilationCDRTable()
        {
        }

        public CompilationCDRTable(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
        }

        /// <summary>The <see cref="ViewModel.CompilationModel"/> the table belongs to.</summary>
        public object CompilationModel { get; set; }
    }

    /// <summary>
    /// The aggregate LossRatioTable of a compilation.
    /// </summary>
    public class CompilationLossRatioTable : LossRatioTable, ICompilationResultTable
    {
        public CompilationLossRatioTable()
        {
        }

        public CompilationLossRatioTable(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
        }

        /// <summary>The <see cref="ViewModel.CompilationModel"/> the table belongs to.</summary>
        public object CompilationModel { get; set; }
    }

    /// <summary>
    /// The aggregate IncrementalsTriangle of a compilation.
    /// </summary>
    public class CompilationIncrementalsTriangle : IncrementalsTriangle, ICompilationResultTable
    {
        public CompilationIncrementalsTriangle()
        {
        }

        public CompilationIncrementalsTriangle(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
        }

        /// <summary>The <see cref="ViewModel.CompilationModel"/> the table belongs to.</summary>
        public object CompilationModel { get; set; }
    }

    /// <summary>
    /// The aggregate CashFlow of a compilation.
    /// </summary>
    public class CompilationCashFlow : CashFlow, ICompilationResultTable
    {
        public CompilationCashFlow()
        {
        }

        public CompilationCashFlow(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
        }

        /// <summary>The <see cref="ViewModel.CompilationModel"/> the table belongs to.</summary>
        public object CompilationModel { get; set; }
    }

    /// <summary>
    /// The aggregate RunOff of a compilation.
    /// </summary>
    public class CompilationRunOff : RunOff, ICompilationResultTable
    {
        public CompilationRunOff()
        {
        }

        public CompilationRunOff(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
        }

        /// <summary>The <see cref="ViewModel.CompilationModel"/> the table belongs to.</summary>
        public object CompilationModel { get; set; }
    }

    /// <summary>
    /// The aggregate UnpaidGraph of a compilation.
    /// </summary>
    public class CompilationUnpaidGraph : UnpaidGraph, ICompilationResultTable
    {
        public CompilationUnpaidGraph()
        {
        }

        public CompilationUnpaidGraph(Segment theMyLOB, Action<Table> initAction) : base(theMyLOB, initAction)
        {
        }

        /// <summary>The <see cref="ViewModel.CompilationModel"/> the table belongs to.</summary>
        public object CompilationModel { get; set; }
    }

    /// <summary>
    /// A compilation's result tables are not project data objects of a segment: each is stored
    /// inside its compilation, as a property named after its table class.
    /// </summary>
    public static class CompilationResultTableSerialization
    {
        public static void SerializeDirect<T>(this T table, Serializer serializer, bool isLoading)
            where T : Table, ICompilationResultTable
        {
            serializer.Serialize(() => table, typeof(T).Name);
        }
    }
}
