/*
 * Holds a cumulative-or-incremental flag, starting cumulative, and raises a change notice only
 * when the value actually changes.
 */
using Prism.Mvvm;

namespace Solrotec.LossReserving.UI.ViewModel.ReservePro
{
  public class CumIncToggleVM : BindableBase
  {
    private bool _isCumulative = true;

    public bool IsCumulative
    {
      get => _isCumulative;
      set
      {
        if (_isCumulative == value)
        {
          return;
        }

        _isCumulative = value;
        OnPropertyChanged(() => IsCumulative);
      }
    }
  }
}
