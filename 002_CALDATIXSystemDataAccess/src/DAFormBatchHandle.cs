using Cloud.Public;

namespace CALDATIX.System.DataAccess
{
    // 配额方法
    public class DAFormBatchHandle
    {
        #region 附属配额
        /// <summary>
        /// 获取附属配额对象
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="id">主键</param>
        /// <returns></returns>
        public DbArray getQuotaSub(DbBase db, string id)
        {
            // The code is passed as the @id parameter rather than concatenated into the SQL text.
            // Matching is on the code column, not the key, so more than one row can come back.
            string sql = @"select * from u_quotasub where code = @id";
            return db.Query(sql, new { id = id });
        }
        #endregion

        #region 配额
        /// <summary>
        /// 获取配额
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="id">主键</param>
        /// <returns></returns>
        public DbObject getQuotaItem(DbBase db, string id)
        {
            // Unlike getQuotaSub, this matches the id column and returns a single object.
            return db.QueryItem("select * from u_quota where id = @id", new { id = id });
        }
        #endregion
    }
}
