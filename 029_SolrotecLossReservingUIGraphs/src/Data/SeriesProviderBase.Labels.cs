namespace Solrotec.LossReserving.UI.Graphs.Data
{
	public abstract partial class SeriesProviderBase
	{
		/// <summary>
		/// Whether the labels leave out NaN cells, as the first label calculation was asked.
		/// </summary>
		private bool _labelsExcludeNaNs;

		/// <summary>
		/// Rebuilds the labels from the label source adapters (after a date format, enabled series
		/// or values change), the same way they were first built; the rebuild is deferred like
		/// every label update request.
		/// </summary>
		private void RefillLabelsFromSource()
		{
			RequestLabelsUpdates(_labelsExcludeNaNs);
		}
	}
}
