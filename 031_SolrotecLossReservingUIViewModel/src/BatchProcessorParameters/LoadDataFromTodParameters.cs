/*
 * Carries a batch load step's inputs: an optional valuation date, a mapper id and a flag that
 * limits loading to the last diagonal.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.BatchProcessorParameters
{
    public class LoadDataFromTodParameters
    {
        public DateTime? ValuationDate { get; set; }
        public int MeasureMapperId { get; set; }
        public bool LoadLastDiagonalOnly { get; set; }
    }
}
