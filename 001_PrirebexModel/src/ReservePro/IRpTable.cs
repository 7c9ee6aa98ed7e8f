/*
 * Declares the adapter contracts through which callers read and edit reserving tables. Exhibit
 * adapters cover development triangles with per-cell exclusions, statistics, tail-factor curve
 * fits and interpolated factors. Input adapters cover resizable grids addressed by exposure and
 * development index. Method adapters expose named columns. The exhibit, input and method adapters
 * all extend ITableAdapter, which adds identity, footnote, catalog reference, status and an
 * observable update stream. Exhibit and method adapters hand out series adapters built on
 * IDataSeriesAdapter rather than raw arrays.
 */
using System;
using System.Collections.Generic;
using Prirebex.Model.Interface;
using CellIndexes = Prirebex.Model.Interface.CellIndexes;

namespace Prirebex.Model.ReservePro
{
    public interface IExhibitAdapter : ITableAdapter, IFormatStringProvider
    {
        /// <summary>
        /// Redeclared with new, so implementers supply these separately from any same-named
        /// inherited members.
        /// </summary>
        new IList<FormulaToken> GetFormula();
        new IEnumerable<int> GetSources();
        double GetTriangleValue(int row, int col);
        /// <summary>
        /// Exclusions are keyed by exposure row and development column, the same pair that
        /// IsExcluded and GetCellState take.
        /// </summary>
        void SetExcluded(int expoIndex, int devIndex, bool val);
        bool IsExcluded(int expoIndex, int devIndex);
        CellState GetCellState(int expoIndex, int devIndex);
        int DevelopmentCount { get; }
        int ExposureCount { get; }
        IFactorSeriesAdapter Selected { get; }
        IFactorSeriesAdapter SelectedInterpolated { get; }
        int StatisticsCount { get; }
        bool HasTailAnalysis { get; }
        int GetStatRowCount(int statIndex);
        /// <summary>
        /// Statistics are addressed in three steps: a statistic index below StatisticsCount, a row
        /// below GetStatRowCount(statIndex), then a development column.
        /// </summary>
        double GetStatistics(int statIndex, int statRow, int devIndex);
        ExhibitType GetExhibitType();
        string GetStatisticsTitle(int statIndex, int statRow);
        int GetStatisticsDisplayType(int statIndex, int statRow);
        bool IsFitCurveEnabled(TFACurveType ct);
        string GetFitCurveName(TFACurveType tFACurveType);
        double GetFitValue(TFACurveType tFACurveType, int secondaryIndex);
        void DeleteTailFactorAnalysys();
        List<TFACurveData> GetTailFactorAnalysis();
        /// <summary>
        /// Curve settings are stored per TFACurveType, the same key used by IsFitCurveEnabled,
        /// GetFitCurveName and GetFitValue.
        /// </summary>
        void SetCurveData(TFACurveType ctype, int numpoints, double initialAge, double ageInc, bool fitNegative,
            IList<double> actPnts, IList<double> modPnts, IList<bool> excl, double cutoff, double constant, bool enabled);
        void UpdateTailFactorAnalysis(IEnumerable<double> dataPoints);
        void UpdateHistoricalFactors(HistoricalFactorsType type, IEnumerable<double> factors, int delta, bool isPrior);
        void ClearHistoricalFactors();
        int InterpolationCount { get; }
        double GetInterpolated(int rowIndex, int devIndev);
        string GetInterpolatedTitle(int rowIndex);
        new IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes();
        string GetAlternateStatisticsTitle(int statIndex, int statRow);
        void KeepTailAnalysis(bool keep);
        /// <summary>
        /// The update flag is optional and defaults to true when omitted.
        /// </summary>
        void AddSmoothingRange(int row, int startColumn, int endColumn, ExhibitSmoothingType type, bool update = true);
        void RemoveSmoothingRange(int row, int startColumn, int endColumn);
        bool ExcludesPriorRowFromStatistics();
        /// <summary>
        /// Nullable factors go in and nullable results come out, unlike the PPA variant below,
        /// which takes a curve type and plain doubles.
        /// </summary>
        double?[] GetInterpolatedFactors(IEnumerable<double?> factors, int firstPeriod, int periodLength);
        double[] GetInterpolatedFactorsForPPA(InterpolationCurveTypeEnum curveType, IEnumerable<double> factors, int firstPeriod, int periodLength, int ppaLength);
    }

