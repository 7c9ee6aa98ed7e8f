/*
 * Factory contract that wraps given content in a new docking window.
 */
using Belnevan.Client.Common.Interfaces;

namespace Solrotec.LossReserving.UI.Common
{
    public interface IDockingWindowFactory
    {
        IDockingWindow Create(object content);
    }
}
