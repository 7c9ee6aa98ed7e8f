// Stand-in for Syncfusion's data filter predicate (Syncfusion.Windows.Data.FilterPredicate, not
// served): a condition a data grid column puts on its rows.
using System;
using Syncfusion.Linq;

namespace Syncfusion.Windows.Data
{
    public class FilterPredicate
    {
        public FilterType FilterType { get; set; }

        public object FilterValue { get; set; }

        /// <summary>Whether a row's value in the column meets the condition.</summary>
        public bool Matches(object value)
        {
            switch (FilterType)
            {
                case FilterType.Equals:
                    return Equals(value, FilterValue)
                           || value != null && FilterValue != null && string.Equals(value.ToString(), FilterValue.ToString(), StringComparison.CurrentCulture);
                default:
                    throw new NotSupportedException("Filter type " + FilterType + " is not supported.");
            }
        }
    }
}
