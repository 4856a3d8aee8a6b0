// Stand-in for the maker's platform (Cloud.Public.BusinessLogic.domain): the bill-summary
// refreshes. Each Refresh<Bill>(db, id) re-totals that bill from its size lines: every style row
// (u_<bill>style) gets the quantity of its lines (u_<bill>sub, joined by style_code), and the head
// (u_<bill>) the quantity and the amounts at each price, as the copy-bill code totals a bill.
using Cloud.Public;

namespace Cloud.Public.BusinessLogic.domain
{
    /// <summary>
    /// Re-totals a bill's style rows and head from its size lines.
    /// </summary>
    public class BLRefreshSummary
    {
        public void RefreshIndepot(DbFactory db, string id) { Refresh(db, "u_indepot", id, true); }
        public void RefreshIndepotplan(DbFactory db, string id) { Refresh(db, "u_indepotplan", id, true); }
        public void RefreshOutdepot(DbFactory db, string id) { Refresh(db, "u_outdepot", id, true); }
        public void RefreshOutdepotplan(DbFactory db, string id) { Refresh(db, "u_outdepotplan", id, true); }
        public void RefreshIndent(DbFactory db, string id) { Refresh(db, "u_indent", id, true); }
        public void RefreshInventory(DbFactory db, string id) { Refresh(db, "u_inventory", id, true); }
        public void RefreshMake(DbFactory db, string id) { Refresh(db, "u_make", id, true); }
        public void RefreshMove(DbFactory db, string id) { Refresh(db, "u_move", id, true); }
        public void RefreshMoveplan(DbFactory db, string id) { Refresh(db, "u_moveplan", id, true); }
        public void RefreshMsell(DbFactory db, string id) { Refresh(db, "u_msell", id, true); }
        public void RefreshOutindentchk(DbFactory db, string id) { Refresh(db, "u_outindentchk", id, true); }
        public void RefreshOutindentset(DbFactory db, string id) { Refresh(db, "u_outindentset", id, true); }
        public void RefreshOutindentsq(DbFactory db, string id) { Refresh(db, "u_outindentsq", id, true); }
        public void RefreshPlan(DbFactory db, string id) { Refresh(db, "u_plan", id, true); }
        public void RefreshPlansked(DbFactory db, string id) { Refresh(db, "u_plansked", id, true); }
        public void RefreshQuota(DbFactory db, string id) { Refresh(db, "u_quota", id, true); }
        public void RefreshRetail(DbFactory db, string id) { Refresh(db, "u_retail", id, true); }
        public void RefreshSell(DbFactory db, string id) { Refresh(db, "u_sell", id, true); }
        /// <summary>The pick-up sale has no style rows: only its head is re-totalled.</summary>
        public void RefreshSellJh(DbFactory db, string id) { Refresh(db, "u_selljh", id, false); }

        private static void Refresh(DbFactory db, string bill, string id, bool styles)
        {
            if (styles)
            {
                db.Execute(string.Format(@"UPDATE {0}style SET nums = (SELECT COALESCE(SUM(s.nums), 0) FROM {0}sub s
    WHERE s.code = {0}style.code AND s.style_code = {0}style.id)
WHERE code = @id", bill), new { id });
            }
            db.Execute(string.Format(@"UPDATE {0} SET
    znums = (SELECT SUM(nums) FROM {0}sub WHERE code = @id),
    spsums = (SELECT SUM(nums * s_price) FROM {0}sub WHERE code = @id),
    jcsums = (SELECT SUM(nums * j_cost) FROM {0}sub WHERE code = @id),
    xpsums = (SELECT SUM(nums * x_price) FROM {0}sub WHERE code = @id),
    jpsums = (SELECT SUM(nums * j_price) FROM {0}sub WHERE code = @id)
WHERE id = @id", bill), new { id });
        }
    }
}
