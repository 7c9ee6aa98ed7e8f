/*
 * Lists five kinds of loss, exposure and premium measure.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public enum message
	{
		Incurred_Loss,
		Paid_Loss,
		Exposures,
		Premiums,
		Ultimate_Premium
	}
}
