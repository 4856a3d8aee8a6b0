// Stand-in for SQL Server (Cloud.Public): the SQL Server functions the project's SQL calls,
// registered on each SQLite connection.
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Data.Sqlite;

namespace Cloud.Public
{
    /// <summary>
    /// SQL Server's functions on SQLite.
    /// </summary>
    internal static class TSqlFunctions
    {
        /// <summary>Registers on the connection the SQL Server functions the project's SQL calls.</summary>
        public static void Register(SqliteConnection conn)
        {
            conn.CreateFunction("GETDATE", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            conn.CreateFunction("GETUTCDATE", () => DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            conn.CreateFunction("NEWID", () => Guid.NewGuid().ToString("D").ToUpperInvariant());
            conn.CreateFunction("func_newid", () => Guid.NewGuid().ToString("N"));
            conn.CreateFunction("func_id", () => Guid.NewGuid().ToString("N"));
            conn.CreateFunction("LEN", (object x) => Str(x) == null ? (object)null : (long)Str(x).TrimEnd(' ').Length);
            conn.CreateFunction("CHARINDEX", (object a, object b) => CharIndex(a, b, null));
            conn.CreateFunction("CHARINDEX", (object a, object b, object start) => CharIndex(a, b, start));
            // SPACE with a negative count gives an empty string in this stub, where SQL Server
            // gives NULL.
            conn.CreateFunction("SPACE", (object n) => Int(n) == null ? null : new string(' ', (int)Math.Max(0, Int(n).Value)));
            // LEFT, RIGHT and SUBSTRING here take a negative length as zero and give an empty
            // string, where SQL Server raises an error for it.
            conn.CreateFunction("LEFT", (object x, object n) => Part(x, 1, n));
            conn.CreateFunction("RIGHT", (object x, object n) => Str(x) == null || Int(n) == null ? null
                : Part(x, Math.Max(1, Str(x).Length - Int(n).Value + 1), n));
            conn.CreateFunction("SUBSTRING", (object x, object start, object n) => Int(start) == null ? null
                : Part(x, Int(start).Value, Int(n) == null ? null : (object)(Int(n).Value + Math.Min(0, Int(start).Value - 1))));
            conn.CreateFunction("YEAR", (object d) => DatePart("year", d));
            conn.CreateFunction("MONTH", (object d) => DatePart("month", d));
            conn.CreateFunction("DAY", (object d) => DatePart("day", d));
            conn.CreateFunction("DATEPART", (object p, object d) => DatePart(Str(p), d));
            conn.CreateFunction("DATEDIFF", (object p, object a, object b) => DateDiff(Str(p), a, b));
            conn.CreateFunction("DATEADD", (object p, object n, object d) => DateAdd(Str(p), Int(n), Date(d)));
            // ROUND(x, n, 1) cuts to n places instead of rounding.
            conn.CreateFunction("ROUND", (object x, object n, object cut) => x == null || x is DBNull ? null : (object)(double)Math.Round(
                Convert.ToDecimal(x, CultureInfo.InvariantCulture), (int)Int(n), Int(cut) == 0 ? MidpointRounding.AwayFromZero : MidpointRounding.ToZero));
            // The database's own func_getpwd_value: the value with its middle hidden when the flag is set.
            conn.CreateFunction("func_getpwd_value", (object x, object on) => Str(x) == null || !Flag(on) ? x : Hide(Str(x)));
            // Text compares without regard to case, as SQL Server's default collation does.
            conn.CreateCollation("BINARY", (a, b) => string.Compare(a, b, StringComparison.OrdinalIgnoreCase));
        }

        private static string Str(object o) { return o == null || o is DBNull ? null : Convert.ToString(o, CultureInfo.InvariantCulture); }
        private static long? Int(object o) { return o == null || o is DBNull ? (long?)null : Convert.ToInt64(o, CultureInfo.InvariantCulture); }

        private static bool Flag(object o) { string s = Str(o); return s != null && (s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase)); }

        /// <summary>The text with its middle third (at least one character) shown as '*'.</summary>
        private static string Hide(string s)
        {
            if (s.Length == 0) return s;
            int hidden = Math.Max(1, s.Length - 2 * (s.Length / 3)), keep = (s.Length - hidden) / 2;
            return s.Substring(0, keep) + new string('*', hidden) + s.Substring(keep + hidden);
        }

        /// <summary>The characters of x from the 1-based start, n of them (all when n is missing).</summary>
        private static object Part(object x, long start, object n)
        {
            string s = Str(x);
            if (s == null || (n != null && Int(n) == null)) return null;
            long from = Math.Max(1, start), count = n == null ? s.Length : Math.Max(0, Int(n).Value);
            return from > s.Length ? "" : s.Substring((int)from - 1, (int)Math.Min(count, s.Length - from + 1));
        }

        private static object CharIndex(object a, object b, object start)
        {
            string find = Str(a), within = Str(b);
            if (find == null || within == null) return null;
            int from = (int)Math.Max(0, (Int(start) ?? 1) - 1);
            return from > within.Length ? 0L : (long)within.IndexOf(find, from, StringComparison.OrdinalIgnoreCase) + 1;
        }

        private static DateTime? Date(object o)
        {
            string s = Str(o);
            return s != null && DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d : (DateTime?)null;
        }

        /// <summary>
        /// SQL Server also knows quarter, week, dayofyear and millisecond, with abbreviations such
        /// as qq, wk, dy, y and ms; this table lacks them, so DATEPART, DATEADD and DATEDIFF throw
        /// for them here.
        /// </summary>
        private static readonly Dictionary<string, string> Units = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "yy", "year" }, { "yyyy", "year" }, { "mm", "month" }, { "m", "month" }, { "dd", "day" }, { "d", "day" },
            { "dw", "weekday" }, { "hh", "hour" }, { "mi", "minute" }, { "n", "minute" }, { "ss", "second" }, { "s", "second" }
        };
        /// <summary>The full name of a T-SQL date part given by name or abbreviation.</summary>
        private static string Unit(string part) { string u; return Units.TryGetValue(part, out u) ? u : part.ToLowerInvariant(); }

