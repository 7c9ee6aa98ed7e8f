namespace Prirebex.ViewModel
{
    public enum CellValueType
    {
        /// <summary>
        /// None marks an empty or failed cell, and GetNextWritable never stops on one.
        /// </summary>
        None,
        Numeric,
        String,
        Boolean,
        Date,
    }
}
