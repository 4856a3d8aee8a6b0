/*
 * Loads the lines of a reference bill for scan-by-reference entry. Query validates the bill id,
 * chooses a DATmczTableInput query by the screen's menuid, and returns that query's string as
 * Data. Several screens share one query, and each private helper only creates a data-access object
 * and forwards the call.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess.tminput;

namespace CALDATIX.System.BusinessLogic.tminput
{
    /// <summary>
    /// 参照扫描录入
    /// </summary>
    [ApiAttrAttribute("条码扫描-参照单据扫描录入-业务处理")]
    public class BLTmczTableInput: BaseBusiness
    {
        /// <summary>
        /// 获取参照单据明细
        /// </summary>
        /// <returns></returns>
        [ApiAttrAttribute("business.system.tminput.czsub.get", "参照条码扫描单据明细查询")]
        public CloudDataEntity Query()
        {
            CloudDataEntity result = new CloudDataEntity();

            string id = self.Get("id").Value;
            int menuid = self.Get("menuid").ToInt32();
            // The id must be present. The label text and 301 are passed through to
            // CheckStringParams.
            self.CheckStringParams("单据编号", id, true, 301);
            using (DbBase db = self.GetDbBase())
            {
                // Each matching branch returns at once inside the using block, so the connection
                // is disposed on return. An unlisted menuid falls through and returns with Data
                // unset.
                if (menuid == 1020109) //店铺到店铺
                {
                    result.Data = QueryIndepotsubcz(db, id);
                    return result;
                }
                if (menuid == 1020111) //仓库到店铺
                {
                    result.Data = Queryoutdepotsubcz(db, id);
                    return result;
                }
                if (menuid == 1023004) //通知单到成品订单
                {
                    result.Data = Queryoutindentsetsubcz(db, id);
                    return result;
                }

                // Menus 1022003, 2001006 and 3001018 share Querymovesubcz. Menus 1022005, 2001008,
                // 3001036 and 3001039 share Querymsellsubcz.
                if (menuid == 1022003) { result.Data = Querymovesubcz(db, id); return result; }
                if (menuid == 1022005) { result.Data = Querymsellsubcz(db, id); return result; }

                if (menuid == 2001006) { result.Data = Querymovesubcz(db, id); return result; }
                if (menuid == 2001008) { result.Data = Querymsellsubcz(db, id); return result; }

                if (menuid == 3001018) { result.Data = Querymovesubcz(db, id); return result; }
                if (menuid == 3001036 || menuid == 3001039) { result.Data = Querymsellsubcz(db, id); return result; }
                
            }
            return result;
        }

        /// <summary>
        /// The helpers take DbFactory, so the DbBase opened in Query is passed as that type. Each
        /// helper builds a new DATmczTableInput per call.
        /// </summary>
        private string QueryIndepotsubcz(DbFactory db, string id)
        {
            DATmczTableInput DA = new DATmczTableInput();
            return DA.queryIndepotsubcz(db, id);
        }

        private string Queryoutdepotsubcz(DbFactory db, string id)
        {
            DATmczTableInput DA = new DATmczTableInput();
            return DA.queryoutdepotsubcz(db, id);
        }

        private string Queryoutindentsetsubcz(DbFactory db, string id)
        {
            DATmczTableInput DA = new DATmczTableInput();
            return DA.queryoutindentsetsubcz(db, id);
        }

        private string Querymovesubcz(DbFactory db, string id)
        {
            DATmczTableInput DA = new DATmczTableInput();
            return DA.querymovesubcz(db, id);
        }

        private string Querymsellsubcz(DbFactory db, string id)
        {
            DATmczTableInput DA = new DATmczTableInput();
            return DA.querymsellsubcz(db, id);
        }


    }
}
