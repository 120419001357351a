  /*
   * Writes a network device as a small JSON object holding its index, connection state, first MAC
   * and IPv4 addresses. When the device is not collapsed, the first stack's subnet mask and the
   * full MAC list are added. ReadJson returns null. CanConvert offers the converter only for
   * VirtualArtNetBinding, but WriteJson accepts any IVirtualNetworkDevice.
   */
  using Newtonsoft.Json;
using QuataNex.Common.UI;
using QuataNex.LPE.Core;
using QuataNex.LPE.Core.Protocols.ArtNet;
using System;
using System.Linq;
using System.Net.NetworkInformation;

namespace QuataNex.LPE.Json
{
    /// <summary>
    /// Converts a generic ArtNet Node object to JSON
    /// </summary>
    public class JsonNodeConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value is IVirtualNetworkDevice node)
            {
                // The cast throws InvalidCastException if the node does not implement
                // IJsonCollapsable.
                bool isExpanded = !((IJsonCollapsable)node).IsCollapsed;

                writer.WriteStartObject();

                writer.WritePropertyName("index");
                writer.WriteValue(node.DeviceIndex);

                writer.WritePropertyName("connected");
                writer.WriteValue(node.IsConnected);

                writer.WritePropertyName("long");
                // "long" holds the MAC of the first network stack rather than a label; this throws
                // if the node has no stacks.
                writer.WriteValue(node.NetworkStacks[0].MAC.ToString());

                writer.WritePropertyName("ipAdd");
                writer.WriteRawValue(JsonConvert.SerializeObject(node.GetAllIPv4Addresses(), Formatting.Indented));

                if (isExpanded)
                {
                    writer.WritePropertyName("subNetMask");
                    writer.WriteStartArray();
                    writer.WriteValue(node.NetworkStacks[0].IPv4SubnetMask.ToString());
                    writer.WriteEndArray();                    

                    writer.WritePropertyName("mac");
                    // Each MAC is turned into its string form before the array is serialized and
                    // inserted raw.
                    writer.WriteRawValue(JsonConvert.SerializeObject(node.GetAllMACs().Select(x => x.ToString()).ToArray(), Formatting.Indented));
                }

                writer.WritePropertyName("typeName");
                writer.WriteValue(node.GetType().Name);

                writer.WritePropertyName("protocol");
                // The protocol is always reported as "TCP", whatever the node type.
                writer.WriteValue("TCP");

                writer.WriteEndObject();
            }
            else
            {
                // Other types only produce a debug log entry, and nothing is written for them.
                Logging.MainApplicationLog.Debug($"JSON Converter for Generic Nodes illegally used by type {value.GetType().Name}");
            }
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return null;
        }

        public override bool CanConvert(Type objectType)
        {
            // This is an exact type match, so neither subclasses nor other IVirtualNetworkDevice
            // types are selected.
            return objectType == typeof(VirtualArtNetBinding);
        }
    }
}
