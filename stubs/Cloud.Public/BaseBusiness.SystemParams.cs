// Stand-in for the maker's platform (Cloud.Public): the call's system parameters, read from the
// business class itself.
namespace Cloud.Public
{
    public abstract partial class BaseBusiness
    {
        /// <summary>The system parameters by code (the same as self.SystemParams).</summary>
        public DbObject SystemParams { get { return self.SystemParams; } }
    }
}
