namespace Solrotec.LossReserving.UI.ViewModel
{
	/// <summary>
	/// Chooses between compiling by a weighted average of the inputs and compiling by their sum.
	/// </summary>
	public enum CompilationType
	{
		WeightedAverage,
		Sum
	}
}
