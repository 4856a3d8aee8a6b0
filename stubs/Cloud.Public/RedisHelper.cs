// Stand-in for the maker's platform (Cloud.Public): its Redis cache helper, handing on to
// StackExchange.Redis against the Redis server at the setting CALDATIX_REDIS (default localhost:6379).
using System;
using StackExchange.Redis;

namespace Cloud.Public
{
    /// <summary>
    /// The shared cache: text values by key, with an optional lifetime.
    /// </summary>
    public class RedisHelper : IDisposable
    {
        private static readonly Lazy<ConnectionMultiplexer> connection = new Lazy<ConnectionMultiplexer>(
            () => ConnectionMultiplexer.Connect(Environment.GetEnvironmentVariable("CALDATIX_REDIS") ?? "localhost:6379"));

        private IDatabase Db { get { return connection.Value.GetDatabase(); } }

        /// <summary>True when the key holds a value.</summary>
        public bool ExistsKey(string key) { return Db.KeyExists(key); }

        /// <summary>The key's value, or null.</summary>
        public string GetString(string key) { return Db.StringGet(key); }

        /// <summary>Stores the value under the key, for the given seconds (0: with no end).</summary>
        public bool Set(string key, string value, int seconds = 0)
        {
            if (seconds > 0) return Db.StringSet(key, value, TimeSpan.FromSeconds(seconds));
            return Db.StringSet(key, value);
        }

        /// <summary>Stores the value (text as it is, anything else as JSON) under the key, for the given seconds (0: with no end).</summary>
        public bool Set<T>(string key, T value, int seconds = 0)
        {
            object v = value;
            return Set(key, v is string ? (string)v : JsonHelper.ModelToJson(value), seconds);
        }

        /// <summary>The connection is shared by every helper; nothing to close.</summary>
        public void Dispose() { }
    }
}
