/*
 * Reads settlement-party data from the base database through three endpoints. The first returns an
 * account balance chosen by the caller's user type, the second returns balance and available
 * balance from a stored procedure, and the third returns a depot's cached parameters. Each method
 * opens its own connection, fills a CloudDataEntity and returns it with Data as JSON.
 */
using Cloud.Public.Entity;
using Cloud.Public;
using Cloud.Public.DataAccess;
using CALDATIX.System.DataAccess.query;

namespace CALDATIX.System.BusinessLogic.query
{
    [ApiAttr("系统管理-结算方查询-业务处理")]
    public class BLMerchantQuery : BaseBusiness
    {
        /// <summary>
        /// 获取结算方账户
        /// </summary>
        [ApiAttr("business.system.merchantacc.item.get", "查询结算方余额")]
        public CloudDataEntity GetMerchantAccount()
        {
            CloudDataEntity result = new CloudDataEntity();
            string merchant_id = self.Get("merchant_id").Value;
            // merchant_id is checked as required, with error code 301.
            self.CheckStringParams("结算方编号", merchant_id, true, 301);
            using (var Data = self.GetDbBase())
            {
                DAMerchantQuery dm_query = new DAMerchantQuery();

                //三级店铺无资金账户情况
                var merchantInfo = dm_query.getMerchantItem(Data, merchant_id);
                // Merchants of m_type 10 or 20 get an empty result with no Data, before any
                // user-type branch runs.
                if (merchantInfo.GetInt32("m_type") == 10 || merchantInfo.GetInt32("m_type") == 20)
                {
                    return result;
                }
                //总部
                if (self.UserType == EnumUserType.HQ)
                {
                    // 获取母单位资金账户情况
                    string fun_parent_id= dm_query.getParentId(Data, merchant_id);
                    // For headquarters users the account read belongs to the parent unit found
                    // through getParentId, not to the requested merchant.
                    result.Data = JsonHelper.ModelToJson(dm_query.getMerchantAccount(Data, fun_parent_id, self.Params));
                }
                //经销店铺
                if (self.UserType == EnumUserType.FX)
                {
                    // FX and JM users read the requested merchant's own account. A user type that
                    // matches none of the three branches leaves Data unset.
                    result.Data = JsonHelper.ModelToJson(dm_query.getMerchantAccount(Data,merchant_id, self.Params));
                }
                //加盟店铺
                if (self.UserType == EnumUserType.JM)
                {
                    result.Data = JsonHelper.ModelToJson(dm_query.getMerchantAccount(Data, merchant_id, self.Params));
                }
            }
            return result;
        }

        //获取结算方余额与可用余额
        [ApiAttr("business.system.merchant.account.get","获取结算方余额与可用余额")]
        public CloudDataEntity GetMerchantAccSums()
        {
            var merchant_id = this.self.Get("merchant_id").Value;
            CloudDataEntity result = new CloudDataEntity();
            using (var Data = self.GetDbBase())
            {
                // merchant_id is not checked here; it is bound as a parameter to the stored
                // procedure, and the single returned row becomes Data.
                var merchant = Data.QueryItem(@"[proc_check_merchant_quota_acc] @merchant_id;", new object[] { new { merchant_id } });
                result.Data = JsonHelper.AsJson(merchant);
            }
            return result;
        }
        /// <summary>
        /// 返回缓存中指定店铺的参数
        /// </summary>
        /// <returns></returns>
        [ApiAttr("business.system.merchant.depot.params.get", "返回缓存中指定店铺的参数")]
        public CloudDataEntity GetDepotParams()
        {
            var result = new CloudDataEntity();
            using (var Data = self.GetDbBase())
            {
                var depot_id = self.Get("depot_id").Value;
                // SystemParamsHelper takes the open connection as well as depot_id to produce the
                // depot's parameters.
                var dbo = SystemParamsHelper.GetRdsDepotParams(Data, depot_id);
                result.Data = JsonHelper.AsJson(dbo);
                return result;
            }
        }
    }
}
