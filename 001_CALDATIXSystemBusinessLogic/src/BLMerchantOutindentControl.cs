/*
 * Checks the request's sums against a customer's remaining return allowance and returns the
 * working figures plus a tag as JSON.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.Enum;
using CALDATIX.System.DataAccess;

namespace CALDATIX.System.BusinessLogic {
    [ApiAttr("系统管理-结算方退货控制-业务处理")]
    public class BLMerchantOutindentControl : BaseBusiness {

        [ApiAttr("system.merchant.outindent.basecontrol.get" ,"按金额控制客户可退货金额")]
        public CloudDataEntity QueryBaseControl() {
            CloudDataEntity entity = new CloudDataEntity();
            using (DbBase db = self.GetDbBase()) {
                string merchant_id = self.Get("merchant_id").Value;
                decimal  sums = self.Get("sums").AsDecimal;
                self.CheckStringParams("客户编号", merchant_id, true, 301);
                DAMerchantOutindentControl da = new DAMerchantOutindentControl();
                DbObject row = da.getMerchantOutindentsums(db, merchant_id);
                // kt_sums is the smaller of yxkt_sums1 and yxkt_sums2, then mqkt_sums subtracts
                // thzy_sums and cy_sums subtracts sums. Example: 500 and 300 give 300; thzy_sums
                // 120 leaves 180; sums 200 gives cy_sums -20, so tag is -1.
                if(row.GetDecimal("yxkt_sums1") > row.GetDecimal("yxkt_sums2")) {
                    row.Set("kt_sums",row.GetDecimal("yxkt_sums2"));
                    } else {
                    row.Set("kt_sums" ,row.GetDecimal("yxkt_sums1"));
                    }
                row.Set("mqkt_sums" ,row.GetDecimal("kt_sums") - row.GetDecimal("thzy_sums"));
                row.Set("bill_sums",sums);
                row.Set("cy_sums" ,row.GetDecimal("mqkt_sums") - sums);
                // A zero shortfall counts as allowed: cy_sums of 0 sets tag 1.
                if(row.GetDecimal("cy_sums") < 0) {
                    row.Set("tag" ,-1);
                    } else {
                    row.Set("tag" ,1);
                    }
                entity.Data = JsonHelper.ModelToJson(row);
                }
            return entity;
            }
        }
}
