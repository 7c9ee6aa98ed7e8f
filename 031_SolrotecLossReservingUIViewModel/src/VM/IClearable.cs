/*
 * Lets an object be cleared and report whether it is empty.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    public interface IClearable
    {
        void Clear();
        Boolean Empty { get; }
    }
}
