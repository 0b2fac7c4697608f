// Stand-in for Full Inspector's FullInspector.JsonNetSerializer: hands on to Newtonsoft.Json (see DESIGN.md).
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace FullInspector
{
    public class JsonNetSerializer : BaseSerializer
    {
        static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings { ContractResolver = new Resolver() };

        public override string Serialize(Type storageType, object value)
        {
            return JsonConvert.SerializeObject(value, storageType, s_settings);
        }

        public override object Deserialize(Type storageType, string content)
        {
            return JsonConvert.DeserializeObject(content, storageType, s_settings);
        }

        // Objects that a constructor made are filled in place (keeping its event wiring), but collections are
        // replaced rather than appended to; classes without a parameterless constructor are created blank
        // and filled through their members.
        class Resolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                }
                return contract;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (property.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    property.ObjectCreationHandling = ObjectCreationHandling.Replace;
                }
                return property;
            }
        }
    }
}
