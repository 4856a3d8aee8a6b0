// Stand-in for SQL Server (Cloud.Public): the user-defined table types a table-valued parameter
// names (SqlParameter.TypeName). Such a type is a plain table of that name in db/schema.sql; its
// columns give the temp table that holds the parameter's rows their types, so numbers sent as
// text are numbers again, and decimals keep their fractions (SQLite: REAL) as they do in SQL Server.
using System;
using System.Collections.Generic;

namespace Cloud.Public
{
    public partial class DbFactory
    {
        /// <summary>The column types of the table type (SQLite's names), by column; empty when there is no such table.</summary>
        private Dictionary<string, string> TableTypeColumns(string typeName)
        {
            var types = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (string.IsNullOrEmpty(typeName)) return types;
            using (var cmd = conn.CreateCommand())
            {
                // Straight to SQLite, as FillTable does.
                cmd.Transaction = tran;
                cmd.CommandText = "SELECT name, type FROM pragma_table_info(@t)";
                cmd.Parameters.AddWithValue("@t", typeName.Replace("dbo.", ""));
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        string type = reader.GetString(1).ToUpperInvariant();
                        types[reader.GetString(0)] = type.StartsWith("DECIMAL") || type.StartsWith("NUMERIC") || type.StartsWith("MONEY") ? "REAL"
                            : type.Contains("INT") || type == "BIT" ? "INTEGER" : "TEXT";
                    }
                }
            }
            return types;
        }
    }
}
