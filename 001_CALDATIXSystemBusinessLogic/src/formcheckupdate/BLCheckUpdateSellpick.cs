/*
 * Runs pick-check updates for a bill through DACheckUpdateSellpick. UpdateBox and UpdateJhBox
 * first require the bill's box data (existsTmbox) and throw a ResultException without it.
 * UpdateJhBox and UpdateInventorySub then call updateSellJhSub and refresh the bill through
 * BLRefreshSummary.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.Domain;
using Cloud.Public.DataAccess;
using Cloud.Public.BusinessLogic;
using Cloud.Public.BusinessLogic.domain;
using CALDATIX.System.DataAccess;
using CALDATIX.System.DataAccess.formcheckupdate;

namespace CALDATIX.System.BusinessLogic.formcheckupdate
{
    public class BLCheckUpdateSellpick : BaseBusiness
    {
        #region 构造函数
        ///  <summary>
        /// 构造函数
        ///  </summary>
        public BLCheckUpdateSellpick(CloudParamEntity param)
        {
            this.self.Params = param;
        }
        #endregion

        #region 发货通知单，拣货核查更新
        /// <summary>
        /// 装箱单更新
        /// </summary>
        public void UpdateBox(DbBase db, string bill_id)
        {
            DACheckUpdateSellpick da = new DACheckUpdateSellpick();
            // The check comes before any update call, so a bill without box data is left
            // untouched.
            if (!da.existsTmbox(db, bill_id))
            {
                throw new ResultException("没有录入装箱单，不允许此操作！");
            }
            da.updateSellSub(db, bill_id);
        }

        /// <summary>
        /// 发货通知单，预检查（装箱更新）
        /// </summary>
        public void UpdateJhBox(DbBase db, string bill_id)
        {
            DACheckUpdateSellpick da = new DACheckUpdateSellpick();
            if (!da.existsTmbox(db, bill_id))
            {
                throw new ResultException("没有录入装箱单，不允许此操作！");
            }
            da.updateSellJhSub(db, bill_id);
            //刷新发货通知单数据汇总
            BLRefreshSummary refresh = new BLRefreshSummary();
            // The refresh follows updateSellJhSub on the same db, so it sees the lines as that
            // call left them.
            refresh.RefreshSellJh(db, bill_id);
        }

        /// <summary>
        /// 发货通知单，盘点核查
        /// </summary>
        public void UpdateInventorySub(DbBase db, string bill_id)
        {
            // Unlike UpdateJhBox, this makes no box-existence check before updating.
            DACheckUpdateSellpick da = new DACheckUpdateSellpick();
            da.updateSellJhSub(db, bill_id);
            //刷新发货通知单数据汇总
            BLRefreshSummary refresh = new BLRefreshSummary();
            refresh.RefreshSellJh(db, bill_id);
        }
        #endregion
    }
}
