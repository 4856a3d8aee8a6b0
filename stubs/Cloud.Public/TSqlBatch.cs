// Stand-in for SQL Server (Cloud.Public): what a batch does that a rewrite of its text can't:
// T-SQL variables (DECLARE, SET @a = x, SELECT @a = x ... FROM), the database's routines
// (TSqlRoutines), and DATE columns that keep only the date, as SQL Server's DATE does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Cloud.Public
{
    public partial class DbFactory
    {
        private const RegexOptions Ic = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        private static readonly Regex Declare = new Regex(@"^\s*DECLARE\s+@\w+\s+\w+(?:\s*\([^)]*\))?(?:\s*,\s*@\w+\s+\w+(?:\s*\([^)]*\))?)*", Ic);
        private static readonly Regex Assign = new Regex(@"^\s*(SET|SELECT)\s+@\w+\s*=", Ic);
        private static readonly Regex StatementStart = new Regex(@"\G\s*(?:SET\s+@\w+\s*=|SELECT\s+@\w+\s*=|DECLARE\s+@)", Ic);
        private static readonly Regex FromWord = new Regex(@"\G(?<![\w@])FROM\b", Ic);
        private static readonly Regex DateTable = new Regex(@"\bCREATE\s+(?:TEMP\s+)?TABLE\s+(""[^""]+""|\w+)\s*\(", Ic);

        /// <summary>
        /// Runs the batch's variable statements, and the statements before the last of them, with the
        /// variables' values among the named values; gives the statements after it to run as the command.
        /// </summary>
        private string RunBatch(string sql, DbObject named)
        {
            sql = TSqlRoutines.Inline(sql, a => a.StartsWith("@") ? (named.ContainsKey(a.Substring(1)) ? named[a.Substring(1)] : null) : a.Trim('\''));
            sql = DateColumns(sql);
            if (!Regex.IsMatch(sql, @"\bDECLARE\s+@", Ic)) return sql;
            List<string> statements = Statements(sql);
            int last = statements.FindLastIndex(s => Declare.IsMatch(s) || Assign.IsMatch(s));
            var pending = new StringBuilder();
            for (int i = 0; i <= last; i++)
            {
                string st = statements[i];
                Match d = Declare.Match(st), a = Assign.Match(st);
                if (!d.Success && !a.Success) { pending.Append(st).Append(";\n"); continue; }
                if (pending.Length > 0) { Run(pending.ToString(), named, null); pending.Clear(); }
                if (d.Success)
                    foreach (Match v in Regex.Matches(d.Value, @"@(\w+)")) named[v.Groups[1].Value] = null;
                else Run(SelectOf(st.Substring(a.Groups[1].Index + a.Groups[1].Length)), named, named);
            }
            string rest = string.Join(";\n", statements.GetRange(last + 1, statements.Count - last - 1));
            return rest.Trim().Length == 0 ? "SELECT NULL WHERE 0" : rest;
        }

        /// <summary>The SELECT that gives the values of the assignments "@a = x, @b = y [FROM ...]", each named as its variable.</summary>
        private static string SelectOf(string assignments)
        {
            int end = TSqlRoutines.TopLevel(assignments).Where(i => FromWord.IsMatch(assignments, i)).DefaultIfEmpty(assignments.Length).First();
            return "SELECT " + string.Join(", ", Array.ConvertAll(TSqlRoutines.Args(assignments.Substring(0, end)),
                p => Regex.Replace(p, @"^@(\w+)\s*=\s*(.*)$", "$2 AS \"$1\"", RegexOptions.Singleline))) + " " + assignments.Substring(end);
        }

        /// <summary>Runs SQL with the named values it reads; with into, the last row's values go to those names (no row leaves them).</summary>
        private void Run(string sql, DbObject named, DbObject into)
        {
            using (var cmd = conn.CreateCommand())
            {
                cmd.Transaction = tran;
                cmd.CommandText = sql;
                Bind(cmd, named);
                if (into == null) { cmd.ExecuteNonQuery(); return; }
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        for (int i = 0; i < r.FieldCount; i++) into[r.GetName(i)] = r.IsDBNull(i) ? null : Value(r, i);
            }
        }

        /// <summary>Adds to the command the named values its SQL reads.</summary>
        private static void Bind(SqliteCommand cmd, DbObject named)
        {
            foreach (Match m in Regex.Matches(cmd.CommandText, @"(?<![@\w])@(\w+)"))
            {
                string token = m.Groups[1].Value;
                if (cmd.Parameters.Contains("@" + token) || !named.ContainsKey(token)) continue;
                cmd.Parameters.AddWithValue("@" + token, ToDb(named[token]));
            }
        }

        /// <summary>The statements of a batch: split at the ';' outside parentheses, literals and
        /// CASE/BEGIN ... END, and before a variable statement that starts a line.</summary>
        private static List<string> Statements(string sql)
        {
            var list = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'' || c == '"' || c == '[') { i = sql.IndexOf(c == '[' ? ']' : c, i + 1); if (i < 0) break; }
                else if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (char.IsLetter(c) && (i == 0 || !char.IsLetterOrDigit(sql[i - 1]) && "_@.".IndexOf(sql[i - 1]) < 0))
                {
                    Match w = Regex.Match(sql.Substring(i, Math.Min(6, sql.Length - i)), @"^(?:CASE|BEGIN|END)\b", Ic);
                    if (w.Success) depth += w.Value.Equals("END", StringComparison.OrdinalIgnoreCase) ? -1 : 1;
                }
                else if (depth == 0 && (c == ';' || (c == '\n' && StatementStart.IsMatch(sql, i + 1))))
                {
                    list.Add(sql.Substring(start, i - start));
                    start = i + 1;
                }
            }
            list.Add(sql.Substring(Math.Min(start, sql.Length)));
            list.RemoveAll(s => s.Trim().Length == 0);
            // A DECLARE ends with its list of variables: what follows it on its line is the next statement.
            for (int i = 0; i < list.Count; i++)
            {
                Match d = Declare.Match(list[i]);
                if (d.Success && list[i].Substring(d.Length).Trim().Length > 0)
                {
                    list.Insert(i + 1, list[i].Substring(d.Length));
                    list[i] = d.Value;
                }
            }
            return list;
        }

        /// <summary>After each CREATE TABLE with DATE columns, triggers that keep only the date of what is stored in them.</summary>
        private static string DateColumns(string sql)
        {
            var sb = new StringBuilder();
            int pos = 0;
            foreach (Match m in DateTable.Matches(sql))
            {
                int end = TSqlRoutines.Close(sql, m.Index + m.Length);
                string table = m.Groups[1].Value, name = table.Trim('"');
                sb.Append(sql, pos, end + 1 - pos);
                pos = end + 1;
                foreach (Match c in Regex.Matches(sql.Substring(m.Index, pos - m.Index), @"[(,]\s*(\w+)\s+DATE\b(?!TIME)", Ic))
                {
                    string col = c.Groups[1].Value, set = "UPDATE " + table + " SET " + col + " = date(" + col + ") WHERE rowid = NEW.rowid AND "
                        + col + " IS NOT date(" + col + "); END";
                    sb.Append(";\nCREATE TEMP TRIGGER \"date_" + name + "_" + col + "_i\" AFTER INSERT ON " + table + " BEGIN " + set)
                      .Append(";\nCREATE TEMP TRIGGER \"date_" + name + "_" + col + "_u\" AFTER UPDATE OF " + col + " ON " + table + " BEGIN " + set);
                }
            }
            return sb.Append(sql, pos, sql.Length - pos).ToString();
        }
    }
}
