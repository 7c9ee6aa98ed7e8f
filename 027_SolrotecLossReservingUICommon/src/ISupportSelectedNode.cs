
/*
 * Gives the selected Node and refreshes the primary selected node on request.
 */
namespace Solrotec.LossReserving.UI.Common
{
    public interface ISupportSelectedNode
    {
        Node GetSelectedNode();

        void UpdatePrimarySelectedNode();
    }
}
