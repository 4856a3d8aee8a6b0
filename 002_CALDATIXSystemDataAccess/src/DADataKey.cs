using Cloud.Public;
using System.Linq;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// 数据权限
    /// </summary>
   public class DADataKey
    {
        /// <summary>
        /// 获取信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="key"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbObject getKeyList(DbBase db, string key,CloudParamEntity p)
        {
            // Looks up one setting for the calling user. QueryItem returns a single row, so a
            // duplicate key_name for that user yields only one of them.
            string sql = @"select * from s_data_keyvalue where user_id = @user_id and key_name = @key";
            DbObject dt = db.QueryItem(sql,new { 
                key = key,
                user_id = p.User_Id
            });
            return dt;
        }
        /// <summary>
        /// 获取控制信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="key"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbObject getKeyListSrv(DbBase db, string key, CloudParamEntity p)
        {
            // Reads a fixed shared user id instead of the caller's. The user_id argument is passed
            // but not referenced.
            string sql = @"select * from s_data_keyvalue where user_id = 2112938460000000000 and key_name = @key";
            DbObject dt = db.QueryItem(sql, new
            {
                key = key,
                user_id = p.User_Id
            });
            return dt;
        }
        /// <summary>
        /// 增加记录
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        public void addKey(DbBase db,object data)
        {
            db.Insert("s_data_keyvalue",data);
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public bool existsKey(DbBase db, object where)
        {
            // where must carry user_id and key_name. Together they are the lookup key callers use
            // to choose between insert and update.
            return db.ExistsSql("select id from s_data_keyvalue where user_id = @user_id  and key_name = @key_name", where);
        }
        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="where"></param>
        /// <returns></returns>
        public bool existsKeySrv(DbBase db, object where)
        {
            // Same check against the fixed shared user id, so only key_name is read from where.
            return db.ExistsSql("select id from s_data_keyvalue where user_id = 2112938460000000000  and key_name = @key_name", where);
        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="where"></param>
        public void updateKey(DbBase db, object data, object where)
        {
            db.Update("s_data_keyvalue", data, where);
        }
    }
}
