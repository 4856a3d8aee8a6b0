using System;
using System.Collections.Generic;
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.Domain.business;
using CALDATIX.System.DataAccess;

namespace CALDATIX.System.BusinessLogic
{
    /// <summary>
    /// 业务单据审核检查：the checks a bill goes through before it is approved. Each Get* loads the
    /// bill's head and its size lines into a work table (FormCheckCommon.temptable: clothing_id,
    /// nums, box_nums, ref_nums) and sets FormCheckCommon.tag to the first rule the bill breaks:
    /// 1 allocatable stock (p_num) short, 2 stock on hand (k_num) short or lines over the referenced
    /// bill, 3 packed quantities differ from the bill, 8 over the receiving depot's maximum stock,
    /// -1 a line below zero; 0 when the bill passes. BLFormCheck turns the tag into the query that
    /// lists the failing lines.
    /// </summary>
    public class BLFormCheckCommon
    {
        private readonly CloudParamEntity param;

        public BLFormCheckCommon(CloudParamEntity param)
        {
            this.param = param;
        }

        /// <summary>
        /// 检查仓库停用：raises when the depot is no longer in use (b_depot.states other than 1).
        /// </summary>
        public void CheckDepotNoUse(DbBase db, string depot_id)
        {
            if (string.IsNullOrEmpty(depot_id)) return;
            DbObject depot = db.QueryItem("SELECT depotid, ISNULL(states, 1) AS states FROM b_depot WHERE id = @depot_id", new { depot_id = depot_id });
            if (!depot.IsEmpty() && depot.GetInt32("states") != 1)
                throw new ResultException("仓库[" + depot.GetString("depotid") + "]已停用，不允许此操作！");
        }

        /// <summary>
        /// 检查锁帐日期：raises when the bill's date falls on or before the depot's locked date
        /// (b_depot.lockzm_date).
        /// </summary>
        public void CheckLockzmDate(DbBase db, string depot_id, DateTime date)
        {
            if (string.IsNullOrEmpty(depot_id) || date == DateTime.MinValue) return;
            DbObject depot = db.QueryItem("SELECT lockzm_date FROM b_depot WHERE id = @depot_id", new { depot_id = depot_id });
            if (depot.IsNullOrEmpty("lockzm_date")) return;
            DateTime lockDate = depot.GetDateTime("lockzm_date");
            if (date.Date <= lockDate.Date)
                throw new ResultException("单据日期不能小于等于锁帐日期" + lockDate.ToString("yyyy-MM-dd") + "，不允许此操作！");
        }

        /// <summary>
        /// 订货单：tag -1 when a line's quantity is below zero.
        /// </summary>
        public FormCheckCommon GetIndent(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_indent", "depot_id", out head);
            if (db.ExistsSql("SELECT 1 FROM " + fc.temptable + " WHERE nums < 0"))
                fc.tag = -1;
            return fc;
        }

        /// <summary>
        /// 到货计划：lines over the referenced goods plan (u_plan).
        /// </summary>
        public FormCheckCommon GetIndepotPlan(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_indepotplan", "depot_id", out head);
            Reference(db, fc, head, "u_plan");
            return fc;
        }

        /// <summary>
        /// 入库单：lines over the referenced arrival plan (u_indepotplan).
        /// </summary>
        public FormCheckCommon GetIndepot(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_indepot", "depot_id", out head);
            Reference(db, fc, head, "u_indepotplan");
            return fc;
        }

        /// <summary>
        /// 入库单反审核：taking a receipt back needs its goods still on hand at the depot.
        /// </summary>
        public FormCheckCommon GetIndepotUnSure(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_indepot", "depot_id", out head);
            Stock(db, fc, "k_num", 2);
            return fc;
        }

        /// <summary>
        /// 出库单：the goods must be on hand at the depot.
        /// </summary>
        public FormCheckCommon GetOutdepot(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_outdepot", "depot_id", out head);
            Stock(db, fc, "k_num", 2);
            return fc;
        }

