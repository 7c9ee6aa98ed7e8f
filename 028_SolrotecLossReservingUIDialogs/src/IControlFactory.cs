using System.Windows.Controls;

namespace Solrotec.LossReserving.UI.Dialogs
{
    /// <summary>
    /// Base Interface for all UserControl(View) Factory.
    /// </summary>
    interface IControlFactory
    {
        /// <summary>
        /// Create UserControl.
        /// </summary>
        /// <returns>UserControl that bound to ControlName property.</returns>
        UserControl Create();
    }
}
