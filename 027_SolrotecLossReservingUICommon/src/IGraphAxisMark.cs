/*
 * Axis mark with a numeric value and label that is comparable, convertible and formattable.
 */
using System;

namespace Solrotec.LossReserving.UI.Common
{
    public interface IGraphAxisMark : IComparable<IGraphAxisMark>, IComparable, IConvertible, IFormattable
    {
        double Value { get; }
        string Label { get; }
    }
}
