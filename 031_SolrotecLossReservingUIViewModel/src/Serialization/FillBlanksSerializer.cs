using System;
using System.Collections.Generic;
using System.Linq;
using Prirebex.Model;
using Newtonsoft.Json.Linq;

namespace Solrotec.LossReserving.UI.ViewModel.Serialization
{
    /// <summary>
    /// Data defaults as JSON, the form kept in the project file and the enterprise settings:
    /// { "Tables": { catalog id: { "Value": v, "AllCells": b } }, "Segments": [ segment UIDs ] }.
    /// Segments is left out when not given.
    /// </summary>
    public static class FillBlanksSerializer
    {
        public static JToken Serialize(IEnumerable<KeyValuePair<int, FillBlankItem>> items, IEnumerable<Guid> segments)
        {
            var result = new JObject
            {
                ["Tables"] = JObject.FromObject(items.ToDictionary(i => i.Key, i => i.Value))
            };
            if (segments != null)
            {
                result["Segments"] = JArray.FromObject(segments);
            }
            return result;
        }

        /// <summary>
        /// A token that is no object (the enterprise settings keep an empty string when there are
        /// no defaults) gives no defaults.
        /// </summary>
        public static FillBlanksModel Deserialize(JToken data)
        {
            var obj = data as JObject;
            var result = new FillBlanksModel();
            var tables = obj?["Tables"]?.ToObject<Dictionary<int, FillBlankItem>>() ?? new Dictionary<int, FillBlankItem>();
            result.Update(tables.Select(t => Tuple.Create(t.Key, t.Value.Value, t.Value.AllCells)));
            result.Segments = obj?["Segments"]?.ToObject<List<Guid>>();
            return result;
        }
    }
}
