using System;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// A resource the enterprise server was asked for (e.g. a checked-out project) no longer
    /// exists; undoing a check-out treats it as already undone.
    /// </summary>
    public class ResourceNotFoundException : Exception
    {
        public ResourceNotFoundException(string message)
            : base(message)
        {
        }
    }
}
