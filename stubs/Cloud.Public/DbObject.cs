// Stand-in for the maker's platform (Cloud.Public): one row or JSON object, keyed by name without case.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Cloud.Public
{
    /// <summary>
    /// A row of a query or a JSON object: values by field name, names compared without case.
    /// </summary>
    public partial class DbObject : Dictionary<string, object>
    {
        public DbObject() : base(StringComparer.OrdinalIgnoreCase) { }

        /// <summary>True when no field is held.</summary>
        public bool IsEmpty() { return Count == 0; }

        /// <summary>True when the field is present, whatever the case of its name.</summary>
        public bool ExistsIgnoreCase(string name) { return ContainsKey(name); }

        /// <summary>True when the field is missing, null or an empty string.</summary>
        public bool IsNullOrEmpty(string name) { return string.IsNullOrEmpty(GetString(name)); }

        /// <summary>Sets (adds or replaces) a field.</summary>
        public DbObject Set(string name, object value) { this[name] = value; return this; }

        /// <summary>Adds or replaces a field.</summary>
        public new void Add(string name, object value) { this[name] = value; }

        /// <summary>The raw value, or null.</summary>
        public object GetValue(string name)
        {
            object v;
            return TryGetValue(name, out v) && !(v is DBNull) ? v : null;
        }

        public string GetString(string name)
        {
            var v = GetValue(name);
            if (v == null) return "";
            if (v is DateTime d) return d.ToString("yyyy-MM-dd HH:mm:ss");
            if (v is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
            return v.ToString();
        }

        public int GetInt32(string name) { return (int)DbValue.ToDecimalOf(GetValue(name)); }
        public int GetInt(string name) { return GetInt32(name); }
        public long GetInt64(string name) { return (long)DbValue.ToDecimalOf(GetValue(name)); }
        public decimal GetDecimal(string name) { return DbValue.ToDecimalOf(GetValue(name)); }
        public double GetDouble(string name) { return (double)DbValue.ToDecimalOf(GetValue(name)); }
        public bool GetBoolean(string name) { return DbValue.ToBoolOf(GetValue(name)); }
        public DateTime GetDateTime(string name) { return DbValue.ToDateTimeOf(GetValue(name)); }

        /// <summary>The object as JSON.</summary>
        public string AsJson() { return JsonHelper.ModelToJson(this); }

        public override string ToString() { return AsJson(); }
    }

    /// <summary>
    /// A list of rows or JSON objects.
    /// </summary>
    public partial class DbArray : List<DbObject>
    {
        public DbArray() { }
        public DbArray(IEnumerable<DbObject> items) : base(items) { }

        /// <summary>True when the list holds no row.</summary>
        public bool IsEmpty() { return Count == 0; }

        /// <summary>The list as JSON.</summary>
        public string AsJson() { return JsonHelper.ModelToJson(this); }

        public override string ToString() { return AsJson(); }
    }

    /// <summary>
    /// One value of a request or a row, read in the form the caller wants.
    /// </summary>
    public partial class DbValue
    {
        private readonly object raw;

        public DbValue(object raw) { this.raw = raw is DBNull ? null : raw; }

        /// <summary>The value as text ("" when missing).</summary>
        public string Value
        {
            get
            {
                if (raw == null) return "";
                if (raw is string s) return s;
                if (raw is Newtonsoft.Json.Linq.JToken t) return t.Type == Newtonsoft.Json.Linq.JTokenType.String ? t.ToString() : t.ToString(Newtonsoft.Json.Formatting.None);
                if (raw is DbObject || raw is DbArray) return JsonHelper.ModelToJson(raw);
                if (raw is bool b) return b ? "true" : "false";
                if (raw is IFormattable f) return f.ToString(null, CultureInfo.InvariantCulture);
                return raw.ToString();
            }
        }

        public string AsString { get { return Value; } }
        public int AsInt32 { get { return ToInt32(); } }
        public decimal AsDecimal { get { return ToDecimal(); } }
        public bool AsBoolean { get { return ToBool(); } }
        public DateTime AsDateTime { get { return ToDateTime(); } }
        public DbObject AsDbObject { get { return string.IsNullOrWhiteSpace(Value) ? new DbObject() : JsonHelper.JsonToDbObject(Value); } }
        public DbArray AsArray { get { return string.IsNullOrWhiteSpace(Value) ? new DbArray() : JsonHelper.JsonToDbArray(Value); } }

        public int ToInt32() { return (int)ToDecimalOf(Value); }
        public decimal ToDecimal() { return ToDecimalOf(Value); }
        public bool ToBool() { return ToBoolOf(Value); }
        public DateTime ToDateTime() { return ToDateTimeOf(Value); }

        public override string ToString() { return Value; }

        internal static decimal ToDecimalOf(object v)
        {
            if (v == null || v is DBNull) return 0;
            if (v is bool b) return b ? 1 : 0;
            if (v is IConvertible && !(v is string)) return Convert.ToDecimal(v, CultureInfo.InvariantCulture);
            decimal d;
            var s = v.ToString().Trim();
            if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1;
            return decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        internal static bool ToBoolOf(object v)
        {
            if (v == null || v is DBNull) return false;
            if (v is bool b) return b;
            var s = v.ToString().Trim();
            if (s.Equals("true", StringComparison.OrdinalIgnoreCase)) return true;
            return ToDecimalOf(s) != 0;
        }

        internal static DateTime ToDateTimeOf(object v)
        {
            if (v == null || v is DBNull) return DateTime.MinValue;
            if (v is DateTime d) return d;
            DateTime r;
            return DateTime.TryParse(v.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out r) ? r : DateTime.MinValue;
        }
    }
}
