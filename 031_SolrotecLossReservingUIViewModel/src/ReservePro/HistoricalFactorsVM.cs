/*
 * Holds display data for one historical-factors entry: validity, segment abbreviation, exhibit
 * name, period count, first period and period length as text.
 */
using System.Windows;
using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.ViewModel.Model;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    /// <summary>
    /// Historical Factors view model.
    /// </summary>
    public class HistoricalFactorsVM : BindableBase
    {
        public HistoricalFactorsVM(
            bool isValid, 
            string segmentAbbreviation, 
            string exhibitName,
            int numberOfPeriods,
            int periodlength,
            int firstPeriod)
        {
            IsValid = isValid;
            SegmentAbbreviation = segmentAbbreviation;
            ExhibitName = exhibitName;
            NumberOfPeriods = numberOfPeriods;
            // The integer length is turned into text by DevelopmentPeriodHelper only here; none of
            // these auto-properties raise change notifications despite the BindableBase base.
            Periodlength = DevelopmentPeriodHelper.GetDevelopmentPeriodLengthAsString(periodlength);
            FirstPeriod = firstPeriod;
        }

        public bool IsValid { get; set; }
        public string SegmentAbbreviation { get; set; }
        public string ExhibitName { get; set; }
        public int NumberOfPeriods { get; set; }
        public string Periodlength { get; set; }
        public int FirstPeriod { get; set; }
    }
}
