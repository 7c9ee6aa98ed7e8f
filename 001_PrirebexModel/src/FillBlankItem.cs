namespace Prirebex.Model
{
    /// <summary>
    /// The value blank cells of a table are filled with; with AllCells every cell is overwritten.
    /// </summary>
    public class FillBlankItem
    {
        public double Value { get; set; }

        public bool AllCells { get; set; }
    }
}
