/*
 * Returns one page of interface call log records. A page request carrying the caller's page index
 * goes to DAInterfaceLog against the log database, and the filled page's rows are serialized to
 * JSON together with its total record count.
 */
using Cloud.Public.Entity;
using Cloud.Public;
using CALDATIX.System.DataAccess.query;

namespace CALDATIX.System.BusinessLogic.query
{
    [ApiAttr("系统管理-系统日志查询-业务处理")]
    public class BLInterfaceLog : BaseBusiness
    {
        [ApiAttr("business.system.invokelog.page.get", "分页查询接口调用日志")]
        public CloudDataEntity Query()
        {
            CloudDataEntity result = new CloudDataEntity();
            using (var Data = self.GetDbLog())
            {
                DAInterfaceLog dal = new DAInterfaceLog();
                DbPageTable pages = new DbPageTable() { PageIndex = self.Params.PageIndex };
                pages = dal.query(Data, pages, self.Params);
                result.Data = JsonHelper.ModelTofastJSON(pages.Data);
                result.RecordCount = pages.RecordCount;
            }
            return result;
        }
    }
}
