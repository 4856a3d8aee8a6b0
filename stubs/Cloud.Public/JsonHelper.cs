// Stand-in for the maker's platform (Cloud.Public): JSON in and out, on Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cloud.Public
{
    /// <summary>
    /// Turns models, rows and lists into JSON and back.
    /// </summary>
    public static class JsonHelper
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            DateFormatString = "yyyy-MM-dd HH:mm:ss",
            DateParseHandling = DateParseHandling.None, // JSON has no dates: a date stays the text it was sent as
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>A model as JSON.</summary>
        public static string ModelToJson(object model) { return JsonConvert.SerializeObject(model, settings); }

        /// <summary>A model as JSON.</summary>
        public static string ModelToJson<T>(T model) { return JsonConvert.SerializeObject(model, settings); }

        /// <summary>A model as JSON (the platform's faster writer; the same text).</summary>
        public static string ModelTofastJSON(object model) { return ModelToJson(model); }

        /// <summary>A model as JSON.</summary>
        public static string AsJson(object model) { return ModelToJson(model); }

        /// <summary>A model read from JSON.</summary>
        public static T JsonToModel<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }

        /// <summary>A JSON object as a DbObject ("" or null gives an empty one).</summary>
        public static DbObject JsonToDbObject(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return new DbObject();
            var token = Parse(json);
            return token is JObject o ? ToDbObject(o) : new DbObject();
        }

        /// <summary>A JSON array of objects as a DbArray ("" or null gives an empty one).</summary>
        public static DbArray JsonToDbArray(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return new DbArray();
            var token = Parse(json);
            if (token is JObject one) return new DbArray { ToDbObject(one) };
            return new DbArray(token.Children<JObject>().Select(ToDbObject));
        }

        private static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new global::System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JToken.ReadFrom(reader);
        }

        internal static DbObject ToDbObject(JObject o)
        {
            var row = new DbObject();
            foreach (var p in o.Properties()) row[p.Name] = ToValue(p.Value);
            return row;
        }

        internal static object ToValue(JToken t)
        {
            switch (t.Type)
            {
                case JTokenType.Object: return ToDbObject((JObject)t);
                case JTokenType.Array:
                    var arr = (JArray)t;
                    if (arr.All(x => x.Type == JTokenType.Object)) return new DbArray(arr.Cast<JObject>().Select(ToDbObject));
                    return arr.Select(ToValue).ToList();
                case JTokenType.Null:
                case JTokenType.Undefined: return null;
                case JTokenType.Integer: return t.Value<long>();
                case JTokenType.Float: return t.Value<decimal>();
                case JTokenType.Boolean: return t.Value<bool>();
                case JTokenType.Date: return t.Value<DateTime>();
                default: return ((JValue)t).Value?.ToString();
            }
        }
    }
}
