using Newtonsoft.Json;
using System;
using System.Net;

namespace QuataNex.Common.Ethernet
{
    /// <summary>
    /// IP addresses as their dotted text.
    /// </summary>
    public class JsonIPConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IPAddress).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes the usual text form, which IPAddress.Parse accepts when reading.
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            // Parse throws on text that is not an IP address, and a token that is not a string
            // fails the cast.
            IPAddress address = IPAddress.Parse((string)reader.Value);
            // Rewraps the parsed address so a property declared as the subclass receives that type
            // and not a plain IPAddress.
            if (objectType == typeof(IPv4Address))
                return new IPv4Address(address);
            if (objectType == typeof(IPv6Address))
                return new IPv6Address(address);
            return address;
        }
    }
}
