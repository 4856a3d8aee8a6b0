// Stand-in for the maker's platform (Cloud.Public): a list of rows as the key-list table
// (one column, value) that a table-valued parameter such as @id takes.
using System.Data;

namespace Cloud.Public
{
    public partial class DbArray
    {
        /// <summary>A key-list table holding the named field of every row.</summary>
        public DataTable AsTableForKey(string key)
        {
            DataTable table = sfDataTableHelper.CreateTypeKeylistTable();
            foreach (DbObject row in this) sfDataTableHelper.AddTypeKeylistRow(table, row.GetString(key));
            return table;
        }
    }
}
