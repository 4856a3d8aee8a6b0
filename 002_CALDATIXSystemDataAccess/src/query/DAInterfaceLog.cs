/*
 * Builds a paged query over the API invocation log in the log database. A success filter and a
 * date range are added only when their parameters are present, and rows are listed newest first.
 */
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.Domain;

namespace CALDATIX.System.DataAccess.query
{
    public class DAInterfaceLog
    {
        /// <summary>
        /// 查询api接口日志
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        public DbPageTable query(DbLog db, DbPageTable pt, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder();
            // Carriage returns and line feeds are removed from params, result and message so each
            // entry shows on one line. WHERE 1 = 1 lets every filter start with " and".
            sb.AppendLine(@"SELECT [id]
      ,[invoke_date]
      ,[invoke_sign]
      ,REPLACE(REPLACE(invoke_params,CHAR(13),''),CHAR(10),'') invoke_params
      ,REPLACE(REPLACE(invoke_result,CHAR(13),''),CHAR(10),'') invoke_result
      ,[invoke_success]
      ,REPLACE(REPLACE(invoke_message,CHAR(13),''),CHAR(10),'') invoke_message
      ,[run_time]
      ,[cr_date]
  FROM [dbo].[log_api_invoke]
WHERE 1 = 1");
 
            if (p.CheckParameter("filter_states"))
            {
                sb.AppendLine(" and invoke_success=@filter_states");
            }
            if (p.CheckParameter("filter_date"))
            {
                // The date range is applied only when filter_date is exactly "0". Any other value
                // returns all dates.
                if (p.Get("filter_date").Value == "0")
                {
                    sb.AppendLine(" and cr_date between @filter_begdate and @filter_enddate");
                }
                
            }

            pt.Sql = sb.ToString();
            // This property holds an ordering expression, not a key column name.
            pt.PrimaryKey = "cr_date desc";
            return db.PageQuery(pt, new
            {
                filter_states = p.Get("filter_states").ToInt32(),
                filter_begdate = p.Get("filter_begdate").Value,
                filter_enddate = p.Get("filter_enddate").Value,
            });
        }
    }
}
