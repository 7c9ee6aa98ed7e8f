namespace Solrotec.LossReserving.UI.ViewModel
{
	/// <summary>
	/// Chooses between compiling by a weighted average of the inputs and compiling by their sum.
	/// </summary>
	public enum CompilationType
	{
		WeightedAverage,
		Sum,
		// The names 032's compilation dialog uses: a weighted average of model CSVs (the weights
		// grid) and a sum of correlated reserve runs (the correlation matrix grid).
		CSVs = WeightedAverage,
		CorrelatedReserveRuns = Sum
	}
}
