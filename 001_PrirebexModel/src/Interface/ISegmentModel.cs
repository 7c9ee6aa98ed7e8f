/*
 * Contract for one segment of a project. It exposes four relative development axes and one
 * exposure axis, and it hands out input, scalar, method, report and exhibit tables by int id. It
 * also carries the operations that add, remove and compress rows and columns, and that manage
 * historical and formula-driven factors, footnotes, locks, weights and cell notes. Shape changes
 * come out on ShapeChanged, and header and property changes come out as strings. Footnote,
 * HistoryFilter, ShouldSuppressStatistics and FdaDisplayTotals share their signatures with the
 * IProjectModel reached through Owner.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Prirebex.Model.ReservePro;

namespace Prirebex.Model.Interface
{
    public interface ISegmentModel : IDisposable
    {
        int DisplayOrder { get; set; }
        IProjectModel Owner { get; }
        IRelativeAxis DevelopmentAxis { get; }
        IRelativeAxis AdjustedDevelopmentAxis { get; }
        IAbsoluteAxis ExposureAxis { get; }
        string Name { get; set; }
        IObservable<RpShape> ShapeChanged { get; }
        int ExtendedPeriodCount { get; set; }
        IRelativeAxis ExtendedDevelopmentAxis { get; }
        IRelativeAxis PaymentPatternDevelopmentAxis { get; }
        string Description { get; set; }
        string CompanyName { get; }
        DateTime ValuationDate { get; }

        /// <summary>
        /// Tables are looked up by int id; GetInput and GetMethodResult both return IInputModel, so
        /// a method's result is read through the input-table contract.
        /// </summary>
        IInputModel GetInput(int id);
        IScalarModel GetScalar(int id);

        string GetDefaultFootnote(int id);
        void SetFootnote(int id, string footnote, bool isGlobal);

        bool IsForcedReadOnly(CatalogItemReference catalogRef);

        bool HasCustomFootnotes(int id);

        IObservable<string> HeaderUpdate { get; }

        CalculatedSegmentDefinition CalculatedSegmentDefinition { get; set; }
        IObservable<string> PropertyChanged { get; }
        ITableReference GetReference(int id);
        /// <summary>
        /// Overload that also names the DataObjectType, the same type ITableReference.ObjectType
        /// reports.
        /// </summary>
        ITableReference GetReference(int id, DataObjectType objType);

        IMethodModel GetMethod(int id);
        IInputModel GetMethodResult(int id);

        /// <summary>
        /// Reports come back as IMethodModel, the same contract GetMethod returns.
        /// </summary>
        IMethodModel GetReport(int id);
        IEnumerable<ITableReference> GetSourceTables(IEnumerable<int> tableIds);

        int GetTargetSummaryReport(CatalogItemReference catalogRef);
        SummaryReportOptions GetSummaryReportOptions(ITableReference tableRef);
        void SetSummaryReportOptions(ITableReference tableRef, SummaryReportOptions options, bool isProjectClosing);
        void SetSummaryReportMethods(ITableReference tableRef, SummaryReportOptions options, bool isProjectClosing);

        IExhibitModel GetExhibit(int id);

        IEnumerable<ISeriesModel> GetExternalFactors(CatalogItemReference catalogRef);

        void InitializeExhibit(int id, ExhibitConfig config);

        void InitializeTrendIndex(int id, TrendIndexConfig config);
        IEnumerable<IExhibitModel> GetLoadedExhibits();

        bool HistoryFilter(HistoricalFactor arg);

        /// <summary>
        /// The filter has the same shape as HistoryFilter, so a call can pass it as a method group,
        /// as in GetHistoricalFactors(HistoryFilter); each result pairs a string with a factor.
        /// </summary>
        IEnumerable<Tuple<string, HistoricalFactor>> GetHistoricalFactors(Func<HistoricalFactor, bool> filter);
        void DeleteHistoricalFactors(Func<HistoricalFactor, bool> filter);

        /// <summary>
        /// Takes the prior valuation date first and the current one second.
        /// </summary>
        void UpdateHistoricalFactors(DateTime priorDate, DateTime curValDate);

        void ResetHistoricalFactors();
        void SaveCurrentFactors();

        bool ShouldSuppressStatistics(int id);

        void UpdateExhibitStatistics(ExhibitType exhibitType, StatOptions statOptions);

        bool AppendAllPriorRow(bool clearSdfs);
        bool RemoveAllPriorRow(bool clearSdfs);
        void AddNewEval(bool addExposures, bool addDevelopments, bool clearSdfs);
        void DelLastEval();
        void AppendPriorExp();
        /// <summary>
        /// The PriorRowAlgorithm argument selects between its Total and Diagonal values.
        /// </summary>
        void RemoveOldestExp(PriorRowAlgorithm priorOption);
        int CompressCols(int newDevPrdLen, bool leaveCol1, bool clearSdf);
        /// <summary>
        /// Unlike IProjectShapeObserver.CompressRows, which takes a Compression value, this takes
        /// the new length, a start and stop row and rows per compression as plain ints.
        /// </summary>
        int CompressRows(int newExpPrdLen, int startRow, int stopRow, int numRowsPerComp, bool clearManual);
        IEnumerable<IMethodModel> GetSummaryReports();
        IEnumerable<Tuple<string, HistoricalFactor>> GetCurrentFactors();
        IMethodModel GetSummaryReportForInput(int id);
        /// <summary>
        /// Paired with LoadDeterministicCellNotes, which takes a string back along with a
        /// Func&lt;int, bool&gt; filter.
        /// </summary>
        string SaveDeterministicCellNotes();
        void LoadDeterministicCellNotes(string cellNotes, Func<int, bool> filter);
        void LoadLegacyCellNotes();
        bool Calculate();
        string GetSegmentFormulaString(CatalogItemReference catalogRef);
        IEnumerable<CatalogItemReference> GetComparableTables(CatalogItemReference catalogRef);
        /// <summary>
        /// These exhibit batch operations return a Task; a caller that does not await it gets no
        /// ordering against its later calls.
        /// </summary>
        Task ApplyDefaultStatisticsToExhibits(List<IExhibitModel> exhibitModels, int position);
        Task ApplyDefaultHistoricalFactorsToExhibits(List<IExhibitModel> exhibitModels, int position);
        Task ApplyDefaultExternalFactorsToExhibits(List<IExhibitModel> exhibitModels, int position);
        Task ClearExhibitsManualOverrides(List<IExhibitModel> exhibitModels);
        Task ApplyExhibitInterpolatedSelectedDefaults(List<IExhibitModel> exhibitModels, int position);
        Task ClearExhibitsInterpolatedManualOverrides(List<IExhibitModel> exhibitModels);
        /// <summary>
        /// Unlike the exhibit operations above, this one is synchronous.
        /// </summary>
        void ClearComparisonOfUltimatesManualSelections(List<IMethodModel> comparisonOfUltimatesModels);
        void Release(IMethodModel methodModel);
        /// <summary>
        /// T must implement ITableModel, so GetLoadedTables&lt;IInputModel&gt;() or
        /// GetLoadedTables&lt;IMethodModel&gt;() compile while an unrelated type does not.
        /// </summary>
        IEnumerable<T> GetLoadedTables<T>() where T : ITableModel;

        /// <summary>
        /// Removes the adapter with the given RPID from the various internal caches.
        /// RPIDs maybe be reused from time to time, and the caches may hold a
        /// reference to another, unused table with this ID. The presence will
        /// cause problems if the RPID is reused. This method is used to remove them
        /// when the RPID is about to be reused. In other words, this method is 
        /// used to release resources prepared for future usage.
        /// </summary>
        /// <param name="rpid"></param>
        void RemoveFromInputsCache(int rpid);
        bool FdaDisplayTotals(int rpid);

        void InitializeComparisonColumnModel(int id);

        bool IsLocked(CatalogItemReference catalogRef);
        bool IsLocked(int id);
        /// <summary>
        /// A HashSet&lt;int&gt; collapses duplicates, so an id passed twice is held once.
        /// </summary>
        void SetLockedTables(HashSet<int> tables);

        void RemoveSmoothingRangesOutOfValidTriangle();

        bool IsPartialPeriod();
        void AdjustSmoothingRangesForPartialPeriod();
        
        /// <summary>
        /// Takes a first period and a length, the same pair IExhibitAdapter.GetInterpolatedFactors
        /// takes.
        /// </summary>
        bool IsInterpolatedFrom(int firstPeriod, int lengthOfDevPeriods);

        IEnumerable<CatalogItemReference> GetExhibitTables();

        /// <summary>
        /// A target table id is set with one source id and curve type; GetFormulaDrivenSource reads
        /// them back per target, and ForEachFormulaDrivenTargetTable walks from a source to its
        /// targets.
        /// </summary>
        void SetFormulaDrivenSource(int targetTableId, int sourceTableId, InterpolationCurveTypeEnum curveType);
        /// <summary>
        /// When it returns false, rely on neither out value; C# only requires that they were
        /// assigned.
        /// </summary>
        bool GetFormulaDrivenSource(int targetTableId, out int sourceTableId, out InterpolationCurveTypeEnum curveType);
        void ForEachFormulaDrivenTargetTable(int sourceTableId, Action<int, InterpolationCurveTypeEnum> action);
        /// <summary>
        /// Through this interface, the default false applies at the call site, whatever default an
        /// implementing class declares.
        /// </summary>
        bool ClearFormulaDrivenSource(int sourceTableId, bool leaveTargetAsFormulaDriven = false);
        bool ClearFormulaDrivenTargetTable(int targetTableId);
        void RefreshAllFormulaDrivenPaymentPatterns();
        /// <summary>
        /// ITuple comes from System.Runtime.CompilerServices and is implemented by Tuple and
        /// ValueTuple, so a key such as (id, 2) can be passed directly.
        /// </summary>
        void ScheduleDelayedExecution(ITuple key, Action action, Func<bool> predicate);

        bool IsPaymentPatternSource(int sourceTableId);
        bool HasFormulaDrivenSource(int targetTableId);

        void SetInputSourceDictionary(IDictionary<int, int> source);
        /// <summary>
        /// The ref parameter lets the call replace the caller's dictionary instance, not only fill
        /// it.
        /// </summary>
        void LoadOrSaveInputSourceDictionary(bool isLoading, ref Dictionary<int, FormulaDrivenSourceSetting> dictionary);

        int PaymentPatternNumExtrapolation { get; set; }
        AgeIncrementEnum PaymentPatternAgeIncrement { get; set; }
        /// <summary>
        /// When forceUpdate is omitted through this interface, the call passes true.
        /// </summary>
        void SetPaymentPatternStructure(int numExtrap, AgeIncrementEnum ageIncrement, bool forceUpdate = true);

        /// <summary>
        /// Has no setter; replacing the dictionary goes through SetFormulaDrivenDictionary.
        /// </summary>
        Dictionary<int, FormulaDrivenSourceSetting> FD_InputSourceDictionary { get; }
        void SetFormulaDrivenDictionary(Dictionary<int, FormulaDrivenSourceSetting> fd_InputSourceDictionary);

        /// <summary>
        /// The returned IDisposable fits a using block, so Dispose runs even when the body throws.
        /// </summary>
        IDisposable DelayedDispatcher();

        DependencyCollection GetDependents(int id);

        /// <summary>
        /// Same signature as ISupportLiveWeights.UpdateWeight, though this interface does not
        /// inherit ISupportLiveWeights.
        /// </summary>
        void UpdateWeight(int id1, int id2, int row, double value);

        void ClearWeights();
    }
}