        /// <summary>
        /// 配货单：allocatable stock at the sending depot, the referenced order (u_indent), then the
        /// receiving depot's maximum stock.
        /// </summary>
        public FormCheckCommon GetQuota(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_quota", "setdepot_id", out head);
            Stock(db, fc, "p_num", 1);
            Reference(db, fc, head, "u_indent");
            if (fc.tag == 0)
            {
                string table = new DAFormCheck().CheckQuotaStocknot(db, code, fc);
                if (fc.tag == 8) fc.temptable = table;
            }
            return fc;
        }

        /// <summary>
        /// 发货单：stock at the sending depot (on hand when it refers to an allocation, else
        /// allocatable), the packed boxes, then the referenced allocation (u_quota).
        /// </summary>
        public FormCheckCommon GetSellPick(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_sell", "setdepot_id", out head);
            if (head.GetInt32("byref") > 0)
                Stock(db, fc, "k_num", 2);
            else
                Stock(db, fc, "p_num", 1);
            Boxes(db, fc, code);
            Reference(db, fc, head, "u_quota");
            return fc;
        }

        /// <summary>
        /// 集货单：the packed boxes, then stock on hand at the sending depot.
        /// </summary>
        public FormCheckCommon GetSelljh(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_selljh", "setdepot_id", out head);
            Boxes(db, fc, code);
            Stock(db, fc, "k_num", 2);
            return fc;
        }

        /// <summary>
        /// 调拨计划：allocatable stock at the sending depot.
        /// </summary>
        public FormCheckCommon GetMovePlan(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_moveplan", "setdepot_id", out head);
            Stock(db, fc, "p_num", 1);
            return fc;
        }

        /// <summary>
        /// 跨区调拨计划 (kept in u_moveplan): allocatable stock at the sending depot.
        /// </summary>
        public FormCheckCommon GetMsellPlan(DbBase db, string code)
        {
            return GetMovePlan(db, code);
        }

        /// <summary>
        /// 调拨单：stock on hand at the sending depot, then the referenced plan (u_moveplan).
        /// </summary>
        public FormCheckCommon GetMoveset(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_move", "setdepot_id", out head);
            Stock(db, fc, "k_num", 2);
            Reference(db, fc, head, "u_moveplan");
            return fc;
        }

        /// <summary>
        /// 跨区调拨单：stock on hand at the sending depot, then the referenced plan (u_moveplan).
        /// </summary>
        public FormCheckCommon GetMsellset(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_msell", "setdepot_id", out head);
            Stock(db, fc, "k_num", 2);
            Reference(db, fc, head, "u_moveplan");
            return fc;
        }

        /// <summary>
        /// 退货申请：allocatable stock at the returning depot.
        /// </summary>
        public FormCheckCommon GetOutindentsq(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_outindentsq", "setdepot_id", out head);
            Stock(db, fc, "p_num", 1);
            return fc;
        }

        /// <summary>
        /// 退货审批：lines over the referenced request (u_outindentsq). The date is the bill's own.
        /// </summary>
        public FormCheckCommon GetOutindentchk(DbBase db, string code, DateTime date)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_outindentchk", "setdepot_id", out head);
            Reference(db, fc, head, "u_outindentsq");
            return fc;
        }

        /// <summary>
        /// 退货执行控制：raises when the saved bill's returning depot is not the one on the screen.
        /// </summary>
        public void CheckOutindentSetControl(DbBase db, string code, string setdepot_id)
        {
            DbObject head = db.QueryItem("SELECT setdepot_id FROM u_outindentset WHERE id = @id", new { id = code });
            if (!head.IsEmpty() && head.GetString("setdepot_id") != (setdepot_id ?? ""))
                throw new ResultException("单据发货仓库已变更，请刷新后再操作！");
        }

        /// <summary>
        /// 退货执行：stock on hand at the returning depot, then the referenced request.
        /// </summary>
        public FormCheckCommon GetOutindentset(DbBase db, string code)
        {
            DbObject head;
            FormCheckCommon fc = Lines(db, code, "u_outindentset", "setdepot_id", out head);
            Stock(db, fc, "k_num", 2);
            Reference(db, fc, head, "u_outindentsq");
            return fc;
        }

        /// <summary>
        /// 订金收款凭证：tag -1, with the deposit balance as data, when the voucher is over the
        /// merchant's deposit balance.
        /// </summary>
        public FormCheckCommon CheckMerchantCert(DbBase db, string code)
        {
            return Cert(db, code, "dj_sums");
        }

