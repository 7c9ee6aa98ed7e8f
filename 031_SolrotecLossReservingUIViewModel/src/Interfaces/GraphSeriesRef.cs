namespace Solrotec.LossReserving.UI.ViewModel.Interfaces
{
    /// <summary>
    /// A reference to a series in one of the grids
    /// </summary>
    public sealed class GraphSeriesRef
    {
        /// <summary>
        /// The kind of data series this is e.g. could be IBNR or Premium Exposure
        /// </summary>
        public string Kind { get; set; }

        /// <summary>
        /// A reference to the series itself which is interpreted differently depending
        /// on what the kind is. e.g. could be "3", or "LDFSTAT4"
        /// </summary>
        public string Reference { get; set; }

        #region Equality

        protected bool Equals(GraphSeriesRef other)
        {
            // Ordinal, case-sensitive comparison; two null Kinds, or two null References, count as
            // equal.
            return string.Equals(Kind, other.Kind) && string.Equals(Reference, other.Reference);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((GraphSeriesRef) obj);
        }

        /// <summary>
        /// Null fields hash as 0, and multiplying by 397 keeps swapped Kind and Reference values
        /// apart. Both properties are settable, so don't change them while the instance is a hash
        /// key.
        /// </summary>
        public override int GetHashCode()
        {
            // Lets the multiplication wrap on overflow instead of throwing.
            unchecked
            {
                return ((Kind != null ? Kind.GetHashCode() : 0)*397) ^ (Reference != null ? Reference.GetHashCode() : 0);
            }
        }

        #endregion Equality
    }
}
