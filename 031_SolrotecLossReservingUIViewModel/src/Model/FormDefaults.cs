/*
 * Declares plain holders for a default period with its increment count, a liquidity premium option
 * with a file name, and a currency option.
 */
namespace Solrotec.LossReserving.UI.ViewModel.Model
{
	public class DefaultPeriod
	{
		public string Period { get; set; }
		public int PeriodIncrements { get; set; }
	}

	public class LiquidityPremiumOption
	{
		public string Option { get; set; }
		public string FileName { get; set; }
	}

	public class CurrencyOption
	{
		public string Data { get; set; }
		public string Display { get; set; }
	}
}
