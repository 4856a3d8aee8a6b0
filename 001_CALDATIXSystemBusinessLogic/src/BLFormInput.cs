/*
 * Answers a quick-entry lookup for a depot field. It reads the typed text and a depotype selector
 * from the request, picks one DAFormInput query by that selector, and returns the matching rows
 * serialized as JSON in Data.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess;
namespace CALDATIX.System.BusinessLogic
{
    /// <summary>
    /// 单据录入相关业务处理
    /// </summary>
    [ApiAttr("系统管理-单据录入-业务")]
    public class BLFormInput:BaseBusiness
    {
        /// <summary>
        /// 录入店铺编号名称
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.forminput.depotitem.get", "快速录入店铺对象")]
        public CloudDataEntity InputDepot()
        {
            CloudDataEntity result = new CloudDataEntity();
            string val= self.Get("depot_val").Value;
            int depotype = self.Get("depotype").AsInt32;
            //如果录入内容为空，那么返回空值
            if(string.IsNullOrWhiteSpace(val))
            {
                // Blank or whitespace-only input returns an empty result before any connection is
                // opened.
                return result;
            }
            else
            {
                using (DbBase db = self.GetDbBase())
                {
                    DAFormInput DA = new DAFormInput();
                    // These three menu ids replace the requested selector with 4, so those screens
                    // use queryGetdepot whatever depotype was sent.
                    if (self.MenuId == 1020113 || self.MenuId == 1020114 || self.MenuId == 1020117) { depotype = 4; }
                    // At most one of these branches matches. A depotype outside 1 to 5 leaves Data
                    // unset, and the connection is disposed before the result is returned.
                    if (depotype == 2) { result.Data = JsonHelper.ModelToJson(DA.queryDepot(db, val, self.Params));}
                    if (depotype == 3) { result.Data = JsonHelper.ModelToJson(DA.querySetdepot(db, val,self.Params)); }
                    if (depotype == 4) {result.Data = JsonHelper.ModelToJson(DA.queryGetdepot(db, val, self.Params));}
                    if (depotype == 5) { result.Data = JsonHelper.ModelToJson(DA.querySupplier(db, val, self.Params)); }
                    if (depotype == 1) { result.Data = JsonHelper.ModelToJson(DA.queryDepotHouse(db, val, self.Params)); }
                   
                }
                return result;
            }
        }

    }
}
