// Stand-in for SQL Server (Cloud.Public): brings common T-SQL within SQLite's reach before a statement runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace Cloud.Public
{
    /// <summary>Rewrites T-SQL into SQLite SQL. Comments are dropped and string literals set aside first, so no
    /// rewrite reaches inside a literal; what the rewrite does not know is passed on for SQLite to judge.</summary>
    internal static class TSqlRewriter
    {
        private const char Open = '\uE000', Close = '\uE001';
        private const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        private const string Name = @"""[^""]+""|\[[^\]]+\]|\w+(?:\.\w+)?";
        private const string Operand = @"\s*[\w.@""\[\]]+\s*";
        private static readonly Regex CastStart = new Regex(@"\b(CONVERT|CAST)\s*\(", I);
        private static readonly Regex Top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP(?:\s*\(\s*([^()]+?)\s*\)|\s+(\d+|@\w+))(?!\s+PERCENT)", I);
        private static readonly Regex Comma = new Regex(","), As = new Regex(@"\bAS\b", I), Into = new Regex(@"\bINTO\b", I);
        private static readonly Regex ChainPlus = new Regex(@"\+(?!=)(?=" + Operand + @"\|\|)|(?<=\|\|" + Operand + @")\+(?!=)");
        private static readonly Regex StuffXml = new Regex(@"\bSTUFF\s*\(\s*\(\s*SELECT\s+(" + Open + @"\d+" + Close + @")\s*\|\|\s*(.+?)\s+FROM\b(.+?)\bFOR\s+XML\s+PATH\s*\(\s*" + Open + @"\d+" + Close + @"\s*\)\s*\)\s*,\s*1\s*,\s*\d+\s*,\s*" + Open + @"\d+" + Close + @"\s*\)", I | RegexOptions.Singleline);
        private static readonly Regex PlusAt = new Regex(@"\G\s*\+(?!=)");
        private static readonly Regex NextStatement = new Regex(@"(?<!(?:\b(?:THEN|ELSE|BEGIN|AND|OR|NOT|AS|UNION|ALL|EXCEPT|INTERSECT)|[;,(])\s*)\n(?=[ \t]*(?:UPDATE|DELETE|INSERT|MERGE|DROP|CREATE|TRUNCATE|DECLARE|IF|SELECT)\b)", I);

        /// <summary>Rewrites one batch of T-SQL into SQLite SQL.</summary>
        public static string Rewrite(string sql)
        {
            if (string.IsNullOrWhiteSpace(sql)) return sql;
            var lits = new List<string>();
            string s = Mask(sql, lits);
            // T-SQL needs no ';' between statements: a line that starts a new one ends the last (not a WITH's own, nor an INSERT's SELECT).
            List<int> ends = TopLevel(s, NextStatement);
            for (int i = ends.Count - 1, from; i >= 0; i--)
                if (!Regex.IsMatch(s.Substring(from = Math.Max(s.LastIndexOf(';', ends[i]) + 1, i > 0 ? ends[i - 1] : 0), ends[i] - from), @"^\s*(?:WITH\b|INSERT\s+(?:INTO\s+)?[^\s(]+\s*(?:\([^()]*\))?\s*$)", I)) s = s.Insert(ends[i], ";");
            s = Regex.Replace(s, @"\s*\bWITH\s*\(\s*NOLOCK\s*\)|\s*\(\s*NOLOCK\s*\)|\bSET\s+NOCOUNT\s+(?:ON|OFF)\b\s*;?", " ", I);
            s = Regex.Replace(s, @"\[dbo\]\.|\bdbo\.", "", I);
            s = Regex.Replace(s, @"\bTRUNCATE\s+TABLE\b", "DELETE FROM", I);
            s = Regex.Replace(s, @"\bISNULL\s*\(", "IFNULL(", I);
            // IF OBJECT_ID('t') <> 0 (or IS NOT NULL) DROP TABLE t: drop the table when it is there.
            s = Regex.Replace(s, @"\bIF\s+OBJECT_ID\s*\(\s*" + Open + @"\d+" + Close + @"\s*\)\s*(?:<>\s*0|IS\s+NOT\s+NULL)\s*DROP\s+TABLE\s+([#\w.]+)\s*;?", "DROP TABLE IF EXISTS $1;", I);
            s = Regex.Replace(s, @"(?<![\w""#\[])(##?[A-Za-z_]\w*)", "\"$1\"");
            // A ##global table outlives its connection (other calls read it): only #local ones are TEMP.
            s = Regex.Replace(s, @"\bCREATE\s+TABLE\s+(?=""#(?!#))", "CREATE TEMP TABLE ", I);
            // DELETE a FROM t a, s b WHERE c deletes the rows of t that some row of s b matches.
            s = Regex.Replace(s, @"\bDELETE\s+(\w+)\s+FROM\s+(" + Name + @")\s+(?:AS\s+)?\1\s*,([^;]*?)\bWHERE\b([^;]*?)(?=;|$)",
                "DELETE FROM $2 AS $1 WHERE EXISTS (SELECT 1 FROM $3 WHERE $4)", I);
            // A line that begins DELETE FROM begins a statement: T-SQL needs no ';' before it, SQLite does.
            s = Regex.Replace(s, @"([^;\s(])(\s*\n\s*)(?=DELETE\s+FROM\b)", "$1;$2", I);
            s = Regex.Replace(s, @"\bDELETE\s+(\w+)\s+FROM\s+(" + Name + @")\s+(?:AS\s+)?\1(?=\s+WHERE\b|\s*;|\s*$)", "DELETE FROM $2 AS $1", I);
            s = Regex.Replace(s, @"\bDELETE\s+(?!FROM\b)(" + Name + @")(?=\s+WHERE\b|\s*;|\s*$)", "DELETE FROM $1", I);
            // The date part of DATEDIFF/DATEPART/DATEADD is a bare word in T-SQL: pass it as text.
            s = Regex.Replace(s, @"\b(DATEDIFF|DATEPART|DATEADD)\s*\(\s*([A-Za-z]+)\s*,",
                m => m.Groups[1].Value + "(" + Lit(lits, "'" + m.Groups[2].Value.ToLowerInvariant() + "'") + ",", I);
            // GETDATE() - n counts days in T-SQL; SQLite would subtract from the text.
            s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)\s*([-+])\s*(\d+)(?![\w.])", m => "strftime(" + Lit(lits, "'%Y-%m-%d %H:%M:%f'")
                + ", GETDATE(), " + Lit(lits, "'" + m.Groups[1].Value + m.Groups[2].Value + " days'") + ")", I);
            // A '+' beside a string literal joins text.
            s = Regex.Replace(s, Close + @"\s*\+(?!=)", Close + " ||");
            s = Regex.Replace(s, @"\+\s*" + Open, "|| " + Open);
            s = Casts(s, lits);
            // A '+' between plain operands in a chain already joined with '||' joins text too.
            for (string prev = null; prev != s;) s = ChainPlus.Replace(prev = s, "||");
            // STUFF((SELECT ',' + x FROM ... FOR XML PATH('')), 1, n, ''): the values joined by the separator.
            s = StuffXml.Replace(s, "(SELECT group_concat($2, $1) FROM$3)");
            for (Match t; (t = Top.Match(s)).Success;)
            {
                string n = t.Groups[2].Success ? t.Groups[2].Value : t.Groups[3].Value;
                int from = t.Index + t.Length, end = GroupEnd(s, from);
                while (end > from && char.IsWhiteSpace(s[end - 1])) end--;
                s = s.Substring(0, t.Index) + s.Substring(t.Index, 6) + t.Groups[1].Value + s.Substring(from, end - from)
                    + " LIMIT " + n + s.Substring(end);
            }
            s = string.Join(";", Array.ConvertAll(s.Split(';'), st => UpdateFrom(Merge(SelectInto(st)))));
            return Regex.Replace(s, Open + @"(\d+)" + Close, m => lits[int.Parse(m.Groups[1].Value)]);
        }

        /// <summary>Drops comments and sets each string literal aside as a numbered placeholder.</summary>
        private static string Mask(string sql, List<string> lits)
        {
            var sb = new StringBuilder(sql.Length);
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i], next = i + 1 < sql.Length ? sql[i + 1] : '\0';
                if ((c == '-' && next == '-') || (c == '/' && next == '*'))
                {
                    int e = c == '-' ? sql.IndexOf('\n', i) : sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = e < 0 ? sql.Length : c == '-' ? e - 1 : e + 1;
                    sb.Append(' ');
                }
                else if (c == '\'')
                {
                    int j = i + 1;
                    while (j < sql.Length && (sql[j] != '\'' || (j + 1 < sql.Length && sql[j + 1] == '\'')))
                        j += sql[j] == '\'' ? 2 : 1;
                    int n = sb.Length; // N'text' is 'text'
                    if (n > 0 && char.ToUpperInvariant(sb[n - 1]) == 'N'
                        && (n == 1 || !(char.IsLetterOrDigit(sb[n - 2]) || sb[n - 2] == '_'))) sb.Length--;
                    sb.Append(Lit(lits, sql.Substring(i, Math.Min(j, sql.Length - 1) - i + 1)));
                    i = j;
                }
                else if (c == '"' || c == '[')
                {
                    int e = sql.IndexOf(c == '"' ? '"' : ']', i + 1);
                    sb.Append(sql, i, (e < 0 ? sql.Length - 1 : e) - i + 1);
                    i = e < 0 ? sql.Length : e;
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>Sets a literal aside and gives the placeholder that stands for it.</summary>
        private static string Lit(List<string> lits, string literal)
        {
            lits.Add(literal);
            return Open + (lits.Count - 1).ToString(CultureInfo.InvariantCulture) + Close;
        }

        /// <summary>Index of the ')' closing the group that holds <paramref name="from"/>, or of the statement's ';' or end.</summary>
        private static int GroupEnd(string s, int from)
        {
            int depth = 0;
            for (int i = from; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if ((s[i] == ')' && depth-- == 0) || (s[i] == ';' && depth == 0)) return i;
            }
            return s.Length;
        }

        /// <summary>Positions of the matches of <paramref name="r"/> outside any parentheses.</summary>
        private static List<int> TopLevel(string s, Regex r)
        {
            var found = new List<int>();
            int depth = 0, i = 0;
            foreach (Match m in r.Matches(s))
            {
                for (; i < m.Index; i++) depth += s[i] == '(' ? 1 : s[i] == ')' ? -1 : 0;
                if (depth == 0) found.Add(m.Index);
            }
            return found;
        }

        /// <summary>Rewrites CONVERT(type, x[, style]) and CAST(x AS type), inner ones first; a '+' beside a cast to text joins text.</summary>
        private static string Casts(string s, List<string> lits)
        {
            var sb = new StringBuilder();
            int pos = 0;
            Match m;
            while ((m = CastStart.Match(s, pos)).Success)
            {
                int from = m.Index + m.Length, close = GroupEnd(s, from);
                string inner = close < s.Length && s[close] == ')' ? s.Substring(from, close - from) : "";
                bool isCast = m.Groups[1].Value.Equals("CAST", StringComparison.OrdinalIgnoreCase);
                List<int> cuts = TopLevel(inner, isCast ? As : Comma);
                sb.Append(s, pos, m.Index - pos);
                if (cuts.Count == 0) { sb.Append(m.Value); pos = from; continue; }
                int c = isCast ? cuts[cuts.Count - 1] : cuts[0], c2 = !isCast && cuts.Count > 1 ? cuts[1] : inner.Length;
                string type = isCast ? inner.Substring(c + 2) : inner.Substring(0, c);
                string expr = isCast ? inner.Substring(0, c) : inner.Substring(c + 1, c2 - c - 1);
                string style = c2 < inner.Length ? inner.Substring(c2 + 1).Trim() : null;
                string cast = Cast(Casts(expr.Trim(), lits), type.Trim(), style, lits, out bool text);
                pos = close + 1;
                string done = sb.ToString().TrimEnd();
                if (text && done.EndsWith("+", StringComparison.Ordinal)) sb.Clear().Append(done, 0, done.Length - 1).Append("|| ");
                Match plus = PlusAt.Match(s, pos);
                if (text && plus.Success) { cast += " ||"; pos += plus.Length; }
                sb.Append(cast);
            }
            return sb.Append(s, pos, s.Length - pos).ToString();
        }

        /// <summary>The SQLite form of a cast of <paramref name="x"/> to a T-SQL type; text tells a string result.</summary>
        private static string Cast(string x, string type, string style, List<string> lits, out bool text)
        {
            text = false;
            Match t = Regex.Match(type, @"^(\w+)\s*(?:\(\s*(\w+)\s*(?:,\s*(\d+)\s*)?\))?$");
            switch (t.Success ? t.Groups[1].Value.ToLowerInvariant() : "")
            {
                case "varchar": case "nvarchar": case "char": case "nchar": case "text": case "ntext":
                    text = true;
                    string v = "CAST(" + x + " AS TEXT)";
                    if (style == "112" || style == "111")
                        v = "replace(substr(" + v + ",1,10)," + Lit(lits, "'-'") + "," + Lit(lits, style == "112" ? "''" : "'/'") + ")";
                    else if (style == "108") v = "substr(" + v + ",12,8)";
                    else if (style == "23") v = "substr(" + v + ",1,10)";
                    else if (style == "20" || style == "120") v = "substr(" + v + ",1,19)";
                    return int.TryParse(t.Groups[2].Value, out int n) ? "substr(" + v + ",1," + n + ")" : v;
                case "date": return "date(" + x + ")";
                case "datetime": case "datetime2": case "smalldatetime": return "strftime(" + Lit(lits, "'%Y-%m-%d %H:%M:%f'") + "," + x + ")";
                case "decimal": case "numeric":
                    return t.Groups[3].Success ? "round(" + x + "," + t.Groups[3].Value + ")" : "CAST(" + x + " AS NUMERIC)";
                case "int": case "bigint": case "smallint": case "tinyint": case "bit": return "CAST(" + x + " AS INTEGER)";
                case "float": case "real": case "money": return "CAST(" + x + " AS REAL)";
                default: return "CAST(" + x + " AS " + type + ")";
            }
        }

        private static readonly Regex MergeHead = new Regex(@"^\s*MERGE\s+(?:INTO\s+)?(" + Name + @")\s+(?:AS\s+)?(\w+)\s+USING\s*", I);
        private static readonly Regex Alias = new Regex(@"\G\s*(?:AS\s+)?(\w+)\s+ON\s+", I);
        private static readonly Regex When = new Regex(@"\bWHEN\s+(?:NOT\s+)?MATCHED\b", I);
        private static readonly Regex Clause = new Regex(@"^WHEN\s+(NOT\s+)?MATCHED(?:\s+BY\s+TARGET)?(?:\s+AND\s+(.*?))?\s+THEN\s+(UPDATE\s+SET\s+(.*)|INSERT\s*(\(.*?\))\s*VALUES\s*\((.*)\)|DELETE)\s*$", I | RegexOptions.Singleline);
        private static readonly Regex UpdateHead = new Regex(@"^\s*(?:WITH\s+\w+\s+AS\s*\(.*?\)\s*)?UPDATE\s+(\w+)\s+SET\s+", I | RegexOptions.Singleline);
        private static readonly Regex From = new Regex(@"\bFROM\b", I);
        private static readonly Regex JoinOrWhere = new Regex(@"\b(?:(?:INNER|LEFT|CROSS)\s+(?:OUTER\s+)?)?JOIN\b|\bWHERE\b", I);

        /// <summary>Turns a MERGE of one target and one source into an UPDATE ... FROM for the matched rows,
        /// then an INSERT ... WHERE NOT EXISTS for the others (both see the target as it was).</summary>
        private static string Merge(string st)
        {
            Match h = MergeHead.Match(st);
            if (!h.Success) return st;
            int at = h.Index + h.Length, srcEnd = st[at] == '(' ? GroupEnd(st, at + 1) + 1 : Regex.Match(st.Substring(at), @"^\S+").Length + at;
            string t = h.Groups[1].Value, ta = h.Groups[2].Value, src = st.Substring(at, srcEnd - at);
            Match a = Alias.Match(st, srcEnd);
            if (!a.Success) return st;
            List<int> whens = TopLevel(st, When);
            whens.RemoveAll(w => w < a.Index);
            if (whens.Count == 0) return st;
            string on = st.Substring(a.Index + a.Length, whens[0] - a.Index - a.Length).Trim(), sa = a.Groups[1].Value;
            var outs = new List<string>();
            for (int i = 0; i < whens.Count; i++)
            {
                string text = st.Substring(whens[i], (i + 1 < whens.Count ? whens[i + 1] : st.Length) - whens[i]).Trim();
                Match c = Clause.Match(text);
                if (!c.Success) return st;
                string cond = "(" + on + ")" + (c.Groups[2].Success ? " AND (" + c.Groups[2].Value + ")" : "");
                string source = " FROM " + src + " AS " + sa;
                if (c.Groups[1].Success)
                    outs.Add("INSERT INTO " + t + c.Groups[5].Value + " SELECT " + c.Groups[6].Value + source
                        + " WHERE NOT EXISTS (SELECT 1 FROM " + t + " AS " + ta + " WHERE " + cond + ")");
                else if (c.Groups[4].Success)
                    outs.Insert(0, "UPDATE " + t + " AS " + ta + " SET " + Sets(c.Groups[4].Value) + source + " WHERE " + cond);
                else outs.Insert(0, "DELETE FROM " + t + " AS " + ta + " WHERE EXISTS (SELECT 1" + source + " WHERE " + cond + ")");
            }
            return "\n" + string.Join(";\n", outs);
        }

        /// <summary>Turns [WITH x AS (..)] UPDATE a SET ... FROM t a JOIN s b ON c [WHERE w] (or FROM t a, s b)
        /// into SQLite's UPDATE t AS a SET ... FROM s b WHERE c AND w.</summary>
        private static string UpdateFrom(string st)
        {
            List<int> upd = Regex.IsMatch(st, @"^\s*WITH\b", I) ? TopLevel(st, new Regex(@"\bUPDATE\b", I)) : null;
            if (upd != null) return upd.Count == 0 ? st : st.Substring(0, upd[0]) + UpdateFrom(st.Substring(upd[0])); // WITH ... UPDATE
            Match h = UpdateHead.Match(st);
            List<int> from = h.Success ? TopLevel(st, From) : null;
            if (from == null || from.Count == 0) return st;
            string sets = st.Substring(h.Index + h.Length, from[0] - h.Index - h.Length), alias = h.Groups[1].Value;
            Match t = new Regex(@"\GFROM\s+(" + Name + @")(?:\s+(?:AS\s+)?(?!(?:INNER|LEFT|CROSS|JOIN|WHERE)\b)(\w+))?\s*(,|(?:INNER\s+|LEFT\s+(?:OUTER\s+)?)?JOIN\b)?", I).Match(st, from[0]);
            string name = t.Groups[2].Success ? t.Groups[2].Value : t.Groups[1].Value;
            if (!t.Success || !name.Equals(alias, StringComparison.OrdinalIgnoreCase)) return st;
            string rest = st.Substring(t.Index + t.Length).TrimStart(), cond = null;
            if (t.Groups[3].Success && t.Groups[3].Value != ",")
            {
                Match on = new Regex(@"\bON\b", I).Match(rest, rest.StartsWith("(") ? GroupEnd(rest, 1) : 0);
                List<int> next = TopLevel(rest, JoinOrWhere);
                next.RemoveAll(n => n < on.Index);
                int stop = next.Count > 0 ? next[0] : rest.Length;
                cond = rest.Substring(on.Index + 2, stop - on.Index - 2).Trim();
                rest = rest.Substring(0, on.Index) + " " + rest.Substring(stop);
            }
            Match left = Regex.Match(t.Groups[3].Value.StartsWith("LEFT", StringComparison.OrdinalIgnoreCase) ? rest : "", @"^(\((?>[^()]+|\((?<d>)|\)(?<-d>))*\)(?=\s*\w)|\S+\s)\s*(?:AS\s+)?(\w+)", I);
            if (left.Success) // a LEFT JOIN keeps every target row: join inside, then match the target by rowid
                (rest, cond) = ("(SELECT " + alias + ".rowid AS rowid_, " + left.Groups[2].Value + ".* FROM " + t.Groups[1].Value + " AS " + alias + " LEFT JOIN "
                    + left.Value + " ON " + cond + ") AS " + left.Groups[2].Value + rest.Substring(left.Length), alias + ".rowid = " + left.Groups[2].Value + ".rowid_");
            List<int> where = TopLevel(rest, new Regex(@"\bWHERE\b", I));
            if (cond != null)
                rest = where.Count > 0 ? rest.Substring(0, where[0]) + "WHERE (" + cond + ") AND (" + rest.Substring(where[0] + 5).TrimEnd() + ")"
                    : rest.TrimEnd() + " WHERE " + cond;
            return st.Substring(0, h.Groups[1].Index) + t.Groups[1].Value + " AS " + alias
                + " SET " + Sets(sets) + (t.Groups[3].Success ? " FROM " : " ") + rest;
        }

        /// <summary>SET assignments without the target's alias on their left side, as SQLite wants them.</summary>
        private static string Sets(string sets)
        {
            var parts = new List<string>();
            int last = 0;
            foreach (int c in TopLevel(sets, Comma)) { parts.Add(sets.Substring(last, c - last)); last = c + 1; }
            parts.Add(sets.Substring(last));
            return string.Join(",", parts.ConvertAll(x => Regex.Replace(x, @"^\s*\w+\.(?=[\w""\[]+\s*=)", " ")));
        }

        /// <summary>Turns [WITH ...] SELECT cols INTO t FROM ... into CREATE [TEMP] TABLE t AS [WITH ...] SELECT cols FROM ....</summary>
        private static string SelectInto(string st)
        {
            Match head = Regex.Match(st, @"^(\s*)(?=SELECT\b|WITH\b)", I);
            List<int> into = head.Success ? TopLevel(st, Into) : null;
            if (into == null || into.Count == 0) return st;
            Match m = new Regex(@"\GINTO\s+(" + Name + @")\s*", I).Match(st, into[0]);
            if (!m.Success) return st;
            string table = m.Groups[1].Value;
            return head.Groups[1].Value + (table.Contains("#") && !table.Contains("##") ? "CREATE TEMP TABLE " : "CREATE TABLE ") + table
                + " AS " + st.Substring(head.Length, into[0] - head.Length) + " " + st.Substring(m.Index + m.Length);
        }
    }
}
