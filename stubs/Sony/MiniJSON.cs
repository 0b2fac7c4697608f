// Stand-in for the publisher layer's Sony.MiniJSON: objects decode to Hashtable, arrays to ArrayList,
// numbers to double (null when the text is not JSON); built on Newtonsoft.Json.
using System;
using System.Collections;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Sony
{
    /// <summary>
    /// jsonEncode turns Hashtables and other dictionaries into objects with ToString keys, lists
    /// into arrays, and whole doubles below 1e15 into integers, so 3.0 is written as 3.
    /// </summary>
    public static class MiniJSON
    {
        public static object jsonDecode(string json)
        {
            try
            {
                // Without DateParseHandling.None, Newtonsoft would turn ISO-date strings into
                // DateTime.
                JsonTextReader reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
                return FromToken(JToken.ReadFrom(reader));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string jsonEncode(object value)
        {
            return ToToken(value).ToString(Formatting.None);
        }

        private static object FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    Hashtable table = new Hashtable();
                    foreach (JProperty p in ((JObject)token).Properties()) table[p.Name] = FromToken(p.Value);
                    return table;
                case JTokenType.Array:
                    ArrayList list = new ArrayList();
                    foreach (JToken item in token) list.Add(FromToken(item));
                    return list;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return token.Value<double>();
                default:
                    return ((JValue)token).Value;
            }
        }

        private static JToken ToToken(object value)
        {
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null)
            {
                JObject obj = new JObject();
                foreach (DictionaryEntry entry in dictionary) obj[entry.Key.ToString()] = ToToken(entry.Value);
                return obj;
            }
            if (value is IList)
            {
                JArray array = new JArray();
                foreach (object item in (IList)value) array.Add(ToToken(item));
                return array;
            }
            if (value is double && (double)value == Math.Floor((double)value) && Math.Abs((double)value) < 1e15)
            {
                return new JValue((long)(double)value);
            }
            return value == null ? JValue.CreateNull() : JToken.FromObject(value);
        }
    }
}
