/*
 * Builds and caches a JSON-editor schema string for each type. GetJsonSchema checks the cache and
 * on a miss calls AddType, which builds the text with BuildJsonUISchema, logs it and stores it.
 * BuildJsonUISchema writes a root object titled with the type name, a "required" list taken from
 * RequiredAttribute properties, and the "properties" section produced by WritePropertiesOfType.
 * IsJsonUIMethod is a separate reflection helper for members.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Reflection;
using System.Text;

namespace QuataNex.Common.UI
{
    public static class JsonUIExtension
    {
        /// <summary>
        /// The result depends only on whether value is a MethodInfo.
        /// </summary>
        public static bool IsJsonUIMethod(this MemberInfo value)
        {
            JsonUIAttribute att = (JsonUIAttribute)value.GetType().GetRuntimeField(value.ToString())?.GetCustomAttribute(typeof(JsonUIAttribute));
            if (value is MethodInfo) return true;
            return false;
        }
    }
    public static class JsonUIManager
    {
        private static Dictionary<Type, string> JsonUITypes = new Dictionary<Type, string>();

        private static void AddType(Type type)
        {
            if (JsonUITypes.ContainsKey(type)) return;
            JsonUITypes.Add(type, String.Empty);
            string text;

            try
            {
                text = BuildJsonUISchema(type);
            }
            catch (Exception ex)
            {
                // A failed build is stored as an {"Error": message} object and is returned from
                // the cache on every later call for that type; the build is not retried.
                text = "{\"Error\":\"" + ex.Message + "\"}";
            }

            // Logged once per type, when its schema is first built.
            Logging.MainApplicationLog.Debug("*** " + type.Name + Environment.NewLine + (text ?? ""));

            JsonUITypes[type] = text;

        }

         
        /// <summary>
        /// Required names are gathered first because the writer is forward-only and "required" is
        /// written before "properties".
        /// </summary>
        private static string BuildJsonUISchema(Type type)
        {
            var requiredProperties = new List<string>();

            foreach (var item in type.GetRuntimeProperties())
            {
                JsonUIAttribute jsonUIAttribute = item.GetCustomAttribute<JsonUIAttribute>(true);
                // Ignored properties are left out of "required", just as WritePropertiesOfType
                // leaves them out of "properties".
                if (jsonUIAttribute != null && jsonUIAttribute.Ignore) continue;

                var requiredAttribute = item.GetCustomAttribute<RequiredAttribute>();
                if (requiredAttribute != null)
                {
                    requiredProperties.Add(item.Name);
                }
             }

            StringWriter sw = new StringWriter(new StringBuilder());

            using (JsonWriter writer = new JsonTextWriter(sw))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartObject();
                writer.WritePropertyName("title", type.Name);
                writer.WritePropertyName("type", "object");

                if (requiredProperties.Count > 0)
                {
                    writer.WritePropertyName("required");
                    writer.WriteStartArray();
                    foreach (var prop in requiredProperties)
                    {
                        writer.WriteValue(prop);
                    }
                    writer.WriteEndArray();
                }
                writer.WritePropertyName("properties");
                writer.WritePropertiesOfType(type);
                writer.WriteEndObject();
            }

            return sw.ToString();
        }

        public static string GetJsonSchema(object  obj)
        { 
            // Uses the runtime type, so an instance of a derived class gets that class's schema.
            return GetJsonSchema(obj.GetType());
        }

        public static string GetJsonSchema(Type type)
        {
            if (!JsonUITypes.ContainsKey(type))
            {
                AddType(type);
            }
            return JsonUITypes[type];
        }



    }
}
