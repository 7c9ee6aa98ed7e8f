using System.Windows;

namespace Solrotec.LossReserving.UI.Common.Printing
{
    /// <summary>
    /// A printable view that names the element to render instead of the whole view.
    /// </summary>
    public interface IProvideGrid
    {
        FrameworkElement GetPrintRoot();
    }
}
