/*
 * Linear undo history with a cursor: entries before redoIndex can be undone, and those from it
 * onward can be redone. Adding a changed state drops the redo tail and appends. For example, after
 * adding A, B and C the cursor is 3; Undo returns C and moves it to 2, and adding D then gives A,
 * B, D with the cursor at 3.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solrotec.LossReserving.UI.Common
{
    public class UndoHistory<TState> where TState : class, IUndoState
    {
        private int redoIndex;
        private List<TState> history = new List<TState>();

        public bool CanUndo { get { return redoIndex > 0; } }
        public bool CanRedo { get { return redoIndex < history.Count; } }

        /// <summary>
        /// Returns the latest state before the cursor for the caller to revert, or null when there
        /// is none.
        /// </summary>
        public TState Undo()
        {
            if (!CanUndo) return null;

            redoIndex--;

            return history[redoIndex];
        }

        /// <summary>
        /// Returns the same state Undo returned, for the caller to reapply, or null at the end.
        /// </summary>
        public TState Redo()
        {
            if (!CanRedo) return null;

            var index = redoIndex;
            redoIndex++;

            return history[index];
        }

        public void Add(TState state)
        {
            // A state without changes is ignored and leaves the redo tail intact.
            if (!state.HasChanges) return;

            if (redoIndex < history.Count)
            {
                history.RemoveRange(redoIndex, history.Count - redoIndex);
            }
            
            history.Add(state);

            redoIndex++;
        }
    }

}
