namespace Prirebex.ViewModel
{
    using System.Collections.Generic;

    using Prism.Mvvm;

    /// <summary>
    /// Holds the segment formula text, whether to show it, and the list of per-table formula
    /// options offered for selection.
    /// </summary>
    public class TableFormulaSelectionViewModel : BindableBase
    {
        public string SegmentFormulaString { get; set; }
        public bool ShowSegmentFormula { get; set; }
        public IList<TableFormulaOption> TableFormulaOptions { get; set; }
    }
}
