// Stand-in for the maker's platform (Cloud.Public.Entity): RdsCheckHelper, the cached marks a
// form leaves in Redis while a user works on it (such as TMBOX_<menu>_<bill> while packing).
namespace Cloud.Public.Entity
{
    /// <summary>
    /// Reads the form marks kept in the shared cache (through RedisHelper).
    /// </summary>
    public static class RdsCheckHelper
    {
        /// <summary>The value cached under the form key (the user who holds the form), or "" when none.</summary>
        public static string GetFormCacheValue(string formKey)
        {
            using (var redis = new RedisHelper())
            {
                return redis.GetString(formKey) ?? "";
            }
        }
    }
}
