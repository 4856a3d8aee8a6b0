/*
 * Rebuilds a document's detail rows from the rows that getTmboxsub returns for the same id, with
 * one public method per document kind. Each method runs the same sequence on its own sub table. It
 * calls clearSubNums, passes every returned row, tagged with the document id, to that kind's
 * update call, calls that kind's delete-by-zero method, and finally refreshes the document through
 * BLRefreshSummary. The deletion must follow every update, and the refresh comes last so it sees
 * the final detail rows. All work uses the caller's db, and no method here begins or commits a
 * transaction.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using CALDATIX.System.BusinessLogic;
using CALDATIX.System.DataAccess.formcheckupdate;

namespace CALDATIX.System.BusinessLogic.formcheckupdate
{
    public class BLFormCheckUpdateTmBox : BaseBusiness
    {
        /// <summary>
        /// Only Params is stored, so nothing carries over between calls on the same instance.
        /// </summary>
        public BLFormCheckUpdateTmBox(CloudParamEntity p)
            :base()
        {
            this.Params = p;
        }

        /// <summary>
        /// clearSubNums runs before the loop, so the per-row updates apply to the cleared table.
        /// DeleteIndepotSubNumsByZero runs after the loop, so it sees the result of every update.
        /// RefreshIndepot recomputes the receipt from the surviving u_indepotsub rows.
        /// </summary>
        public void UpdateIndepot(DbFactory db, string id)
        {
            ExistsTmBox(db, id);
            DAFormCheckUpdateTmBox da = new DAFormCheckUpdateTmBox();
            da.clearSubNums(db, "u_indepotsub", id);
            foreach (var item in getTmboxSub(db, id))
            {
                // Each row is tagged with the document id before being handed on, so the update
                // receives id both as an argument and inside the row.
                item.Add("id", id);
                da.updateIndepotSub(db, id, item);
            }
            da.DeleteIndepotSubNumsByZero(db, id);

            Cloud.Public.BusinessLogic.domain.BLRefreshSummary rs = new Cloud.Public.BusinessLogic.domain.BLRefreshSummary();
            rs.RefreshIndepot(db, id);
        }

        /// <summary>
        /// Same sequence as UpdateIndepot, applied to u_indepotplansub and ending with
        /// RefreshIndepotplan.
        /// </summary>
        public void UpdateIndepotplan(DbFactory db, string id)
        {
            ExistsTmBox(db, id);
            DAFormCheckUpdateTmBox da = new DAFormCheckUpdateTmBox();
            da.clearSubNums(db, "u_indepotplansub", id);
            foreach (var item in getTmboxSub(db, id))
            {
                item.Add("id", id);
                da.updateIndepotplanSub(db, id, item);
            }
            da.DeleteIndepotplanSubNumsByZero(db, id);

            Cloud.Public.BusinessLogic.domain.BLRefreshSummary rs = new Cloud.Public.BusinessLogic.domain.BLRefreshSummary();
            rs.RefreshIndepotplan(db, id);
        }

        /// <summary>
        /// Same sequence on u_outdepotsub, ending with RefreshOutdepot.
        /// </summary>
        public void UpdateOutdepot(DbFactory db, string id)
        {
            ExistsTmBox(db, id);
            DAFormCheckUpdateTmBox da = new DAFormCheckUpdateTmBox();
            da.clearSubNums(db, "u_outdepotsub", id);
            foreach (var item in getTmboxSub(db, id))
            {
                item.Add("id", id);
                da.updateOutdepotSub(db, id, item);
            }
            da.DeleteOutdepotSubNumsByZero(db, id);

            Cloud.Public.BusinessLogic.domain.BLRefreshSummary rs = new Cloud.Public.BusinessLogic.domain.BLRefreshSummary();
            rs.RefreshOutdepot( db, id);
        }

        /// <summary>
        /// Same sequence on u_outindentsqsub, ending with RefreshOutindentsq.
        /// </summary>
        public void UpdateOutindentsq(DbFactory db, string id)
        {
            ExistsTmBox(db, id);
            DAFormCheckUpdateTmBox da = new DAFormCheckUpdateTmBox();
            da.clearSubNums(db, "u_outindentsqsub", id);
            foreach (var item in getTmboxSub(db, id))
            {
                item.Add("id", id);
                da.updateOutindentsqSub(db, id, item);
            }
            da.DeleteOutindentSQSubNumsByZero(db, id);

            Cloud.Public.BusinessLogic.domain.BLRefreshSummary rs = new Cloud.Public.BusinessLogic.domain.BLRefreshSummary();
            rs.RefreshOutindentsq( db, id);
        }

        /// <summary>
        /// Same sequence on u_sellsub, ending with RefreshSell.
        /// </summary>
        public void UpdateSell(DbFactory db, string id)
        {
            ExistsTmBox(db, id);
            DAFormCheckUpdateTmBox da = new DAFormCheckUpdateTmBox();
            da.clearSubNums(db, "u_sellsub", id);
            foreach (var item in getTmboxSub(db, id))
            {
                item.Add("id", id);
                da.updateSellSub(db, id, item);
            }
            da.DeleteSellSubNumsByZero(db, id);

            Cloud.Public.BusinessLogic.domain.BLRefreshSummary rs = new Cloud.Public.BusinessLogic.domain.BLRefreshSummary();
            rs.RefreshSell(db, id);
        }

        /// <summary>
        /// Same sequence on u_outindentsetsub, ending with RefreshOutindentset.
        /// </summary>
        public void UpdateOutindentset(DbFactory db, string id)
        {
            ExistsTmBox(db, id);
            DAFormCheckUpdateTmBox da = new DAFormCheckUpdateTmBox();
            da.clearSubNums(db, "u_outindentsetsub", id);
            foreach (var item in getTmboxSub(db, id))
            {
                item.Add("id", id);
                da.updateOutindentsetSub(db, id, item);
            }
            da.DeleteOutindentSetSubNumsByZero(db, id);

            Cloud.Public.BusinessLogic.domain.BLRefreshSummary rs = new Cloud.Public.BusinessLogic.domain.BLRefreshSummary();
            rs.RefreshOutindentset( db, id);
        }

        /// <summary>
        /// Same sequence on u_movesub; the summary is refreshed with RefreshMove.
        /// </summary>
        public void UpdateMoveset(DbFactory db, string id)
        {
            ExistsTmBox(db, id);
            DAFormCheckUpdateTmBox da = new DAFormCheckUpdateTmBox();
            da.clearSubNums(db, "u_movesub", id);
            foreach (var item in getTmboxSub(db, id))
            {
                item.Add("id", id);
                da.updateMovesetSub(db, id, item);
            }
            da.DeleteMoveSubNumsByZero(db, id);

            Cloud.Public.BusinessLogic.domain.BLRefreshSummary rs = new Cloud.Public.BusinessLogic.domain.BLRefreshSummary();
            rs.RefreshMove( db, id);
        }

        /// <summary>
        /// Same sequence on u_msellsub, ending with RefreshMsell.
        /// </summary>
        public void UpdateMsellset(DbFactory db, string id)
        {
            ExistsTmBox(db, id);
            DAFormCheckUpdateTmBox da = new DAFormCheckUpdateTmBox();
            da.clearSubNums(db, "u_msellsub", id);
            foreach (var item in getTmboxSub(db, id))
            {
                item.Add("id", id);
                da.updateMsellsetSub(db, id, item);
            }
            da.DeleteMSellSubNumsByZero(db, id);

            Cloud.Public.BusinessLogic.domain.BLRefreshSummary rs = new Cloud.Public.BusinessLogic.domain.BLRefreshSummary();
            rs.RefreshMsell(db, id);
        }

        private void ExistsTmBox(DbFactory db, string id)
        {
        }

        /// <summary>
        /// Uses a fresh DAFormCheckUpdateTmBox and is called once by each Update method, as the
        /// source of its foreach.
        /// </summary>
        private DbArray getTmboxSub(DbFactory db, string id)
        {
            DAFormCheckUpdateTmBox da = new DAFormCheckUpdateTmBox();
            return da.getTmboxsub(db, id);
        }

        /// <summary>
        /// Differs from the other methods by taking a DbBase and clearing u_inventorysub through
        /// clearSubNums2 rather than clearSubNums. The rest of the sequence, ending with
        /// RefreshInventory, is the same.
        /// </summary>
        public void UpdateInventoryBox(DbBase db, string id)
        {
            ExistsTmBox(db, id);
            DAFormCheckUpdateTmBox da = new DAFormCheckUpdateTmBox();
            da.clearSubNums2(db, "u_inventorysub", id);
            foreach (var item in getTmboxSub(db, id))
            {
                item.Add("id", id);
                da.updateInventorySub(db, id, item);
            }
            da.DeleteInvertorySubNumsByZero(db, id);

            Cloud.Public.BusinessLogic.domain.BLRefreshSummary rs = new Cloud.Public.BusinessLogic.domain.BLRefreshSummary();
            rs.RefreshInventory(db, id);
        }
    }
}
