using System;
using System.Collections;
using System.Collections.Generic;
using Prirebex.Model;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// The project's data defaults: the value that fills the blank cells of each input or scalar
    /// table, keyed by the table's catalog id, and the segments they were last applied to.
    /// </summary>
    public class FillBlanksModel : IEnumerable<KeyValuePair<int, FillBlankItem>>
    {
        private readonly SortedDictionary<int, FillBlankItem> _items = new SortedDictionary<int, FillBlankItem>();

        /// <summary>
        /// UIDs of the segments the defaults were last applied to; null when never applied.
        /// </summary>
        public IEnumerable<Guid> Segments { get; set; }

        public bool TryGetValue(int id, out FillBlankItem item)
        {
            return _items.TryGetValue(id, out item);
        }

        /// <summary>
        /// Replaces every item with the given (id, value, all cells) set; a table left out has no
        /// default afterwards.
        /// </summary>
        public void Update(IEnumerable<Tuple<int, double, bool>> items)
        {
            _items.Clear();
            foreach (var item in items)
            {
                _items[item.Item1] = new FillBlankItem { Value = item.Item2, AllCells = item.Item3 };
            }
        }

        public IEnumerator<KeyValuePair<int, FillBlankItem>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
