using System;
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Model
{
    /// <summary>
    /// How the "all prior" row of the exhibits is built, as the project settings offer it: one of
    /// <see cref="All"/>, chosen by its name. Two are equal when they stand for the same algorithm.
    /// </summary>
    public sealed class AllPriorAlgorithm : ISpecialSerializer, IEquatable<AllPriorAlgorithm>
    {
        private static readonly IReadOnlyList<AllPriorAlgorithm> _all = new[]
        {
            new AllPriorAlgorithm(AllPriorAlgorithmEnum.TotalCumulative, "Total Cumulative"),
            new AllPriorAlgorithm(AllPriorAlgorithmEnum.CalendarPeriodDiagonal, "Calendar Period Diagonal")
        };

        private AllPriorAlgorithm(AllPriorAlgorithmEnum algorithm, string name)
        {
            Algorithm = algorithm;
            Name = name;
        }

        /// <summary>The algorithms to choose from; the first is the default.</summary>
        public static IReadOnlyList<AllPriorAlgorithm> All => _all;

        public AllPriorAlgorithmEnum Algorithm { get; private set; }

        public string Name { get; private set; }

        public AllPriorAlgorithm Clone()
        {
            return new AllPriorAlgorithm(Algorithm, Name);
        }

        /// <summary>The algorithm is stored by its number; loading takes the name that goes with it.</summary>
        public void Serialize(Serializer serializer, bool isLoading)
        {
            int algorithm = (int)Algorithm;
            serializer.Serialize(() => algorithm, nameof(Algorithm));
            if (isLoading)
            {
                Algorithm = (AllPriorAlgorithmEnum)algorithm;
                foreach (var known in _all)
                {
                    if (known.Algorithm == Algorithm)
                    {
                        Name = known.Name;
                    }
                }
            }
        }

        public bool Equals(AllPriorAlgorithm other)
        {
            return !ReferenceEquals(other, null) && Algorithm == other.Algorithm;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as AllPriorAlgorithm);
        }

        public override int GetHashCode()
        {
            return (int)Algorithm;
        }

        public static bool operator ==(AllPriorAlgorithm left, AllPriorAlgorithm right)
        {
            return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
        }

        public static bool operator !=(AllPriorAlgorithm left, AllPriorAlgorithm right)
        {
            return !(left == right);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
