/*
 * Contract for asking whether a window may close and for receiving a save status flag.
 */
using System.Windows;

namespace Solrotec.LossReserving.UI.Common
{
    public interface ICancelable
    {
        void UpdateSaveStatus(bool status);

        bool CanClose(Window window);
    }
}
