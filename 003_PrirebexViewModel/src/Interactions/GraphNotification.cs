using Prirebex.Model.Interface;

namespace Prirebex.ViewModel.Interactions
{
    /// <summary>
    /// Model for interaction referring to a graph.
    /// </summary>
    public class GraphNotification : TableNotification
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GraphNotification" /> class.
        /// </summary>
        public GraphNotification(ISegmentModel segment, ITableReference tableRef, string graphType)
            : base(segment, tableRef)
        {
            // Stored trimmed, and null becomes empty, so receivers never see a null graph type.
            GraphType = graphType?.Trim() ?? string.Empty;
        }

        /// <summary>
        /// Gets the graph notification.
        /// </summary>
        public string GraphType { get; }
    }
}
