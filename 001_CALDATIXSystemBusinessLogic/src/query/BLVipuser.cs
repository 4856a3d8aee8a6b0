/*
 * Returns a member's base record by card number in two forms: GetBaseInfo rejects an unknown card
 * with a ResultException, while GetVipUserInfo returns whatever the data layer gives, found or
 * not. Both validate the required vipcode first and pass the P100042 system parameter through to
 * DAVipuser.getBaseInfo.
 */
using System.Text;
using Cloud.Public.Entity;
using Cloud.Public;
using CALDATIX.System.DataAccess.query;
using System.Data.SqlClient;
using Cloud.DataService.BusinessLogic;
using Cloud.Public.Domain.Core;
using Cloud.Public.Domain;

namespace CALDATIX.System.BusinessLogic.query
{
    [ApiAttr("系统管理-会员查询-业务查询")]
    public class BLVipuser : BaseBusiness
    {
        /// <summary>
        /// 获取会员基础资料
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.vipuser.base.get", "获取会员基础资料")]
        public CloudDataEntity GetBaseInfo()
        {
            var result = new CloudDataEntity();

            string vipcode = self.Get("vipcode").Value;

            self.CheckStringParams("会员卡号", vipcode, true, RuleEnum.StyleCode);

            using (var _db = self.GetDbBase())
            {
                DAVipuser da = new DAVipuser();
                DbObject dbo = da.getBaseInfo(_db, vipcode, self.SystemParams.GetBoolean("P100042"));
                // An empty id means no member matched, and the exception message names the card
                // number the caller sent.
                if (dbo.GetString("id") == "")
                {
                    throw new Cloud.Public.Entity.ResultException("会员【" + vipcode + "】不存在！");
                }
                result.Data = JsonHelper.ModelToJson(dbo);
            }

            return result;
        }

        [ApiAttr("system.query.vipuser.item.get", "返回会员信息")]
        public CloudDataEntity GetVipUserInfo()
        {
            var result = new CloudDataEntity();

            string vipcode = self.Get("vipcode").Value;

            self.CheckStringParams("会员卡号", vipcode, true, RuleEnum.StyleCode);

            using (var _db = self.GetDbBase())
            {
                DAVipuser da = new DAVipuser();
                // Without an id check here, a caller must inspect the returned id itself to tell a
                // missing member from a found one.
                DbObject dbo = da.getBaseInfo(_db, vipcode, self.SystemParams.GetBoolean("P100042"));
                result.Data = JsonHelper.ModelToJson(dbo);
            }

            return result;
        }
    }
}
