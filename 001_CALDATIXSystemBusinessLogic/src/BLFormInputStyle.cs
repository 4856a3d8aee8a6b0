/*
 * Removes document detail rows by style and answers a paged style lookup for manual style entry.
 * Both delete endpoints read a document id and a menu id, open one transaction, and pass the menu
 * id through a chain of independent if blocks. Each menu id value appears in exactly one block, so
 * at most one document type is touched, and an unlisted id begins and commits a transaction with
 * no statements in it. Within the chosen block the detail delete always runs before its matching
 * BLRefreshSummary call, so the summary is rebuilt from the rows left after deletion. DelStyle
 * hands the raw request parameters to the data layer, whereas DeleteStyleByBill first stages the
 * selected style ids in a temporary table.
 */
using System.Linq;
using System.Text;
using Cloud.Public;
using CALDATIX.System.DataAccess;
using Cloud.Public.Enum;
using Cloud.Public.Entity;
using Cloud.Public.BusinessLogic;
using Cloud.Public.BusinessLogic.form;
using Cloud.Public.BusinessLogic.domain;

namespace CALDATIX.System.BusinessLogic {
    [ApiAttr("系统管理-业务单据手工录入款式-业务")]
    public class BLFormInputStyle : BaseBusiness {
        /// <summary>
        /// Returns one page of style rows, with the page index taken from the request and the
        /// filter from filter_inputstyle_type; the data layer replaces the page object it is given.
        /// Only the style value is checked here, and the query itself receives the whole
        /// self.Params rather than the local style_id.
        /// </summary>
        [ApiAttr("system.business.styleinput.item.get" ,"手工款式录入校验")]
        public CloudDataEntity Query() {
            CloudDataEntity entity = new CloudDataEntity();
            string style_id = self.Get("style").Value;
            int dileiid = self.Get("dtype").ToInt32();
            self.CheckStringParams("款式" ,style_id ,true ,301) ;
            using (DbBase db = self.GetDbBase()) {
                DAFormInputStyle da = new DAFormInputStyle();
                DbPageTable pb = new DbPageTable();
                // PageIndex is set before the call because the data layer receives this object;
                // the table it returns is then assigned over pb.
                pb.PageIndex = self.Params.PageIndex;
                pb = da.queryStyleInfo(db ,pb ,self.Params ,self.Get("filter_inputstyle_type").ToInt32());
                entity.Data = pb.ToJson();
                // RecordCount is the total the data layer reports, carried alongside the single
                // page serialised into Data.
                entity.RecordCount = pb.RecordCount;
                }
            return entity;
            }


