/*
 * Wraps a development period number as a graph axis mark. Comparisons order marks by Value, and
 * formatting and the IConvertible conversions all work on that double, so the label behaves like
 * its period wherever a number is expected. GroupNumber is the only value that can change after
 * construction.
 */
using System;
using System.Globalization;
using Solrotec.LossReserving.UI.Common;

namespace Solrotec.LossReserving.UI.ViewModel.VM
{
    /// <summary>
    /// A development period as an axis mark of the residual graphs, with the hetero group it is
    /// assigned to (-1: none). It compares, converts and formats as its period.
    /// </summary>
    public class DevPeriodLabel : IGraphAxisMark
    {
        public DevPeriodLabel(double value)
        {
            Value = value;
        }

        public double Value { get; }

        /// <summary>
        /// Formatted with the current culture, so a period of 1.5 shows as "1,5" under a culture
        /// that uses a decimal comma.
        /// </summary>
        public string Label => Value.ToString(CultureInfo.CurrentCulture);

        public int GroupNumber { get; set; } = -1;

        public int CompareTo(IGraphAxisMark other)
        {
            // A null mark sorts before this one; otherwise the periods compare as doubles, so 12
            // follows 3.
            return other == null ? 1 : Value.CompareTo(other.Value);
        }

        public int CompareTo(object obj)
        {
            // Any object that is not an IGraphAxisMark arrives as null here, so it also yields 1.
            return CompareTo(obj as IGraphAxisMark);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            return Value.ToString(format, formatProvider);
        }

        public override string ToString()
        {
            return Label;
        }

        public TypeCode GetTypeCode() => TypeCode.Double;

        public bool ToBoolean(IFormatProvider provider) => Convert.ToBoolean(Value, provider);

        public byte ToByte(IFormatProvider provider) => Convert.ToByte(Value, provider);

        /// <summary>
        /// Convert has no conversion from double to char or to DateTime, so this method and
        /// ToDateTime throw InvalidCastException.
        /// </summary>
        public char ToChar(IFormatProvider provider) => Convert.ToChar(Value, provider);

        public DateTime ToDateTime(IFormatProvider provider) => Convert.ToDateTime(Value, provider);

        public decimal ToDecimal(IFormatProvider provider) => Convert.ToDecimal(Value, provider);

        public double ToDouble(IFormatProvider provider) => Value;

        public short ToInt16(IFormatProvider provider) => Convert.ToInt16(Value, provider);

        /// <summary>
        /// Convert rounds to the nearest integer, with halves going to the even one: 2.5 gives 2
        /// and 3.5 gives 4; a value out of range throws OverflowException.
        /// </summary>
        public int ToInt32(IFormatProvider provider) => Convert.ToInt32(Value, provider);

        public long ToInt64(IFormatProvider provider) => Convert.ToInt64(Value, provider);

        public sbyte ToSByte(IFormatProvider provider) => Convert.ToSByte(Value, provider);

        public float ToSingle(IFormatProvider provider) => Convert.ToSingle(Value, provider);

        public string ToString(IFormatProvider provider) => Value.ToString(provider);

        public object ToType(Type conversionType, IFormatProvider provider) => Convert.ChangeType(Value, conversionType, provider);

        public ushort ToUInt16(IFormatProvider provider) => Convert.ToUInt16(Value, provider);

        public uint ToUInt32(IFormatProvider provider) => Convert.ToUInt32(Value, provider);

        public ulong ToUInt64(IFormatProvider provider) => Convert.ToUInt64(Value, provider);
    }
}
