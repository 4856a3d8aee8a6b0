// Stand-in for the V+ and Next web services' side of a post (used by stubs/VSetSDK and
// stubs/F100NextSDK): checks a posted data text the way the service would before taking it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace StubServices
{
    /// <summary>
    /// The checks a service makes on a post: a usable address, and data that parses as the
    /// entities the method takes, each with its [Required] members filled.
    /// </summary>
    internal static class ServiceCheck
    {
        private static readonly JsonSerializerSettings strict = new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Error
        };

        /// <summary>"" when the address is an absolute http(s) URL, else the reason.</summary>
        public static string Url(string url)
        {
            Uri uri;
            if (string.IsNullOrWhiteSpace(url)) return "接口地址为空";
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                return "接口地址无效:" + url;
            return "";
        }

        /// <summary>"" when data holds a list (or, when list is false, one) of T, all complete; else the reason.</summary>
        public static string Data<T>(string data, bool list)
        {
            if (string.IsNullOrWhiteSpace(data)) return "data不能为空";
            List<T> items;
            try
            {
                items = list ? JsonConvert.DeserializeObject<List<T>>(data, strict) : new List<T> { JsonConvert.DeserializeObject<T>(data, strict) };
            }
            catch (JsonException e)
            {
                return "data格式错误:" + e.Message;
            }
            if (items == null || items.Count == 0) return "data中没有记录";
            for (int i = 0; i < items.Count; i++)
            {
                string missing = Missing(items[i]);
                if (missing != "") return string.Format("第{0}条记录{1}不能为空", i + 1, missing);
            }
            return "";
        }

        /// <summary>The first [Required] member left blank (nested lists included), or "".</summary>
        private static string Missing(object item)
        {
            if (item == null) return "data";
            foreach (var prop in item.GetType().GetProperties())
            {
                object v = prop.GetValue(item);
                if (prop.GetCustomAttribute<RequiredAttribute>() != null)
                {
                    if (v == null || (v is string s && string.IsNullOrWhiteSpace(s))) return prop.Name;
                    if (v is ICollection c && c.Count == 0) return prop.Name;
                }
                if (v is IEnumerable seq && !(v is string))
                {
                    foreach (var sub in seq)
                    {
                        string m = Missing(sub);
                        if (m != "") return prop.Name + "." + m;
                    }
                }
            }
            return "";
        }

        /// <summary>What the client would post: the method's address and the data.</summary>
        public static string PostValues(string url, string method, string data)
        {
            return JsonConvert.SerializeObject(new { url = (url ?? "").TrimEnd('/') + "/" + method, data = data });
        }
    }
}
