/*
 * Project-level contract covering footnotes and statistics suppression keyed by an int id, segment
 * lookup by Guid or by string id, calculation engines per calculated segment definition, and a
 * PropertyObservable stream of strings. ISegmentModel reaches this contract through Owner and
 * declares several of the same id-keyed queries.
 */
using System;
using System.Collections.Generic;
using Prirebex.Model.ReservePro;

namespace Prirebex.Model.Interface
{
    /// <summary>
    /// Interface for the views for segment options
    /// </summary>
    public interface IProjectModel
    {
        /// <summary>
        /// Type of exposure period
        /// </summary>
        ExposurePeriodType ExposureType { get; }

        string GetDefaultFootnote(int id);
        bool HasCustomFootnotes(int id);

        /// <summary>
        /// Unlike ISegmentModel.SetFootnote, this one names the target segment explicitly.
        /// </summary>
        void SetFootnote(ISegmentModel segment, int id, string footnote, bool global);

        /// <summary>
        /// Observable for notifying of any update in Segment options
        /// </summary>
        IObservable<string> PropertyObservable { get; }

        string CompanyName { get; }
 
        bool SummaryReportsEnabled { get; }
        void SetSummaryReportMethods(ITableReference tableRef, SummaryReportOptions options);
        bool HistoryFilter(HistoricalFactor arg);
        bool ShouldSuppressStatistics(int id);
        ISegmentCalculationEngine GetCalculationEngine(CalculatedSegmentDefinition calculatedSegmentDefinition);
        /// <summary>
        /// Segments are found by Guid here, while LookupSegmentName takes a string id, the type
        /// ITableReference.SegmentId has.
        /// </summary>
        ISegmentModel GetSegment(Guid segmentGuid);
        ValueShape GetInputShape(int id);
        bool FdaDisplayTotals(int id);
        int ExposurePeriod { get; }
        StatOptions GetExhibitTypesStatistics(ExhibitType exhibitType);
        Dictionary<int, IList<string>> GetFormulaDrivenAssumptionDependencies(int id);
        string LookupSegmentName(string segmentid);
        void PushWeightsToXEngine();
    }
}
