// Stand-in for the maker's platform (Cloud.Public): a DbObject's field read as a list of objects.
using System.Collections.Generic;
using System.Linq;

namespace Cloud.Public
{
    public partial class DbObject
    {
        /// <summary>The field as a list of objects: a held list, or JSON text of one; empty when missing.</summary>
        public DbArray GetArray(string name)
        {
            object v = GetValue(name);
            if (v is DbArray arr) return arr;
            if (v is IEnumerable<DbObject> seq) return new DbArray(seq);
            if (v is IEnumerable<object> objs && !(v is string)) return new DbArray(objs.OfType<DbObject>());
            return v == null ? new DbArray() : JsonHelper.JsonToDbArray(v.ToString());
        }
    }
}
