/*
 * Internal contract for types that produce a GraphDataObject on request.
 */
namespace Solrotec.LossReserving.UI.ViewModel
{
	internal interface ISupportGraph
	{
		GraphDataObject GetGraphDataObject();
	}
}
