/*
 * Rules for LCP after a structure change; NoChange is 0 and so the default value.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	public enum AfterStructureChangeRule
	{
		NoChange,
		Keep_LCP_The_Same,
		LCP_Should_Be_LDEV,
		Calc_New_Based_On_Old
	}
}
