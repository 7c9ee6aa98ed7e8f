/*
 * Contract for a composite window that refreshes its contents on request.
 */
namespace Solrotec.LossReserving.UI.Common
{
    
    public interface ICompositeWindow
    {
        void UpdateWindowContents();
    }
}
