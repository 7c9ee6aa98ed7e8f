using Prirebex.Model.Interface;
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
    /// <summary>
    /// The payment-pattern settings of a segment as the payment pattern table RPID shows them: the
    /// number of periods the pattern is extrapolated by (the segment's payment pattern structure)
    /// and whether the table is formula driven (FD). Apply writes the number back to the segment,
    /// keeping its age increment.
    /// </summary>
    public class PaymentPatternSettingsVM : BindableBase
    {
        private readonly ISegmentModel _segment;
        private readonly int _rpid;
        private int _numberOfPeriodsInExtrapolation;

        public PaymentPatternSettingsVM(ISegmentModel segment, int rpid)
        {
            _segment = segment;
            _rpid = rpid;
            _numberOfPeriodsInExtrapolation = segment.PaymentPatternNumExtrapolation;
        }

        public int NumberOfPeriodsInExtrapolation
        {
            get { return _numberOfPeriodsInExtrapolation; }
            set { SetProperty(ref _numberOfPeriodsInExtrapolation, value); }
        }

        public bool IsFormulaDriven => _segment.HasFormulaDrivenSource(_rpid);

        public void Apply()
        {
            if (_numberOfPeriodsInExtrapolation != _segment.PaymentPatternNumExtrapolation)
            {
                _segment.SetPaymentPatternStructure(_numberOfPeriodsInExtrapolation, _segment.PaymentPatternAgeIncrement);
            }
        }
    }
}
