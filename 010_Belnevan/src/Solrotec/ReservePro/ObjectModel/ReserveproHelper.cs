/*
 * Provides helpers for ReservePro ids and names. One clears a single decimal digit of an id, and
 * the others split names into tokens separated by whitespace. GetTokensFromMethodColumnName first
 * cuts a column name down to its leading name part and then tokenizes it.
 * CreateDisplayNameFromMethodColumnName joins those tokens again with single spaces.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Solrotec.ReservePro.ObjectModel
{
    /// <summary>
    /// The setters are private, so all three values are fixed by the constructor.
    /// </summary>
    public class ObjectDescription
    {
        public int Id { get; private set; }
        public string LongName { get; private set; }
        public string ShortName { get; private set; }

        public ObjectDescription(int id, string longName, string shortName)
        {
            Id = id;
            LongName = longName;
            ShortName = shortName;
        }
    }

    public static class ReserveproHelper
    {
        /// <summary>
        /// Removes only the ten-thousands digit and keeps the rest. For 1234567, layerPart is 4567,
        /// (1230000 % 100000) is 30000, and the result is 1204567.
        /// </summary>
        public static int GetLayerNeutralId(int rpid)
        {
            var layerPart = rpid % 10000;
            var layerlessPart = (rpid - layerPart) % 100000;
            return rpid - layerlessPart;
        }

        private static readonly Regex whiteSpace = new Regex(@"\s", RegexOptions.Compiled);

        public static IEnumerable<string> GetTokensFromName(string input)
        {
            // Splitting on each single whitespace character leaves empty pieces between
            // consecutive spaces, and the filter drops them, so "a  b" yields "a" and "b". The
            // query is evaluated lazily.
            return from t in whiteSpace.Split(input) where !string.IsNullOrWhiteSpace(t) select t;
        }

        public static string CreateDisplayNameFromMethodColumnName(string input)
        {
            return string.Join(" ", GetTokensFromMethodColumnName(input));
        }

        public static IEnumerable<string> GetTokensFromMethodColumnName(string input)
        {
            var properSubstring = GetProperSubstringFromMethodColumnName(input);
            return GetTokensFromName(properSubstring);
        }

        /// <summary>
        /// Scanning back finds the last letter. Scanning forward from it stops at whitespace or
        /// ')', and keeps a symbol only when a ')' follows it. For "Alpha Beta (x)" the scan stops
        /// at the space after "Beta" and returns "Alpha Beta ". Input with no letter, including
        /// empty input, yields an empty string.
        /// </summary>
        private static string GetProperSubstringFromMethodColumnName(string input)
        {
            // Lowercase x becomes U+FFFF, which is neither letter nor digit, so an x never counts
            // as the last letter. For example, "Price 2x" is cut to "Price ". The swap is undone
            // before returning.
            input = input.Replace("x", "\uffff");
            var stringLength = input.Length;

            var start = stringLength-1;
            while (start >= 0)
            {
                if (char.IsLetter(input[start]))
                    break;
                start--;
            }
            while (start >= 0 && start < stringLength)
            {
                var c = input[start];
                if (char.IsWhiteSpace(c) || c == ')')
                {
                    break;
                }
                if (!char.IsLetterOrDigit(c))
                {
                    if (start + 1 >= stringLength)
                        break;
                    c = input[start + 1];
                    if (c != ')')
                        break;
                }

                start++;
            }
            return
                input.Substring(0, System.Math.Min(start + 1, stringLength))
                    .Replace("\uffff", "x");
        }
    }
}
