/*
 * Represents one formula item as two names: a user-facing name and an internal name, which is
 * either the user name itself or "DO" followed by a numeric reference id. Tokens are built from a
 * name pair, from an id with a category, or from a bare name, and they compare by value on both
 * names. Static helpers render a token sequence as text and rewrite column ids through a mapping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Prirebex.Model.Interface
{
    public class FormulaToken
    {
        public static readonly FormulaToken Historical = new FormulaToken("HistoricalCum");

        public static readonly FormulaToken LeftParen = new FormulaToken("(");

        public static readonly FormulaToken RightParen = new FormulaToken(")");

        /// <summary>
        /// Shared zero-length array, so adding to it through IList throws.
        /// </summary>
        public static readonly IList<FormulaToken> Empty = new FormulaToken[0];

        public readonly string User;

        public int? RefId { get; private set; }

        /// <summary>
        /// A token whose category is not None but which lacks an id renders as "&lt;NotFound&gt;";
        /// a token with id 5 renders as "DO5".
        /// </summary>
        public string Internal => IsValid ? (RefId.HasValue ? $"DO{RefId.Value}" : User) : "<NotFound>";

        public DataObjectCategory Category { get; protected set; }

        public FormulaToken(string user, string intern)
        {
            User = user;
            // Equal names mark a plain token. Otherwise the internal name must parse, and the
            // category stays Unknown, so UpdateColumnRef passes such tokens through unchanged.
            if (string.Equals(user, intern))
            {
                Category = DataObjectCategory.None;
            }
            else
            {
                RefId = ParseInternal(intern);
                Category = DataObjectCategory.Unknown;
            }
        }

        public FormulaToken(string user, int refid, DataObjectCategory category)
        {
            User = user;
            RefId = refid;
            Category = category;
        }

        /// <summary>
        /// Strips the "DO" prefix and parses the rest as an invariant-culture integer, so "DO12"
        /// yields 12; any other shape throws ArgumentException.
        /// </summary>
        private int ParseInternal(string intern)
        {
            if (!intern.StartsWith("DO"))
            {
                throw new ArgumentException("Must start with DO", nameof(intern));
            }

            if (!int.TryParse(intern.Substring(2), NumberStyles.Integer, CultureInfo.InvariantCulture, out int id))
            {
                throw new ArgumentException("Must have a valid Id", nameof(intern));
            }

            return id;
        }

        public FormulaToken(string user)
        {
            User = user;
            Category = DataObjectCategory.None;
        }

        public bool IsValid => (Category == DataObjectCategory.None) || RefId.HasValue;

        /// <summary>
        /// Hashes on the same two names that Equals compares, so equal tokens always hash alike.
        /// </summary>
        public override int GetHashCode() => User == Internal ? User.GetHashCode() : (User, Internal).GetHashCode();

        public override bool Equals(object obj) => Equals(obj as FormulaToken);

        public bool Equals(FormulaToken other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return User == other.User && Internal == other.Internal;
        }

        public static bool operator ==(FormulaToken lhs, FormulaToken rhs)
        {
            // Null equals only null; otherwise the value Equals decides.
            return !(lhs is null) ? lhs.Equals(rhs) : rhs is null;
        }

        public static bool operator !=(FormulaToken lhs, FormulaToken rhs)
        {
            return !(lhs == rhs);
        }

        /// <summary>
        /// Convert a formula to a string, optionally showing user or internal names
        /// </summary>
        public static string ToString(IEnumerable<FormulaToken> formula, bool useNames)
        {
            var sb = new StringBuilder();
            if (formula != null)
            {
                foreach (var token in formula)
                {
                    // With names on, a token whose names differ prints its quoted user name, so a
                    // token named Sales with id 5 prints "Sales" instead of DO5.
                    if (useNames && (!string.Equals(token.User, token.Internal)))
                    {
                        sb.Append('\"').Append(token.User).Append('\"');
                    }
                    else
                    {
                        sb.Append(token.Internal);
                    }

                    sb.Append(' ');
                }
            }
            // Drops the one trailing separator; a null or empty formula gives an empty string.
            if (sb.Length > 0 && sb[sb.Length - 1] == ' ')
            {
                --sb.Length;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Update the column reference on a single token
        /// </summary>
        public static FormulaToken UpdateColumnRef(FormulaToken token, IDictionary<int, int> map)
        {
            // Non-column tokens are returned as the same instance.
            if (token.Category != DataObjectCategory.Columns)
            {
                return token;
            }

            if (!token.RefId.HasValue)
            {
                throw new ArgumentException("Column token must have a valid RefId");
            }

            if (!map.TryGetValue(token.RefId.Value, out int newId))
            {
                throw new ArgumentException($"Referenced id is not found for column '{token.User}'");
            }

            // Builds a new token and keeps the user name, so id 3 with a map of 3 to 8 becomes
            // DO8.
            return new FormulaToken(token.User, newId, DataObjectCategory.Columns);
        }
    }
}
