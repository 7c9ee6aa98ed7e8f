namespace Solrotec.LossReserving.UI.Common
{
    /// <summary>
    /// Gives access to undo state.
    /// </summary>
    public interface IUndoState
    {
        /// <summary>
        /// True while unsaved undoable changes exist.
        /// </summary>
        bool HasChanges { get; }
    }
}
