/*
 * Extends the base user-defined object with exhibit settings for JSON transfer: an exhibit type,
 * decimal places, display type, formula and a factors flag.
 */
using Newtonsoft.Json;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class UdoExhibitDto : UdoBaseDto
    {
        [JsonProperty(Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public string ExhibitType { get; set; }

        [JsonProperty(Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int Decimals { get; set; }

        public string DisplayType { get; set; }
        public string Formula { get; set; }
        public bool Factors { get; set; }
    }
}