        /// <summary>
        /// 结算方收款凭证：tag -1, with the account balance as data, when the voucher is over the
        /// merchant's account balance.
        /// </summary>
        public FormCheckCommon CheckMerchantCertAccount(DbBase db, string code)
        {
            return Cert(db, code, "ye_sums");
        }

        /// <summary>
        /// 盘点单：true when a counted quantity differs from the stock on hand at the depot.
        /// </summary>
        public bool checkkStockrk(DbBase db, string code, string depot_id)
        {
            return db.ExistsSql(@"SELECT 1 FROM (SELECT clothing_id, SUM(nums) AS nums FROM u_inventorysub WHERE code = @id GROUP BY clothing_id) a
LEFT JOIN b_stock c ON c.depot_id = @depot_id AND c.clothing_id = a.clothing_id
WHERE ISNULL(c.k_num, 0) <> a.nums", new { id = code, depot_id = depot_id });
        }

        /// <summary>
        /// 库存调整单：true when an adjustment would leave the stock on hand below zero.
        /// </summary>
        public bool checktzStockrk(DbBase db, string code, string depot_id)
        {
            return db.ExistsSql(@"SELECT 1 FROM (SELECT clothing_id, SUM(nums) AS nums FROM u_inventorysub WHERE code = @id GROUP BY clothing_id) a
LEFT JOIN b_stock c ON c.depot_id = @depot_id AND c.clothing_id = a.clothing_id
WHERE ISNULL(c.k_num, 0) + a.nums < 0", new { id = code, depot_id = depot_id });
        }

        /// <summary>
        /// The bill's head (raises when it is gone) and its lines summed by item into a new work
        /// table; box_nums and ref_nums start equal to nums.
        /// </summary>
        private FormCheckCommon Lines(DbBase db, string code, string bill, string depotColumn, out DbObject head)
        {
            head = db.QueryItem("SELECT * FROM " + bill + " WHERE id = @id", new { id = code });
            if (head.IsEmpty())
                throw new ResultException("单据已被删除，不允许此操作！");
            var fc = new FormCheckCommon();
            fc.depot_id = head.GetString(depotColumn);
            fc.merchant_id = db.QueryItem("SELECT merchant_id FROM b_depot WHERE id = @id", new { id = head.GetString("depot_id") }).GetString("merchant_id");
            fc.temptable = CloudHelper.TempTable();
            fc.datafieldslist = Fields();
            db.Execute("CREATE TABLE " + fc.temptable + " (clothing_id VARCHAR(50), nums INT, box_nums INT, ref_nums INT)");
            db.Execute("INSERT INTO " + fc.temptable + @" (clothing_id, nums, box_nums, ref_nums)
SELECT clothing_id, SUM(ISNULL(nums, 0)), SUM(ISNULL(nums, 0)), SUM(ISNULL(nums, 0)) FROM " + bill + "sub WHERE code = @id GROUP BY clothing_id", new { id = code });
            return fc;
        }

        /// <summary>Tag when a line needs more than the depot's stock of the given kind.</summary>
        private void Stock(DbBase db, FormCheckCommon fc, string column, int tag)
        {
            if (fc.tag == 0 && db.ExistsSql("SELECT 1 FROM " + fc.temptable + @" a
LEFT JOIN b_stock c ON c.depot_id = @depot_id AND c.clothing_id = a.clothing_id
WHERE ISNULL(c." + column + ", 0) - ISNULL(a.nums, 0) < 0", new { depot_id = fc.depot_id }))
                fc.tag = tag;
        }

        /// <summary>
        /// When the bill has been packed (u_tmbox rows point at it): box_nums becomes the packed
        /// quantity, items packed but not on the bill are added, and any difference gives tag 3.
        /// </summary>
        private void Boxes(DbBase db, FormCheckCommon fc, string code)
        {
            if (!db.ExistsSql("SELECT 1 FROM u_tmbox WHERE cz_id = @id", new { id = code })) return;
            db.Execute("UPDATE " + fc.temptable + @" SET box_nums = ISNULL((SELECT SUM(b.nums) FROM u_tmbox a
INNER JOIN u_tmboxsub b ON a.id = b.code WHERE a.cz_id = @id AND b.clothing_id = " + fc.temptable + ".clothing_id), 0)", new { id = code });
            db.Execute("INSERT INTO " + fc.temptable + @" (clothing_id, nums, box_nums, ref_nums)
SELECT b.clothing_id, 0, SUM(b.nums), 0 FROM u_tmbox a INNER JOIN u_tmboxsub b ON a.id = b.code
WHERE a.cz_id = @id AND NOT EXISTS (SELECT 1 FROM " + fc.temptable + @" t WHERE t.clothing_id = b.clothing_id)
GROUP BY b.clothing_id", new { id = code });
            if (fc.tag == 0 && db.ExistsSql("SELECT 1 FROM " + fc.temptable + " WHERE box_nums <> nums"))
                fc.tag = 3;
        }

        /// <summary>
        /// When the bill refers to another (byref &gt; 0, cz_id): ref_nums becomes that bill's
        /// quantity, and a line over it gives tag 2.
        /// </summary>
        private void Reference(DbBase db, FormCheckCommon fc, DbObject head, string refBill)
        {
            if (head.GetInt32("byref") <= 0 || head.IsNullOrEmpty("cz_id")) return;
            db.Execute("UPDATE " + fc.temptable + " SET ref_nums = ISNULL((SELECT SUM(s.nums) FROM " + refBill + @"sub s
WHERE s.code = @cz_id AND s.clothing_id = " + fc.temptable + ".clothing_id), 0)", new { cz_id = head.GetString("cz_id") });
            if (fc.tag == 0 && db.ExistsSql("SELECT 1 FROM " + fc.temptable + " WHERE ref_nums < nums"))
                fc.tag = 2;
        }

        /// <summary>A voucher (u_merchantcert) against its merchant's balance of the given kind.</summary>
        private FormCheckCommon Cert(DbBase db, string code, string balance)
        {
            var fc = new FormCheckCommon();
            DbObject row = db.QueryItem(@"SELECT a.sums, ISNULL(b." + balance + @", 0) AS balance, a.merchant_id
FROM u_merchantcert a LEFT JOIN b_merchant b ON a.merchant_id = b.id WHERE a.id = @id", new { id = code });
            if (row.IsEmpty())
                throw new ResultException("单据已被删除，不允许此操作！");
            fc.merchant_id = row.GetString("merchant_id");
            fc.data = row.GetDecimal("balance").ToString("0.00");
            if (row.GetDecimal("sums") > row.GetDecimal("balance"))
                fc.tag = -1;
            return fc;
        }

        /// <summary>The columns the failing lines are shown with.</summary>
        private static List<CloudFieldEntity> Fields()
        {
            return new List<CloudFieldEntity>
            {
                new CloudFieldEntity(100, "clothingid", "条码", 120, string.Empty, true, true, 0),
                new CloudFieldEntity(200, "styleid", "款号", 100, string.Empty, true, true, 0),
                new CloudFieldEntity(300, "style_name", "款名", 120, string.Empty, true, true, 0),
                new CloudFieldEntity(400, "colorid", "颜色", 60, string.Empty, true, true, 0),
                new CloudFieldEntity(500, "color_name", "颜色名称", 80, string.Empty, true, true, 0),
                new CloudFieldEntity(600, "sizeid", "尺码", 60, string.Empty, true, true, 0),
                new CloudFieldEntity(700, "nums", "单据数量", 70, "SUM", true, true, 0),
                new CloudFieldEntity(800, "box_nums", "装箱数量", 70, "SUM", true, true, 0),
                new CloudFieldEntity(900, "ref_nums", "参照数量", 70, "SUM", true, true, 0),
                new CloudFieldEntity(1000, "stock_nums", "库存数量", 70, "SUM", true, true, 0),
                new CloudFieldEntity(1100, "box_cynums", "装箱差异", 70, "SUM", true, true, 0),
                new CloudFieldEntity(1200, "ref_cynums", "参照差异", 70, "SUM", true, true, 0),
                new CloudFieldEntity(1300, "stock_cynums", "库存差异", 70, "SUM", true, true, 0)
            };
        }
    }
}
