/*
 * Extension methods for a Newtonsoft JsonWriter that emit a JSON-editor style schema by reflecting
 * over a type's properties. WritePropertiesOfType skips properties whose JsonUIAttribute reports
 * Ignore. It writes other classes as "grid" objects by recursion and classes implementing
 * IEnumerable through CreateArray as "table" arrays; everything else, including numbers and
 * booleans, becomes a "string" field. Titles come from JsonUIAttribute and descriptions from
 * DescriptionAttribute. The writer is forward-only, so every WriteStartObject, including the one
 * inside WritePropertyObject, must be matched by a WriteEndObject in the same method.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace QuataNex.Common.UI
{
    public static class JsonTextWriterExt
    {
        // These are the types we use that do not need to be expanded, and can use a simple to string to display.
        private static List<Type> UseToString = new List<Type>()
        {
            typeof(Ethernet.IPv4Address),
            typeof(System.Net.NetworkInformation.PhysicalAddress),
        };

        /// <summary>
        /// Writes the full value for one collection property: title, description, format "table",
        /// uniqueItems and an "items" object describing the element type.
        /// </summary>
        public static void CreateArray(this JsonWriter writer, PropertyInfo info)
        {
            JsonUIAttribute jsonUIAttribute = info.GetCustomAttribute<JsonUIAttribute>(true);

            writer.WriteStartObject();

            if (jsonUIAttribute!=null)
            {
                writer.WritePropertyName("title", jsonUIAttribute.Title);
            }
            writer.WritePropertyName("type", "object");

            var d = info.GetCustomAttribute<DescriptionAttribute>();
            if (d != null)
            {
                writer.WritePropertyName("description");
                writer.WriteValue(d.Description);
            }
            writer.WritePropertyName("type", "array");
            writer.WritePropertyName("format", "table");
            writer.WritePropertyName("uniqueItems");
            writer.WriteValue(true);

            // Opens "items"; both branches below leave it open, and the two WriteEndObject calls
            // at the end close "items" and then the property object.
            writer.WritePropertyObject("items");

            // Arrays use their element type, generic collections their first type argument,
            // and anything else is shown as strings.
            Type itemType = GetItemType(info.PropertyType);
            // Element classes other than string and the UseToString types get their own
            // properties; all other elements become strings.
            if (itemType.IsClass && (itemType != typeof(string) && !UseToString.Contains(itemType)))
            {
                writer.WritePropertyName("type", "object");
                writer.WritePropertyName("properties");
                writer.WritePropertiesOfType(itemType);
            }
            else
            {
                writer.WritePropertyName("type", "string");
                // For a List<string> property named Tags this writes "items":
                // {"type":"string","properties":{"Tags":{"type":"string"}}}; the next two
                // WriteEndObject calls close the Tags and "properties" objects.
                writer.WritePropertyObject("properties");
                writer.WritePropertyObject(info.Name);
                writer.WritePropertyName("type", "string");
                writer.WriteEndObject();
                writer.WriteEndObject();
            }
            writer.WriteEndObject();

            writer.WriteEndObject();
        }

        private static Type GetItemType(Type type)
        {
            if (type.GetElementType() != null) return type.GetElementType();
            // Arrays give their element type and generic types their first type argument, so a
            // Dictionary<K,V> yields K. A non-generic collection falls back to string.
            return type.IsGenericType ? type.GetGenericArguments()[0] : typeof(string);
        }

        /// <summary>
        /// Throws ArgumentException for value types and string. JsonUIManager relies on this and
        /// turns the exception into an error entry.
        /// </summary>
        public static void WritePropertiesOfType(this JsonWriter writer, Type type)
        {
            if (type.IsClass && type != typeof(string))
            {
                writer.WriteStartObject();

                foreach (var info in type.GetRuntimeProperties())
                {
                    JsonUIAttribute jsonUIAttribute = info.GetCustomAttribute<JsonUIAttribute>(true);
                    if (jsonUIAttribute != null && jsonUIAttribute.Ignore) continue;

                    writer.WritePropertyName(info.Name);

                    if (info.PropertyType.IsClass && (info.PropertyType != typeof(string) && !UseToString.Contains(info.PropertyType)))
                    {
                        // Only direct self-reference or a collection of the same type is caught; a
                        // cycle through another type still recurses until the stack overflows.
                        if (info.PropertyType == type || (info.PropertyType.GetInterface("IEnumerable") != null && GetItemType(info.PropertyType) == type))
                            throw new ArgumentException("Can not process recursive types");
                    
                        // Any class implementing IEnumerable goes to CreateArray.
                        if (info.PropertyType.GetInterface("IEnumerable") != null)
                        {
                            // CreateArray writes the whole value of this property, including its
                            // start and end object.
                            writer.CreateArray(info);
                        }
                        else
                        {
                            writer.WriteStartObject();
                            if (jsonUIAttribute != null)
                            {
                                writer.WritePropertyName("title", jsonUIAttribute.Title);
                            }
                            var d = info.GetCustomAttribute<DescriptionAttribute>();
                            if (d != null)
                            {
                                writer.WritePropertyName("description");
                                writer.WriteValue(d.Description);
                            }

                            writer.WritePropertyName("type", "object");
                            // Nested classes are described with format "grid", and their own
                            // properties are written by recursing on the property type.
                            writer.WritePropertyName("format", "grid");
                            writer.WritePropertyName("properties");
                            writer.WritePropertiesOfType(info.PropertyType);
                            writer.WriteEndObject();
                        }
                    }
                    else
                    {
                        // Leaf case: strings, value types and the UseToString types are all
                        // written as "type":"string", with an optional title and description.
                        writer.WriteStartObject();

                        if (jsonUIAttribute != null)
                        {
                            writer.WritePropertyName("title", jsonUIAttribute.Title);
                        }
                        writer.WritePropertyName("type", "string");
                        var d = info.GetCustomAttribute<DescriptionAttribute>();
                        if (d != null)
                        {
                            writer.WritePropertyName("description", d.Description);
                        }
                        writer.WriteEndObject();
                    }

                }

                writer.WriteEndObject();
            }
            else
            {
                throw new ArgumentException("Can not process type of " + type.Name);
            }
        }

        public static bool IsString(this PropertyInfo info)
        {
            return info.PropertyType == typeof(string);

        }

        /// <summary>
        /// Same class test as the walker above, but without the UseToString exclusions.
        /// </summary>
        public static bool IsClass(this PropertyInfo info)
        {
            return info.PropertyType.IsClass && info.PropertyType != typeof(string);
        }

        /// <summary>
        /// Writes a name and a string value as one pair.
        /// </summary>
        public static void WritePropertyName(this JsonWriter writer, string name, string value)
        {
            writer.WritePropertyName(name);
            writer.WriteValue(value);
        }

        /// <summary>
        /// Leaves the new object open; the caller must close it with WriteEndObject.
        /// </summary>
        public static void WritePropertyObject(this JsonWriter writer, string name)
        {
            writer.WritePropertyName(name);
            writer.WriteStartObject();
        }
    }
}
