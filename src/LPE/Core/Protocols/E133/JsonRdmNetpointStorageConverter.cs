/*
 * Writes an RPT endpoint store to JSON as an array with one object per endpoint, holding its id,
 * type, label, RDM and identify state and responder count. sACN endpoints also get their universe
 * and mode. For any other value the array is written empty.
 */
using Newtonsoft.Json;
using QuataNex.Common.Protocols.E133.RPT;
using System;

namespace QuataNex.LPE.TORVATIA_Core.Protocols.RDMNet
{
    /// <summary>
    /// Write-only converter for the endpoint table of an RPT device.
    /// </summary>
    public class JsonRdmNetpointStorageConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            if (value is RptEndpointStore store)
            {
                foreach (var endpoint in store.GetAll())
                {
                    writer.WriteStartObject();
                    writer.WritePropertyName("id");
                    writer.WriteValue(endpoint.EndpointID);
                    writer.WritePropertyName("type");
                    writer.WriteValue(endpoint.EndpointType.ToString());
                    writer.WritePropertyName("label");
                    writer.WriteValue(endpoint.Label);
                    writer.WritePropertyName("rdmEnabled");
                    writer.WriteValue(endpoint.RdmEnabled);
                    writer.WritePropertyName("identifying");
                    writer.WriteValue(endpoint.IsIdentifying);
                    writer.WritePropertyName("responders");
                    writer.WriteValue(endpoint.CountDiscoveredUIDs());
                    // Only sACN endpoints have a universe and mode, so other endpoints' objects
                    // carry just the six common fields.
                    if (endpoint is RptSAcnEndpoint sacn)
                    {
                        writer.WritePropertyName("universe");
                        writer.WriteValue(sacn.Universe);
                        writer.WritePropertyName("mode");
                        writer.WriteValue(sacn.Mode.ToString());
                    }
                    writer.WriteEndObject();
                }
            }
            writer.WriteEndArray();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Reading is not supported; deserialising through this converter always yields null.
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            // An exact type match, so subclasses of RptEndpointStore are not handled by this
            // converter.
            return objectType == typeof(RptEndpointStore);
        }
    }
}
