namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Cell span direction, 
    /// </summary>
    public enum CellSpan
    {
        /// <summary>
        /// None means the cell spans nothing; the other two give the span direction.
        /// </summary>
        None, Horizontal, Vertical
    }
}
