// Stand-in for the maker's platform: the user operation log (Cloud.DataService.BusinessLogic),
// the menu register (Cloud.Plat.DataAccess.DA) and the enum lists the log screens show.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.Domain;

namespace Cloud.Public.Entity
{
    /// <summary>
    /// The operation types the user operation log writes (log_user_operate.op_type).
    /// </summary>
    public enum EnumLogType2
    {
        [Description("新增")] Add = 1,
        [Description("删除")] Delete = 2,
        [Description("修改")] Edit = 3,
        [Description("审核")] Sure = 5,
        [Description("反结")] UnChkSure = 6,
        [Description("取消审核")] UnSure = 7,
        [Description("日结")] ChkSure = 8,
        [Description("打印")] Print = 20
    }

    /// <summary>One item of an enum: its number and its description.</summary>
    public class EnumItem
    {
        public int value { get; set; }
        public string name { get; set; }
        public string text { get; set; }
    }
}

namespace Cloud.Public
{
    /// <summary>
    /// Lists an enum's items for a screen.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>Each member of T with its number and its Description (else its name).</summary>
        public static List<EnumItem> QueryEnumItemList<T>() where T : struct, global::System.Enum
        {
            return typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static).Select(f => new EnumItem
            {
                value = Convert.ToInt32(f.GetValue(null)),
                name = f.Name,
                text = f.GetCustomAttribute<DescriptionAttribute>()?.Description ?? f.Name
            }).ToList();
        }
    }
}

namespace Cloud.Plat.DataAccess.DA
{
    /// <summary>One registered menu (screen).</summary>
    public class MenuRegisterItem
    {
        public int itemid { get; set; }
        public string itemname { get; set; }
    }

    /// <summary>
    /// The platform's menu register (table plat_menu).
    /// </summary>
    public class DAMenuRegister
    {
        /// <summary>Every registered menu's id and name.</summary>
        public List<MenuRegisterItem> GetMenuList()
        {
            using (var db = new DbFactory())
            {
                return db.Query("SELECT id, name FROM plat_menu")
                    .Select(r => new MenuRegisterItem { itemid = r.GetInt32("id"), itemname = r.GetString("name") }).ToList();
            }
        }
    }
}

namespace Cloud.DataService.BusinessLogic
{
    /// <summary>
    /// Writes the user operation log (log_user_operate in the log database): one row a call,
    /// for the request's menu and user.
    /// </summary>
    public class DSLogUser
    {
        private readonly CloudParamEntity param;

        public DSLogUser(CloudParamEntity param) { this.param = param; }

        public void LogAdd(string id, string code, DateTime date) { Write(EnumLogType2.Add, id, code, date); }
        public void LogEdit(string id, string code, DateTime date) { Write(EnumLogType2.Edit, id, code, date); }
        public void LogDel(string id, string code, DateTime date) { Write(EnumLogType2.Delete, id, code, date); }
        public void LogChksure(string id, string code, DateTime date) { Write(EnumLogType2.ChkSure, id, code, date); }
        public void LogUnChkSure(string id, string code, DateTime date) { Write(EnumLogType2.UnChkSure, id, code, date); }
        public void LogSure(string id, string code, DateTime date) { Write(EnumLogType2.Sure, id, code, date); }
        public void LogUnSure(string id, string code, DateTime date) { Write(EnumLogType2.UnSure, id, code, date); }
        public void LogPrint(string id, string code, DateTime date) { Write(EnumLogType2.Print, id, code, date); }

        private void Write(EnumLogType2 type, string id, string code, DateTime date)
        {
            using (var db = new DbLog())
            {
                db.Insert("log_user_operate", new
                {
                    op_type = (int)type,
                    op_date = date,
                    op_menuid = param.MenuId,
                    op_id = id,
                    op_code = code,
                    cr_name = param.UserInfo.GetString("name"),
                    cr_date = DateTime.Now,
                    comment = typeof(EnumLogType2).GetField(type.ToString()).GetCustomAttribute<DescriptionAttribute>().Description + " " + code
                });
            }
        }
    }
}
