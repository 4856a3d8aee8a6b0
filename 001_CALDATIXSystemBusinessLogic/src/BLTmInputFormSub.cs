/*
 * Reads, edits and adds the detail lines of a document identified by an id and a numeric menuid.
 * Query returns the lines, Edit passes a new nums for one clothing_id, and Add either attaches a
 * line to an existing group, updates nums, or writes a new sub row and style row pair. Each method
 * chooses its data-access calls by comparing menuid with its own list of fixed values, so one
 * menuid can be routed differently in each method. Edit and Add run in a single transaction that
 * they commit themselves, and most of their branches call a BLRefreshSummary method for the same
 * document id after writing.
 */
using System.Data;
using System.Text;
using Cloud.Public;
using Cloud.Public.BusinessLogic.domain;
using Cloud.Public.DataAccess;
using VSetSDK;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess;
using CALDATIX.System.BusinessLogic.tminput;
using CALDATIX.System.BusinessLogic;

namespace CALDATIX.System.BusinessLogic
{
    /// <summary>
    /// Edit and Add keep id and menuid in instance state, filled at the start of each call; Query
    /// reads the same two values into locals and never touches the fields.
    /// </summary>
    [ApiAttr("系统管理-条码扫描录入单据明细-业务")]
    public class BLTmInputFormSub : BaseBusiness
    {
        /// <summary>
        /// Document id taken from self.Get("id") at the start of Edit and Add; every DAO,
        /// BLTminputInventory and refresh call in those methods receives it, and Add also stores it
        /// as the code of each row it builds.
        /// </summary>
        private string id { get; set;}
        /// <summary>
        /// Converted with ToInt32 and compared only against fixed literals; a value matching none
        /// of the branches in Edit or Add produces a transaction that is begun and committed with
        /// no writes.
        /// </summary>
        private int menuid { get; set; }

