/*
 * Two choices for interpolated Sdfs: None, the default, or CurveFit.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public enum InterpolatedSdfsOption
	{
		None,
		CurveFit
	}
}
