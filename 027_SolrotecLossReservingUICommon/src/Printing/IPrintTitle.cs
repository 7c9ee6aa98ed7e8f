namespace Solrotec.LossReserving.UI.Common.Printing
{
    /// <summary>
    /// A printable view's title and footnote for the printed page.
    /// </summary>
    public interface IPrintTitle
    {
        string GetTableName();
        string GetTableFootnote();

        /// <summary>
        /// Whether the footnote from GetTableFootnote is printed.
        /// </summary>
        bool PrintsFootnote();
    }
}
