// Stand-in for the maker's platform (Cloud.Public): CloudHelper (names of the business database
// and of work tables), sfDataTableHelper (the key-list table a table-valued @id parameter takes)
// and the string.Formats extension.
using System;
using System.Data;
using System.IO;

namespace Cloud.Public
{
    /// <summary>
    /// Names the platform hands out: the business database and fresh work tables.
    /// </summary>
    public static class CloudHelper
    {
        /// <summary>The business database's name (setting CALDATIX_DB_NAME, else the database file's name).</summary>
        public static string BaseDB_Name
        {
            get { return Environment.GetEnvironmentVariable("CALDATIX_DB_NAME") ?? Path.GetFileNameWithoutExtension(DbBase.DatabasePath); }
        }

        /// <summary>The business database's name.</summary>
        public static string BaseDB() { return BaseDB_Name; }

        /// <summary>
        /// A fresh name for a work table that outlives its batch (other statements and connections
        /// read it; the caller drops it).
        /// </summary>
        public static string TempTable() { return "tmp_" + Guid.NewGuid().ToString("N"); }
    }

    /// <summary>
    /// The key-list table type (one column, value) that a table-valued parameter such as @id takes.
    /// </summary>
    public static class sfDataTableHelper
    {
        /// <summary>An empty key list.</summary>
        public static DataTable CreateTypeKeylistTable()
        {
            var table = new DataTable("type_keylist");
            table.Columns.Add("value", typeof(string));
            return table;
        }

        /// <summary>Adds one key to the list.</summary>
        public static void AddTypeKeylistRow(DataTable table, string value)
        {
            table.Rows.Add(value);
        }
    }

    /// <summary>
    /// string.Formats: string.Format on the text it is called on.
    /// </summary>
    public static class StringFormatExtension
    {
        /// <summary>The text with {0}, {1}, ... replaced by the values.</summary>
        public static string Formats(this string format, params object[] args) { return string.Format(format, args); }
    }
}
