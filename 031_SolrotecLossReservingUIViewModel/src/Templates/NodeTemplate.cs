/*
 * Describes a named tree. Folders hold child nodes. Collections hold views laid out with row and
 * column counts, plus an optional SystemRef.
 */
using System.Collections.Generic;

namespace Solrotec.LossReserving.UI.ViewModel.Templates
{
    internal class NodeTemplate
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    internal class FolderTemplate : NodeTemplate
    {
        public IList<NodeTemplate> ChildNodes { get; set; }
    }

    internal class CollectionTemplate : NodeTemplate
    {
        public IList<CompositeElement> Views { get; set; }
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }

        public int? SystemRef { get; set; }
    }
}
