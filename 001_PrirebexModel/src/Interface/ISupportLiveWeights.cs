namespace Prirebex.Model.Interface
{
    /// <summary>
    /// Lets a table take a weight change directly instead of a full recalculation.
    /// </summary>
    public interface ISupportLiveWeights
    {
        /// <summary>
        /// Update the values of live weights
        /// </summary>
        void UpdateWeight(int id1, int id2, int row, double value);
    }
}
