// Stand-in for the maker's platform (Cloud.Public): the parameters a connection keeps for the
// statements that follow (the data-rights SQL of SqlBuilderEntity reads the user's ids so).
using System.Data.SqlClient;

namespace Cloud.Public
{
    public partial class DbFactory
    {
        /// <summary>Keeps (or replaces) a named value for the statements that follow, until ClearParameters.</summary>
        internal void KeepParameter(string name, object value)
        {
            keptParameters.RemoveAll(x => x.ParameterName == name);
            keptParameters.Add(new SqlParameter(name, value ?? ""));
        }
    }
}
