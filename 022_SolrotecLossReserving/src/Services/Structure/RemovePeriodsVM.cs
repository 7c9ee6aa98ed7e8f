/*
 * Implements IRemovePeriodsVM with all properties settable, so callers fill them in before showing
 * the dialog.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.Services.Structure
{

    public class RemovePeriodsVM : IRemovePeriodsVM
    {
        public IEnumerable<object> Exposures { get; set; }
        public object SelectedExposure { get; set; }
        public string Caption { get; set; }
        public string RemoveMessageLine1 { get; set; }
        public string RemoveMessageLine2 { get; set; }
        /// <summary>
        /// These two flags are not part of the interface, so they can only be reached through this
        /// class type.
        /// </summary>
        public bool PriorDiagonal { get; set; }
        public bool ShowPriorOption { get; set; }
    }
}
