/*
 * Holds an immutable dimension name and value whose equality and hash ignore case, so matching
 * pairs collapse into one entry when used as dictionary or set keys.
 */
using System;

namespace Solrotec.LossReserving.UI.ViewModel.DataProcessing
{
    internal struct DimensionCondition
    {
        public DimensionCondition(string dimension, string value)
        {
            if (string.IsNullOrWhiteSpace(dimension))
                throw new ArgumentException($"{nameof(Dimension)} cannot be empty", nameof(dimension));

            Dimension = dimension;
            // The value is trimmed and null becomes empty, so " West " and "west" compare equal;
            // the dimension is kept as given.
            Value = value?.Trim() ?? string.Empty;
        }

        public string Dimension { get; }

        public string Value { get; }

        public override bool Equals(object obj) => obj is DimensionCondition cond ? Equals(cond) : false;

        public override int GetHashCode()
        {
            unchecked
            {
                var c = StringComparer.OrdinalIgnoreCase;
                // Both hashes use the same ignore-case comparer as Equals, so equal pairs get
                // equal hashes; unchecked lets the multiplication wrap on overflow.
                return c.GetHashCode(Dimension) * 397 ^ c.GetHashCode(Value);
            }
        }

        public bool Equals(DimensionCondition other) =>
               StringComparer.OrdinalIgnoreCase.Equals(Dimension, other.Dimension)
            && StringComparer.OrdinalIgnoreCase.Equals(Value, other.Value);
    }
}