        /// <summary>
        /// Deletes the style-selected detail rows of one document chosen by menuid and refreshes
        /// that document's summary; the style selection reaches the data layer inside self.Params,
        /// not as a local value.
        /// </summary>
        [ApiAttr("system.business.delstyle.item.get" ,"按选择的款式删除单据明细")]
        public void DelStyle() {
            string id = self.Get("id").Value;
            self.CheckStringParams("单据编号" ,id ,true ,301);
            int menuid = self.Get("menuid").ToInt32();
            BLRefreshSummary blrefreshSummary = new BLRefreshSummary();
            using (DbBase db = self.GetDbBase()) {
                DAFormInputStyle da = new DAFormInputStyle();
                // The transaction opens before the branch chain so the delete and the summary
                // refresh commit together.
                db.BeginTransaction();
                // Inventory menus. Each later block is a separate if rather than else-if, which
                // runs only one branch because no menu id is repeated across blocks; adding an id
                // to a second list would run two deletes and two refreshes in one call.
                if (menuid == 1020113 || menuid == 1020114 || menuid == 1020117 || menuid == 2001013 || menuid == 2001014 || menuid == 3001024  || menuid == 3001022 || menuid == 3001023) {
                    da.delInventoryStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshInventory(db ,id);
                    }
                if (menuid == 1020106) {
                    da.delPlanStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshPlan(db ,id);
                    }
                if (menuid == 1020115) {
                    da.delMakeStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshMake(db ,id);
                    }
                if (menuid == 1020107) {
                    da.delPlanskedStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshPlansked(db ,id);
                    }
                if (menuid == 1020108) {
                    da.delIndepotplanStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshIndepotplan(db ,id);
                    }
                if (menuid == 1020109) {
                    da.delIndepotStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshIndepot(db ,id);
                    }
                if (menuid == 1020110) {
                    da.delOutdepotplanStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshOutdepotplan(db ,id);
                    }
                if (menuid == 1020111) {
                    da.delOutdepotStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshOutdepot(db ,id);
                    }
                // Largest group: twelve menu ids share the indent delete and refresh.
                if (menuid == 1020101 || menuid == 1020102 || menuid == 1020103 || menuid == 1020104 || menuid == 1020105 || menuid == 2001004 || menuid == 2001005 || menuid == 3001001 || menuid == 3001002 || menuid == 3001005 || menuid == 3001006 || menuid == 3001007) {
                    da.delIndentStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshIndent(db ,id);
                    }
                if (menuid == 1021001 || menuid == 3001008) {
                    da.delQuotaStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshQuota(db ,id);
                    }
                if (menuid == 1021002 || menuid == 3001009) {
                    da.delSellStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshSell(db ,id);
                    }
                if (menuid == 1022001 || menuid == 1022002 || menuid == 3001017) {
                    da.delMoveplanStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshMoveplan(db ,id);
                    }
                if (menuid == 1022003 || menuid == 1022004 || menuid == 2001006 || menuid == 2001007 || menuid == 3001018 || menuid == 3001019) {
                    da.delMoveStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshMove(db ,id);
                    }
                if (menuid == 1022005 || menuid == 2001008 || menuid == 1022006 || menuid == 2001009) {
                    da.delMsellStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshMsell(db ,id);
                    }
                if (menuid == 1023001 || menuid == 1023002 || menuid == 2001011 || menuid == 3001003 || menuid == 3001012 || menuid == 3001013) {
                    da.delOutindentsqStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshOutindentsq(db ,id);
                    }
                if (menuid == 1023003 || menuid == 3001014) {
                    da.delOutindentchkStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshOutindentchk(db ,id);
                    }
                if (menuid == 1023004 || menuid == 2001012 || menuid == 3001004 || menuid == 3001015) {
                    da.delOutindentsetStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshOutindentset(db ,id);
                    }
                if (menuid == 1021008) {
                    da.delRetailStyle(db ,id ,self.Params);
                    blrefreshSummary.RefreshRetail(db ,id);
                    }
                // Reached for every menuid, including one that matches no block, in which case the
                // transaction commits with no changes.
                db.Commit();
                }
            }


