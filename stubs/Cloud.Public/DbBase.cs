// Stand-in for the maker's platform (Cloud.Public): the database connections. SQL Server can't be
// had here, so each connection runs the project's SQL on SQLite, in the file named by the setting
// CALDATIX_DB (default caldatix.db in the working folder), made from db/schema.sql when new.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Cloud.Public
{
    /// <summary>
    /// A connection to a database, with the query helpers the DA classes call. Every database
    /// (DbBase and the log, report, stock, label and temp ones) is one, so a DA method that takes
    /// a DbFactory takes any of them.
    /// </summary>
    public partial class DbFactory : IDisposable
    {
        private static readonly object schemaLock = new object();
        private readonly SqliteConnection conn;
        private SqliteTransaction tran;
        private readonly List<SqlParameter> keptParameters = new List<SqlParameter>();
        private int tableCount;

        /// <summary>The SQLite file that stands in for the databases (setting CALDATIX_DB).</summary>
        public static string DatabasePath
        {
            get { return Environment.GetEnvironmentVariable("CALDATIX_DB") ?? Path.GetFullPath("caldatix.db"); }
        }

        public DbFactory()
        {
            string path = DatabasePath;
            lock (schemaLock)
            {
                bool isNew = !File.Exists(path);
                conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, DefaultTimeout = 30 }.ToString());
                conn.Open();
                TSqlFunctions.Register(conn);
                if (isNew) RunScript(File.ReadAllText(SchemaPath()));
            }
        }

        private void RunScript(string script)
        {
            using (var t = conn.BeginTransaction())
            using (var cmd = conn.CreateCommand())
            {
                cmd.Transaction = t;
                cmd.CommandText = script;
                cmd.ExecuteNonQuery();
                t.Commit();
            }
        }

        /// <summary>db/schema.sql: the setting CALDATIX_SCHEMA, else found upward from the program.</summary>
        public static string SchemaPath()
        {
            string set = Environment.GetEnvironmentVariable("CALDATIX_SCHEMA");
            if (!string.IsNullOrEmpty(set)) return set;
            foreach (var start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string f = Path.Combine(dir.FullName, "db", "schema.sql");
                    if (File.Exists(f)) return f;
                }
            }
            throw new FileNotFoundException("db/schema.sql not found; set CALDATIX_SCHEMA");
        }

        /// <summary>Starts a transaction that Commit ends; disposing without Commit rolls it back.</summary>
        public void BeginTransaction() { if (tran == null) tran = conn.BeginTransaction(); }

        /// <summary>Commits the transaction BeginTransaction started.</summary>
        public void Commit()
        {
            if (tran == null) return;
            tran.Commit();
            tran.Dispose();
            tran = null;
        }

        /// <summary>Rolls back the transaction BeginTransaction started.</summary>
        public void Rollback()
        {
            if (tran == null) return;
            tran.Rollback();
            tran.Dispose();
            tran = null;
        }

        /// <summary>Keeps a key-list (table-valued) parameter for the statements that follow.</summary>
        public void AddParameterKeyList(string name, DataTable table)
        {
            keptParameters.Add(new SqlParameter(name, SqlDbType.Structured) { Value = table });
        }

        /// <summary>Drops the parameters kept by AddParameterKeyList.</summary>
        public void ClearParameters() { keptParameters.Clear(); }

        /// <summary>Rows of a query.</summary>
        public DbArray Query(string sql, object param = null)
        {
            var list = new DbArray();
            using (var cmd = Command(sql, param))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read()) list.Add(Row(reader));
            }
            return list;
        }

        /// <summary>The first row of a query, or an empty object when there is none.</summary>
        public DbObject QueryItem(string sql, object param = null)
        {
            using (var cmd = Command(sql, param))
            using (var reader = cmd.ExecuteReader())
            {
                return reader.Read() ? Row(reader) : new DbObject();
            }
        }

        /// <summary>The single row of a query, or an empty object.</summary>
        public DbObject Single(string sql, object param = null) { return QueryItem(sql, param); }

        /// <summary>A query's rows as a DataTable.</summary>
        public DataTable QueryTable(string sql, object param = null)
        {
            var table = new DataTable();
            using (var cmd = Command(sql, param))
            using (var reader = cmd.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++) table.Columns.Add(reader.GetName(i), typeof(object));
                while (reader.Read())
                {
                    var r = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++) r[i] = reader.IsDBNull(i) ? DBNull.Value : Value(reader, i);
                    table.Rows.Add(r);
                }
            }
            return table;
        }

        /// <summary>Runs a statement; returns the rows it changed.</summary>
        public int Execute(string sql, object param = null)
        {
            using (var cmd = Command(sql, param)) return cmd.ExecuteNonQuery();
        }

        /// <summary>Runs a statement with SqlParameters, table-valued ones included.</summary>
        public int Execute2(string sql, IEnumerable<SqlParameter> parameters)
        {
            using (var cmd = Command(sql, parameters == null ? null : parameters.ToArray())) return cmd.ExecuteNonQuery();
        }

        /// <summary>True when the query gives a row.</summary>
        public bool ExistsSql(string sql, object param = null)
        {
            using (var cmd = Command(sql, param))
            using (var reader = cmd.ExecuteReader()) return reader.Read();
        }

        /// <summary>Inserts one row: the fields of data become the columns.</summary>
        public int Insert(string table, object data)
        {
            var values = ToValues(data);
            if (values.Count == 0) return 0;
            string sql = string.Format("INSERT INTO {0}({1}) VALUES({2})", table,
                string.Join(",", values.Keys.Select(Quote)), string.Join(",", values.Keys.Select(k => "@" + k)));
            return Execute(sql, values);
        }

        /// <summary>Inserts every row of the array.</summary>
        public int InsertDbArry(string table, DbArray rows)
        {
            int n = 0;
            foreach (var row in rows) n += Insert(table, row);
            return n;
        }

        /// <summary>Updates the rows that match every field of where with the fields of data.</summary>
        public int Update(string table, object data, object where)
        {
            var values = ToValues(data);
            var keys = ToValues(where);
            if (values.Count == 0) return 0;
            var all = new DbObject();
            foreach (var kv in values) all["v_" + kv.Key] = kv.Value;
            foreach (var kv in keys) all["w_" + kv.Key] = kv.Value;
            string sql = string.Format("UPDATE {0} SET {1}{2}", table,
                string.Join(",", values.Keys.Select(k => Quote(k) + "=@v_" + k)), Where(keys.Keys, "w_"));
            return Execute(sql, all);
        }

        /// <summary>Updates the row that matches where, or inserts data and where as a new row.</summary>
        public int UpdateMerge(string table, object data, object where)
        {
            var keys = ToValues(where);
            if (ExistsSql("SELECT 1 FROM " + table + Where(keys.Keys, ""), keys)) return Update(table, data, where);
            var row = ToValues(data);
            foreach (var kv in keys) row[kv.Key] = kv.Value;
            return Insert(table, row);
        }

        /// <summary>Deletes the rows that match every field of where.</summary>
        public int Delete(string table, object where)
        {
            var keys = ToValues(where);
            return Execute("DELETE FROM " + table + Where(keys.Keys, ""), keys);
        }

        /// <summary>One page of pt.Sql ordered by pt.PrimaryKey; fills Data and RecordCount.</summary>
        public DbPageTable PageQuery(DbPageTable pt, object param = null)
        {
            int size = pt.PageSize > 0 ? pt.PageSize : 20;
            int index = pt.PageIndex > 0 ? pt.PageIndex : 1;
            string inner = pt.Sql.TrimEnd().TrimEnd(';');
            pt.RecordCount = QueryItem("SELECT COUNT(*) AS n FROM (" + inner + "\n) pq", param).GetInt32("n");
            string order = string.IsNullOrWhiteSpace(pt.PrimaryKey) ? "" : " ORDER BY " + pt.PrimaryKey;
            pt.Data = Query("SELECT * FROM (" + inner + "\n) pq" + order + " LIMIT " + size + " OFFSET " + ((index - 1) * size), param);
            return pt;
        }

        private static string Quote(string name) { return "\"" + name + "\""; }

        private static string Where(IEnumerable<string> keys, string prefix)
        {
            var parts = keys.Select(k => Quote(k) + "=@" + prefix + k).ToList();
            return parts.Count == 0 ? "" : " WHERE " + string.Join(" AND ", parts);
        }

        /// <summary>The named values of an anonymous object, a DbObject or a dictionary.</summary>
        public static DbObject ToValues(object param)
        {
            var values = new DbObject();
            if (param == null) return values;
            if (param is IDictionary<string, object> dict)
            {
                foreach (var kv in dict) values[kv.Key] = kv.Value;
                return values;
            }
            if (param is Newtonsoft.Json.Linq.JObject jo) return JsonHelper.JsonToDbObject(jo.ToString());
            if (param is object[] several)
            {
                // Several parameter objects: their values together.
                foreach (var one in several) foreach (var kv in ToValues(one)) values[kv.Key] = kv.Value;
                return values;
            }
            foreach (var prop in param.GetType().GetProperties())
            {
                if (prop.GetIndexParameters().Length == 0) values[prop.Name] = prop.GetValue(param);
            }
            return values;
        }

        private ScopedCommand Command(string sql, object param)
        {
            var cmd = conn.CreateCommand();
            cmd.Transaction = tran;
            var given = new List<SqlParameter>(keptParameters);
            var named = new DbObject();
            if (param is IEnumerable<SqlParameter> sps) given.AddRange(sps);
            else foreach (var kv in ToValues(param)) named[kv.Key.TrimStart('@')] = kv.Value;
            foreach (var sp in given)
            {
                string name = sp.ParameterName.TrimStart('@');
                if (sp.SqlDbType == SqlDbType.Structured && sp.Value is DataTable dt)
                {
                    // A table-valued parameter becomes a temp table of its rows, named in its place.
                    string tname = "tvp_" + name + "_" + (++tableCount);
                    FillTable(tname, dt, sp.TypeName);
                    sql = Regex.Replace(sql, "@" + Regex.Escape(name) + @"\b", "\"" + tname + "\"", RegexOptions.IgnoreCase);
                }
                else named[name] = sp.Value;
            }
            string text = TSqlRewriter.Rewrite(sql);
            // SQL Server runs a batch with parameters as its own scope: the #temp tables it
            // makes are dropped when it ends. Only a batch that names a #table can make one.
            var before = (named.Count > 0 || given.Count > 0) && text.Contains("\"#") ? TempTables() : null;
            cmd.CommandText = RunBatch(text, named);
            Bind(cmd, named);
            if (before != null)
            {
                return new ScopedCommand(cmd, () =>
                {
                    foreach (var t in TempTables().Except(before)) Raw("DROP TABLE temp.\"" + t + "\"");
                });
            }
            return new ScopedCommand(cmd, null);
        }

        /// <summary>Runs SQL of the stand-in's own straight on the connection, in its transaction.</summary>
        private void Raw(string sql) { Run(sql, new DbObject(), null); }

        private List<string> TempTables()
        {
            var names = new List<string>();
            using (var c = conn.CreateCommand())
            {
                c.Transaction = tran;
                c.CommandText = "SELECT name FROM temp.sqlite_master WHERE type = 'table'";
                using (var r = c.ExecuteReader()) while (r.Read()) names.Add(r.GetString(0));
            }
            return names;
        }

        private void FillTable(string name, DataTable dt, string typeName)
        {
            var cols = dt.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName)).ToList();
            var types = TableTypeColumns(typeName);
            // Straight to SQLite: through Command the kept key lists would fill themselves again.
            Raw("DROP TABLE IF EXISTS temp.\"" + name + "\"; CREATE TEMP TABLE \"" + name + "\"("
                + string.Join(",", dt.Columns.Count == 0 ? types.Select(t => Quote(t.Key) + " " + t.Value) // an empty table has its type's columns
                    : dt.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName) + (types.ContainsKey(c.ColumnName) ? " " + types[c.ColumnName] : ""))) + ")");
            foreach (DataRow r in dt.Rows)
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.Transaction = tran;
                    cmd.CommandText = "INSERT INTO temp.\"" + name + "\" VALUES(" + string.Join(",", cols.Select((c, i) => "@p" + i)) + ")";
                    for (int i = 0; i < dt.Columns.Count; i++) cmd.Parameters.AddWithValue("@p" + i, ToDb(r[i]));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>A value as SQLite stores it: dates as text, decimals and booleans as numbers.</summary>
        private static object ToDb(object v)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            if (v is DateTime d) return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (v is decimal m) return (double)m;
            if (v is bool b) return b ? 1 : 0;
            if (v is Guid g) return g.ToString();
            if (v is global::System.Enum e) return Convert.ToInt32(e);
            if (v is Newtonsoft.Json.Linq.JValue jv) return ToDb(jv.Value);
            if (v is DbObject || v is DbArray || v is Newtonsoft.Json.Linq.JToken) return JsonHelper.ModelToJson(v);
            return v;
        }

        private static DbObject Row(SqliteDataReader reader)
        {
            var row = new DbObject();
            for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = reader.IsDBNull(i) ? null : Value(reader, i);
            return row;
        }

        private static object Value(SqliteDataReader reader, int i)
        {
            object v = reader.GetValue(i);
            if (v is double dbl) return (decimal)dbl;
            return v;
        }

        public void Dispose()
        {
            Rollback();
            conn.Dispose();
        }
    }

    /// <summary>A command that ends its batch's scope when disposed.</summary>
    internal sealed class ScopedCommand : IDisposable
    {
        private readonly SqliteCommand cmd;
        private readonly Action end;

        public ScopedCommand(SqliteCommand cmd, Action end) { this.cmd = cmd; this.end = end; }

        public SqliteDataReader ExecuteReader() { return cmd.ExecuteReader(); }
        public int ExecuteNonQuery() { return cmd.ExecuteNonQuery(); }

        public void Dispose()
        {
            cmd.Dispose();
            end?.Invoke();
        }
    }

    /// <summary>
    /// The connection to the business database that GetDbBase hands out.
    /// </summary>
    public partial class DbBase : DbFactory { }

    /// <summary>The report database (stand-in: the same SQLite file).</summary>
    public partial class DbReport : DbBase { }

    /// <summary>The stock database (stand-in: the same SQLite file).</summary>
    public partial class DbStock : DbBase { }

    /// <summary>The label database (stand-in: the same SQLite file).</summary>
    public partial class DbLabel : DbBase { }

    /// <summary>The temp database (stand-in: the same SQLite file).</summary>
    public partial class DbTemp : DbBase { }

    /// <summary>
    /// One page of a query: set Sql, PrimaryKey (the ORDER BY), PageIndex and PageSize, then
    /// PageQuery fills Data and RecordCount.
    /// </summary>
    public partial class DbPageTable
    {
        public string Sql { get; set; }
        public string PrimaryKey { get; set; }
        public int PageIndex { get; set; } = 1;
        public int PageSize { get; set; } = 20;
        public int RecordCount { get; set; }
        public DbArray Data { get; set; } = new DbArray();

        /// <summary>The page's rows as JSON.</summary>
        public string ToJson() { return JsonHelper.ModelToJson(Data); }
    }
}

namespace Cloud.Public.Domain
{
    /// <summary>The log database (stand-in: the same SQLite file).</summary>
    public partial class DbLog : DbBase { }
}
