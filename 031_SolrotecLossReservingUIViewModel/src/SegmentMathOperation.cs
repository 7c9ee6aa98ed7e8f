/*
 * Segment math choices: Nothing, Add or Subtract; Nothing is 0 and the default.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public enum SegmentMathOperation
	{
		Nothing,
		Add,
		Subtract
	}
}
