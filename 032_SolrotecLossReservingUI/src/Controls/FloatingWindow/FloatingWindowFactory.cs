using System.ComponentModel.Composition;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.Controls.FloatingWindow
{
    /// <summary>
    /// Puts content in a floating window (exported for the service locator).
    /// </summary>
    [Export(typeof(IFloatingWindowFactory))]
    public class FloatingWindowFactory : IFloatingWindowFactory
    {
        public IFloatingWindow Create(object content)
        {
            return new FloatingWindow { Content = content, Title = (content as View)?.Title };
        }
    }
}
