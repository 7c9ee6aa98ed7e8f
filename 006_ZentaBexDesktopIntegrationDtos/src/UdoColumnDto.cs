/*
 * Describes one column of a method or report table for JSON transfer: its id, position, name,
 * decimals, display type, formula, headers, visibility, editability, totals and stats.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class UdoColumnDto
    {
        /// <summary>
        /// Required.DisallowNull lets this key be absent from the JSON but not null. Because this
        /// is an int, it is always written when serializing.
        /// </summary>
        [JsonProperty(Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int ColumnId { get; set; }

        [JsonProperty(Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int Position { get; set; }

        [JsonProperty(Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int Decimals { get; set; }

        public string DisplayType { get; set; }
        public string Formula { get; set; }
        /// <summary>
        /// A list, so one column can carry several header strings.
        /// </summary>
        public List<string> Header { get; set; }
        public bool Hidden { get; set; }
        public bool ReadOnly { get; set; }
        public string Totals { get; set; }
        public string Stats { get; set; }
    }
}
