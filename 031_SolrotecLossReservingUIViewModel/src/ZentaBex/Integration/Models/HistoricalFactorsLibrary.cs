/*
 * Settings of a historical factors library: display flag, valuation date, period count and name,
 * first period, and an Interpolate flag that is null when unset.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class HistoricalFactorsLibrary
    {
        public bool Display { get; set; }

        public string Name { get; set; }

        public DateTime ValuationDate { get; set; }

        public string SdfType { get; set; }

        public int NumberOfPeriods { get; set; }

        public string PeriodName { get; set; }

        public int FirstPeriod { get; set; }

        public string Comments { get; set; }

        public bool? Interpolate { get; set; }
    }
}
