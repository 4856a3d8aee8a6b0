// Stand-in for SQL Server (Cloud.Public): the database's own routines that the project's SQL calls
// and no file holds (procedures, table-valued and scalar functions), each in its plainest working
// form, computing from the tables of db/schema.sql. A table-valued function becomes the SELECT it
// stands for, in its place; a procedure call becomes the statement it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Cloud.Public
{
    /// <summary>The database's routines, put in place of their calls in rewritten SQL.</summary>
    internal static class TSqlRoutines
    {
        private const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;

        /// <summary>Table-valued functions: the SELECT each gives, its arguments as @1, @2.</summary>
        private static readonly Dictionary<string, string> Functions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            // A merchant's account: available (received less paid, less adjustments net of
            // refunds, plus the credit limit), balance (paid less received) and credit limit.
            ["func_get_merchant_account"] = @"SELECT b.id AS merchant_id,
    IFNULL(d.yssums,0)-IFNULL(d.yfsums,0)-(IFNULL(d.tzsums,0)-IFNULL(d.fcsums,0))+IFNULL(b.p_xysums,0) AS ky_sums,
    IFNULL(d.yfsums,0)-IFNULL(d.yssums,0) AS acc_sums,
    b.p_xysums AS xy_sums
FROM b_merchant b LEFT JOIN s_merchant_account d ON b.id = d.merchant_id
WHERE b.id = @1",
            // A style's sizes in use, numbered by the size's show order, then its code.
            ["func_get_style_size_order"] = @"SELECT b.id AS size_id, b.sizeid, b.sizename,
    ROW_NUMBER() OVER (ORDER BY b.showorder, b.sizeid) AS size_order
FROM b_stylesubs c INNER JOIN b_size b ON c.size_id = b.id
WHERE c.style_id = @1 AND c.states = 1",
            // The members of a JSON text: each member's name and its value as text.
            ["fn_parsejsonarray"] = "SELECT key AS NAME, CAST(atom AS TEXT) AS StringValue FROM json_tree(@1) WHERE type NOT IN ('object','array')",
        };

        /// <summary>Procedures: the SQL a call runs, from its arguments (their text, and a reader of their values).</summary>
        private static readonly Dictionary<string, Func<string[], Func<string, object>, string>> Procedures =
            new Dictionary<string, Func<string[], Func<string, object>, string>>(StringComparer.OrdinalIgnoreCase)
        {
            // Page @pageindex (from 1) of @rec_count rows of the table, in the order of the key fields.
            ["proc_query_page_table"] = (a, value) =>
            {
                string table = Convert.ToString(value(a[0]), CultureInfo.InvariantCulture);
                string keys = Convert.ToString(value(a[1]), CultureInfo.InvariantCulture);
                if (!Regex.IsMatch(table ?? "", @"^\w+$") || !Regex.IsMatch(keys ?? "", @"^\s*\w+(?:\s+(?:ASC|DESC))?(?:\s*,\s*\w+(?:\s+(?:ASC|DESC))?)*\s*$", I))
                    throw new ArgumentException("proc_query_page_table: " + table + " (" + keys + ") is not a table and its fields");
                return "SELECT * FROM " + table + " ORDER BY " + keys + " LIMIT " + a[3] + " OFFSET ((" + a[2] + ") - 1) * (" + a[3] + ")";
            },
            // A merchant's balance and available balance.
            ["proc_check_merchant_quota_acc"] = (a, value) => "SELECT * FROM (" + Body("func_get_merchant_account", a) + ")",
            // Clears the database's log: SQLite's is the write-ahead log, emptied into the file.
            ["proc_sys_clear_dblog"] = (a, value) => "PRAGMA wal_checkpoint(TRUNCATE)",
        };

        private static readonly Regex Call = new Regex(@"(?<![\w.])\[?(" + string.Join("|", Functions.Keys) + @")\]?\s*\(", I);
        private static readonly Regex Exec = new Regex(@"(?<=^|;)(\s*)(?:EXEC(?:UTE)?\s+)?\[?(" + string.Join("|", Procedures.Keys) + @")\]?(?![\w(])([^;]*)", I);

        /// <summary>Puts the routines in place of their calls; value reads an argument's value (@name or a literal).</summary>
        public static string Inline(string sql, Func<string, object> value)
        {
            Match m;
            while ((m = Call.Match(sql)).Success)
            {
                int close = Close(sql, m.Index + m.Length);
                string[] args = Args(sql.Substring(m.Index + m.Length, close - m.Index - m.Length));
                sql = sql.Substring(0, m.Index) + "(" + Body(m.Groups[1].Value, args) + ")" + sql.Substring(close + 1);
            }
            return Exec.Replace(sql, x => x.Groups[1].Value + Procedures[x.Groups[2].Value](Args(x.Groups[3].Value), value));
        }

        /// <summary>A table-valued function's SELECT with its arguments in place.</summary>
        private static string Body(string name, string[] args)
        {
            return Regex.Replace(Functions[name], @"@(\d+)", p => "(" + args[int.Parse(p.Groups[1].Value) - 1] + ")");
        }

        /// <summary>
        /// The positions from <paramref name="from"/> on that lie outside literals and outside any
        /// parentheses opened after it, up to and with the ')' that closes the group around it.
        /// </summary>
        internal static IEnumerable<int> TopLevel(string s, int from = 0)
        {
            for (int i = from, depth = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'') { if ((i = s.IndexOf('\'', i + 1)) < 0) yield break; }
                else if (c == '(') depth++;
                else if (c == ')') { if (depth-- == 0) { yield return i; yield break; } }
                else if (depth == 0) yield return i;
            }
        }

        /// <summary>Index of the ')' that closes the group opened just before from.</summary>
        internal static int Close(string s, int from)
        {
            foreach (int i in TopLevel(s, from)) if (s[i] == ')') return i;
            throw new ArgumentException("unclosed '(' in: " + s.Substring(Math.Max(0, from - 40)));
        }

        /// <summary>The arguments of a call (or the items of a list), split at the commas outside parentheses and literals.</summary>
        internal static string[] Args(string text)
        {
            var args = new List<string>();
            int start = 0;
            foreach (int i in TopLevel(text))
                if (text[i] == ',') { args.Add(text.Substring(start, i - start).Trim()); start = i + 1; }
            if (text.Substring(start).Trim().Length > 0) args.Add(text.Substring(start).Trim());
            return args.ToArray();
        }
    }
}
