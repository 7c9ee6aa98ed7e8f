/*
 * Wraps a double for binding: two wrappers are equal when their values compare equal with ==, and
 * the text form is invariant-culture, so 12.5 always prints as "12.5".
 */
using System.Globalization;

namespace Solrotec.LossReserving.UI.ViewModel
{
    public class DoubleWrapper // Only because bindings are sometimes getting uneasy with double -> string coercion
    {
        private readonly double _value;

        public DoubleWrapper(double value)
        {
            _value = value;
        }

        public double Value => _value;

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as DoubleWrapper;
            // Wrappers holding NaN never match, since NaN == NaN is false.
            return other != null && this.Value == other.Value;
        }

        public override string ToString()
        {
            return _value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
