namespace Prirebex.ViewModel
{
    using Prirebex.Model;

    using Prism.Mvvm;

    /// <summary>
    /// One choosable formula for a table, pairing its label and selection state with a source
    /// segment reference.
    /// </summary>
    public class TableFormulaOption : BindableBase
    {
        public string Label { get; set; }
        public bool Selected { get; set; }
        public SourceSegmentReference Formula { get; set; }
    }
}
