/*
 * Serves one API call: it validates the required style_id against the StyleCode rule, opens a
 * database connection for the length of the query, and returns the DAStyProduceSale result for
 * that style as JSON.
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
    [ApiAttr("系统管理-款式查询-款式产销率查询")]
    public class BLStyProduceSale : BaseBusiness
    {
        [ApiAttr("system.query.styproducesale.get", "获取款式产销率")]
        public CloudDataEntity GetStyProduceSale()
        {
            var result = new CloudDataEntity();

            string style_id = self.Get("style_id").Value;

            // Validation runs before the connection opens, so an invalid id fails without touching
            // the database.
            self.CheckStringParams("款式编码", style_id, true, RuleEnum.StyleCode);

            using (var _db = self.GetDbBase())
            {
                DAStyProduceSale da = new DAStyProduceSale();
                result.Data = JsonHelper.ModelToJson(da.getStyProduceSale(_db, style_id));
            }

            return result;
        }
    }
}
