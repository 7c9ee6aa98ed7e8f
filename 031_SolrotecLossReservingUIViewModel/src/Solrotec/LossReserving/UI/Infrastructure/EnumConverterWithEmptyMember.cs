using System;
using System.ComponentModel;
using System.Globalization;

namespace Solrotec.LossReserving.UI.Infrastructure
{
    /// <summary>
    /// Converts an enum to and from text like <see cref="EnumConverter"/>, except that its empty
    /// member (the one of value 0, e.g. NotApplicable) shows as an empty text, and an empty text
    /// reads as that member.
    /// </summary>
    public class EnumConverterWithEmptyMember<T> : EnumConverter where T : struct
    {
        public EnumConverterWithEmptyMember() : base(typeof(T))
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is T member && Convert.ToInt64(member, CultureInfo.InvariantCulture) == 0)
            {
                return string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string text && string.IsNullOrWhiteSpace(text))
            {
                return default(T);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
