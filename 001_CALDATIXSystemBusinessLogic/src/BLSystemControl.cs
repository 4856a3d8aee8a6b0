/*
 * Provides two per-screen controls for bill screens. GetQueryStatesZero tells the client through
 * Tag whether a screen may run its query automatically, and AddLog writes one audit entry for a
 * bill action through DSLogUser. Both take the screen or the action from request parameters and
 * keep no state between calls.
 */
using System;
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.DataService.BusinessLogic;

namespace CALDATIX.System.BusinessLogic
{
    /// <summary>
    /// 系统管理-系统控制器-业务处理
    /// </summary>
    [ApiAttrAttribute("系统管理-系统控制-业务处理")]
    public class BLSystemControl : BaseBusiness
    {
        /// <summary>
        /// 界面查询状态读取
        /// </summary>
        /// <returns></returns>
        [ApiAttrAttribute("business.system.control.querystates.get", "做单界面查询状态控制")]
        public CloudDataEntity GetQueryStatesZero()
        {
            CloudDataEntity result = new CloudDataEntity();
            int tag = 2; //默认2，允许查询显示
            // The menu id is read from the request parameter menuid, not from self.MenuId. An
            // unlisted id keeps 2 and each listed id gives 1; for example, menuid 1020108 returns
            // Tag 1.
            switch(self.Get("menuid").AsInt32)
            {
                case 1020108: tag = 1; break; //配货订单-不允许自动查询    因配单界面本身带查询功能调用资源较多
                case 1020109: tag = 1; break; //店铺调换单-不允许自动查询  因配单界面本身带查询功能调用资源较多
                case 1021002: tag = 1; break; //店铺盘点单-不允许自动查询  因配单界面本身带查询功能调用资源较多
                case 3001009: tag = 1; break; //经营-批发零售单-按选择零售商查
                case 1020114: tag = 1; break; //经营-批发零售单-按选择零售商查
                case 2001014: tag = 1; break; //经营-批发零售单-按选择零售商查
                case 3001022: tag = 1; break; //经营-批发零售单-按选择零售商查
                case 1021008: tag = 1; break; //经营-批发零售单-按选择零售商查
                case 1021009: tag = 1; break; //经营-批发零售单-按选择零售商查
            }

            result.Tag = tag;
            return result;
        }

        /// <summary>
        /// 单据日志记录
        /// </summary>
        /// <returns></returns>
        [ApiAttrAttribute("business.system.control.editlog.add", "业务单据日志记录")]
        public void AddLog()
        {
            // Each filter_type code matches at most one branch below. A code that is not listed,
            // such as 4, writes nothing and raises no error.
            int type = self.Get("filter_type").AsInt32;
            // Every log call takes the bill's id and code from this posted object.
            DbObject obj = self.GetDbObject;
            DSLogUser ds=new DSLogUser(self.Params);
            if (type == 1)
            {
                //新增
                ds.LogAdd(obj.GetString("id"), obj.GetString("code"), DateTime.Now);
            }
            if (type == 3)
            {
                //修改
                ds.LogEdit(obj.GetString("id"), obj.GetString("code"), DateTime.Now);
            }
            if (type == 2)
            {
                //删除
                ds.LogDel(obj.GetString("id"), obj.GetString("code"), DateTime.Now);
            }
            // Add, edit, delete and print entries are stamped with DateTime.Now. These two instead
            // use the bill's chk_date from the posted object.
            if (type == 8)
            {
                //单据日结
                ds.LogChksure(obj.GetString("id"), obj.GetString("code"), obj.GetDateTime("chk_date"));
            }
            if (type == 6)
            {
                //单据反结
                ds.LogUnChkSure(obj.GetString("id"), obj.GetString("code"), obj.GetDateTime("chk_date"));
            }
            // Audit and unaudit entries likewise take sure_date from the posted object instead of
            // the current time.
            if (type == 5)
            {
                //单据审核
                ds.LogSure(obj.GetString("id"), obj.GetString("code"), obj.GetDateTime("sure_date"));
            }
            if (type == 7)
            {
                //单据取消审核
                ds.LogUnSure(obj.GetString("id"), obj.GetString("code"), obj.GetDateTime("sure_date"));
            }
            if (type == 20)
            {
                //单据打印
                ds.LogPrint(obj.GetString("id"), obj.GetString("code"), DateTime.Now);
            }
        }
    }

}
