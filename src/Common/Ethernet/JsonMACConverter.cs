using Newtonsoft.Json;
using System;
using System.Net.NetworkInformation;

namespace QuataNex.Common.Ethernet
{
    /// <summary>
    /// MAC addresses as their hex text.
    /// </summary>
    public class JsonMACConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(PhysicalAddress).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null gives a null address instead of an exception.
            if (reader.TokenType == JsonToken.Null)
                return null;
            // ToString writes bare hex digits, which Parse reads back. Text Parse cannot read
            // makes it throw.
            return PhysicalAddress.Parse((string)reader.Value);
        }
    }
}
