/*
 * Generic event data pairing the old and new value of a change; both are fixed at construction.
 */
using System;
using Prirebex.Model.Interface;

namespace Solrotec.LossReserving.UI.Common
{
    public class ValueChanged<T> : EventArgs
    {
        public ValueChanged(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }
}
