/*
 * Returns a page of business operation logs from the log database, with menu and operation-type
 * names added. DAOpLogQuery supplies the page, DAMenuRegister supplies the menu list and
 * EnumLogType2 supplies the type texts. A LINQ join merges the three before the result is
 * serialized to JSON.
 */
using System.Linq;
using System.Text;
using Cloud.Public.Entity;
using Cloud.Public;
using CALDATIX.System.DataAccess.query;
using Cloud.Plat.DataAccess.DA;

namespace CALDATIX.System.BusinessLogic.query
{
    [ApiAttr("系统管理-操作日志查询-业务")]
    public class BLOpLogQuery : BaseBusiness
    {
        [ApiAttr("system.query.oplog.list.get", "查询业务操作日志")]
        public CloudDataEntity QueryData()
        {
            CloudDataEntity result = new CloudDataEntity();

            using (var dst = self.GetDbLog())
            {
                DAOpLogQuery query = new DAOpLogQuery();
                var pages = new DbPageTable() { PageIndex = self.Params.PageIndex };
                pages = query.queryData(dst, self.Params, pages);
                DAMenuRegister dam = new DAMenuRegister();
                var menulist = dam.GetMenuList();
                var inout_type = EnumHelper.QueryEnumItemList<EnumLogType2>();
                // Both joins are inner joins. A log row whose op_menuid has no menu item, or whose
                // op_type has no EnumLogType2 entry, is left out of the list, while RecordCount
                // still comes from the page query.
                var list = from p in pages.Data
                           join p1 in menulist on p.GetInt32("op_menuid") equals p1.itemid
                           join t2 in inout_type on p.GetInt32("op_type") equals t2.value
                           select new
                           {
                               idx = p.GetInt32("xuhao"),
                               id = p.GetString("id"),
                               op_id = p.GetString("op_id"),
                               op_code = p.GetString("op_code"),
                               op_date = p.GetDateTime("op_date"),
                               cr_name = p.GetString("cr_name"),
                               cr_date = p.GetDateTime("cr_date"),
                               menuid = p1.itemid,
                               moudle_name = p1.itemname,
                               op_type = p.GetInt32("op_type"),
                               op_text = t2.text,
                               comment = p.GetString("comment")
                           };
                // The LINQ query is deferred, so the joins run when ModelToJson enumerates list
                // inside the using block.
                result.RecordCount = pages.RecordCount;
                result.Data = JsonHelper.ModelToJson(list);
            }
            return result;
        }
    }
}
