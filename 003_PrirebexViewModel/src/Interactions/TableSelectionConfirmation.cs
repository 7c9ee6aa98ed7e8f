using Prirebex.Model.Interface;
using Prism.Interactivity.InteractionRequest;
using System.Collections.Generic;
using System.Linq;

namespace Prirebex.ViewModel.Interactions
{
    /// <summary>
    /// Model for interaction with choosing a table to open from a list of available tables.
    /// </summary>
    public class TableSelectionConfirmation : Confirmation
    {

        public bool Handled { get; set; }
        /// <summary>
        /// Gets the table choices.
        /// </summary>
        /// <value>The tables.</value>
        public IList<ITableReference> Tables { get; private set; }

        /// <summary>
        /// Gets the table selection.
        /// </summary>
        public ITableReference Selection { get; private set; }

        public TableSelectionConfirmation(IEnumerable<ITableReference> tables)
        {
            // Copied at construction, so later changes to the caller's list are not reflected in
            // Tables.
            Tables = tables.ToList();
        }

        /// <summary>
        /// Selection happens by table id. An unknown id clears Selection and leaves the request
        /// unconfirmed, and if ids repeat the first match wins.
        /// </summary>
        public void Select(int id)
        {
            Selection = Tables.FirstOrDefault(t => t.Id == id);
            Confirmed = (Selection != null);
        }
    }
}
