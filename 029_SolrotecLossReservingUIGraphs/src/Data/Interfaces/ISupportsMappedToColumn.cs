/*
 * Exposes a nullable column index that implementers may leave unset.
 */
namespace Solrotec.LossReserving.UI.Graphs.Data.Interfaces
{
	public interface ISupportsMappedToColumn
	{
		int? MappedToColumn { get; set; }
	}
}
