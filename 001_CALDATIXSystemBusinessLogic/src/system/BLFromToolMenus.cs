/*
 * Returns the tool menu list for a screen as JSON in Data. It takes the menu id from the session
 * and falls back to the request's menuid parameter when the session gives 0.
 */
using System.Collections.Generic;
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.DataService.BusinessLogic;
namespace CALDATIX.System.BusinessLogic.system
{
    /// <summary>
    /// 系统-窗体工具菜单管理
    /// </summary>
    [ApiAttr("系统-业务窗体-工具菜单管理")]
    public class BLFromToolMenus : BaseBusiness
    {
        /// <summary>
        /// 按界面获取工具菜单
        /// </summary>
        /// <returns></returns>
        [ApiAttr("business.system.formtool.menus.get", "按界面获取工具菜单列表")]
        public CloudDataEntity GetMenuTools()
        {
            CloudDataEntity result = new CloudDataEntity();
            int menuid = self.MenuId;
            if(menuid==0) { menuid = self.Get("menuid").AsInt32; }

            // Only the menu branches below could add to this list. They add no entries, so every
            // call returns an empty JSON list.
            List<FormToolMenusEntity> list = new List<FormToolMenusEntity>();


            #region 经营功能菜单配置
            
            //调换单界面
            if (menuid == 1020115)
            {
            }

            #endregion


            #region 系统设置工具菜单配置
            
            //条码标签打印界面
            if (menuid == 1020101)
            {
            }


            #endregion

            result.Data = JsonHelper.AsJson(list);
            return result;
        }
    }
}
