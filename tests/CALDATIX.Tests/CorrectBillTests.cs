/*
 * Runs the bill-correction calls through the gateway against a fresh database and checks what they
 * leave behind. Each test seeds bill B1 and the rows a call reads: plans, orders, stock, cartons
 * or scans. It then calls an API by name with a JSON request and reads back the lines, style rows
 * and head. Lines and Styles render rows as sorted "key=nums" strings, so one comparison checks
 * both what is there and what was dropped. Refusals are asserted as ResultException messages,
 * usually followed by a check that the lines are still 8/8/4.
 */
using System;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// Correcting bills: after a check (to the reference bill, to allocatable, current or target
    /// stock, to the cartons), after a scan, and by discount. Every bill here is B1: lines of 8
    /// (C11), 8 (C12) and 4 (C21); C11 and C12 are of style S1 (price 100), C21 of S2 (price 80).
    /// </summary>
    public class CorrectBillTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// database file, which Dispose deletes.
        /// </summary>
        private readonly TestDb db = new TestDb();

        public CorrectBillTests()
        {
            // These prices drive every total asserted below: untouched, B1 is worth 8*100 + 8*100
            // + 4*80 = 1920.
            db.Exec(@"INSERT INTO b_style(id,styleid,j_cost,j_price,x_price) VALUES('S1','ST001',40,100,100),('S2','ST002',30,80,80);
                INSERT INTO b_clothing(id,style_id,j_cost,j_price,x_price) VALUES('C11','S1',40,100,100),('C12','S1',40,100,100),('C21','S2',30,80,80)");
        }

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// moreParams must begin with a comma, because it is spliced into params right after
        /// menuid. For example, Request(1020111, ",\"filter_index\":\"1\"") gives params {id:"B1",
        /// menuid:"1020111", filter_index:"1"}. Passing id "" yields the blank bill number that
        /// BlankBillId_IsRefused needs.
        /// </summary>
        private static string Request(int menuid, string moreParams = "", string id = "B1")
        {
            // menu_id goes in as a number at the top level and again as a string inside params.
            // The user's depot D01 matches the depot of the seeded bills and stock.
            return @"{""user"":{""id"":""u1"",""name"":""Ann"",""type"":1,""depotid"":""D01""},""menu_id"":" + menuid
                + @",""params"":{""id"":""" + id + @""",""menuid"":""" + menuid + @"""" + moreParams + "}}";
        }

        /// <summary>Bill B1 of the table (u_&lt;bill&gt;), at depot D01, with its style rows and lines.</summary>
        private void Bill(string bill, int chk_sure = 0)
        {
            // The table name is built from bill, so bill must be an existing table suffix.
            // chk_sure 0 leaves the bill editable, while the 1 used by ApprovedBill_IsRefused
            // makes the calls refuse.
            db.Exec("INSERT INTO u_" + bill + "(id,code,depot_id,setdepot_id,chk_sure) VALUES('B1','NO1','D01','D01',@chk_sure)", new { chk_sure });
            Rows(bill);
        }

        /// <summary>B1's style rows and lines.</summary>
        private void Rows(string bill)
        {
            // selljh has no style table, so only its lines are written, and the tests never call
            // Styles for it.
            if (bill != "selljh") db.Exec("INSERT INTO u_" + bill + "style(id,code,style_id,nums,x_price) VALUES('B1S1','B1','S1',16,100),('B1S2','B1','S2',4,80)");
            // L1 and L2 hang under style row B1S1 and L3 under B1S2 through style_code. All three
            // start at discount 1, with s_price equal to x_price.
            db.Exec("INSERT INTO u_" + bill + @"sub(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price) VALUES
                ('L1','B1','B1S1','C11',8,40,100,100,1,100),('L2','B1','B1S1','C12',8,40,100,100,1,100),('L3','B1','B1S2','C21',4,30,80,80,1,80)");
        }

        /// <summary>The bill's lines as "clothing=nums", by clothing.</summary>
        private string Lines(string bill)
        {
            // Because rows are ordered by clothing_id, the result is stable: the untouched bill
            // reads "C11=8,C12=8,C21=4", and a dropped line simply vanishes from the string.
            return string.Join(",", db.Query("SELECT clothing_id, nums FROM u_" + bill + "sub WHERE code='B1' ORDER BY clothing_id")
                .Select(r => r.GetString("clothing_id") + "=" + r.GetInt32("nums")));
        }

        /// <summary>The bill's style rows as "style=nums", by style.</summary>
        private string Styles(string bill)
        {
            return string.Join(",", db.Query("SELECT style_id, nums FROM u_" + bill + "style WHERE code='B1' ORDER BY style_id")
                .Select(r => r.GetString("style_id") + "=" + r.GetInt32("nums")));
        }

        /// <summary>Receipt B1 against inbound plan P1 (C11 10, C12 8), scanned C11 12, C12 8.</summary>
        private void PlannedReceipt()
        {
            // The receipt points at plan P1 through cz_id, with byref 1. The scans exceed the plan
            // by 2 on C11, while C21 (4 on the bill) is neither planned nor scanned.
            Bill("indepot");
            db.Exec(@"UPDATE u_indepot SET cz_id = 'P1', byref = 1;
                INSERT INTO u_indepotplan(id,code,sure) VALUES('P1','PL1',1);
                INSERT INTO u_indepotplansub(id,code,clothing_id,nums) VALUES('P1L1','P1','C11',10),('P1L2','P1','C12',8);
                INSERT INTO u_tmtake(id,code,clothing_id,nums) VALUES('T1','B1','C11',12),('T2','B1','C12',8)");
        }

        /// <summary>
        /// Indexing [0] throws if B1 is absent, so this is only read after the head has been
        /// inserted.
        /// </summary>
        private DbObject Head(string bill) { return db.Query("SELECT * FROM u_" + bill + " WHERE id='B1'")[0]; }

        private void Stock(string column, int c11, int c12, int c21)
        {
            // column picks the stock figure to seed: p_num for the check against allocatable
            // stock, k_num for the check against current stock. All three rows are at D01.
            db.Exec("INSERT INTO b_stock(depot_id,clothing_id," + column + ") VALUES('D01','C11',@c11),('D01','C12',@c12),('D01','C21',@c21)", new { c11, c12, c21 });
        }

        // ---- one test a job ----

        [Fact]
        public void RefUpdate_PurchaseOrder_CutsLinesToTheOrderLessOtherPostedQuotas_DropsOthers_ReTotals()
        {
            Bill("quota");
            // Order IND1 asks for C11 10 and C12 5. The already posted quota Q0 on the same order
            // has taken 4 of C11.
            db.Exec(@"UPDATE u_quota SET cz_id = 'IND1';
                INSERT INTO u_indentsub(id,code,clothing_id,nums) VALUES('I1','IND1','C11',10),('I2','IND1','C12',5);
                INSERT INTO u_quota(id,code,cz_id,sure) VALUES('Q0','NO0','IND1',1);
                INSERT INTO u_quotasub(id,code,clothing_id,nums) VALUES('Q0L1','Q0','C11',4)");
            // C11 becomes 10 - 4 = 6 and C12 is cut from 8 to 5. C21 is not on the order and goes,
            // so znums is 11.
            db.Call("system.form.check.ref.update", Request(1021001));
            Assert.Equal("C11=6,C12=5", Lines("quota"));
            Assert.Equal(11, Head("quota").GetInt32("znums"));
        }

        [Fact]
        public void StockUpdate_CutsRetailLinesToAllocatableStock_DropsEmptyLinesAndStyles_ReTotals()
        {
            Bill("outdepot");
            // Allocatable stock of 5, 12 and 0 cuts C11 to 5, keeps C12 at 8 and drops C21
            // together with style row S2. That gives S1 = 13, znums 13 and spsums 13 * 100 = 1300.
            Stock("p_num", 5, 12, 0);
            // filter_index "1" is required; with other values the call leaves the bill alone (see
            // StockUpdate_RunsOnlyForFilterIndexOne_OnABillThatExists).
            db.Call("system.form.check.stock.update", Request(1020111, @",""filter_index"":""1"""));
            Assert.Equal("C11=5,C12=8", Lines("outdepot"));
            Assert.Equal("S1=13", Styles("outdepot"));
            Assert.Equal(13, Head("outdepot").GetInt32("znums"));
            Assert.Equal(1300m, Head("outdepot").GetDecimal("spsums"));
        }

        [Fact]
        public void KStockUpdate_CutsTransferLinesToCurrentStock_NegativeStockDropsTheLine()
        {
            Bill("move");
            // Current stock of 3, 20 and -2 cuts C11 to 3 and keeps C12. The negative stock drops
            // C21, leaving 11.
            Stock("k_num", 3, 20, -2);
            db.Call("system.form.check.kstock.update", Request(1022003));
            Assert.Equal("C11=3,C12=8", Lines("move"));
            Assert.Equal("S1=11", Styles("move"));
            Assert.Equal(11, Head("move").GetInt32("znums"));
        }

        [Fact]
        public void MStockUpdate_CapsOrderPlusStockAtTheTarget_OnlyForClothingWithATarget()
        {
            Bill("quota");
            Stock("k_num", 4, 50, 7);
            // C12's target is 0, and its line is left at 8, so a zero target is treated like no
            // target.
            db.Exec("INSERT INTO stock_depot_data(depot_id,clothing_id,m_nums) VALUES('D01','C11',10),('D01','C12',0),('D01','C21',6)");
            db.Call("system.form.check.mbstock.update", Request(1021001));
            // C11: 8 + 4 > 10, so 10 - 4; C12 has no target; C21's stock 7 is past 6, so 0: the line and its style go.
            Assert.Equal("C11=6,C12=8", Lines("quota"));
            // S1 is 6 + 8 = 14; S2 went with its only line.
            Assert.Equal("S1=14", Styles("quota"));
        }

        [Fact]
        public void BoxUpdate_SetsSalesLinesToTheirCartons_LinesNotPackedGo()
        {
            Bill("sell");
            // Both cartons point at B1 through cz_id, so their quantities add up: C11 is 4 + 2 = 6
            // and C21 is 2. C12 is in no carton and is removed.
            db.Exec("INSERT INTO u_tmbox(id,cz_id) VALUES('X1','B1'),('X2','B1'); INSERT INTO u_tmboxsub(id,code,clothing_id,nums) VALUES('X11','X1','C11',4),('X12','X2','C11',2),('X21','X2','C21',2)");
            db.Call("system.form.check.box.update", Request(1021002));
            Assert.Equal("C11=6,C21=2", Lines("sell"));
            Assert.Equal("S1=6,S2=2", Styles("sell"));
            Assert.Equal(8, Head("sell").GetInt32("znums"));
        }

        [Fact]
        public void ScanDetailEdit_CutsShipmentLinesToTheScans_RebuildsStylesAndTotals_ClearsTheScans()
        {
            Bill("outdepot");
            // C11 is scanned below its line and C12 above it, while C21 is not scanned at all.
            db.Exec("INSERT INTO u_tmtake(id,code,clothing_id,nums) VALUES('T1','B1','C11',5),('T2','B1','C12',10)");
            db.Call("business.system.scan.detail.edit", Request(1020111));
            // C11 is cut to its scan of 5. C12 stays at 8, because a scan above the line does not
            // raise it, and unscanned C21 goes.
            Assert.Equal("C11=5,C12=8", Lines("outdepot"));
            var style = db.Query("SELECT * FROM u_outdepotstyle WHERE code='B1'");
            // The rebuilt style row keeps its id and price and gets nums 13 and boxid L00001.
            // Replace(".0", "") strips the decimal tail from numbers read as text, so 100.0
            // compares as 100.
            Assert.Equal("B1S1|S1|13|L00001|100", string.Join("|", new[] { "id", "style_id", "nums", "boxid", "x_price" }.Select(c => style.Single().GetString(c).Replace(".0", ""))));
            Assert.Equal(13, Head("outdepot").GetInt32("znums"));
            // The scans are consumed: no rows are left in u_tmtake.
            Assert.Empty(db.Query("SELECT id FROM u_tmtake"));
        }

        [Fact]
        public void ScanIndepotEdit_RaisesLinesToThePlanTheScansCover_BooksTheSurplusAsADifferenceReceipt()
        {
            PlannedReceipt();
            // Against the plan, C11 is raised to the planned 10 and C12 stays at 8. C21 is kept
            // although it was not scanned.
            db.Call("business.system.scan.indepot.edit", Request(1020109));
            Assert.Equal("C11=10,C12=8,C21=4", Lines("indepot"));
            // The surplus of 12 - 10 = 2 on C11 is written to a separate receipt, found by its
            // source value. Only its nonzero line is expected.
            var extra = db.Query("SELECT b.clothing_id, b.nums, b.style_code FROM u_indepot a JOIN u_indepotsub b ON a.id = b.code WHERE a.source = '差异入库' AND b.nums <> 0").Single();
            Assert.Equal("C11=2", extra.GetString("clothing_id") + "=" + extra.GetInt32("nums"));
            Assert.Equal("L00001", db.Query("SELECT boxid FROM u_indepotstyle WHERE id = @id", new { id = extra.GetString("style_code") }).Single().GetString("boxid"));
        }

        [Fact]
        public void DiscountBatchEdit_SetsTheDiscountOnLinesAndStyles_PriceFollows()
        {
            Bill("indepot");
            // Each s_price becomes x_price * 0.8, so 100 gives 80 and 80 gives 64. The style rows
            // take the same prices.
            db.Call("business.system.discount.batch.edit", Request(1020109, @",""discount"":""0.8"""));
            var lines = db.Query("SELECT discount, s_price FROM u_indepotsub WHERE code='B1' ORDER BY clothing_id");
            Assert.Equal(new[] { 0.8m, 0.8m, 0.8m }, lines.Select(r => r.GetDecimal("discount")));
            Assert.Equal(new[] { 80m, 80m, 64m }, lines.Select(r => r.GetDecimal("s_price")));
            Assert.Equal(new[] { 80m, 64m }, db.Query("SELECT s_price FROM u_indepotstyle ORDER BY style_id").Select(r => r.GetDecimal("s_price")));
        }

        [Theory]
        [InlineData(1020115, "make")]
        [InlineData(1020107, "plansked")]
        [InlineData(1020110, "outdepotplan")]
        [InlineData(1023003, "outindentchk")]
        public void DiscountBatchEdit_TheOtherBillTypes_PriceLinesAndStyles_AndTotalTheHead(int menuid, string bill)
        {
            // These heads are inserted without chk_sure.
            db.Exec("INSERT INTO u_" + bill + "(id,code,depot_id) VALUES('B1','NO1','D01')");
            Rows(bill);
            db.Call("business.system.discount.batch.edit", Request(menuid, @",""discount"":""0.5"""));
            // Discount 0.5 gives line prices 50, 50 and 40.
            Assert.Equal(new[] { 50m, 50m, 40m }, db.Query("SELECT s_price FROM u_" + bill + "sub ORDER BY clothing_id").Select(r => r.GetDecimal("s_price")));
            Assert.Equal(new[] { 50m, 40m }, db.Query("SELECT s_price FROM u_" + bill + "style ORDER BY style_id").Select(r => r.GetDecimal("s_price")));
            // money = 8*50 + 8*50 + 4*40 = 960.
            Assert.Equal(960m, Head(bill).GetDecimal("money"));
        }

        // ---- the rules ----

        [Theory]
        [InlineData("system.form.check.stock.update", 1020111, "outdepot", @",""filter_index"":""1""")]
        [InlineData("system.form.check.kstock.update", 1022003, "move", "")]
        [InlineData("system.form.check.kstock.update", 1021012, "selljh", "")]
        [InlineData("system.form.check.box.update", 1021002, "sell", "")]
        [InlineData("system.form.check.box.update", 1020109, "indepot", "")]
        public void ApprovedBill_IsRefused_AndKeepsItsLines(string api, int menuid, string bill, string more)
        {
            Bill(bill, chk_sure: 1);
            // Stock is all zero, so if the call went through, every line would be cut. Seeing
            // 8/8/4 afterwards shows that nothing was written.
            Stock("p_num", 0, 0, 0);
            var e = Assert.Throws<ResultException>(() => db.Call(api, Request(menuid, more)));
            Assert.Equal("单据已审核，不允许此操作！", e.Message);
            Assert.Equal("C11=8,C12=8,C21=4", Lines(bill));
        }

        [Theory]
        [InlineData("system.form.check.ref.update")]
        [InlineData("system.form.check.stock.update")]
        [InlineData("system.form.check.kstock.update")]
        [InlineData("system.form.check.mbstock.update")]
        [InlineData("system.form.check.box.update")]
        [InlineData("business.system.scan.indepot.edit")]
        public void BlankBillId_IsRefused(string api)
        {
            // No bill is inserted; the empty id alone draws the refusal from each API listed.
            var e = Assert.Throws<ResultException>(() => db.Call(api, Request(1021001, @",""filter_index"":""1""", id: "")));
            Assert.Equal("单据编号不能为空！", e.Message);
        }

        [Theory]
        [InlineData(1021002)]
        [InlineData(1023003)]
        [InlineData(1023004)]
        [InlineData(1022003)]
        [InlineData(1022005)]
        public void RefUpdate_RefusesTheBillsItDoesNotSupport(int menuid)
        {
            // The menus listed are refused by the reference check before any bill is arranged.
            var e = Assert.Throws<ResultException>(() => db.Call("system.form.check.ref.update", Request(menuid)));
            Assert.Equal("业务暂不支持！", e.Message);
        }

        [Theory]
        [InlineData("system.form.check.ref.update", "C11=8,C12=8")]
        [InlineData("business.system.scan.detail.edit", "C11=10,C12=8,C21=4")]
        public void ReceiptCorrections_AgainstItsInboundPlan(string api, string lines)
        {
            // The plan holds C11 10 and C12 8.
            PlannedReceipt();
            db.Call(api, Request(1020109));
            // The reference check keeps C11 8 (under the plan) and C12 8, and drops unplanned C21.
            // The detail scan edit instead follows the plan like scan.indepot.edit, giving 10/8/4.
            Assert.Equal(lines, Lines("indepot"));
        }

        [Theory]
        [InlineData(1021001, "quota")]
        [InlineData(1021002, "sell")]
        [InlineData(1022001, "moveplan")]
        [InlineData(1022002, "moveplan")]
        [InlineData(1022003, "move")]
        [InlineData(1022005, "msell")]
        [InlineData(1023004, "outindentset")]
        public void StockUpdate_CutsEveryBillTypeToTheSendingDepotsAllocatableStock(int menuid, string bill)
        {
            // The same numbers as StockUpdate_CutsRetailLinesToAllocatableStock hold for each bill
            // type, including both moveplan menus.
            Bill(bill);
            Stock("p_num", 5, 12, 0);
            db.Call("system.form.check.stock.update", Request(menuid, @",""filter_index"":""1"""));
            Assert.Equal("C11=5,C12=8", Lines(bill));
            Assert.Equal("S1=13", Styles(bill));
            Assert.Equal(13, Head(bill).GetInt32("znums"));
        }

        [Theory]
        [InlineData(true, "0", "单据已删除，不允许此操作！")]
        [InlineData(false, "0", null)]
        [InlineData(false, "2", null)]
        public void StockUpdate_RunsOnlyForFilterIndexOne_OnABillThatExists(bool deleted, string filter_index, string message)
        {
            // In the deleted case no bill exists and filter_index is forced to "1", so the call
            // reaches the deletion check.
            if (!deleted) Bill("outdepot");
            Stock("p_num", 0, 0, 0);
            string request = Request(1020111, @",""filter_index"":""" + (deleted ? "1" : filter_index) + @"""");
            // With filter_index 0 or 2 the call succeeds despite zero stock, and the lines stay
            // 8/8/4, so nothing was cut.
            if (message != null) Assert.Equal(message, Assert.Throws<ResultException>(() => db.Call("system.form.check.stock.update", request)).Message);
            else db.Call("system.form.check.stock.update", request);
            if (!deleted) Assert.Equal("C11=8,C12=8,C21=4", Lines("outdepot"));
        }

        [Theory]
        [InlineData(1023004, "outindentset")]
        [InlineData(1022005, "msell")]
        [InlineData(2001006, "move")]
        public void KStockUpdate_CutsEveryBillTypeToCurrentStock(int menuid, string bill)
        {
            Bill(bill);
            // The numbers match KStockUpdate_CutsTransferLinesToCurrentStock: C11 becomes 3, C12
            // stays 8 and C21 goes.
            Stock("k_num", 3, 20, -2);
            db.Call("system.form.check.kstock.update", Request(menuid));
            Assert.Equal("C11=3,C12=8", Lines(bill));
            Assert.Equal("S1=11", Styles(bill));
        }

        [Fact]
        public void KStockUpdate_PickAdjustment_CutsLinesToCurrentStock_DropsEmptyLines_HeadReTotalled()
        {
            Bill("selljh");
            Stock("k_num", 3, 20, -2);
            // selljh has no style rows, so only the lines and the head's znums are checked.
            db.Call("system.form.check.kstock.update", Request(1021012));
            Assert.Equal("C11=3,C12=8", Lines("selljh"));
            Assert.Equal(11, Head("selljh").GetInt32("znums"));
        }

        [Theory]
        [InlineData(1021002)]
        [InlineData(1021003)]
        public void MStockUpdate_OnlyPurchaseOrdersHaveATarget(int menuid)
        {
            Bill("quota");
            // If a target applied, C11's target of 1 would cut its line. The quota bill left at
            // 8/8/4 under these menus shows the menu decides whether targets apply.
            db.Exec("INSERT INTO stock_depot_data(depot_id,clothing_id,m_nums) VALUES('D01','C11',1)");
            db.Call("system.form.check.mbstock.update", Request(menuid));
            Assert.Equal("C11=8,C12=8,C21=4", Lines("quota"));
        }

        [Theory]
        [InlineData(1021003, "sell")]
        [InlineData(1021012, "selljh")]
        [InlineData(1020108, "indepotplan")]
        [InlineData(1020109, "indepot")]
        [InlineData(1020111, "outdepot")]
        [InlineData(1023001, "outindentsq")]
        [InlineData(2001012, "outindentset")]
        [InlineData(1022003, "move")]
        [InlineData(2001008, "msell")]
        public void BoxUpdate_SetsEveryBillTypeToItsCartons(int menuid, string bill)
        {
            Bill(bill);
            // One carton holds C11 6 and C21 2, so C12 goes and znums is 8.
            db.Exec("INSERT INTO u_tmbox(id,cz_id) VALUES('X1','B1'); INSERT INTO u_tmboxsub(id,code,clothing_id,nums) VALUES('X11','X1','C11',6),('X21','X1','C21',2)");
            db.Call("system.form.check.box.update", Request(menuid));
            Assert.Equal("C11=6,C21=2", Lines(bill));
            if (bill != "selljh") Assert.Equal("S1=6,S2=2", Styles(bill));
            Assert.Equal(8, Head(bill).GetInt32("znums"));
        }

        [Fact]
        public void BoxUpdate_AClothingPackedButNotOnTheBill_IsAddedUnderANewStyleRowAtTheStylesPrice()
        {
            // The receipt head has no lines at all; the carton alone supplies C21 3.
            db.Exec("INSERT INTO u_indepot(id,code,chk_sure) VALUES('B1','NO1',0); INSERT INTO u_tmbox(id,cz_id) VALUES('X1','B1');"
                + " INSERT INTO u_tmboxsub(id,code,clothing_id,nums) VALUES('X11','X1','C21',3)");
            db.Call("system.form.check.box.update", Request(1020109));
            var line = db.Query("SELECT s.clothing_id, s.nums, s.s_price, t.boxid FROM u_indepotsub s JOIN u_indepotstyle t ON t.id = s.style_code").Single();
            // The new line takes S2's price of 80 and its style row gets boxid L00001, so spsums
            // is 3 * 80 = 240.
            Assert.Equal("C21|3|80|L00001", string.Join("|", new[] { "clothing_id", "nums", "s_price", "boxid" }.Select(c => line.GetString(c).Replace(".0", ""))));
            Assert.Equal(240m, Head("indepot").GetDecimal("spsums"));
        }

        [Fact]
        public void BoxUpdate_AnApprovedStockTakeAdjustment_IsRefused_AndKeepsItsLines()
        {
            // The stock-take adjustment marks approval in chksure_flag rather than chk_sure.
            db.Exec("INSERT INTO u_inventory(id,code,depot_id,chksure_flag) VALUES('B1','NO1','D01',1); INSERT INTO u_tmbox(id,cz_id) VALUES('X1','B1');"
                + " INSERT INTO u_tmboxsub(id,code,clothing_id,nums) VALUES('X11','X1','C11',6)");
            Rows("inventory");
            var e = Assert.Throws<ResultException>(() => db.Call("system.form.check.box.update", Request(1020113)));
            Assert.Equal("单据已审核，不允许此操作！", e.Message);
            Assert.Equal("C11=8,C12=8,C21=4", Lines("inventory"));
        }

        [Theory]
        [InlineData(1021003, "sell")]
        [InlineData(1021012, "selljh")]
        public void BoxUpdate_PickWithoutCartons_IsRefused_AndKeepsItsLines(int menuid, string bill)
        {
            Bill(bill);
            // The only carton belongs to OTHER, so B1 has no cartons and the call is refused.
            db.Exec("INSERT INTO u_tmbox(id,cz_id) VALUES('X1','OTHER'); INSERT INTO u_tmboxsub(id,code,clothing_id,nums) VALUES('X11','X1','C11',6)");
            var e = Assert.Throws<ResultException>(() => db.Call("system.form.check.box.update", Request(menuid)));
            Assert.Equal("没有录入装箱单，不允许此操作！", e.Message);
            Assert.Equal("C11=8,C12=8,C21=4", Lines(bill));
        }

        [Theory]
        [InlineData(1022003, "move")]
        [InlineData(2001006, "move")]
        [InlineData(1022005, "msell")]
        [InlineData(2001008, "msell")]
        public void ScanDetailEdit_CutsEveryBillTypeToItsScans(int menuid, string bill)
        {
            Bill(bill);
            // The scans are the same as in ScanDetailEdit_CutsShipmentLinesToTheScans, giving 5, 8
            // and a dropped C21 on each bill type.
            db.Exec("INSERT INTO u_tmtake(id,code,clothing_id,nums) VALUES('T1','B1','C11',5),('T2','B1','C12',10)");
            db.Call("business.system.scan.detail.edit", Request(menuid));
            Assert.Equal("C11=5,C12=8", Lines(bill));
            Assert.Equal("S1=13", Styles(bill));
            Assert.Equal(13, Head(bill).GetInt32("znums"));
        }

        [Fact]
        public void ScanDetailEdit_WithoutAScannedQuantity_LeavesTheBillAsItIs()
        {
            Bill("outdepot");
            // A scan of 0 leaves the lines unchanged, and the scan row is not cleared.
            db.Exec("INSERT INTO u_tmtake(id,code,clothing_id,nums) VALUES('T1','B1','C11',0)");
            db.Call("business.system.scan.detail.edit", Request(1020111));
            Assert.Equal("C11=8,C12=8,C21=4", Lines("outdepot"));
            Assert.Single(db.Query("SELECT id FROM u_tmtake"));
        }

        [Theory]
        // menu key, menu, bill, filter_stype, edit_d_type, value, column written, C11's value and C21's value there, the head's (get_)money
        [InlineData("menuid", 1020109, "indepot", "0", "0", "0.5", "s_price", 50, 40, 960)]
        [InlineData("menuid", 1020109, "indepot", "1", "0", "50", "discount", 0.5, 0.625, 1000)]
        [InlineData("system_menu_id", 1020109, "indepot", "0", "0", "0.5", "s_price", 50, 40, 960)]
        [InlineData("menuid", 1023005, "outindent", "0", "0", "0.5", "s_price", 50, 40, 960)]
        [InlineData("menuid", 1023005, "outindent", "1", "0", "50", "discount", 0.5, 0.625, 1000)]
        [InlineData("menuid", 3001016, "outindent", "0", "0", "0.5", "s_price", 50, 40, 960)]
        [InlineData("menuid", 3001016, "outindent", "1", "0", "50", "discount", 0.5, 0.625, 1000)]
        [InlineData("menuid", 1022001, "moveplan", "0", "1", "0.5", "get_s_price", 50, 40, 960)]
        [InlineData("menuid", 1022001, "moveplan", "0", "0", "0.5", "s_price", 50, 40, 960)]
        [InlineData("menuid", 1022005, "msell", "1", "1", "50", "get_discount", 0.5, 0.625, 1000)]
        [InlineData("menuid", 1099999, "indepot", "0", "0", "0.5", "s_price", 100, 80, 0)]
        public void DiscountBatchEdit_WritesTheDiscountOrThePrice_ByMenuAndFlags_AndTheHeadsTotal(string key, int menuid, string bill, string filter_stype,
            string edit_d_type, string value, string column, double c11, double c21, int money)
        {
            // With filter_stype 0 the value is a rate: s_price = x_price * 0.5 gives 50 and 40,
            // and money is 960. With filter_stype 1 the value is a price: discount = 50 / x_price
            // gives 0.5 and 0.625, and money is 50 * 20 = 1000. Menu 1099999 changes nothing, and
            // the head's money stays 0.
            Bill(bill);
            // The get_ columns need a base price, so get_x_price is copied from x_price first.
            if (column.StartsWith("get_")) db.Exec("UPDATE u_" + bill + "sub SET get_x_price = x_price");
            // discount and s_price both carry the same value; filter_stype decides which one the
            // call uses.
            string more = @",""filter_stype"":""" + filter_stype + @""",""edit_d_type"":""" + edit_d_type + @""",""discount"":""" + value + @""",""s_price"":""" + value + @"""";
            // Renaming the params key lets the system_menu_id case show that the menu is also read
            // from that key.
            string request = Request(menuid, more).Replace(@"""menuid"":""" + menuid + @"""", @"""" + key + @""":""" + menuid + @"""");
            db.Call("business.system.discount.batch.edit", request);
            var lines = db.Query("SELECT " + column + " AS v FROM u_" + bill + "sub WHERE code='B1' ORDER BY clothing_id");
            Assert.Equal(new[] { (decimal)c11, (decimal)c11, (decimal)c21 }, lines.Select(r => r.GetDecimal("v")));
            // edit_d_type 1 writes the get_ columns, and the head total checked then is get_money.
            Assert.Equal(money, Head(bill).GetDecimal(column.StartsWith("get_") ? "get_money" : "money"));
        }
    }
}