        /// <summary>
        /// Builds a CloudDataEntity and fills its Data from one reader chosen by menuid, using two
        /// switches in turn: the first returns early for two inventory values through
        /// BLTminputInventory, the second covers the rest through DAFormSubview. A menuid that
        /// matches neither switch returns the entity with Data never assigned. Unlike Edit and Add,
        /// no transaction is begun here.
        /// </summary>
        [ApiAttr("system.formsub.tminput.query", "查询业务单据明细")]
        public CloudDataEntity Query()
        {
            string g_id = self.Get("id").Value;
            // Same label, flag and 301 argument that Edit and Add pass for this value; here the
            // check comes before menuid is read, whereas Edit and Add read both values first.
            self.CheckStringParams("单据编号", g_id, true, 301);

            // Kept as a local, so Query leaves the menuid field untouched; its value decides both
            // which switch answers and which reader runs.
            int g_menuid = self.Get("menuid").ToInt32();

            CloudDataEntity cde = new CloudDataEntity();
            // The using block disposes db on every exit, including the two early returns inside
            // the first switch.
            using (DbBase db = self.GetDbBase())
            {
                // Only 1020113 and 2001013 are handled here; the other four values that Edit and
                // Add send to BLTminputInventory (1020114, 3001022, 3001023, 3001024) fall through
                // to the DAFormSubview switch instead.
                switch (g_menuid)
                {
                    case 1020113:
                        BLTminputInventory bl = new BLTminputInventory();
                        cde.Data = bl.Query(db, g_id);
                        return cde;
                    // Behaves exactly like 1020113. Cases of one switch share a single scope in
                    // C#, so the name bl cannot be declared again and a second local is used.
                    case 2001013:
                        BLTminputInventory bl2 = new BLTminputInventory();
                        cde.Data = bl2.Query(db, g_id);
                        return cde;
                }

                // Created only after the early returns, so the two inventory cases never
                // instantiate it; one instance serves whichever case matches below.
                DAFormSubview da = new DAFormSubview();

                // Each case assigns one result to cde.Data and breaks, so exactly one reader runs
                // for a matched value. Many values share a reader; for example GetIndentSub
                // answers 1020101 to 1020105, 2001004, 2001005 and five 3001xxx values. A value
                // absent from both switches, such as 1020112, leaves Data unset.
                switch (g_menuid)
                {
                    case 1020106:
                        cde.Data = da.GetPlanSub(db, g_id);
                        break;
                    case 1020115:
                        cde.Data = da.GetMakeSub(db, g_id);
                        break;
                    case 1020107:
                        cde.Data = da.GetPlanSkedSub(db, g_id);
                        break;
                    case 1020108:
                        cde.Data = da.GetIndepotPlanSub(db, g_id);
                        break;
                    case 1020109:
                        cde.Data = da.GetIndepotSub(db, g_id);
                        break;
                    case 1020110:
                        cde.Data = da.GetOutdepotPlanSub(db, g_id);
                        break;
                    case 1020111:
                        cde.Data = da.GetOutdepotSub(db, g_id);
                        break;
                    // Five consecutive menuids share the indent reader; the same reader is reached
                    // again by the 2001004/2001005 and 3001001/3001002/3001005/3001006/3001007
                    // cases below.
                    case 1020101:
                    case 1020102:
                    case 1020103:
                    case 1020104:
                    case 1020105:
                        cde.Data = da.GetIndentSub(db, g_id);
                        break;
                    case 1021001:
                        cde.Data = da.GetQuotaSub(db, g_id);
                        break;
                    case 1021002:
                    case 1021003:
                        cde.Data = da.GetSellSub(db, g_id);
                        break;
                    // Both values read through GetMovePlanSub, while 1022003 just after reads
                    // through GetMoveSub; Edit and Add keep the same split between their move-plan
                    // and move methods.
                    case 1022001:
                    case 1022002:
                        cde.Data = da.GetMovePlanSub(db, g_id);
                        break;
                    case 1022003:
                        cde.Data = da.GetMoveSub(db, g_id);
                        break;
                    case 1022005:
                        cde.Data = da.GetMSellSub(db, g_id);
                        break;
                    case 1023001:
                    case 1023002:
                        cde.Data = da.GetOutIndentsqSub(db, g_id);
                        break;
                    case 1023003:
                        cde.Data = da.GetOutIndentchkSub(db, g_id);
                        break;
                    case 1023004:
                        cde.Data = da.GetOutIndentsetSub(db, g_id);
                        break;
                    // Here both values read through GetInventoryStockSub, but Edit and Add route
                    // 1020114 to BLTminputInventory and 1020117 to the stock-check methods, so the
                    // reader and the writer for these menuids come from different classes.
                    case 1020114:
                    case 1020117:
                        cde.Data = da.GetInventoryStockSub(db, g_id);
                        break;
                    case 1021008:
                    case 1021009:
                        cde.Data = da.GetRetailSub(db, g_id);
                        break;
                    // The 2001xxx cases reuse readers of the 102xxxx range: 2001004/2001005 read
                    // like 1020101-1020105, 2001006 like 1022003, 2001008 like 1022005, 2001011
                    // like 1023001, 2001012 like 1023004 and 2001014 like 1020114.
                    case 2001004:
                    case 2001005:
                        cde.Data = da.GetIndentSub(db, g_id);
                        break;
                    case 2001006:
                        cde.Data = da.GetMoveSub(db, g_id);
                        break;
                    case 2001008:
                        cde.Data = da.GetMSellSub(db, g_id);
                        break;
                    case 2001011:
                        cde.Data = da.GetOutIndentsqSub(db, g_id);
                        break;
                    case 2001012:
                        cde.Data = da.GetOutIndentsetSub(db, g_id);
                        break;
                    case 2001014:
                        cde.Data = da.GetInventoryStockSub(db, g_id);
                        break;
                    // The 3001xxx values are not consecutive per reader: 3001001, 3001002 and
                    // 3001005-3001007 read indents, while 3001003 reads through GetOutIndentsqSub
                    // and 3001004 through GetOutIndentsetSub further down.
                    case 3001001:
                    case 3001002:
                    case 3001005:
                    case 3001006:
                    case 3001007:
                        cde.Data = da.GetIndentSub(db, g_id);
                        break;
                    case 3001008:
                        cde.Data = da.GetQuotaSub(db, g_id);
                        break;
                    case 3001009:
                        cde.Data = da.GetSellSub(db, g_id);
                        break;
                    case 3001017:
                    case 3001038:
                        cde.Data = da.GetMovePlanSub(db, g_id);
                        break;
                    case 3001018:
                        cde.Data = da.GetMoveSub(db, g_id);
                        break;
                    case 3001036:
                    case 3001039:
                        cde.Data = da.GetMSellSub(db, g_id);
                        break;
                    // Three values share the outindentsq reader; Edit and Add treat the same three
                    // values as a group for their outindentsq writes.
                    case 3001003:
                    case 3001012:
                    case 3001013:
                        cde.Data = da.GetOutIndentsqSub(db, g_id);
                        break;
                    case 3001014:
                        cde.Data = da.GetOutIndentchkSub(db, g_id);
                        break;
                    case 3001004:
                    case 3001015:
                        cde.Data = da.GetOutIndentsetSub(db, g_id);
                        break;
                    case 3001020:
                    case 3001021:
                        cde.Data = da.GetRetailSub(db, g_id);
                        break;
                    // The only case that calls GetInventorySub; Edit and Add send 3001024 to
                    // BLTminputInventory instead.
                    case 3001024:
                        cde.Data = da.GetInventorySub(db, g_id);
                        break;
                    // Query reads these two through GetInventoryStockSub, while Edit and Add
                    // handle 3001022 and 3001023 in their BLTminputInventory branch.
                    case 3001022:
                    case 3001023:
                        cde.Data = da.GetInventoryStockSub(db, g_id);
                        break;
                }
            }

            // Reached for every value except 1020113 and 2001013, after db has been disposed; Data
            // holds whatever the matched reader returned or was never assigned.
            return cde;
        }

