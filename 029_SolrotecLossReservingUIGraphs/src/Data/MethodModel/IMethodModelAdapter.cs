using Prirebex.Model.Interface;
using Solrotec.LossReserving.UI.Graphs.Data.Interfaces;

namespace Solrotec.LossReserving.UI.Graphs.Data.MethodModel
{
	/// <summary>
	/// Adapter for one row of a method result, holding double values.
	/// </summary>
	public interface IMethodModelAdapter : ITDataAdapter<IMethodModel, double>
	{
		/// <summary>
		/// Gets the index of the row inside source cube
		/// </summary>
		int RowIndex { get; }

		/// <summary>
		/// Marks the ultimate row, which charts may treat differently.
		/// </summary>
		bool IsUltimate { get; }

		bool IsSummaryReport { get; }
	}
}
