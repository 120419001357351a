/*
 * Serializes a VirtualArtNetNode into a JSON object. WriteJson always writes identity, connection,
 * name, address and browser-support fields, and adds the responder count and squawk state only
 * when the node reports them. Network, status, counter and binding detail is added only when the
 * node's collapsed flag is off. Nested collections and the status object are serialized separately
 * and spliced in as raw JSON.
 */
using QuataNex.Common.UI;
using QuataNex.LPE.Core.Protocols.ArtNet;
using QuataNex.LPE.Core.Protocols.ArtNet.Json;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace QuataNex.LPE.Core.Protocols.ArtNet.Json
{
    public class JsonArtNetNodeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is VirtualArtNetNode casted)
            {
                // One collapsed flag drives both the detail block and the bindings block, so a
                // collapsed node yields a short object with the summary fields, typeName and
                // protocol.
                bool collapsed = ((IJsonCollapsable)casted).IsCollapsed;
                bool more = !collapsed; bool bindings = !collapsed;
                writer.WriteStartObject();
                writer.WritePropertyName("index");
                writer.WriteValue(casted.DeviceIndex);
                writer.WritePropertyName("connected");
                writer.WriteValue(casted.IsConnected);
                writer.WritePropertyName("short");
                writer.WriteValue(casted.ShortName);
                writer.WritePropertyName("long");
                writer.WriteValue(casted.LongName);
                writer.WritePropertyName("productName");
                writer.WriteValue(casted.OEMProductName);
                writer.WritePropertyName("ipAdd");
                // JsonConvert.SerializeObject uses its own default settings rather than the
                // serializer passed in, and WriteRawValue inserts the indented text unchanged; the
                // same holds for every raw value below.
                writer.WriteRawValue(JsonConvert.SerializeObject(casted.GetAllIPv4Addresses(), Formatting.Indented));
                writer.WritePropertyName("browserSupported");
                writer.WriteValue(casted.StatusCodeStorage.WebBrowserSupported);
                int count = casted.RdmResponderCount;
                // A negative count leaves the key out while zero is still written: -1 gives no
                // responders key, 0 gives responders 0.
                if (count >= 0)
                {
                    writer.WritePropertyName("responders");
                    writer.WriteValue(count);
                }
                // A missing squawk key means the node cannot squawk, not that it is idle.
                if (casted.CanSquawk)
                {
                    writer.WritePropertyName("squawk");
                    writer.WriteValue(casted.StatusCodeStorage.IsSquaking);
                }
                if (more)
                {
                    writer.WritePropertyName("subNetMask");
                    writer.WriteStartArray();
                    // Only the first network stack's mask is written, wrapped in a one-element
                    // array, although ipAdd lists every IPv4 address.
                    writer.WriteValue(casted.NetworkStacks[0].IPv4SubnetMask.ToString());
                    writer.WriteEndArray();
                    writer.WritePropertyName("mac");
                    // MACs are turned into strings first so the array holds their text form.
                    writer.WriteRawValue(JsonConvert.SerializeObject(casted.GetAllMACs().Select(x => x.ToString()).ToArray(), Formatting.Indented));
                    writer.WritePropertyName("report");
                    writer.WriteValue(casted.NodeReport);
                    writer.WritePropertyName("status");
                    writer.WriteRawValue(JsonConvert.SerializeObject(casted.StatusCodeStorage, Formatting.Indented));
                    writer.WritePropertyName("esta");
                    writer.WriteValue(casted.ESTACode);
                    writer.WritePropertyName("oem");
                    writer.WriteValue(casted.OEMCode);
                    writer.WritePropertyName("counters");
                    writer.WriteStartObject();
                    writer.WritePropertyName("rxTotalPackets");
                    writer.WriteValue(casted.RxTotalPackets);
                    writer.WritePropertyName("rxInvalidPackets");
                    writer.WriteValue(casted.RxInvalidPackets);
                    writer.WritePropertyName("txTotalPackets");
                    writer.WriteValue(casted.TxTotalPackets);
                    writer.WritePropertyName("droppedPackets");
                    writer.WriteValue(casted.DroppedPackets);
                    writer.WriteEndObject();
                }
                writer.WritePropertyName("typeName");
                // Uses the runtime type name, so a subclass reports its own name.
                writer.WriteValue(casted.GetType().Name);
                writer.WritePropertyName("protocol");
                writer.WriteValue("Art-Net");
                if (bindings)
                {
                    writer.WritePropertyName("bindings");
                    writer.WriteRawValue(JsonConvert.SerializeObject(casted.AllBindings, Formatting.Indented));
                }
                writer.WriteEndObject();
            }
            else
            {
                Logging.MainApplicationLog.Debug("JSON Converter for Art-Net Nodes illegally used by type " + value.GetType().Name);
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            // Exact type comparison, so a class derived from VirtualArtNetNode is not matched.
            return (objectType == typeof(VirtualArtNetNode));
        }
    }
}