        /// <summary>
        /// Passes a new nums for one clothing_id on document id to the writer chosen by menuid,
        /// then refreshes that document's summary, all in one transaction on one DbBase. Six
        /// menuids take an early path through BLTminputInventory; the rest are tested by a chain of
        /// independent if statements. No value appears in two of those conditions, so at most one
        /// block runs.
        /// </summary>
        [ApiAttr("system.formsub.tminput.edit", "修改业务单据明细")]
        public void Edit()
        {
            // Both fields are assigned before the id check, the reverse of Query's order; all
            // later calls read them from the fields.
            this.id = self.Get("id").Value;
            this.menuid = self.Get("menuid").ToInt32();

            self.CheckStringParams("单据编号", this.id, true, 301);
            using (DbBase db = self.GetDbBase())
            {
                // o carries the three values Edit uses: nums, clothing_id and style_id.
                DbObject o = self.GetDbObject;

                // nums is read with GetInt32 and wrapped as the single property of an anonymous
                // object; this same object is handed to EditNums and to every Edit* call below, so
                // each writer sees nums as an int.
                var ls_nums = new { nums = o.GetInt32("nums") };
                string clothing_id = o.GetString("clothing_id");
                // style_id is read for every menuid but used only by the BLTminputInventory
                // branch; the DATmInputFormSub blocks read clothing_id from o again rather than
                // using the local above.
                string style_id = o.GetString("style_id");

                // Begun before any branch, so the write and the refresh of a block commit
                // together. Both values are read from o before this point, so reading them opens
                // nothing.
                db.BeginTransaction();

                // One instance serves all blocks except the outindentsq ones; each Refresh* call
                // runs after its block's write, so it sees the changed nums inside the same open
                // transaction.
                BLRefreshSummary refresh = new BLRefreshSummary();

                // Covers one or more values from each range: 1020113, 1020114, 2001013, 3001022,
                // 3001023 and 3001024. Add tests exactly the same six values, whereas Query routes
                // only 1020113 and 2001013 to BLTminputInventory.
                if (this.menuid == 1020113 || this.menuid == 1020114 ||
                    this.menuid == 2001013 || this.menuid == 3001022 ||
                    this.menuid == 3001023 || this.menuid == 3001024
                    )
                {
                    BLTminputInventory bl = new BLTminputInventory();
                    // EditNums receives style_id as well as clothing_id, while the
                    // DATmInputFormSub writers below receive clothing_id alone.
                    bl.EditNums(db, ls_nums, this.id, clothing_id, style_id);
                    // The inventory refresh follows EditNums; 1020117 and 2001014 below reach the
                    // same RefreshInventory through EditStockCheckSub.
                    refresh.RefreshInventory(db, this.id);

                    // The return skips the Commit at the end of the method, so this branch commits
                    // its own work first.
                    db.Commit();
                    return;
                }

                // Only the non-inventory path creates the DAO; all blocks share this instance.
                DATmInputFormSub dao = new DATmInputFormSub();

                // Each block pairs one DATmInputFormSub Edit* call with the matching refresh,
                // always writer first, with the same arguments: the nums wrapper, clothing_id from
                // o and this.id. For 1020106 the pair is EditPlanSub and RefreshPlan.
                if (this.menuid == 1020106)
                {
                    dao.EditPlanSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshPlan(db, this.id);
                }

                // Make pair: EditMakeSub then RefreshMake; the refresh receives only db and the
                // document id, not the clothing_id just edited.
                if (this.menuid == 1020115)
                {
                    dao.EditMakeSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshMake(db, this.id);
                }

                // Plan-sked pair: EditPlanSkedSub then RefreshPlansked.
                if (this.menuid == 1020107)
                {
                    dao.EditPlanSkedSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshPlansked(db, this.id);
                }

                // Indepot-plan pair: EditIndepotPlanSub then RefreshIndepotplan.
                if (this.menuid == 1020108)
                {
                    dao.EditIndepotPlanSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshIndepotplan(db, this.id);
                }

                // Indepot pair: EditIndepotSub then RefreshIndepot.
                if (this.menuid == 1020109)
                {
                    dao.EditIndepotSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshIndepot(db, this.id);
                }

                // Outdepot-plan pair: EditOutdepotPlanSub then RefreshOutdepotplan.
                if (this.menuid == 1020110)
                {
                    dao.EditOutdepotPlanSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshOutdepotplan(db, this.id);
                }

                // Outdepot pair: EditOutdepotSub then RefreshOutdepot.
                if (this.menuid == 1020111)
                {
                    dao.EditOutdepotSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshOutdepot(db, this.id);
                }

                // Five menuids share the indent pair; the 2001004/2001005 block and the five-value
                // 3001xxx block below call the same EditIndentSub and RefreshIndent.
                if (this.menuid == 1020101 ||
                   this.menuid == 1020102 ||
                   this.menuid == 1020103 ||
                   this.menuid == 1020104 ||
                   this.menuid == 1020105)
                {
                    dao.EditIndentSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshIndent(db, this.id);
                }

                // Quota pair, also used for 3001008 further down.
                if (this.menuid == 1021001)
                {
                    dao.EditQuotaSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshQuota(db, this.id);
                }

                // Sell pair, also used for 3001009.
                if (this.menuid == 1021002 ||
                   this.menuid == 1021003)
                {
                    dao.EditSellSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshSell(db, this.id);
                }

                // Move-plan pair, also used for 3001017 and 3001038.
                if (this.menuid == 1022001 ||
                   this.menuid == 1022002)
                {
                    dao.EditMovePlanSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshMoveplan(db, this.id);
                }

                // Move pair, also used for 2001006 and 3001018.
                if (this.menuid == 1022003)
                {
                    dao.EditMoveSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshMove(db, this.id);
                }

                // MSell pair, also used for 2001008, 3001036 and 3001039.
                if (this.menuid == 1022005)
                {
                    dao.EditMSellSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshMsell(db, this.id);
                }

                // All three outindentsq blocks create a separate BLRefreshSummary for their
                // refresh instead of using refresh; the arguments are the same db and this.id as
                // every other refresh.
                if (this.menuid == 1023001 ||
                    this.menuid == 1023002)
                {
                    dao.EditOutIndentsqSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    BLRefreshSummary refreshbl = new BLRefreshSummary();
                    refreshbl.RefreshOutindentsq(db, this.id);
                }

                // Outindentchk pair, also used for 3001014; this is one of the values Query also
                // routes to its own outindentchk reader.
                if (this.menuid == 1023003)
                {
                    dao.EditOutIndentchkSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshOutindentchk(db, this.id);
                }

                // Outindentset pair, also used for 2001012, 3001004 and 3001015.
                if (this.menuid == 1023004)
                {
                    dao.EditOutIndentsetSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshOutindentset(db, this.id);
                }

                // Retail pair, also used for 3001020 and 3001021.
                if (this.menuid == 1021008 ||
                    this.menuid == 1021009)
                {
                    dao.EditRetailSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshRetail(db, this.id);
                }

                // 1020117 writes through EditStockCheckSub but refreshes with RefreshInventory,
                // the refresh of the BLTminputInventory branch; 2001014 below uses the same pair.
                if (this.menuid == 1020117)
                {
                    dao.EditStockCheckSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshInventory(db, this.id);
                }

                // From here the 2001xxx and 3001xxx blocks reuse the 102xxxx writer and refresh
                // pairs; only the tested values differ, so a change to one pair's arguments
                // applies to every block that calls it.
                if (this.menuid == 2001004 || this.menuid == 2001005)
                {
                    dao.EditIndentSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshIndent(db, this.id);
                }

                // Same calls as the 1022003 block.
                if (this.menuid == 2001006)
                {
                    dao.EditMoveSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshMove(db, this.id);
                }

                // Same calls as the 1022005 block.
                if (this.menuid == 2001008)
                {
                    dao.EditMSellSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshMsell(db, this.id);
                }

                // Same calls as the 1023001/1023002 block, again with a separate BLRefreshSummary
                // instance.
                if (this.menuid == 2001011)
                {
                    dao.EditOutIndentsqSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    BLRefreshSummary refreshbl = new BLRefreshSummary();
                    refreshbl.RefreshOutindentsq(db, this.id);
                }

                // Same calls as the 1023004 block.
                if (this.menuid == 2001012)
                {
                    dao.EditOutIndentsetSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshOutindentset(db, this.id);
                }

                // Same calls as the 1020117 block: stock-check writer, inventory refresh.
                if (this.menuid == 2001014)
                {
                    dao.EditStockCheckSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshInventory(db, this.id);
                }

                // Five 3001xxx values share the indent pair; 3001003 and 3001004, numerically
                // between them, go to the outindentsq and outindentset blocks instead.
                if (this.menuid == 3001001 ||
                    this.menuid == 3001002 ||
                    this.menuid == 3001005 ||
                    this.menuid == 3001006 ||
                    this.menuid == 3001007)
                {
                    dao.EditIndentSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshIndent(db, this.id);
                }

                // Same calls as the 1021001 block.
                if (this.menuid == 3001008)
                {
                    dao.EditQuotaSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshQuota(db, this.id);
                }

                // Same calls as the 1021002/1021003 block.
                if (this.menuid == 3001009)
                {
                    dao.EditSellSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshSell(db, this.id);
                }

                // Two non-adjacent values share the move-plan pair.
                if (this.menuid == 3001017 ||
                    this.menuid == 3001038)
                {
                    dao.EditMovePlanSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshMoveplan(db, this.id);
                }

                // Same calls as the 1022003 and 2001006 blocks.
                if (this.menuid == 3001018)
                {
                    dao.EditMoveSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshMove(db, this.id);
                }

                // Same calls as the 1022005 and 2001008 blocks.
                if (this.menuid == 3001036 ||
                    this.menuid == 3001039)
                {
                    dao.EditMSellSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshMsell(db, this.id);
                }

                // Three values share the outindentsq pair, with its own BLRefreshSummary instance
                // like the other two outindentsq blocks.
                if (this.menuid == 3001003 ||
                    this.menuid == 3001012 ||
                    this.menuid == 3001013
                    )
                {
                    dao.EditOutIndentsqSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    BLRefreshSummary refreshbl = new BLRefreshSummary();
                    refreshbl.RefreshOutindentsq(db, this.id);
                }

                // Same calls as the 1023003 block.
                if (this.menuid == 3001014)
                {
                    dao.EditOutIndentchkSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshOutindentchk(db, this.id);
                }

                // Same calls as the 1023004 and 2001012 blocks.
                if (this.menuid == 3001004 ||
                    this.menuid == 3001015)
                {
                    dao.EditOutIndentsetSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshOutindentset(db, this.id);
                }

                // Last block; same calls as the 1021008/1021009 block.
                if (this.menuid == 3001020
                    || this.menuid == 3001021)
                {
                    dao.EditRetailSub(db, ls_nums, o.GetString("clothing_id"), this.id);
                    refresh.RefreshRetail(db, this.id);
                }

                // Reached by every non-inventory menuid, matched or not; the inventory branch
                // committed and returned earlier and never gets here.
                db.Commit();
            }
        }