    public interface IFactorSeriesAdapter : IDataSeriesAdapter
    {
        double GetCumulative(int secondaryIndex);
        double GetRatio(int secondaryIndex);
        new IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes();
    }

    public interface IInputAdapter : ITableAdapter, IFormatStringProvider
    {
        int ExposureCount { get; }
        int DevelopmentCount { get; }

        /// <summary>
        /// Changes both dimensions in one call; IsResizable is settable, so callers can turn
        /// resizing on or off.
        /// </summary>
        void Resize(int exposureCount, int developmentCount);

        double GetValue(int expoIndex, int devIndex);

        void SetValue(int expoIndex, int devIndex, double val);

        /// <summary>
        /// Maps an exposure and development pair to a single column index.
        /// </summary>
        int TranslateColumn(int expoIndex, int devIndex);

        double GetCumulativeValue(int expoIndex, int devIndex);

        void SetCumulativeValue(int expoIndex, int devIndex, double val);

        /// <summary>
        /// Bulk counterparts of the single-cell cumulative accessors, copying through I2DDataTarget
        /// and IDataTable.
        /// </summary>
        void GetCumulativeValues(I2DDataTarget target);

        void SetCumulativeValues(IDataTable source);

        CellState GetCellState(int expoIndex, int devIndex);

        bool IsResizable { get; set; }
        new IList<FormulaToken> GetFormula();
        new IEnumerable<int> GetSources();
        bool IsReadOnly { get; }
        bool IsHistoricalArray { get; }
        new IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes();
        void FillBlanks(double value, bool allCells);
    }

    public interface IMethodAdapter : ITableAdapter
    {
        int ColumnLength { get; }

        int ColumnCount { get; }

        INamedDataSeriesAdapter GetColumn(int idx);

        /// <summary>
        /// The same AggregateFunctions type also selects a single aggregate in
        /// INamedDataSeriesAdapter.GetAggregateValue.
        /// </summary>
        AggregateFunctions GetAvailableAggregates();

        int GetUltimateColumnIndex();

        AxisType GetAxisType();

        bool IsSummaryReport();

        /// <summary>
        /// Takes an array supplied by the caller and returns a bool rather than a new array.
        /// </summary>
        bool GetUltimate(double[] data);

        int GetAverageIndex();
        int GetWeightedAverageIndex();
    }

    public interface INamedDataSeriesAdapter : IFormatStringProvider
    {
        string Name { get; }

        IList<FormulaToken> GetFormula();

        /// <summary>
        /// Returns an int array here, whereas the table adapters return IEnumerable&lt;int&gt; from
        /// GetSources.
        /// </summary>
        int[] GetSources();

        SeriesType GetSeriesType();

        bool IsReferenceSource();

        double GetAggregateValue(AggregateFunctions aggregate, int subIndex);

        IDataSeriesAdapter Data { get; }

        int RPID { get; }
    }

    /// <summary>
    /// Base contract for every table adapter above, and it is itself lockable through ILockable.
    /// </summary>
    public interface ITableAdapter : ILockable
    {
        int GetId();

        string Footnote { get; set; }

        CatalogItemReference CatalogRef { get; }

        DataObjectStatus Status { get; }

        /// <summary>
        /// Callers subscribe here to receive a TableUpdate value for each change the table
        /// publishes.
        /// </summary>
        IObservable<TableUpdate> Updated { get; }
    }
}
