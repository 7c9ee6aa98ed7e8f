/*
 * Holds a project's full settings: descriptive text, the counts, lengths and dates of its exposure
 * and development periods, display formats, simulation and discount options, exhibit and chart
 * settings, data-source links and many analysis blocks kept as raw JSON. The constructor gives the
 * percentile list, the global footnotes and each listed JSON block a non-null empty value, while
 * chart tokens, nested settings objects, strings and TableShape are left null. TableShape and
 * TableColumns lay out a table by row dates, row lengths and column ages or calendar dates.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.ComponentModel;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class ProjectSettingsDto
    {
        /// <summary>
        /// Each JSON block starts as a JSON string token holding an empty string, not a null
        /// reference, so readers can inspect it without a null check; serialized, such a block
        /// appears as an empty string rather than null.
        /// </summary>
        public ProjectSettingsDto()
        {
            // Percentiles and GlobalFootnotes start empty, so both can be enumerated on a new
            // instance.
            Percentiles = new List<double>();
            GlobalFootnotes = new FootnoteDto[0];
            Navigation = JToken.FromObject(string.Empty);
            HistoricalFactorsLibrary = JToken.FromObject(string.Empty);
            ExternalFactorsLibrary = JToken.FromObject(string.Empty);
            SegmentExternalFactorsSets = JToken.FromObject(string.Empty);
            TermDiscount = JToken.FromObject(string.Empty);
            AggUserSelectedCorrelation = JToken.FromObject(string.Empty);
            AggRankCorrelation = JToken.FromObject(string.Empty);
            AggMlePaidPrior = JToken.FromObject(string.Empty);
            AggMlePaidAfter = JToken.FromObject(string.Empty);
            AggMleIncdPrior = JToken.FromObject(string.Empty);
            AggMleIncdAfter = JToken.FromObject(string.Empty);
            AggPairWisePaidPrior = JToken.FromObject(string.Empty);
            AggPairWisePaidAfter = JToken.FromObject(string.Empty);
            AggPairWiseIncdPrior = JToken.FromObject(string.Empty);
            AggPairWiseIncdAfter = JToken.FromObject(string.Empty);
            AggUnpaid = JToken.FromObject(string.Empty);
            AggCashFlow = JToken.FromObject(string.Empty);
            AggCdr = JToken.FromObject(string.Empty);
            AggRunOff = JToken.FromObject(string.Empty);
            AggLossRatio = JToken.FromObject(string.Empty);
            AggMeanIncrementals = JToken.FromObject(string.Empty);
            AggGraphData = JToken.FromObject(string.Empty);
            FillBlanks = JToken.FromObject(string.Empty);
            ExtendedShapes = JToken.FromObject(string.Empty);
            AllPriorAlgorithm = JToken.FromObject(string.Empty);
            Compilations = JToken.FromObject(string.Empty);
        }

        public string Id { get; set; }
        public string ProjectName { get; set; }

        public string CompanyName { get; set; }
        public string PrimaryAnalyst { get; set; }
        public string Description { get; set; }
        public string History { get; set; }

        /// <summary>
        /// The period counts, lengths and ages are plain ints with no range checks here; a new
        /// instance holds 0 for each.
        /// </summary>
        public int NumberOfExposurePeriods { get; set; }
        public int NumberOfDevelopmentPeriods { get; set; }
        public int LengthOfExposurePeriods { get; set; }
        public int LengthOfDevelopmentPeriods { get; set; }
        public int YearOfFirstExposurePeriod { get; set; }
        public int EndingMonthOfFirstExposurePeriod { get; set; }
        public int FirstDevelopmentAgeInMonths { get; set; }
        public int LengthOfLastCalendarPeriodInMonths { get; set; }
        public int FirstDevelopmentAgeOfLastCalendarPeriod { get; set; }
        /// <summary>
        /// ValuationDate and the partial-period flag are stored independently; nothing in this
        /// class derives one from the other.
        /// </summary>
        public DateTime ValuationDate { get; set; }
        public bool LastDiagonalIsAPartialPeriod { get; set; }
        public string ExposurePeriodType { get; set; }
        public bool FirstExposurePeriodIncludesAllPrior { get; set; }
        /// <summary>
        /// ProjectDisplayFormatSettings, DefaultModelSelections and ExhibitSettings are not created
        /// by the constructor, so each is null until assigned.
        /// </summary>
        public ProjectDisplayFormatSettingsDto ProjectDisplayFormatSettings { get; set; }
        public int NumberOfSimulations { get; set; }

        public int Seed { get; set; }

        /// <summary>
        /// EnableDiscountRate is a string, not a bool, while DiscountRate below is a double.
        /// </summary>
        public string EnableDiscountRate { get; set; }

        public string SaveResultsOpt { get; set; }

        public List<double> Percentiles { get; set; }

        public int Horizon { get; set; }
        public string ResidCorrMethod { get; set; }

        public DefaultModelSelectionsDto DefaultModelSelections { get; set; }
        public string ProjectStatus { get; set; }

        public string LastActivity { get; set; }

        public bool RunLocal { get; set; }
        public string ModelName { get; set; }
        public double DiscountRate { get; set; }
        public ExhibitSettingsDto ExhibitSettings { get; set; }

        public FootnoteDto[] GlobalFootnotes { get; set; }
        /// <summary>
        /// Unlike the Agg blocks, the chart tokens are not initialized and start null.
        /// </summary>
        public JToken ChartDefaultOptions { get; set; }
        public JToken ChartStyles { get; set; }
        public JToken ChartOptions { get; set; }
        public JToken ChartStyleAssignment { get; set; }
        public JToken ComparisonCharts { get; set; }
        public TableShape TableShape { get; set; }
        public string SourceDataServer { get; set; }
        public string DataSourceRef { get; set; }
        /// <summary>
        /// The measure map is kept as one serialized string, so its structure is not checked here.
        /// </summary>
        public string SerializedMeasureMap { get; set; }
        public bool TreatMissingDataAsZero { get; set; }
        /// <summary>
        /// A second valuation date tied to the data source, kept apart from ValuationDate.
        /// </summary>
        public DateTime DataSourceValuationDate { get; set; }
        public JToken Navigation { get; set; }
        public JToken HistoricalFactorsLibrary { get; set; }
        public JToken ExternalFactorsLibrary { get; set; }
        public JToken SegmentExternalFactorsSets { get; set; }
        public JToken TermDiscount { get; set; }
        public JToken AggUserSelectedCorrelation { get; set; }
        public JToken AggRankCorrelation { get; set; }
        public JToken AggMlePaidPrior { get; set; }
        public JToken AggMlePaidAfter { get; set; }
        public JToken AggMleIncdPrior { get; set; }
        public JToken AggMleIncdAfter { get; set; }
        public JToken AggPairWisePaidPrior { get; set; }
        public JToken AggPairWisePaidAfter { get; set; }
        public JToken AggPairWiseIncdPrior { get; set; }
        public JToken AggPairWiseIncdAfter { get; set; }
        public JToken AggUnpaid { get; set; }
        public JToken AggCashFlow { get; set; }
        public JToken AggCdr { get; set; }
        public JToken AggRunOff { get; set; }
        public JToken AggLossRatio { get; set; }
        public JToken AggMeanIncrementals { get; set; }
        public JToken AggGraphData { get; set; }
        public JToken FillBlanks { get; set; }
        public JToken ExtendedShapes { get; set; }
        public JToken AllPriorAlgorithm { get; set; }
        public JToken Compilations { get; set; }
        public bool HideCollectionPreviewPane { get; set; }
        public string StochasticTableMapper { get; set; }

    }

    /// <summary>
    /// Lays out a table as row dates, a row-length array, column headers for the main and row
    /// columns, and payment-pattern column sets keyed by name; none of these are created by
    /// default.
    /// </summary>
    public class TableShape
    {
        public DateTime[] Rows { get; set; }
        public int[] RowLengths { get; set; }

        public TableColumns Columns { get; set; }
        public TableColumns RowColumns { get; set; }

        public Dictionary<string, TableColumns> PaymentPatternColumns { get; set; }
    }

    /// <summary>
    /// Columns are given as development ages, calendar dates or both; either array can be null.
    /// </summary>
    public class TableColumns
    {
        public int[] Development { get; set; }
        public DateTime[] Calendar { get; set; }
    }
}
