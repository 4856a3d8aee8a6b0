/*
 * Increments the print count of a form, recording the current user name, inside one database
 * connection. By default id is a single form number. When the request carries filter_mulite, id is
 * treated as JSON listing several forms, and every one of them is counted through
 * BLPrintInfoDomain.
 */
using Cloud.Public;
using Cloud.Public.BusinessLogic.domain;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess;

namespace CALDATIX.System.BusinessLogic
{
    /// <summary>
    /// 系统管理-打印消息-业务处理
    /// </summary>
    [ApiAttr("系统管理-打印消息-业务处理")]
    public class BLFormPrintInfo : BaseBusiness
    {
        /// <summary>
        /// 更新打印次数
        /// </summary>
        [ApiAttr("system.form.printinfo.count.add", "更新打印次数")]
        public void AddPrnCount()
        {
            string id = this.self.Get("id").Value;
            this.self.VarIsEmpty("单据编号", id);

            //数据库连接
            using (DbBase db = this.self.GetDbBase())
            {
                BLPrintInfoDomain bd = new BLPrintInfoDomain();
                // With filter_mulite present, the same id text is parsed as JSON into a DbArray,
                // so callers must send an array rather than a plain form number.
                if (this.self.Params.CheckParameter("filter_mulite"))
                {
                    DbArray list = JsonHelper.JsonToDbArray(id);
                    bd.AddArrayPrnCount(db, list, this.self.UserName);
                }
                else
                {
                    bd.AddPrnCount(db, id, this.self.UserName);
                }
            }
        }
    }
}
