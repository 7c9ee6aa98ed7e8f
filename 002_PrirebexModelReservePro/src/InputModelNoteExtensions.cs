namespace Prirebex.Model.ReservePro
{
    internal static class InputModelNoteExtensions
    {
        /// <summary>
        /// Puts the notes of the table's default block back into the model, so a model built
        /// before the notes were in place shows them.
        /// </summary>
        public static void ReapplyNotes(this Interface.IInputModel model, BlockCellNoteContainer notes)
        {
            foreach (var note in System.Linq.Enumerable.ToList(notes.GetBlockContainer(null).GetCellNotes()))
            {
                model.InsertOrUpdateCellNote(note.Key.Row, note.Key.Col, note.Value);
            }
        }
    }
}
