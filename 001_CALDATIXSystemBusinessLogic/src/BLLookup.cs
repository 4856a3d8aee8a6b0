/*
 * Returns the payment-method list as JSON, picking one of two data-access queries from the
 * caller's menu id.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.Enum;
using CALDATIX.System.DataAccess;

namespace CALDATIX.System.BusinessLogic {
    [ApiAttr("系统管理-常用资料-业务")]
    public class BLLookup : BaseBusiness {
        
        [ApiAttr("system.lookup.skfs.get" ,"获取收款方式")]
        public CloudDataEntity GetSkfs() {
            CloudDataEntity entity = new CloudDataEntity();
            using (DbBase db = self.GetDbBase()) {
                DALookup da = new DALookup();
                DbArray list = new DbArray();
                int menuId = self.Get("system_menu_id").ToInt32();
                // Menu id 2001002 uses getSkfsByAdvance and every other value uses getSkfs; both
                // queries receive the same P1137 system flag and the current depot.
                if (menuId == 2001002) {
                    list = da.getSkfsByAdvance(db, self.SystemParams.GetBoolean("P1137"), self.Depot_Id);
                    } else {
                    list = da.getSkfs(db, self.SystemParams.GetBoolean("P1137"), self.Depot_Id);
                    }
                entity.Data = JsonHelper.ModelToJson(list);
                }
            return entity;
            }



        string[] sys_skfs = {"现金","微信支付","支付宝" ,"刷卡支付","储值支付","储值抵扣" ,"现金券", "促销优惠" ,"订金支付", "积分抵扣","抹零"};
        }
}
