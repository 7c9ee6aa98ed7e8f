using System.Collections.Generic;

namespace Prirebex.Model.Interface
{
    public interface ICellNoteContainer
    {
        /// <summary>
        /// Sets or updates a cell note for the corresponding block, row and column 
        /// </summary>  
        void InsertOrUpdateCellNote(int row, int col, string note);

        /// <summary>
        /// Deletes an existing cell note. This method does nothing if the note doesn't exists. 
        /// </summary> 
        void DeleteCellNote(int row, int col);

        /// <summary>
        /// Gets text of the cell note for the corresponding block, row and column
        /// or empty string or null if there is no cell not for this address. 
        /// </summary>  
        string GetCellNote(int row, int col);

        /// <summary>
        /// Indicates whether a corresponding block has a cell note for the corresponding block, row and column
        /// </summary> 
        bool HasCellNote(int row, int col);

        /// <summary>
        /// All notes keyed by cell position.
        /// </summary>
        IEnumerable<KeyValuePair<CellIndexes, string>> GetCellNotes();

        /// <summary>
        /// Adds notes in bulk.
        /// </summary>
        void AddRange(IEnumerable<KeyValuePair<CellIndexes, string>> notes);

        void ClearAll();

        /// <summary>
        /// Whether the cell at row and col can hold a note.
        /// </summary>
        bool CanHaveCellNote(int row, int col);
    }

    /// <summary>
    /// Returns the note container for a named block.
    /// </summary>
    public interface ICellNoteContainerProvider
    {
        ICellNoteContainer GetBlockContainer(string name);
    }
}
