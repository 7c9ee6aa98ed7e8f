using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;
using Newtonsoft.Json.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Serialization
{
    /// <summary>
    /// Exhibit defaults as JSON, the form kept in the project file, the enterprise settings, a
    /// defaults file and an exported list: { "Rules": [ { "Id": display id, "Selections": {...} } ],
    /// "Segments": [ segment UIDs ] }. Segments is left out when not given.
    /// </summary>
    public static class ExhibitDefaultSelectionSerializer
    {
        /// <summary>
        /// The rules and segments read back.
        /// </summary>
        public class ExhibitDefaultSelectionData
        {
            public IEnumerable<Tuple<int, ExhibitDefaultSelections>> Rules { get; set; }

            public IEnumerable<Guid> Segments { get; set; }
        }

        private class Rule
        {
            public int Id { get; set; }

            public ExhibitDefaultSelections Selections { get; set; }
        }

        public static JToken Serialize(IEnumerable<Tuple<int, ExhibitDefaultSelections>> rules, IEnumerable<Guid> segments = null)
        {
            var result = new JObject
            {
                ["Rules"] = JArray.FromObject(rules.Select(r => new Rule { Id = r.Item1, Selections = r.Item2 }))
            };
            if (segments != null)
            {
                result["Segments"] = JArray.FromObject(segments);
            }
            return result;
        }

        public static ExhibitDefaultSelectionData Deserialize(JToken data)
        {
            var rules = data["Rules"]?.ToObject<List<Rule>>() ?? new List<Rule>();
            return new ExhibitDefaultSelectionData
            {
                Rules = rules.Select(r => Tuple.Create(r.Id, r.Selections)).ToList(),
                Segments = data["Segments"]?.ToObject<List<Guid>>()
            };
        }
    }
}