        private static object DatePart(string part, object o)
        {
            DateTime? d = Date(o);
            if (d == null || part == null) return null;
            switch (Unit(part))
            {
                case "year": return (long)d.Value.Year;
                case "month": return (long)d.Value.Month;
                case "day": return (long)d.Value.Day;
                case "weekday": return (long)d.Value.DayOfWeek + 1;
                case "hour": return (long)d.Value.Hour;
                case "minute": return (long)d.Value.Minute;
                case "second": return (long)d.Value.Second;
                default: throw new ArgumentException("DATEPART: unknown part " + part);
            }
        }

        /// <summary>The date n of the part's units after d, as SQL Server's DATEADD gives it.</summary>
        private static object DateAdd(string part, long? n, DateTime? d)
        {
            if (part == null || n == null || d == null) return null;
            int k = (int)n.Value;
            switch (Unit(part))
            {
                case "year": d = d.Value.AddYears(k); break;
                case "month": d = d.Value.AddMonths(k); break;
                case "day": d = d.Value.AddDays(k); break;
                case "hour": d = d.Value.AddHours(k); break;
                case "minute": d = d.Value.AddMinutes(k); break;
                case "second": d = d.Value.AddSeconds(k); break;
                // DATEADD with weekday (dw) adds days in SQL Server; this stub has no case for it
                // and throws.
                default: throw new ArgumentException("DATEADD: unknown part " + part);
            }
            return d.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        /// <summary>Counts the part's boundaries crossed from a to b, as SQL Server does.</summary>
        private static object DateDiff(string part, object a, object b)
        {
            DateTime? x = Date(a), y = Date(b);
            if (x == null || y == null || part == null) return null;
            DateTime p = x.Value, q = y.Value;
            switch (Unit(part))
            {
                case "year": return (long)(q.Year - p.Year);
                case "month": return (long)((q.Year - p.Year) * 12 + q.Month - p.Month);
                case "day": return (long)(q.Date - p.Date).TotalDays;
                case "hour": return q.Ticks / TimeSpan.TicksPerHour - p.Ticks / TimeSpan.TicksPerHour;
                case "minute": return q.Ticks / TimeSpan.TicksPerMinute - p.Ticks / TimeSpan.TicksPerMinute;
                case "second": return q.Ticks / TimeSpan.TicksPerSecond - p.Ticks / TimeSpan.TicksPerSecond;
                // DATEDIFF with weekday (dw) counts day boundaries in SQL Server; this stub has no
                // case for it and throws.
                default: throw new ArgumentException("DATEDIFF: unknown part " + part);
            }
        }
    }
}
