namespace Solrotec.LossReserving.UI.ViewModel
{
	/// <summary>
	/// Chooses between compiling by sample and compiling by sum.
	/// </summary>
	public enum CompilationType
	{
		Sample,
		Sum
	}
}
