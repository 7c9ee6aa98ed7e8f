/*
 * Adds input settings to the base user-defined object: decimal places, display type, formula,
 * array type and whether the array may be resized.
 */
using Newtonsoft.Json;

namespace ZentaBex.DesktopIntegration.Dtos
{
    public class UdoInputDto : UdoBaseDto
    {
        [JsonProperty(Required = Required.DisallowNull, NullValueHandling = NullValueHandling.Ignore)]
        public int Decimals { get; set; }

        public string DisplayType { get; set; }
        public string Formula { get; set; }
        public string ArrayType { get; set; }
        public bool IsResizable { get; set; }
    }
}
