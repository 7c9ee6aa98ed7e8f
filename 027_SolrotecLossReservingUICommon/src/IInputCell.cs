/*
 * Formattable numeric input cell whose value can be set or cleared, with presence tracked by
 * HasValue.
 */
using System;

namespace Solrotec.LossReserving.UI.Common
{
    public interface IInputCell : IFormattable
    {
        double Value { get; }
        bool HasValue { get; }

        void SetValue(double value);
        void ClearValue();
    }
}
