  /*
   * Writes an RptDevice as a flat JSON object for the UI, choosing which properties to include
   * from the device's collapsed state. Identity, connection and address fields are always written.
   * A device that is not collapsed also gets broker, responder and counter details, and the
   * endpoint table follows that same condition. Nested objects are serialized on their own with
   * JsonConvert and spliced in as raw JSON. ReadJson returns null, and CanConvert claims only the
   * exact RptDevice type.
   */
  using Newtonsoft.Json;
using QuataNex.Common.Protocols.E133.RPT;
using QuataNex.Common.UI;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.Protocols.E133;
using QuataNex.RdmEmulator;
using QuataNex.RdmEmulator.StorageTypes;
using System;
using System.Linq;

namespace QuataNex.LPE.Core.Protocols.E133
{
    public class JsonRDMNetDeviceConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is RptDevice device)
            {
                // Without a default responder nothing is written for the value at all, not even an
                // empty object. Later steps depend on it, including the DeviceInfoStore lookup and
                // the "duid" and "defaultResponder" properties.
                if (device.DefaultResponder == null)
                {
                    // This is an incomplete device. There isn't anything we can do with it.
                    return;
                }

                // This is null when the device does not implement IVirtualNetworkDevice, and then
                // the subnet mask and MAC properties below are left out.
                var vnd = value as IVirtualNetworkDevice;

                // The cast throws InvalidCastException if the device does not implement
                // IJsonCollapsable. Both flags below are the negation of this one, so the expanded
                // block and the endpoint table always appear or disappear together.
                bool isDeviceCollapsed = (device as IJsonCollapsable).IsCollapsed;
                bool isDeviceExpended = !isDeviceCollapsed;
                bool isDeviceUltraCollapsed = !isDeviceCollapsed;

                writer.WriteStartObject();

                writer.WritePropertyName("index");
                writer.WriteValue(device.DeviceIndex);

                writer.WritePropertyName("connected");
                writer.WriteValue(device.IsConnected);

                writer.WritePropertyName("connectedToBroker");
                writer.WriteValue(device.IsConnectedToBroker);

                writer.WritePropertyName("short");
                writer.WriteValue(device.DeviceLabel);

                // "short" and "long" both carry the same device label.
                writer.WritePropertyName("long");
                writer.WriteValue(device.DeviceLabel);

                writer.WritePropertyName("productName");
                writer.WriteValue(device.ProcessName);


                writer.WritePropertyName("ipAdd");
                // The addresses are serialized separately rather than through the serializer
                // passed in, so its settings and converters do not apply. The indented text is
                // inserted verbatim as the property value.
                writer.WriteRawValue(JsonConvert.SerializeObject(device.GetAllIPv4Addresses(), Formatting.Indented));

                writer.WritePropertyName("browserSupported");
                writer.WriteValue(true);

                // The cast throws if the default responder is not an IEmulatedSubDevice. A null
                // store is handled below, where "squawk" falls back to false.
                DeviceInfoStore dis = ((IEmulatedSubDevice)device.DefaultResponder).GetShardData<DeviceInfoStore>();

                writer.WritePropertyName("squawk");
                writer.WriteValue(dis?.IsIdentifying.Get() ?? false);

                int respCount = device.RdmResponderCount;
                // A negative count leaves the "responders" property out entirely, while zero is
                // still written.
                if (respCount >= 0)
                {
                    writer.WritePropertyName("responders");
                    writer.WriteValue(respCount);
                }

                if (isDeviceExpended)
                {
                    // Only write values for the Expanded and Default view
                    writer.WritePropertyName("cid");
                    writer.WriteValue(device.Cid);

                    writer.WritePropertyName("brokerStatus");
                    writer.WriteValue(device.GetBrokerStatus());

                    writer.WritePropertyName("duid");
                    writer.WriteValue(device.DefaultResponder.Uid.ToString());

                    writer.WritePropertyName("scope");
                    writer.WriteValue(device.Scope);

                    if (vnd != null)
                    {
                        writer.WritePropertyName("subNetMask");
                        writer.WriteStartArray();
                        // Only the first network stack's mask is reported, wrapped in a
                        // one-element array; this indexing throws if the device has no stacks.
                        writer.WriteValue(vnd.NetworkStacks[0].IPv4SubnetMask.ToString());
                        writer.WriteEndArray();

                        writer.WritePropertyName("mac");
                        writer.WriteRawValue(JsonConvert.SerializeObject(device.GetAllMACs().Select(x => x.ToString()).ToArray(), Formatting.Indented));                        
                    }

                    // The "report", "status", "esta" and "oem" properties are fixed strings and
                    // are not read from the device.
                    writer.WritePropertyName("report");
                    writer.WriteValue("All Good!");

                    writer.WritePropertyName("status");
                    writer.WriteValue("");
                    
                    writer.WritePropertyName("esta");
                    writer.WriteValue("");                   

                    writer.WritePropertyName("oem");
                    writer.WriteValue("");

                    writer.WritePropertyName("defaultResponder");
                    // The responder and its counters are serialized with default settings, so the
                    // converter attributes on those types decide their shape.
                    writer.WriteRawValue(JsonConvert.SerializeObject(device.DefaultResponder));

                    writer.WritePropertyName("defaultResponderCounters");
                    writer.WriteRawValue(JsonConvert.SerializeObject(device.DefaultResponder.Counters));

                    writer.WritePropertyName("llrpResponder");
                    writer.WriteRawValue(JsonConvert.SerializeObject(device.LlrpTarget.Responder));

                    writer.WritePropertyName("llrpResponderCounters");
                    writer.WriteRawValue(JsonConvert.SerializeObject(device.LlrpTarget.Responder.Counters));

                    // This is written as an empty object; the per-responder counters appear in the
                    // properties above.
                    writer.WritePropertyName("counters");
                    writer.WriteStartObject();
                    writer.WriteEndObject();
                }

                writer.WritePropertyName("typeName");
                // This is the runtime type name, so a subclass reports its own name.
                writer.WriteValue(device.GetType().Name);


                writer.WritePropertyName("protocol");
                writer.WriteValue("RDMNet");

                if (isDeviceUltraCollapsed)
                {
                    // Write the table endpoint callouts.
                    writer.WritePropertyName("endPoints");
                    // The endpoint collection is written indented and inserted raw, the same way
                    // as the address list.
                    writer.WriteRawValue(JsonConvert.SerializeObject(device.Endpoints, Formatting.Indented));
                }

                writer.WriteEndObject();
            }
            else
            {
                // Any value that is not an RptDevice only produces a debug log entry and no JSON
                // output.
                Logging.MainApplicationLog.Debug($"JSON Converter for RPT Devices illegally used by type {value.GetType().Name}");
                return;
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            // This is an exact type match, so subclasses of RptDevice are not picked up by this
            // converter.
            return objectType == typeof(RptDevice);
        }
    }
}
