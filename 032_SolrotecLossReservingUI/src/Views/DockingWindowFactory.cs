/*
 * Exported through MEF as IDockingWindowFactory: wraps content in a new DockingWindow and, when
 * the content is a View, forwards the window's Closed event to it.
 */
using System.ComponentModel.Composition;
using Solrotec.LossReserving.UI.Common;
using Solrotec.LossReserving.UI.Controls;
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.Views
{
    [Export(typeof (IDockingWindowFactory))]
    class DockingWindowFactory : IDockingWindowFactory
    {
        public IDockingWindow Create(object content)
        {
            var result = new DockingWindow();
            result.SetUserContent(content);

            View view = content as View;
            if (view != null)
            {
                result.Closed += (s, e) => view.WindowClosed(s, e);
            }

            return result;
        }
    }
}
