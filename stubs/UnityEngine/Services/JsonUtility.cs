// Stand-in for UnityEngine.JsonUtility (engine JSON serializer), handing on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Reads JSON with the engine's rules: only fields (public, or non-public with [SerializeField]),
    /// base classes included; nested classes and structs only when [Serializable]; arrays and List&lt;T&gt;;
    /// no properties, no dictionaries, no engine objects. Fields missing from the JSON keep their
    /// initial values.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static T FromJson<T>(string json)
        {
            try
            {
                // Newtonsoft reads any T here, including a bare array or primitive, which Unity's
                // JsonUtility does not support as the top-level type.
                return JsonConvert.DeserializeObject<T>(json, Settings);
            }
            catch (JsonException exception)
            {
                throw new ArgumentException("JSON parse error: " + exception.Message, exception);
            }
        }

        private class FieldsResolver : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var properties = new List<JsonProperty>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        bool marked = field.IsPublic || field.IsDefined(typeof(SerializeField), true);
                        if (!marked || field.IsNotSerialized || field.IsInitOnly || !Storable(field.FieldType, true))
                        {
                            continue;
                        }
                        JsonProperty property = CreateProperty(field, memberSerialization);
                        property.PropertyName = field.Name;
                        property.Readable = true;
                        property.Writable = true;
                        property.Ignored = false;
                        properties.Add(property);
                    }
                }
                return properties;
            }

            private static bool Storable(Type type, bool allowCollection)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                {
                    return true;
                }
                if (allowCollection && type.IsArray && type.GetArrayRank() == 1)
                {
                    return Storable(type.GetElementType(), false);
                }
                if (allowCollection && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                {
                    return Storable(type.GetGenericArguments()[0], false);
                }
                if (typeof(Object).IsAssignableFrom(type) || type.IsArray || type.IsAbstract || type.IsInterface
                    || (type.Namespace ?? "").StartsWith("System"))
                {
                    return false;
                }
                return type.IsDefined(typeof(SerializableAttribute), false) || (type.IsValueType && type.Namespace == "UnityEngine");
            }
        }
    }
}
