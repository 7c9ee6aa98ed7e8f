/*
 * Index adjustment choices for an added GLM parameter; None is 0 and the default.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public enum GlmAddParameterIndexAdjustmentOption
	{
		None,
		Positive,
		Negative
	}
}
