using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prirebex.Model.ReservePro;

namespace Prirebex.Model.Interface
{
    /// <summary>
    /// Exhibit of development factors: triangle, statistics, selected and interpolated blocks,
    /// notes, smoothing ranges and tail-factor analysis.
    /// </summary>
    public interface IExhibitModel : ITableModel, ILockable, IFactorSeriesHolder, IFormatStringProvider
    {
        IAbsoluteAxis ExposureAxis { get; }

        IList<FormulaToken> Formula { get; }

        IEnumerable<ITableReference> SourceTables { get; }

        ExhibitType ExhibitType { get; }

        double GetValue(int row, int column);

        string GetColumnLabel(int column);

        string GetTitle(ExhibitBlockType block, int relativeIndex);

        string GetAlternateTitle(ExhibitBlockType block, int relativeIndex);

        /// <summary>
        /// Indexes are relative to the given block.
        /// </summary>
        DoubleValue GetValue(ExhibitBlockType block, int relativeIndex, int secondaryIndex);

        string GetNumberFormat(ExhibitBlockType block, int relativeIndex, int column);

        CellState GetCellState(ExhibitBlockType block, int relativeIndex, int column);

        void SetValue(ExhibitBlockType block, int relativeIndex, int secondaryIndex, double val);

        int GetBlockLength(ExhibitBlockType block);

        IRelativeAxis DevelopmentAxis { get; }

        bool SuppressStatistics { get; }

        string GetInterpolatedColumnLabel(int column);

        /// <summary>
        /// Gets the collection of historical factor sets applied by users in this exhibit 
        /// </summary> 
        IEnumerable<HistoricalFactor> GetHistory();

        /// <summary> 
        /// Gets a flag that indicates whether makes a table cell excluded from a statistics calculation (aka grayed-out)
        /// </summary> 
        bool GetExcluded(int row, int column);

        /// <summary> 
        /// Sets a flag that indicates whether makes a table cell excluded from a statistics calculation (aka grayed-out).
        /// This mehtod imiplicetily marks this object as changed 
        /// </summary>  
        void SetExcluded(int row, int column, bool val);

        /// <summary>
        /// Removes all tail-factor curves from this exhibit.
        /// </summary>
        void DeleteTailFactorAnalysys();

        IList<TFACurveData> GetTailFactorAnalysis();

        double[] GetPointsForTfa(ExhibitReference exhibitReference);

        ExhibitReference GetTailFactorReference();

        /// <summary>
        /// Replaces the tail-factor curves and records the exhibit they were taken from.
        /// </summary>
        void SetTailFactorAnalysis(IEnumerable<TFACurveData> tailAnalysis, ExhibitReference sourceRef);


        ICellNoteContainer GetCellNotes(ExhibitBlockType block);

        void LoadLegacyCellNotes(IExhibitAdapter adapter);

        SourceSegmentReference SourceSegment { get; set; }

        /// <summary>
        /// Emits a message when the source segment is changed.
        /// </summary>
        IObservable<string> SegmentFormulaChanged { get; }

        /// <summary> 
        /// Default factor used to track the model default factor from it's source model when these models are linked.
        /// This value is zero if the default factor from the source is 1.0 and is negative otherwise.
        /// </summary>
        double DefaultFactor { get; set; }

        double Floor { get; set; }

        double Ceiling { get; set; }

        ExhibitReference GetBlockReference(ExhibitBlockType block, int relativeIndex);

        IEnumerable<CatalogItemReference> GetComparableTables();

        void RefreshTailFactorAnalysis();

        Task ClearManualOverrides();

        Task ClearInterpolatedManualOverrides();


        /// <summary>
        /// Smoothing ranges hold block, row and column positions, so they must be adjusted whenever
        /// rows or columns change.
        /// </summary>
        IList<ExhibitSmoothingRange> SmoothingRanges { get; }

        bool IsInASmoothingRange(ExhibitBlockType blockType, int row, int col);

        SmoothingRangePosition GetSmoothingRangePosition(ExhibitBlockType blockType, int row, int col);

        void AddSmoothingRanges(ExhibitSmoothingRange smoothingRange);

        ExhibitSmoothingRange GetSmoothingRange(int row, int col, ExhibitBlockType blockType);

        void RemoveSmoothingRanges(IEnumerable<ExhibitSmoothingRange> smoothingRanges);

        void RemoveSmoothingRangesOutOfValidTriangle();

        /// <summary>
        /// Shifts ranges when rows are appended or removed; hasAllPrior accounts for the aggregate
        /// leading row.
        /// </summary>
        void AdjustSmoothingRangesRows(AdjustSmoothingRangesDirection direction,
            bool hasAllPrior = false);

        void AdjustSmoothingRangesForPartialPeriod();

        void RemoveSmoothingRangesFromDefaultRowByNumberOfColumnsDeleted(int lastcol);

        void RemoveSmoothingRangesFromTriangleByRow(int row);

        bool ExcludesPriorRowFromStatistics();

        int GetSeasonalAverageAdjustmentForDefaults();

        IList<StatItem> GetExhibitTypesStatistics();

        void UpdatePaymentPatternArrays();

        /// <summary>
        /// Loads historical factor sets applied earlier.
        /// </summary>
        void InitializeHistory(IEnumerable<HistoricalFactor> history);
    }
}
