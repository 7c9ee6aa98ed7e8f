namespace Solrotec.LossReserving.UI.Controls
{
    /// <summary>
    /// A view laid out for printing rather than for a window.
    /// </summary>
    public class PrintingView : View
    {
    }
}
