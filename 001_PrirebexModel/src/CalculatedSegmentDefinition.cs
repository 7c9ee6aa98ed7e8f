using System.Collections.Generic;

namespace Prirebex.Model
{
    /// <summary>
    /// A calculated segment: the source segments folded into it, and per table a rule. A table
    /// with no rule is not calculated; the Default rule folds all sources; any other rule takes
    /// the table from that one segment.
    /// </summary>
    public class CalculatedSegmentDefinition
    {
        private readonly List<SourceSegmentReference> _sources = new List<SourceSegmentReference>();
        private readonly Dictionary<int, SourceSegmentReference> _tableRules = new Dictionary<int, SourceSegmentReference>();

        public IReadOnlyList<SourceSegmentReference> Sources => _sources;

        public void AddSegment(SourceSegmentReference source)
        {
            _sources.Add(source.Clone());
        }

        /// <summary>
        /// A null rule removes the table's rule.
        /// </summary>
        public void SetTableRule(CatalogItemReference tableRef, SourceSegmentReference rule)
        {
            if (rule == null)
            {
                _tableRules.Remove(tableRef.RPID);
            }
            else
            {
                _tableRules[tableRef.RPID] = rule.Clone();
            }
        }

        public SourceSegmentReference GetTableRule(CatalogItemReference tableRef)
        {
            return _tableRules.TryGetValue(tableRef.RPID, out var rule) ? rule : null;
        }

        /// <summary>
        /// The rules keyed by table id.
        /// </summary>
        public IEnumerable<KeyValuePair<int, SourceSegmentReference>> GetTableRules() => _tableRules;

        /// <summary>
        /// The sources a table is folded from, or null when the table is not calculated.
        /// </summary>
        public IEnumerable<SourceSegmentReference> GetTableSources(CatalogItemReference tableRef)
        {
            var rule = GetTableRule(tableRef);
            if (rule == null)
            {
                return null;
            }
            return rule == SourceSegmentReference.Default ? (IEnumerable<SourceSegmentReference>)_sources : new[] { rule };
        }
    }
}
