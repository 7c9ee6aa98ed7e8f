namespace Belnevan.Client.Common.Interfaces
{
    /// <summary>None of the methods modify state.
    /// </summary>
    public interface IDataAccessor
    {
        /// <summary>
        /// Returns a scalar, or a sequence of values, without changing state.
        /// </summary>
        double AsScalar();
        double[] AsSequence();
    }
}
