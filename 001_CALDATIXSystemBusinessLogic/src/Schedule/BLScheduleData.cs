/*
 * Lets a screen offer, record and cancel scheduled server tasks. RegisterSchedule returns the task
 * templates a menu may schedule, and each template names the api_code to run. Add turns one posted
 * template, plus the user's plan time and text, into a pending row of plat_api_schedule. Edit
 * cancels a row by setting its states to -1. Rows are written with states 0 and exec_nums 0, and
 * nothing here runs them.
 */
using System;
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess.Schedule;
namespace CALDATIX.System.BusinessLogic.Schedule
{
    /// <summary>
    /// 预约事务处理
    /// </summary>
    [ApiAttr("系统管理-预约事务-业务处理")]
    public class BLScheduleData : BaseBusiness
    {
        /// <summary>
        /// 按界面注册预约操作
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.schedule.data.menu.reg", "按界面注册预约事件")]
        public CloudDataEntity RegisterSchedule()
        {
            CloudDataEntity result = new CloudDataEntity();

            int menuid = self.Get("menuid").AsInt32;
            // Menu id 0 returns a result with Data unset. An unlisted nonzero id instead returns
            // an empty JSON array.
            if(menuid==0) { return result; }

            DbArray items = new DbArray();

            //登帐预约
            if (menuid == 1081024)
            {
                DbObject tmp1 = new DbObject();
                // Each template id is the menu id times 1000 plus 1; for example, 1081024 gives
                // 1081024001. set_date defaults to the current time.
                tmp1.Add("id", 1081024001);
                tmp1.Add("api_code", "business.pricechange.task.retailprice.sure");
                tmp1.Add("comment", "预约登帐指定的调价单，生成调价表");
                tmp1.Add("set_date", DateTime.Now);
                tmp1.Add("type_name", "登帐");
                items.Add(tmp1);
            }

            //批量登帐预约
            if (menuid == 1022001)
            {
                DbObject tmp1 = new DbObject();
                tmp1.Add("id", 1022001001);
                tmp1.Add("api_code", "business.moverz.plan.tomove.task");
                tmp1.Add("comment", "预约按通知单生成调拨发货单");
                tmp1.Add("set_date", DateTime.Now);
                tmp1.Add("type_name", "批量登帐");
                items.Add(tmp1);
            }
            //批量登帐预约
            if (menuid == 1022002)
            {
                DbObject tmp1 = new DbObject();
                // Menu 1022002 offers the same type_name as 1022001 but a different api_code.
                // Entries are therefore told apart by id and api_code, not by name.
                tmp1.Add("id", 1022002001);
                tmp1.Add("api_code", "business.moverz.plan.tomsell.task");
                tmp1.Add("comment", "预约按通知单生成跨区调拨发货单");
                tmp1.Add("set_date", DateTime.Now);
                tmp1.Add("type_name", "批量登帐");
                items.Add(tmp1);
            }

            if (menuid == 1090027) //会员积分调整预约
            {
                DbObject tmp1 = new DbObject();
                tmp1.Add("id", 1090027001);
                tmp1.Add("api_code", "business.viptumtj.task.tjnum.sure");
                tmp1.Add("comment", "预约登帐指定的调整方案单，生成积分调整表");
                tmp1.Add("set_date", DateTime.Now);
                tmp1.Add("type_name", "登帐");
                items.Add(tmp1);
            }

            // Each menu matches at most one block, so the serialized array holds zero or one
            // entry.
            result.Data = JsonHelper.ModelToJson(items);
            return result;
        }

        /// <summary>
        /// 新增一条预约事件
        /// </summary>
        [ApiAttr("system.schedule.data.item.add", "添加预约事件")]
        public void Add()
        {
            DbObject data = self.GetDbObject;
            using (DbBase db = this.self.GetDbBase())
            {
                // sch_id comes from the posted id field. A template id such as 1081024001 still
                // fits GetInt32 because it is below 2147483647. The row id is a fresh self.NewId,
                // and user and creation time come from the session, not from the client.
                var item = new
                {
                    id = self.NewId,
                    states = 0,
                    menuid = data.GetInt32("menuid"),
                    sch_id = data.GetInt32("id"),
                    set_date = data.GetDateTime("set_date"),
                    set_text = data.GetString("set_text"),
                    type_name = data.GetValue("type_name"),
                    api_code = data.GetString("api_code"),
                    api_params = data.GetValue("api_params"),
                    user_name = self.UserName,
                    user_id = self.UserId,
                    create_date = self.GetDate,
                    comment = data.GetValue("comment"),
                    exec_nums = 0
                };
                //检查
                if (!(item.menuid > 0)) { self.ShowRaiseMessage("界面编号不正确，不允许此操作！"); }
                // Each check reports through ShowRaiseMessage before TableInsert is reached.
                // set_text must contain visible characters. set_date is compared with the server's
                // current time, so a plan time even a second in the past is rejected.
                if (!(item.sch_id > 0)) { self.ShowRaiseMessage("事务编号不正确，不允许此操作！"); }
                if (item.api_code=="") { self.ShowRaiseMessage("事务接口不正确，不允许此操作！"); }
                if (string.IsNullOrWhiteSpace(item.set_text)) { self.ShowRaiseMessage("计划描述不能为空，不允许此操作！"); }
                if (item.set_date < DateTime.Now) { self.ShowRaiseMessage("计划时间不允许小于当前时间！"); }

                // The new row starts with states 0 and exec_nums 0.
                self.TableInsert(db, "plat_api_schedule", item);
            }
        }

        /// <summary>
        /// 编辑预约，主要是取消预约
        /// </summary>
        [ApiAttr("system.schedule.data.item.edit", "编辑预约事件")]
        public void Edit()
        {
            string id = self.Get("id").Value;
            int states = self.Get("states").AsInt32;
            using (DbBase db = self.GetDbBase())
            {
                // Only states -1 changes anything: it marks the row with the given id as cancelled
                // through DAScheduleData.Edit. Any other states value opens a connection and
                // returns without writing.
                if (states == -1)
                {
                    //设置事件为取消
                    DAScheduleData dallot = new DAScheduleData();
                    dallot.Edit(db, new { states = -1 }, new { id = id });
                }
            }
        }
    }
}
