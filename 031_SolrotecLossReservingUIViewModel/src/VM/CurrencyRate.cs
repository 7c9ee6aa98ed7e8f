/*
 * Holds a currency's name and abbreviation and joins them into one display label.
 */
namespace Solrotec.LossReserving.UI.ViewModel.VM
{
  public class CurrencyRate
  {
    public string RateName { get; set; }
    public string RateAbbr { get; set; }
    public string FullDescription 
    {
      get
      {
        // For example, abbreviation "EUR" and name "Euro" give "EUR - Euro".
        return string.Format("{0} - {1}", RateAbbr, RateName);
      }
    }

        public int Index { get; set; }

        public CurrencyRate()
        { }
  }
}
