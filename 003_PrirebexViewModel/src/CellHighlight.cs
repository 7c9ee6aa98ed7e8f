namespace Prirebex.ViewModel
{
    public enum CellHighlight
    {
        None,
        Reference,
        Adjusted,
        /// <summary>
        /// Used to mark where a smoothed run of cells starts, continues and ends.
        /// </summary>
        SmoothedFirstCell, 
        SmoothedMiddleCell,
        SmoothedLastCell
    }
}
