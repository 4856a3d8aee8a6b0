/*
 * Builds a paged query over user operation logs in the log database. The creation-date range is
 * always applied, and filters for operation type and free text are added when present.
 */
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.Domain;

namespace CALDATIX.System.DataAccess.query
{
    public class DAOpLogQuery
    {
        /// <summary>
        /// 获取记录数据
        /// </summary>
        /// <param name="db">日志数据库连接对象</param>
        /// <param name="p">页面参数集</param>
        /// <param name="pg">分页对象</param>
        /// <returns></returns>
        public DbPageTable queryData(DbLog db,CloudParamEntity p, DbPageTable pg)
        {
            // begdate and enddate are always bound, so callers must always supply them. xuhao
            // numbers rows by id descending, which matches the paging order set below.
            StringBuilder sb = new StringBuilder(@"SELECT ROW_NUMBER()OVER(ORDER BY id DESC) AS xuhao,op_type,op_date,op_menuid,
    op_id,op_code,cr_name,cr_date,a.id,comment
FROM dbo.log_user_operate a
WHERE 1=1 and a.cr_date between @begdate and @enddate ");
            //订单类型
            if (p.CheckParameter("filter_dtype"))
            {
                sb.AppendLine(" and a.op_type = @filter_dtype");
            }
            //模糊条件
            if (p.CheckParameter("filter_text"))
            {
                // The text matches op_id as text or op_code exactly, or appears anywhere in
                // comment.
                sb.AppendLine(@" and (cast(op_id as varchar(100)) = @filter_text or op_code = @filter_text
or comment like '%'+@filter_text+'%')");
            }
            pg.Sql = sb.ToString();
            pg.PrimaryKey = "id DESC";
            return db.PageQuery(pg,new
                {
                    filter_dtype = p.Get("filter_dtype").AsInt32,
                    filter_text = p.Get("filter_text").AsString,
                    begdate = p.Get("begdate").Value,
                    enddate = p.Get("enddate").Value
                });
        
        }

    }
}
