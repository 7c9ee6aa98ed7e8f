/*
 * Plain data classes for chart options: processing entries with their function parameters, chart
 * style colors and header, and table-to-style assignments, with no logic of their own.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Options
{
    public class ProcessingConfigModel
    {
        /// <summary>
        /// Lists here start out null until assigned; no property initializes itself.
        /// </summary>
        public List<ProcessingEntry> Entries { get; set; }
    }
    public class StyleConfigModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ChartHeader { get; set; }
        public string ChartBackground { get; set; }
        public string ChartBorderBrush { get; set; }
    }
    public class ProcessingEntry
    {
        public string FunctionId { get; set; }
        public bool EnableAdditionalAxis { get; set; }
        public List<FunctionParameter> Parameters { get; set; }
    }
    public class FunctionParameter
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
    public class StyleAssignment
    {
        public int TableId { get; set; }
        public int StyleId { get; set; }
        public string ChartType { get; set; }
    }
}
