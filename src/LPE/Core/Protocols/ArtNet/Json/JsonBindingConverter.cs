/*
 * Serializes a VirtualArtNetBinding into a JSON object holding its index, addresses, switch values
 * and name, followed by arrays of its output and input ports. Each of the four port slots in each
 * direction is checked, and only implemented ports are serialized, separately through JsonConvert,
 * then inserted as raw JSON.
 */
using QuataNex.LPE.Core.Protocols.ArtNet;
using QuataNex.LPE.Core.Protocols.ArtNet.Json;
using Newtonsoft.Json;
using System;
using QuataNex.Common.UI;

namespace QuataNex.LPE.Core.Protocols.ArtNet.Json
{
    public class JsonBindingConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is VirtualArtNetBinding casted)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("BindIndex");
                writer.WriteValue(casted.BindIndex);
                writer.WritePropertyName("IP");
                // IP comes from BindingAddress and RootIP from BindIp, both written as their
                // ToString text.
                writer.WriteValue(casted.BindingAddress.ToString());
                writer.WritePropertyName("RootIP");
                writer.WriteValue(casted.BindIp.ToString());
                writer.WritePropertyName("SubSwitch");
                writer.WriteValue(casted.SubSwitch);
                writer.WritePropertyName("NetSwitch");
                writer.WriteValue(casted.NetSwitch);
                writer.WritePropertyName("PortName");
                writer.WriteValue(casted.ShortName);
                //Dump Output Ports
                writer.WritePropertyName("OutputPorts");
                writer.WriteStartArray();
                // Slots 0 to 3 are scanned and skipped slots leave no placeholder, so if only
                // ports 0 and 2 are implemented the array has two entries and array position no
                // longer equals port number.
                for (byte i = 0; i < 4; i++)
                {
                    ArtNetPortOutput port = casted.GetOutputPort(i);
                    if (port.Implemented)
                    {
                        writer.WriteRawValue(JsonConvert.SerializeObject(port, Formatting.Indented));
                    }
                }
                writer.WriteEndArray();
                writer.WritePropertyName("InputPorts");
                writer.WriteStartArray();
                // Same scan for inputs; the two arrays are built independently, so their lengths
                // may differ.
                for (byte i = 0; i < 4; i++)
                {
                    ArtNetPortInput port = casted.GetInputPort(i);
                    if (port.Implemented)
                    {
                        writer.WriteRawValue(JsonConvert.SerializeObject(port, Formatting.Indented));
                    }
                }
                writer.WriteEndArray();
                writer.WriteEndObject();
            }
            else
            {
                Logging.MainApplicationLog.Debug("JSON Converter for Bindings illegally used by type " + value.GetType().Name);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            // Exact type match, so derived binding types are not claimed by this converter.
            return (objectType == typeof(VirtualArtNetBinding));
        }
    }
}
