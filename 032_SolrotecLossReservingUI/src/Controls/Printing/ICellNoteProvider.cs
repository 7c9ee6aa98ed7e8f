namespace Solrotec.LossReserving.UI.Controls.Printing
{
    /// <summary>
    /// A printable table view that can give the cell notes of its table for the printed page.
    /// </summary>
    public interface ICellNoteProvider
    {
        string GetCellNote();
    }
}
