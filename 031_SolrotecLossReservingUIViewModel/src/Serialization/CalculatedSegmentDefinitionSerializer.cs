/*
 * Converts a calculated segment definition to and from a camel-cased JSON object through a
 * configuration DTO with two maps: source segment GUIDs to operation names, and table keys to
 * segment GUIDs. Deserialize rebuilds the sources first, then resolves each table key through the
 * caller's lookup before setting its rule. Both directions share one static serializer that
 * carries the GUID converter.
 */
using System;
using System.Linq;
using Prirebex.Model;
using Prirebex.ViewModel;
using ZentaBex.DesktopIntegration.Dtos;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Solrotec.LossReserving.UI.ViewModel.Serialization
{
    internal class CalculatedSegmentDefinitionSerializer
    {
        private static readonly JsonSerializer CamelCaseSerializer = new JsonSerializer { ContractResolver = new CamelCasePropertyNamesContractResolver() };

        /// <summary>
        /// Reads a JSON GUID given as "default" or null as Guid.Empty. CanWrite is false, so
        /// writing uses the serializer's own GUID output and WriteJson is not called.
        /// </summary>
        class GuidConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(Guid);
            }

            public override bool CanWrite { get { return false; } }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                string value=reader.Value?.ToString();
                return value == null || value == "default" ? Guid.Empty : Guid.Parse(value);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }

        static CalculatedSegmentDefinitionSerializer()
        {
            // The static constructor registers the converter once, so every Serialize or
            // Deserialize call already has it.
            CamelCaseSerializer.Converters.Add(new GuidConverter());
        }

        public static Newtonsoft.Json.Linq.JObject Serialize(CalculatedSegmentDefinition source)
        {
            CalculatedSegmentDefinition segment = source;
            if (segment == null) { return null; }

            // ToDictionary throws if two sources share a GUID or two table rules share a key.
            CalculatedSegmentConfigurationDto dto=new CalculatedSegmentConfigurationDto()
            {
                Segments=segment.Sources.ToDictionary(a => a.SegmentGuid, a => a.Operation.Name),
                Tables=segment.GetTableRules().ToDictionary(a => a.Key, a => a.Value.SegmentGuid)
            };
            return Newtonsoft.Json.Linq.JObject.FromObject(dto, CamelCaseSerializer);
        }

        public static CalculatedSegmentDefinition Deserialize(Newtonsoft.Json.Linq.JObject data, Func<int, CatalogItemReference> tableLookup)
        {
            if (data == null) { return null; }

            CalculatedSegmentConfigurationDto dto = data.ToObject<CalculatedSegmentConfigurationDto>(CamelCaseSerializer);
            if (dto == null) { return null; }
            CalculatedSegmentDefinition result = new CalculatedSegmentDefinition();
            foreach (var source in dto.Segments)
            {
                result.AddSegment(new SourceSegmentReference() {SegmentGuid=source.Key, Operation=SegmentOperation.FromString(source.Value)});
            }
            foreach (var table in dto.Tables)
            {
                var tableRef = tableLookup(table.Key);
                // An empty GUID, including one read from "default", becomes the default reference.
                // Table entries store only a GUID, so any other value always gets the Add
                // operation.
                var segment= table.Value == Guid.Empty ?
                    SourceSegmentReference.Default : new SourceSegmentReference() {SegmentGuid=table.Value, Operation= SegmentOperation.Add } ;
                // A table key that the lookup can't resolve is skipped without error.
                if (tableRef != null)
                {
                    result.SetTableRule(tableRef, segment);
                }
            }

            return result;
        }
    }
}
