using Prirebex.Model.Interface;
using Prism.Interactivity.InteractionRequest;

namespace Prirebex.ViewModel.Interactions
{
    /// <summary>
    /// Model for interaction referring to a table.
    /// </summary>
    public class TableNotification : SegmentNotification
    {
        private readonly ITableReference _tableRef;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableNotification" /> class.
        /// </summary>
        public TableNotification(ISegmentModel segment, ITableReference tableRef) : base(segment)
        {
            // May be null; OpenSource raises a request with a null reference only when the user
            // confirmed with no selection.
            _tableRef = tableRef;
        }

        /// <summary>
        /// Retrieves the exhbit reference to be raised.
        /// </summary>
        /// <value>The exhibit reference.</value>
        public ITableReference TableRef => _tableRef;
    }
}
