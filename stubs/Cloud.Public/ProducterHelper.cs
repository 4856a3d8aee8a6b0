// Stand-in for the maker's platform (Cloud.Public.BusinessLogic.RabbitMQ): the producer side of
// the RabbitMQ broker. No broker here: each message is appended as one JSON line to a file per
// queue, in the folder named by the setting CALDATIX_MQ_DIR (default caldatix-mq under the temp
// folder), where a run can read it back. A line is also a request the host takes as it is, to
// run the message's consumer (business.rabbitMQ.*.tonext.do) with the message's params.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cloud.Public.BusinessLogic.RabbitMQ
{
    /// <summary>
    /// The kinds of message the project queues; a queue is named after its kind.
    /// </summary>
    public enum EnumProducterType
    {
        /// <summary>Retail data to upload to Next.</summary>
        RETAILTONEXT,
        /// <summary>Colours to upload to Next.</summary>
        COLOR,
        /// <summary>Sizes to upload to Next.</summary>
        SIZE,
        /// <summary>Size groups to upload to Next.</summary>
        SIZEGROUP,
        /// <summary>Past retail bills to upload to Next.</summary>
        RETAILHISTORY
    }

    /// <summary>
    /// Sends messages to the broker (stand-in: a folder of queue files).
    /// </summary>
    public static class ProducterHelper
    {
        private static readonly object fileLock = new object();

        /// <summary>The folder holding the queue files (setting CALDATIX_MQ_DIR).</summary>
        private static string QueueFolder
        {
            get
            {
                string set = Environment.GetEnvironmentVariable("CALDATIX_MQ_DIR");
                return string.IsNullOrEmpty(set) ? Path.Combine(Path.GetTempPath(), "caldatix-mq") : set;
            }
        }

        /// <summary>
        /// Queues one message of the type, to the named queue (blank: the type's own queue). The
        /// message carries the type, the sender's user and params, and as items the keyField
        /// value of each row of items; the params also get them as ids, quoted and joined by
        /// commas as the consumers read them.
        /// </summary>
        public static void SendRabbitMQ(CloudParamEntity param, EnumProducterType type, string queue, DbArray items, string keyField)
        {
            var keys = (items ?? new DbArray()).Select(r => r.GetString(keyField)).Where(k => k != "").ToList();
            var values = JObject.FromObject(param.Values ?? new DbObject());
            if (keys.Count > 0) values["ids"] = string.Join(",", keys.Select(k => "'" + k.Replace("'", "''") + "'"));
            var message = new JObject
            {
                ["type"] = type.ToString(),
                ["user"] = JObject.FromObject(param.UserInfo ?? new DbObject()),
                ["menu_id"] = param.MenuId,
                ["params"] = values,
                ["items"] = new JArray(keys),
                ["sent"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
            };
            string file = Path.Combine(QueueFolder, (string.IsNullOrEmpty(queue) ? type.ToString() : queue) + ".jsonl");
            lock (fileLock)
            {
                Directory.CreateDirectory(QueueFolder);
                File.AppendAllText(file, message.ToString(Formatting.None) + "\n");
            }
        }
    }
}
