using Solrotec.LossReserving.UI.Graphs.Data.InputModel.Adapters;

namespace Solrotec.LossReserving.UI.Graphs.Data.Interfaces
{
	/// <summary>
	/// Single series (row, column or portion) via indexers
	/// </summary>
	public interface ITDataAdapter<out TSource, TItem> : IDataAdapter<TItem>
	{
		/// <summary>
		/// Hides the base SourceModel in order to return the concrete source type.
		/// </summary>
		new TSource SourceModel { get; }
	}
}
