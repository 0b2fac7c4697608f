// Stand-in for Unity's UnityEngine.JsonUtility: Unity's rules (public and [SerializeField] fields only) on Newtonsoft.Json (headless engine, see DESIGN.md).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private class UnityFields : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var fields = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && !IsEngineObject(t); t = t.BaseType)
                {
                    // Field types Unity's serializer skips, such as dictionaries, are still
                    // written and read here by Newtonsoft.Json.
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly));
                }
                return fields;
            }

            private static bool IsEngineObject(Type t)
            {
                return typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                if (typeof(Object).IsAssignableFrom(property.PropertyType))
                {
                    property.Converter = new ObjectReference();
                }
                return property;
            }
        }

        // A reference to an engine object is written as Unity writes it and left as it is when read.
        private class ObjectReference : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                // Always 0 in this stub; Unity writes the referenced object's own instance ID.
                writer.WriteValue(0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return existingValue;
            }
        }

        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, s_settings);
        }

        /// <summary>
        /// Any axis name, even one never set up, gives 0 here; Unity throws for an axis missing
        /// from the Input Manager.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, s_settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
        }
    }
}
