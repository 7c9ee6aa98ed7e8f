using System;
using System.Linq;

namespace Prirebex.Model
{
    /// <summary>
    /// How a source segment is folded into a calculated segment. The fold starts from NaN, so the
    /// first source gives its own value (negated for Subtract).
    /// </summary>
    public sealed class SegmentOperation
    {
        public static readonly SegmentOperation Add = new SegmentOperation("Add", "+", (acc, v) => acc + v, v => v);

        public static readonly SegmentOperation Subtract = new SegmentOperation("Subtract", "-", (acc, v) => acc - v, v => -v);

        private static readonly SegmentOperation[] all = { Add, Subtract };

        private readonly Func<double, double, double> _apply;
        private readonly Func<double, double> _first;

        private SegmentOperation(string name, string symbol, Func<double, double, double> apply, Func<double, double> first)
        {
            Name = name;
            Symbol = symbol;
            _apply = apply;
            _first = first;
        }

        /// <summary>
        /// The name stored in a project; FromString reads it back.
        /// </summary>
        public string Name { get; }

        public string Symbol { get; }

        public double Apply(double accumulator, double value)
        {
            return double.IsNaN(accumulator) ? _first(value) : _apply(accumulator, value);
        }

        public static SegmentOperation FromString(string name)
        {
            return all.FirstOrDefault(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase))
                   ?? throw new ArgumentException($"Unknown segment operation '{name}'", nameof(name));
        }

        public override string ToString() => Name;
    }
}
