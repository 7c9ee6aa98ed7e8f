using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;

namespace Solrotec.LossReserving.UI.ViewModel
{
    /// <summary>
    /// The project's exhibit defaults: the default selections of each exhibit, keyed by the
    /// exhibit's display id, and the segments they were last applied to.
    /// </summary>
    public class ExhibitDefaultsModel
    {
        private readonly SortedDictionary<int, ExhibitDefaultSelections> _rules = new SortedDictionary<int, ExhibitDefaultSelections>();

        /// <summary>
        /// UIDs of the segments the defaults were last applied to; null when never applied.
        /// </summary>
        public IEnumerable<Guid> Segments { get; set; }

        /// <summary>
        /// The rules in display id order.
        /// </summary>
        public IEnumerable<Tuple<int, ExhibitDefaultSelections>> GetAll()
        {
            return _rules.Select(r => Tuple.Create(r.Key, r.Value)).ToList();
        }

        /// <summary>
        /// Replaces every rule with the given set; an exhibit left out has no defaults afterwards.
        /// </summary>
        public void Update(IEnumerable<Tuple<int, ExhibitDefaultSelections>> rules)
        {
            _rules.Clear();
            foreach (var rule in rules)
            {
                _rules[rule.Item1] = rule.Item2;
            }
        }
    }
}
