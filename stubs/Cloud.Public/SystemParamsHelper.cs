// Stand-in for the maker's platform (Cloud.Public.DataAccess): the system-parameter helper that
// keeps each depot's parameters in the Redis cache.
using Cloud.Public;

namespace Cloud.Public.DataAccess
{
    /// <summary>
    /// System parameters as the platform caches them.
    /// </summary>
    public static class SystemParamsHelper
    {
        /// <summary>
        /// The depot's parameters (its b_depot_params row) from the cache; on a miss they are read
        /// from the database and cached for a day. An unknown depot gives an empty object, not cached.
        /// </summary>
        public static DbObject GetRdsDepotParams(DbFactory db, string depot_id)
        {
            string key = "cloudstore.system.params:database." + CloudHelper.BaseDB_Name + ".depot_params:" + depot_id;
            using (var rds = new RedisHelper())
            {
                if (rds.ExistsKey(key)) return JsonHelper.JsonToDbObject(rds.GetString(key));
                DbObject dbo = db.QueryItem("SELECT * FROM b_depot_params WHERE depot_id = @depot_id", new { depot_id });
                if (!dbo.IsEmpty()) rds.Set(key, JsonHelper.AsJson(dbo), 86400);
                return dbo;
            }
        }
    }
}