        /// <summary>
        /// Adds one line for clothing_id to document id. For most menus a Check* call decides the
        /// path: on true the new line joins an existing group by taking that row's id as its
        /// style_code; on false a new sub row and a new style row are written, linked by one fresh
        /// id. The outindentsq menus update nums on true, and six inventory menus go through
        /// BLTminputInventory. Everything runs in one transaction committed either in the inventory
        /// branch or at the end.
        /// </summary>
        [ApiAttr("system.formsub.tminput.add", "添加业务单据明细")]
        public void Add()
        {
            // As in Edit, both fields are set before the id check.
            this.id = self.Get("id").Value;
            this.menuid = self.Get("menuid").ToInt32();

            self.CheckStringParams("单据编号", this.id, true, 301);
            using (DbBase db = self.GetDbBase())
            {
                // o supplies every value used below: clothing_id, nums, j_cost, j_price, x_price,
                // discount, s_price and comment; the inventory path also reads style_id, and its
                // addSub receives o whole.
                DbObject o = self.GetDbObject;

                // Begun before the DAO exists, unlike Edit, because the inventory branch below
                // also needs dao for its check.
                db.BeginTransaction();

                DATmInputFormSub dao = new DATmInputFormSub();

                // The same six values as Edit's inventory branch. The check receives clothing_id,
                // the document id and the whole self.Params, and its result selects between a
                // quantity update and an addSub insert.
                if (this.menuid == 1020113 || this.menuid == 1020114 ||
                    this.menuid == 2001013 || this.menuid == 3001022 ||
                    this.menuid == 3001023 || this.menuid == 3001024
                    )
                {
                    BLTminputInventory bl = new BLTminputInventory();

                    if (dao.CheckInventoryCheckSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        // On true the request's nums is wrapped exactly as Edit wraps it and goes
                        // to EditNums with clothing_id and style_id, followed by RefreshInventory,
                        // so this path matches Edit's inventory branch call for call.
                        var ls_nums = new { nums = o.GetInt32("nums") };
                        bl.EditNums(db, ls_nums, this.id, o.GetString("clothing_id"), o.GetString("style_id"));
                        new BLRefreshSummary().RefreshInventory(db, this.id);
                    }
                    else
                    {
                        // On false the whole o goes to addSub; this method calls no
                        // RefreshInventory on this path.
                        bl.addSub(db, o, this.id);
                    }

                    // The return skips the final Commit, so the branch commits here.
                    db.Commit();
                    return;
                }

                if (this.menuid == 1020106)
                {
                    // CheckPlanSub chooses between two kinds of insert. When it returns true, one
                    // more line is attached to the row that GetPlanSub finds for this clothing_id
                    // on this document. When it returns false, a new group is written: a sub row
                    // and a style row whose fresh id is the line's style_code. self.Params is
                    // passed through whole.
                    if (dao.CheckPlanSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        // This line is reached only when the check returns true. The row read here
                        // gives its own id as the style_code, so the new line joins that row's
                        // group and no style row is written in this branch.
                        DbObject plansub = dao.GetPlanSub(db, o.GetString("clothing_id"), this.id);

                        // nums is converted with GetInt32 on this path, while the new-group path
                        // below passes o.GetValue("nums") unconverted; the line id is a new
                        // self.NewId read.
                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = plansub.GetValue("j_cost"), j_price = plansub.GetValue("j_price"),
                            x_price = plansub.GetValue("x_price"), discount = plansub.GetValue("discount"),
                            s_price = plansub.GetValue("s_price"), comment = plansub.GetValue("comment") };

                        dao.AddPlanSub(db, add);
                    }
                    else
                    {
                        // Read once and used twice, as the sub row's style_code and as the style
                        // row's id; the sub row's own id is a separate self.NewId read.
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddPlanSub(db, asub);

                        // Looked up after AddPlanSub, in the same transaction, with clothing_id
                        // and the document id rather than subid; only its boxid and style_id are
                        // used.
                        DbObject fi = dao.GetPlanStyle(db, o.GetString("clothing_id"), this.id);

                        // boxid is "L" plus the looked-up boxid left-padded with zeros to at least
                        // five characters: "42" becomes "L00042", while "123456" becomes "L123456"
                        // because PadLeft never shortens. style_id also comes from fi; all
                        // remaining values of the style row are the request's.
                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddPlanStyle(db, str);
                    }

                    // Runs after either branch, inside the same transaction, so one refresh covers
                    // both an attached line and a new group.
                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshPlan(db, this.id);
                }

                // Same two-branch shape as the plan block, with the Make methods and RefreshMake.
                if (this.menuid == 1020115)
                {
                    if (dao.CheckMakeSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject makesub = dao.GetMakeSub(db, o.GetString("clothing_id"), this.id);

                        // Unlike the plan block, the prices and comment here come from the request
                        // even when an existing row was found. The existing row supplies only its
                        // id as the style_code.
                        var add = new { id = self.NewId, code = this.id, style_code = makesub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMakeSub(db, add);
                    }
                    else
                    {
                        // Example: if subid reads as A and the next NewId read gives B, AddMakeSub
                        // writes a row with id B and style_code A, and AddMakeStyle writes a row
                        // with id A; a later true-branch line would take the found row's id as its
                        // style_code.
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMakeSub(db, asub);

                        // Called after AddMakeSub with clothing_id and the document id, as in
                        // every new-group path; its boxid and style_id feed the style row.
                        DbObject fi = dao.GetMakeStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMakeStyle(db, str);
                    }

                    // Runs after both branches; every non-inventory block ends this way with its
                    // own refresh.
                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshMake(db, this.id);
                }

                // From here most blocks follow the make block: on true only the found row's id is
                // taken, and prices and comment come from the request.
                if (this.menuid == 1020107)
                {
                    if (dao.CheckPlanSkedSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        // Only the id of the returned row is read here; its prices are not used.
                        DbObject plansub = dao.GetPlanSkedSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddPlanSkedSub(db, add);
                    }
                    else
                    {
                        // Same sub and style pairing through subid as in the make block, with the
                        // plan-sked methods.
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddPlanSkedSub(db, asub);

                        DbObject fi = dao.GetPlanSkedStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddPlanSkedStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    // Plan-sked refresh, the same one Edit runs for 1020107.
                    refresh.RefreshPlansked(db, this.id);
                }

                // Indepot-plan methods, make-block pattern, RefreshIndepotplan at the end.
                if (this.menuid == 1020108)
                {
                    if (dao.CheckIndepotPlanSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetIndepotPlanSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndepotPlanSub(db, add);
                    }
                    else
                    {
                        // New-group path: AddIndepotPlanSub, then GetIndepotPlanStyle, then
                        // AddIndepotPlanStyle, in that order.
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndepotPlanSub(db, asub);

                        DbObject fi = dao.GetIndepotPlanStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndepotPlanStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshIndepotplan(db, this.id);
                }

                // Indepot methods, make-block pattern, RefreshIndepot at the end.
                if (this.menuid == 1020109)
                {
                    if (dao.CheckIndepotSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetIndepotSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndepotSub(db, add);
                    }
                    else
                    {
                        // Same order as every new-group path: sub row written before the style
                        // lookup.
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndepotSub(db, asub);

                        DbObject fi = dao.GetIndepotStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndepotStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshIndepot(db, this.id);
                }

                // Outdepot-plan methods, make-block pattern, RefreshOutdepotplan at the end.
                if (this.menuid == 1020110)
                {
                    if (dao.CheckOutdepotPlanSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetOutdepotPlanSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutdepotPlanSub(db, add);
                    }
                    else
                    {
                        // The sub row's nums is o.GetValue unconverted, as in every new-group
                        // path; only the true branch converts with GetInt32.
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutdepotPlanSub(db, asub);

                        DbObject fi = dao.GetOutdepotPlanStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutdepotPlanStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshOutdepotplan(db, this.id);
                }

                // Outdepot methods, make-block pattern, RefreshOutdepot at the end.
                if (this.menuid == 1020111)
                {
                    if (dao.CheckOutdepotSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetOutdepotSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutdepotSub(db, add);
                    }
                    else
                    {
                        // Same sub and style pairing through subid.
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutdepotSub(db, asub);

                        DbObject fi = dao.GetOutdepotStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutdepotStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshOutdepot(db, this.id);
                }

                // Five menuids share the indent methods; 2001004/2001005 and five 3001xxx values
                // repeat this block call for call.
                if (this.menuid == 1020101
                || this.menuid == 1020102
                || this.menuid == 1020103
                || this.menuid == 1020104
                || this.menuid == 1020105)
                {
                    if (dao.CheckIndentSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetIndentSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndentSub(db, add);
                    }
                    else
                    {
                        // The style row's nums and prices repeat the sub row's request values, so
                        // both rows of a new group start with the same figures.
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndentSub(db, asub);

                        DbObject fi = dao.GetIndentStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndentStyle(db, str);
                    }

                    // RefreshIndent, the same refresh Edit uses for these values.
                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshIndent(db, this.id);
                }

                // Quota methods with request prices on true; 3001008 repeats this block.
                if (this.menuid == 1021001)
                {
                    if (dao.CheckQuotaSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetQuotaSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddQuotaSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddQuotaSub(db, asub);

                        DbObject fi = dao.GetQuotaStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddQuotaStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshQuota(db, this.id);
                }

                // Sell methods; 3001009 repeats this block.
                if (this.menuid == 1021002 ||
                   this.menuid == 1021003)
                {
                    if (dao.CheckSellSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetSellSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddSellSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddSellSub(db, asub);

                        DbObject fi = dao.GetSellStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddSellStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshSell(db, this.id);
                }

                // Move-plan methods; 3001017 and 3001038 repeat this block.
                if (this.menuid == 1022001 ||
                    this.menuid == 1022002)
                {
                    if (dao.CheckMovePlanSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetMovePlanSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMovePlanSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMovePlanSub(db, asub);

                        DbObject fi = dao.GetMovePlanStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMovePlanStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshMoveplan(db, this.id);
                }

                // Move methods; 2001006 and 3001018 repeat this block.
                if (this.menuid == 1022003)
                {
                    if (dao.CheckMoveSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetMoveSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMoveSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMoveSub(db, asub);

                        DbObject fi = dao.GetMoveStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMoveStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshMove(db, this.id);
                }

                // MSell methods; 2001008, 3001036 and 3001039 repeat this block.
                if (this.menuid == 1022005)
                {
                    if (dao.CheckMSellSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetMSellSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMSellSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMSellSub(db, asub);

                        DbObject fi = dao.GetMSellStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMSellStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshMsell(db, this.id);
                }

                if (this.menuid == 1023001 ||
                    this.menuid == 1023002)
                {
                    // Unlike every other Check* block, the true branch makes no Get*Sub lookup and
                    // writes no new line; 2001011 and the 3001003/3001012/3001013 block share this
                    // behaviour.
                    if (dao.CheckOutIndentsqSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        // The parameter object carries only code, clothing_id and nums. No new id
                        // is drawn in this branch.
                        dao.UpdateOutindentsqsub(db, new { code = this.id, clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums") });
                    }
                    else
                    {
                        // The false branch inserts sub and style rows exactly as the other blocks
                        // do, so only the true branch is special here.
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsqSub(db, asub);

                        DbObject fi = dao.GetOutIndentsqStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsqStyle(db, str);
                    }

                    // Unlike Edit's outindentsq blocks, Add uses a separate BLRefreshSummary
                    // instance created here, as every Add block does.
                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshOutindentsq(db, this.id);
                }

                // Outindentchk methods, make-block pattern; 3001014 repeats this block.
                if (this.menuid == 1023003)
                {
                    if (dao.CheckOutIndentchkSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetOutIndentchkSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentchkSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentchkSub(db, asub);

                        DbObject fi = dao.GetOutIndentchkStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentchkStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshOutindentchk(db, this.id);
                }

                // Outindentset methods; 2001012 and the 3001004/3001015 block repeat this block.
                if (this.menuid == 1023004)
                {
                    if (dao.CheckOutIndentsetSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetOutIndentsetSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsetSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsetSub(db, asub);

                        DbObject fi = dao.GetOutIndentsetStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsetStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshOutindentset(db, this.id);
                }

                // Stock-check methods, but as in the plan block the true branch copies j_cost,
                // j_price, x_price, discount, s_price and comment from the found row; only
                // clothing_id and nums come from the request.
                if (this.menuid == 1020117)
                {
                    if (dao.CheckStockCheckSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetStockCheckSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = plansub.GetValue("j_cost"), j_price = plansub.GetValue("j_price"),
                            x_price = plansub.GetValue("x_price"), discount = plansub.GetValue("discount"),
                            s_price = plansub.GetValue("s_price"), comment = plansub.GetValue("comment") };

                        dao.AddStockCheckSub(db, add);
                    }
                    else
                    {
                        // On false the stock-check sub and style rows use the request's prices, so
                        // prices come from the request only when a new group is made.
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddStockCheckSub(db, asub);

                        DbObject fi = dao.GetStockCheckStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddStockCheckStyle(db, str);
                    }

                    // Ends with RefreshInventory, not a stock-check refresh, matching Edit's
                    // 1020117 block.
                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshInventory(db, this.id);
                }

                // Retail methods; 3001020/3001021 repeat this block, including its copying of
                // prices from the found row.
                if (this.menuid == 1021008 ||
                    this.menuid == 1021009)
                {
                    if (dao.CheckRetailSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetRetailSub(db, o.GetString("clothing_id"), this.id);

                        // The retail rows found by the check supply both the style_code and the
                        // prices. The request contributes only clothing_id and nums.
                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = plansub.GetValue("j_cost"), j_price = plansub.GetValue("j_price"),
                            x_price = plansub.GetValue("x_price"), discount = plansub.GetValue("discount"),
                            s_price = plansub.GetValue("s_price"), comment = plansub.GetValue("comment") };

                        dao.AddRetailSub(db, add);
                    }
                    else
                    {
                        // New-group path with request prices, the same shape as every other block.
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddRetailSub(db, asub);

                        DbObject fi = dao.GetRetailStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddRetailStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    // Retail refresh, the same one Edit uses for these values.
                    refresh.RefreshRetail(db, this.id);
                }

                // From here the 2001xxx blocks repeat their 102xxxx counterparts; this one mirrors
                // the 1020101-1020105 indent block exactly.
                if (this.menuid == 2001004 || this.menuid == 2001005)
                {
                    if (dao.CheckIndentSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetIndentSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndentSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndentSub(db, asub);

                        DbObject fi = dao.GetIndentStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndentStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshIndent(db, this.id);
                }

                // Mirrors the 1022003 move block.
                if (this.menuid == 2001006)
                {
                    if (dao.CheckMoveSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetMoveSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMoveSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMoveSub(db, asub);

                        DbObject fi = dao.GetMoveStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMoveStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshMove(db, this.id);
                }

                // Mirrors the 1022005 msell block.
                if (this.menuid == 2001008)
                {
                    if (dao.CheckMSellSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetMSellSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMSellSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMSellSub(db, asub);

                        DbObject fi = dao.GetMSellStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMSellStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshMsell(db, this.id);
                }

                // Mirrors the 1023001/1023002 block, including the nums update on true.
                if (this.menuid == 2001011)
                {
                    if (dao.CheckOutIndentsqSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        dao.UpdateOutindentsqsub(db, new { code = this.id, clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums") });
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsqSub(db, asub);

                        DbObject fi = dao.GetOutIndentsqStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsqStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshOutindentsq(db, this.id);
                }

                // Mirrors the 1023004 outindentset block.
                if (this.menuid == 2001012)
                {
                    if (dao.CheckOutIndentsetSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetOutIndentsetSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsetSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsetSub(db, asub);

                        DbObject fi = dao.GetOutIndentsetStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsetStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshOutindentset(db, this.id);
                }

                // Mirrors the 1020117 block: found-row prices on true, RefreshInventory at the
                // end.
                if (this.menuid == 2001014)
                {
                    if (dao.CheckStockCheckSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetStockCheckSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = plansub.GetValue("j_cost"), j_price = plansub.GetValue("j_price"),
                            x_price = plansub.GetValue("x_price"), discount = plansub.GetValue("discount"),
                            s_price = plansub.GetValue("s_price"), comment = plansub.GetValue("comment") };

                        dao.AddStockCheckSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddStockCheckSub(db, asub);

                        DbObject fi = dao.GetStockCheckStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddStockCheckStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshInventory(db, this.id);
                }

                // The 3001xxx blocks start here, again reusing the 102xxxx methods; this one uses
                // the indent methods for five values.
                if (this.menuid == 3001001 ||
                    this.menuid == 3001002 ||
                    this.menuid == 3001005 ||
                    this.menuid == 3001006 ||
                    this.menuid == 3001007)
                {
                    if (dao.CheckIndentSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetIndentSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndentSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndentSub(db, asub);

                        DbObject fi = dao.GetIndentStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddIndentStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshIndent(db, this.id);
                }

                // Mirrors the 1021001 quota block.
                if (this.menuid == 3001008)
                {
                    if (dao.CheckQuotaSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetQuotaSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddQuotaSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddQuotaSub(db, asub);

                        DbObject fi = dao.GetQuotaStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddQuotaStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshQuota(db, this.id);
                }

                // Mirrors the sell block, for one value here instead of two.
                if (this.menuid == 3001009)
                {
                    if (dao.CheckSellSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetSellSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddSellSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddSellSub(db, asub);

                        DbObject fi = dao.GetSellStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddSellStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshSell(db, this.id);
                }

                // Mirrors the 1022001/1022002 move-plan block.
                if (this.menuid == 3001017 ||
                    this.menuid == 3001038)
                {
                    if (dao.CheckMovePlanSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetMovePlanSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMovePlanSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMovePlanSub(db, asub);

                        DbObject fi = dao.GetMovePlanStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMovePlanStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshMoveplan(db, this.id);
                }

                // Mirrors the 1022003 move block.
                if (this.menuid == 3001018)
                {
                    if (dao.CheckMoveSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetMoveSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMoveSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMoveSub(db, asub);

                        DbObject fi = dao.GetMoveStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMoveStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshMove(db, this.id);
                }

                // Mirrors the 1022005 msell block.
                if (this.menuid == 3001036 ||
                    this.menuid == 3001039)
                {
                    if (dao.CheckMSellSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetMSellSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMSellSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMSellSub(db, asub);

                        DbObject fi = dao.GetMSellStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddMSellStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshMsell(db, this.id);
                }

                // Three values with the outindentsq behaviour: nums update on true, new group on
                // false.
                if (this.menuid == 3001003 ||
                    this.menuid == 3001012 ||
                    this.menuid == 3001013
                    )
                {
                    if (dao.CheckOutIndentsqSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        dao.UpdateOutindentsqsub(db, new { code = this.id, clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums") });
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsqSub(db, asub);

                        DbObject fi = dao.GetOutIndentsqStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsqStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshOutindentsq(db, this.id);
                }

                // Mirrors the 1023003 outindentchk block.
                if (this.menuid == 3001014)
                {
                    if (dao.CheckOutIndentchkSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetOutIndentchkSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentchkSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentchkSub(db, asub);

                        DbObject fi = dao.GetOutIndentchkStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentchkStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshOutindentchk(db, this.id);
                }

                // Mirrors the 1023004 outindentset block.
                if (this.menuid == 3001004 ||
                    this.menuid == 3001015)
                {
                    if (dao.CheckOutIndentsetSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetOutIndentsetSub(db, o.GetString("clothing_id"), this.id);

                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"),
                            x_price = o.GetValue("x_price"), discount = o.GetValue("discount"),
                            s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsetSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsetSub(db, asub);

                        DbObject fi = dao.GetOutIndentsetStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddOutIndentsetStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshOutindentset(db, this.id);
                }


                // Last block before the commit; mirrors the 1021008/1021009 retail block.
                if (this.menuid == 3001020
                || this.menuid == 3001021)
                {
                    if (dao.CheckRetailSub(db, o.GetString("clothing_id"), this.id, self.Params))
                    {
                        DbObject plansub = dao.GetRetailSub(db, o.GetString("clothing_id"), this.id);

                        // As in the other retail block, prices and comment come from the found row
                        // rather than the request.
                        var add = new { id = self.NewId, code = this.id, style_code = plansub.GetString("id"),
                            clothing_id = o.GetString("clothing_id"), nums = o.GetInt32("nums"),
                            j_cost = plansub.GetValue("j_cost"), j_price = plansub.GetValue("j_price"),
                            x_price = plansub.GetValue("x_price"), discount = plansub.GetValue("discount"),
                            s_price = plansub.GetValue("s_price"), comment = plansub.GetValue("comment") };

                        dao.AddRetailSub(db, add);
                    }
                    else
                    {
                        string subid = self.NewId;
                        var asub = new { id = self.NewId, code = this.id, style_code = subid,
                            clothing_id = o.GetString("clothing_id"), nums = o.GetValue("nums"),
                            j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddRetailSub(db, asub);

                        DbObject fi = dao.GetRetailStyle(db, o.GetString("clothing_id"), this.id);

                        var str = new { id = subid, code = this.id,
                            boxid = "L" + fi.GetString("boxid").PadLeft(5, '0'), style_id = fi.GetValue("style_id"),
                            nums = o.GetValue("nums"), j_cost = o.GetValue("j_cost"), j_price = o.GetValue("j_price"), x_price = o.GetValue("x_price"),
                            discount = o.GetValue("discount"), s_price = o.GetValue("s_price"), comment = o.GetValue("comment") };

                        dao.AddRetailStyle(db, str);
                    }

                    BLRefreshSummary refresh = new BLRefreshSummary();
                    refresh.RefreshRetail(db, this.id);
                }

                // Commits whichever single block ran, or an empty transaction when menuid matched
                // none; the inventory branch never reaches this line.
                db.Commit();
            }
        }
    }
}
