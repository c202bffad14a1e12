// Stand-in for the communications fabric protocol types (Keysight.CommunicationsFabric.Protocol):
// ArgMap/ArgList, the name/value maps and lists that carry settings and state, and their JSON
// form (encoded and decoded by Newtonsoft.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Keysight.CommunicationsFabric.Protocol
{
    public class ArgList : List<object>
    {
    }

    public class ArgMap : Dictionary<string, object>
    {
        public new object this[string key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set
            {
                base[key] = value;
            }
        }

        public string GetString(string key, string defaultValue = null)
        {
            object value = this[key];
            return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public bool GetBool(string key, bool defaultValue = false)
        {
            object value = this[key];
            return value == null ? defaultValue : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            object value = this[key];
            return value == null ? defaultValue : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public long GetLong(string key, long defaultValue = 0)
        {
            object value = this[key];
            return value == null ? defaultValue : Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }

        public double GetFloat64(string key, double defaultValue = 0)
        {
            object value = this[key];
            return value == null ? defaultValue : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }

    public static class Json
    {
        public static string Encode(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static object DecodeToMap(string json)
        {
            return ToArg(JToken.Parse(json));
        }

        private static object ToArg(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    ArgMap map = new ArgMap();
                    foreach (JProperty property in ((JObject)token).Properties())
                    {
                        map[property.Name] = ToArg(property.Value);
                    }
                    return map;
                case JTokenType.Array:
                    ArgList list = new ArgList();
                    foreach (JToken item in (JArray)token)
                    {
                        list.Add(ToArg(item));
                    }
                    return list;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
