// Stand-in for the maker's platform (Cloud.Public): DbObject's constructor of one named value,
// which the option lists of the settings and report screens call.
namespace Cloud.Public
{
    public partial class DbObject
    {
        /// <summary>An object holding one named value.</summary>
        public DbObject(string name, object value) : this()
        {
            this[name] = value;
        }
    }
}
