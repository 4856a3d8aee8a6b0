/*
 * Updates rows of plat_api_schedule on the caller's DbFactory by passing the data and where
 * objects straight to db.Update.
 */
using Cloud.Public;
using Cloud.Public.Utility;

namespace CALDATIX.System.DataAccess.Schedule
{
    public class DAScheduleData
    {
        /// <summary>
        /// 修改计划任务状态
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        public void Edit(DbFactory db,object data,object where)
        {
            db.Update("plat_api_schedule", data, where);
        }
    }
}
