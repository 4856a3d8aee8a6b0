using Cloud.Public;
using Cloud.Public.Utility;
using System;
using System.Linq;

namespace CALDATIX.System.DataAccess.tminput
{
    /// <summary>
    /// 条码输入
    /// </summary>
    public class DAClothTmInput
    {
        /// <summary>
        /// 条码输入-添加
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        public void add(DbLabel db,Object data)
        {
            db.Insert("tm_formlist", data);
        }

        /// <summary>
        /// 条码输入-删除
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        public void del(DbLabel db, object data)
        {
            // isnull(dtype,0) treats a missing dtype as 0, so the caller must pass dtype 0 to
            // delete rows stored with a null dtype.
            db.Execute("delete from tm_formlist where code = @code and tmid = @tmid and isnull(dtype,0) = @dtype;",data);
        }

        /// <summary>
        /// 条码输入-选中details
        /// </summary>
        /// <returns></returns>
        public DbArray getValues(DbLabel db, Object data)
        {
            // Uses the same key as del, so the ids returned here are exactly the rows del would
            // remove for the same data.
            string sql = "select id from tm_formlist(nolock) where code = @code and tmid=@tmid and isnull(dtype,0) = @dtype;";
            return db.Query(sql, data);
        }
    }
}
