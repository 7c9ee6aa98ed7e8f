/*
 * Describes how exhibit statistics are set up and shown: statistic rules grouped by exhibit type,
 * a display flag per Rpid, interpolation options with their own curve-fit settings, and two raw
 * JSON values whose shape this code does not fix. None of the arrays are created here, so each is
 * null until set.
 */
using Newtonsoft.Json.Linq;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class ExhibitSettingsDto
    {
        public bool AbbreviateStatisticsLabels { get; set; }
        public bool ExcludeAllPriorRowInStatistics { get; set; }
        public ExhibitStatisticSettingsDto[] StatisticSettings { get; set; }
        public ExhibitDislaysStatisticsDto[] DisplaysStatistics { get; set; }
        public JToken ExhibitDefaults { get; set; }
        public bool AbbreviateInterpolatedStatisticLabels { get; set; }
        public bool DisplayInterpolationOnExhibits { get; set; }
        public bool UseInterpolatedFactorsInMethods { get; set; }
        public ExhibitInterpolatedStatisticSettingsDto[] InterpolatedStatisticSettings { get; set; }
        public JToken InterpolationSelectionForHistoricalFactors { get; set; }
    }

    /// <summary>
    /// Groups a list of statistic rules under one exhibit type string.
    /// </summary>
    public class ExhibitStatisticSettingsDto
    {
        public string ExhibitType { get; set; }
        public ExhibitStatisticsDto[] Statistics { get; set; }
    }

    /// <summary>
    /// One statistic's rules: a type and weight as strings, a count for UseLast, counts of first
    /// and last values to exclude, and flags named ExclHiLow and InclZeros.
    /// </summary>
    public class ExhibitStatisticsDto
    {
        public string StatisticType { get; set; }
        public string Weight { get; set; }
        public int UseLast { get; set; }
        public bool ExclHiLow { get; set; }
        public int ExclFirst { get; set; }
        public int ExclLast { get; set; }
        public bool InclZeros { get; set; }
    }

    /// <summary>
    /// Links an Rpid to whether it displays statistics.
    /// </summary>
    public class ExhibitDislaysStatisticsDto
    {
        public int Rpid { get; set; }
        public bool Displays { get; set; }
    }

    /// <summary>
    /// Pairs a curve-fit name with an input name, both strings.
    /// </summary>
    public class ExhibitInterpolatedStatisticSettingsDto
    {
        public string CurveFit { get; set; }
        public string Input { get; set; }
    }
}