        /// <summary>
        /// Deletes the rows of bill id whose style appears in the style_id JSON array, after
        /// checking the bill's state; the array is staged in a temporary table whose name each
        /// ByBill delete receives.
        /// </summary>
        [ApiAttr("system.business.delstyle.billsub.item.get" ,"按单据明细的款式选择删除单据明细")]
        public void DeleteStyleByBillSub() {
            string id = self.Get("id").Value;
            self.CheckStringParams("单据编号" ,id ,true ,301) ;
            int menuid = self.Get("menuid").ToInt32();
            DbArray styleList = JsonHelper.JsonToDbArray(self.Get("style_id").Value);
            BLRefreshSummary blrefreshSummary = new BLRefreshSummary();
            using (DbBase db = self.GetDbBase()) {
                DAFormInputStyle da = new DAFormInputStyle();
                // Round-trips through JSON to keep only styleid from each element: input
                // [{styleid:S1, qty:2}] becomes [{styleid:S1}], so InsertStyle receives objects
                // carrying a single field.
                styleList = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(styleList.Select(a => new { styleid = a.GetString("styleid") }).ToList()));
                // GetTempTable supplies the one name shared by InsertStyle and the later delete
                // call.
                string tempTable= self.GetTempTable;
                // Staging and the bill-state check both run before BeginTransaction, so they sit
                // outside the transaction that wraps the delete and refresh.
                da.InsertStyle(db ,tempTable ,styleList);
                BLFormCheckPublic blformcheckpublic = new BLFormCheckPublic(self.Params);
                blformcheckpublic.CheckBillStates(db ,id);
                db.BeginTransaction();
                // Like DelStyle, this list also includes 1020117 for the inventory documents;
                // keep the two methods' menu lists in step when editing either.
                if (menuid == 1020113 || menuid == 1020114 || menuid == 1020117 || menuid == 2001013 || menuid == 2001014 || menuid == 3001024  || menuid == 3001022 || menuid == 3001023) {
                    // The ByBill variants take the temp table name instead of self.Params; the
                    // menu grouping and delete-then-refresh pairing mirror DelStyle.
                    da.DelInventoryStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshInventory(db ,id);
                    }
                if (menuid == 1020106) {
                    da.DelPlanStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshPlan(db ,id);
                    }
                if (menuid == 1020115) {
                    da.DelMakeStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshMake(db ,id);
                    }
                if (menuid == 1020107) {
                    da.DelPlanskedStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshPlansked(db ,id);
                    }
                if (menuid == 1020108) {
                    da.DelIndepotplanStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshIndepotplan(db ,id);
                    }
                if (menuid == 1020109) {
                    da.DelIndepotStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshIndepot(db ,id);
                    }
                if (menuid == 1020110) {
                    da.DelOutdepotplanStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshOutdepotplan(db ,id);
                    }
                if (menuid == 1020111) {
                    da.DelOutdepotStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshOutdepot(db ,id);
                    }
                if (menuid == 1020101 || menuid == 1020102 || menuid == 1020103 || menuid == 1020104 || menuid == 1020105 || menuid == 2001004 || menuid == 2001005 || menuid == 3001001 || menuid == 3001002 || menuid == 3001005 || menuid == 3001006 || menuid == 3001007) {
                    da.DelIndentStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshIndent(db ,id);
                    }
                if (menuid == 1021001 || menuid == 3001008) {
                    da.DelQuotaStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshQuota(db ,id);
                    }
                if (menuid == 1021002 || menuid == 3001009) {
                    da.DelSellStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshSell(db ,id);
                    }
                if (menuid == 1022001 || menuid == 1022002 || menuid == 3001017) {
                    da.DelMoveplanStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshMoveplan(db ,id);
                    }
                if (menuid == 1022003 || menuid == 1022004 || menuid == 2001006 || menuid == 2001007 || menuid == 3001018 || menuid == 3001019) {
                    da.DelMoveStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshMove(db ,id);
                    }
                if (menuid == 1022005 || menuid == 2001008 || menuid == 1022006 || menuid == 2001009) {
                    da.DelMsellStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshMsell(db ,id);
                    }
                if (menuid == 1023001 || menuid == 1023002 || menuid == 2001011 || menuid == 3001003 || menuid == 3001012 || menuid == 3001013) {
                    da.DelOutindentsqStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshOutindentsq(db ,id);
                    }
                if (menuid == 1023003 || menuid == 3001014) {
                    da.DelOutindentchkStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshOutindentchk(db ,id);
                    }
                if (menuid == 1023004 || menuid == 2001012 || menuid == 3001004 || menuid == 3001015) {
                    da.DelOutindentsetStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshOutindentset(db ,id);
                    }
                if (menuid == 1021008) {
                    da.DelRetailStyleByBill(db ,id ,tempTable);
                    blrefreshSummary.RefreshRetail(db ,id);
                    }
                // Commits the single chosen delete and its summary refresh as one unit.
                db.Commit();
                }
            }
        }
}
