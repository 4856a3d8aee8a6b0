/*
 * Answers one dashboard request by gathering six datasets into a single object and returning that
 * object as JSON. Each dataset comes from a DAUserChart call that receives the full request
 * parameters and shares the same open connection.
 */
using Cloud.Public.Entity;
using Cloud.Public;
using CALDATIX.System.DataAccess.query;
using System.Data.SqlClient;
using Cloud.DataService.BusinessLogic;
using Cloud.Public.Domain.Core;
using Cloud.Public.Domain;

namespace CALDATIX.System.BusinessLogic.query
{
    [ApiAttr("系统管理-图表数据-用户查询")]
    public class BLUserChart : BaseBusiness
    {
        [ApiAttr("system.query.chart.zbuser.get", "总部用户-数据查询")]
        public CloudDataEntity zbUserGetdata()
        {
            var result = new CloudDataEntity();

            using (var _db = self.GetDbBase())
            {
                DbObject dbo = new DbObject();
                DAUserChart da = new DAUserChart();
                //商品申请报表分仓权限限制
                if (self.UserType == EnumUserType.Zhongduan)
                {
                    if (self.SystemParams.GetBoolean("P1009006"))
                    {
                        dbo.Add("depot_day_retail", JsonHelper.ModelToJson(da.getDepotdayRetail2(_db, self.Params)));//非根据真实仓库进行判断
                    }
                    else
                    {
                        dbo.Add("depot_day_retail", JsonHelper.ModelToJson(da.getDepotdayRetail3(_db, self.Params)));//根据真实仓库进行判断
                    }
                }
                else
                {
                    dbo.Add("depot_day_retail", JsonHelper.ModelToJson(da.getDepotdayRetail(_db, self.Params)));
                }
                
                // The remaining datasets are fetched the same way for every user type, one query
                // after another on the connection opened above.
                dbo.Add("depot_7day_retail", JsonHelper.ModelToJson(da.get7dayDepotRetail(_db, self.Params)));
                dbo.Add("depot_7day_vip_retail", JsonHelper.ModelToJson(da.get7dayVipuserRetail(_db, self.Params)));
                dbo.Add("depot_style_st_xl_retail", JsonHelper.ModelToJson(da.getStylexlRetail(_db, self.Params)));
                dbo.Add("depot_sell_noget_data", JsonHelper.ModelToJson(da.getDepotSellNoGetData(_db, self.Params)));
                dbo.Add("depot_retail_vip_count", JsonHelper.ModelToJson(da.getDepotRetailvipCount(_db, self.Params)));

                // Each dataset was serialized before it was added, so the response holds them as
                // nested JSON under their keys.
                result.Data = JsonHelper.ModelToJson(dbo);
            }

            return result;
        }
    }
}
