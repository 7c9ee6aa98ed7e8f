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
        SmoothedLastCell,
        /// <summary>
        /// The names the exports and grids use: the selected (referenced) cells are drawn green,
        /// adjusted ones blue and a smoothed run purple.
        /// </summary>
        Selected = Reference,
        CellHighlightManual = Reference,
        Green = Reference,
        Redundant = Reference,
        Blue = Adjusted,
        Related = Adjusted,
        PurpleFirst = SmoothedFirstCell,
        RelatedFirst = SmoothedFirstCell,
        PurpleMiddle = SmoothedMiddleCell,
        RelatedMiddle = SmoothedMiddleCell,
        PurpleLast = SmoothedLastCell,
        RelatedLast = SmoothedLastCell
    }
}
