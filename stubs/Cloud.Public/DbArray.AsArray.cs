// Stand-in for the maker's platform (Cloud.Public): a row list's values of one column.
using System.Linq;

namespace Cloud.Public
{
    public partial class DbArray
    {
        /// <summary>The named column's value of every row, converted to T (missing values give default).</summary>
        public T[] AsArray<T>(string name)
        {
            return this.Select(r => r.GetValue(name) == null ? default(T)
                : (T)global::System.Convert.ChangeType(r.GetValue(name), typeof(T), global::System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
