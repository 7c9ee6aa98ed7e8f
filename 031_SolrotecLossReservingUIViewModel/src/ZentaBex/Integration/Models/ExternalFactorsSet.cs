/*
 * One set of external factors, with its exhibit, period length, first period and payload. A null
 * Interpolate means the choice was never set.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.ZentaBex.Integration.Models
{
    public class ExternalFactorsSet
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public string ExhibitName { get; set; }

        public string PeriodLength { get; set; }

        public int FirstPeriod { get; set; }

        public ExternalFactors ExternalFactors { get; set; }

        public bool? Interpolate { get; set; }
    }
}
