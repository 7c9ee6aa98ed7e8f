namespace Prirebex.Model.Interface
{
    /// <summary>
    /// Interface for a series that support historical array
    /// </summary>
    public interface ISupportHistoricalArray
    {
        /// <summary>
        /// Checks if the seires is a valid historical array
        /// </summary>
        bool IsHistoricalArray { get; }
    }
}
