/*
 * Converts level numbers to text in a number style and parses such text back, returning -1 for
 * anything unusable.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Model.Printing
{
    public static class NumberStyleHelper
    {
        public const int MaximumPrintingLevelValue = 270;
        /// <summary>
        /// Letter styles repeat one letter. Value 28 gives newValue 27, modValue 1 and quotValue 2,
        /// so 'B' twice, "BB"; likewise 1 gives "A", 26 gives "Z" and 27 gives "AA".
        /// </summary>
        public static string FormatValue(int value, NumberStyle style)
        {
            if (style == NumberStyle.Integer)
                return value.ToString(CultureInfo.InvariantCulture);

            int newValue = value - 1;

            var modValue = newValue % 26;
            var quotValue = newValue / 26 + 1;
            return new String((char)(((int)(style == NumberStyle.CapitalLetter ? 'A' : 'a')) + modValue), quotValue);
        }

        /// <summary>
        /// Integer text must parse and lie in 1..270. Letter text must be all upper or all lower
        /// case to match the style, and it is not checked against the maximum.
        /// </summary>
        public static int ComputeValuePerNumberStyle(string value, NumberStyle numberStyle)
        {
            if (string.IsNullOrWhiteSpace(value))
                return -1;

            if (numberStyle == NumberStyle.Integer)
            {
                int result5;
                if (!int.TryParse(value, out result5))
                    return -1;
            }
            else
            {
                if (numberStyle == NumberStyle.Lowerletter)
                {
                    var nbOtherThanLower = value.Count(c => !char.IsLower(c));
                    if (nbOtherThanLower != 0) return -1;
                    return ComputeValue('a', value);
                }

                var nbOtherThanUpper = value.Count(c => !char.IsUpper(c));
                if (nbOtherThanUpper != 0) return -1;

                return ComputeValue('A', value);
            }

            int result;
            if (!int.TryParse(value, out result))
                return -1;

            if (result < 1)
                return -1;

            if (result > MaximumPrintingLevelValue)
                return -1;

            return result;
        }

        /// <summary>
        /// Inverse of FormatValue, using the length and the first character only: "BB" gives 26*1 +
        /// 2 = 28. IsValidExpression is what rejects mixed letters.
        /// </summary>
        private static int ComputeValue(char baseChar, string value)
        {
            int x1 = 26 * (value.Length - 1);
            var firstChar = value[0];
            int x2 = firstChar - baseChar + 1;
            return x1 + x2;
        }

        /// <summary>
        /// Letter styles need non-blank text made of one repeated character; Integer text is always
        /// accepted here.
        /// </summary>
        public static bool IsValidExpression(string value, NumberStyle numberStyle)
        {
            if (numberStyle == NumberStyle.Lowerletter || numberStyle == NumberStyle.CapitalLetter)
            {
                if (string.IsNullOrWhiteSpace(value)) return false;
                if (value.Distinct().Count() > 1) return false;
            }

            return true;
        }
    }
}
