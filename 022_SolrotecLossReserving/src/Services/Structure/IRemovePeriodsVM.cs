/*
 * Dialog view model for removing periods: lists exposures to pick from, holds the selection and
 * shows two message lines.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.Services.Structure
{
    public interface IRemovePeriodsVM: IDialogVM
    {
        IEnumerable<object> Exposures { get; }
        object SelectedExposure { get; set; }
        string RemoveMessageLine1 { get; }
        string RemoveMessageLine2 { get; }
    }
}
