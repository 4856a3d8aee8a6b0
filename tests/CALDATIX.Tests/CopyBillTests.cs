/*
 * Tests the copy-bill API calls through an in-memory TestDb: listing the copy types and pick-list
 * columns, listing bills that can be picked, and copying one picked bill into another. Each test
 * seeds rows with SQL, sends a request built by Request (usually through Copy), then reads the
 * tables back and checks the exact lines, style rows, head totals and labels. Bills seeds a source
 * bill SRC and an empty target TGT that most copy tests share. Copy always writes into TGT, and
 * the flags passed in its params decide whether quantities are replaced, added or negated.
 */
using System;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using Microsoft.Data.Sqlite;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// Copy bill (query/BLCopyformQuery): the copy types, the pick list's columns, the bills to
    /// pick from, and copying a picked bill into the current one: a goods plan (menu 1020106), and an
    /// inbound bill (1020109) with its boxes.
    /// </summary>
    public class CopyBillTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own database and
        /// Dispose releases it, and no seeded row carries over to another test.
        /// </summary>
        private readonly TestDb db = new TestDb();

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// The caller's user is always u1 of depot D01 with type 1. paramsJson and data are spliced
        /// in as raw JSON, so callers must pass well-formed fragments. data defaults to an empty
        /// array for calls that need no payload.
        /// </summary>
        private static string Request(int menu, string paramsJson, string data = "[]")
        {
            return @"{""user"":{""id"":""u1"",""name"":""Ann"",""type"":1,""depotid"":""D01""},""menu_id"":" + menu
                + @",""params"":" + paramsJson + @",""data"":" + data + "}";
        }

        /// <summary>A source bill SRC (two styles, three lines, one label) and an empty target TGT of the bill table.</summary>
        private void Bills(string bill = "u_plan", int menu = 1020106)
        {
            // The table names are built as {0} and {0}sub, so any bill table passed in must have a
            // lines table with the same name plus "sub". The source head carries znums 6 and
            // xpsums 600. Its lines are C11×3, C12×2 and C21×1, and C11 and C12 share style ST1.
            // The label row is filed under the given menu, so the copy finds it for that menu.
            db.Exec(string.Format(@"INSERT INTO b_supplier(id,supplierid,s_name) VALUES('S1','GYS01','供应商一');
                INSERT INTO b_depot(id,depotid,s_name) VALUES('D01','CK01','总仓');
                INSERT INTO b_style(id,styleid,j_cost,j_price,x_price) VALUES('ST1','K001',40,90,110),('ST2','K002',50,120,130);
                INSERT INTO b_clothing(id,style_id) VALUES('C11','ST1'),('C12','ST1'),('C21','ST2');
                INSERT INTO {0}(id,code,supplier_id,depot_id,znums,xpsums,cr_date) VALUES
                    ('SRC','JH0001','S1','D01',6,600,'2026-03-02 10:00:00'),('TGT','JH0002','S1','D01',0,0,'2026-03-03 10:00:00');
                INSERT INTO {0}sub(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment) VALUES
                    ('L1','SRC','SS1','C11',3,40,90,100,0.8,80,'a'),('L2','SRC','SS1','C12',2,40,90,100,0.8,80,''),
                    ('L3','SRC','SS2','C21',1,50,120,100,1,100,NULL);
                INSERT INTO tm_formlist(id,menuid,code,tmid,clothing_id,nums) VALUES('T1',{1},'SRC','TM001','C11',1)", bill, menu));
        }

        private CloudDataEntity Copy(string moreParams = "", int menu = 1020106, string source = "SRC")
        {
            // The target is fixed by id TGT in params, and the source is the single id in data.
            // moreParams is appended inside the params object, so it must start with a comma, as
            // the flag strings in the theory below do.
            return db.Call("system.query.copybill.data.add", Request(menu,
                @"{""menuid"":""" + menu + @""",""filter_menuid"":""" + menu + @""",""id"":""TGT""" + moreParams + "}", @"[{""id"":""" + source + @"""}]"));
        }

        private int Nums(string clothing_id)
        {
            // This reads only the first matching row, and the [0] index throws if the copy left no
            // line for that clothing.
            return db.Query("SELECT nums FROM u_plansub WHERE code='TGT' AND clothing_id=@clothing_id", new { clothing_id })[0].GetInt32("nums");
        }

        [Fact]
        public void TypeGet_OffersThePlanBillType()
        {
            var types = JsonHelper.JsonToDbArray(db.Call("system.query.copybill.type.get", Request(1020106, "{}")).Data);
            // Assert.Single also proves that the plan menu offers exactly one copy type.
            Assert.Equal(1020106, Assert.Single(types).GetInt32("menuid"));
        }

        [Fact]
        public void FieldsGet_GivesTheGridColumns_AndTheTableColumns()
        {
            var result = db.Call("system.query.copybill.fields.get", Request(1020106, "{}"));
            var grid = JsonHelper.JsonToDbArray(result.Data);
            // The grid has 12 columns, and only znums and xpsums are summed. The table description
            // returned in Fields has 13 columns, one more than the grid shows.
            Assert.Equal(12, grid.Count);
            Assert.Equal(new[] { "znums", "xpsums" }, grid.Where(f => f.GetString("SumType") == "SUM").Select(f => f.GetString("FieldName")));
            Assert.Equal(13, result.Fields.Count);
            Assert.Equal(MemTableFieldType.MtDecimal, result.Fields.Single(f => f.FieldName == "xpsums").FieldType);
        }

        [Fact]
        public void DataGet_ListsTheBillsWithQuantityInTheDateRange()
        {
            Bills();
            // OLD has a quantity but is dated outside the filter range, so it checks that the date
            // filter is applied and not just the quantity test.
            db.Exec("INSERT INTO u_plan(id,code,supplier_id,depot_id,znums,cr_date) VALUES('OLD','JH0000','S1','D01',4,'2025-01-01')");
            var rows = JsonHelper.JsonToDbArray(db.Call("system.query.copybill.data.get",
                Request(1020106, @"{""menuid"":""1020106"",""filter_begdate"":""2026-03-01"",""filter_enddate"":""2026-03-31""}")).Data);
            var bill = Assert.Single(rows);
            Assert.Equal("JH0001", bill.GetString("code"));
            // For a plan bill, setdepot_name carries the supplier's name from S1, and depotid is
            // the depot's code CK01, not its id D01.
            Assert.Equal("供应商一", bill.GetString("setdepot_name"));
            Assert.Equal("CK01", bill.GetString("depotid"));
        }

        [Theory]
        [InlineData(1023004, "u_outindentset")]
        [InlineData(1023005, "u_outindent")]
        public void DataGet_OfShipmentBills_ReadsTheDateRangeItIsGiven(int menu, string bill)
        {
            // N0 lies outside the requested range, so a single CH01 row shows that both shipment
            // menus use filter_begdate and filter_enddate.
            db.Exec(@"INSERT INTO b_depot(id,depotid,s_name) VALUES('D01','CK01','总仓'),('D02','MD01','一店');
                INSERT INTO " + bill + @"(id,code,setdepot_id,depot_id,znums,cr_date) VALUES('N1','CH01','D01','D02',3,'2026-03-02'),('N0','CH00','D01','D02',3,'2025-01-01')");
            var rows = JsonHelper.JsonToDbArray(db.Call("system.query.copybill.data.get",
                Request(menu, @"{""menuid"":""" + menu + @""",""filter_begdate"":""2026-03-01"",""filter_enddate"":""2026-03-31""}")).Data);
            Assert.Equal("CH01", Assert.Single(rows).GetString("code"));
        }

        [Fact]
        public void DataGet_OfRetailSales_AStoreSeesItsOwnConfirmedOnes_WithinItsDepotsRollingWindowWhenSet()
        {
            // Dates are counted back from today, so R4's 60-day age stays the same whenever the
            // test runs.
            string Day(int back) { return DateTime.Today.AddDays(-back).ToString("yyyy-MM-dd") + " 10:00:00"; }
            db.Exec(@"INSERT INTO b_depot(id,depotid,s_name) VALUES('D01','MD01','一店'),('D02','MD02','二店');
                INSERT INTO u_retail(id,code,depot_id,sure,sure_date,znums,cr_date) VALUES
                    ('R1','LS1','D01',1,@d5,2,@d5),('R2','LS2','D02',1,@d5,1,@d5),('R3','LS3','D01',0,NULL,1,@d5),('R4','LS4','D01',1,@d60,1,@d60)",
                new { d5 = Day(5), d60 = Day(60) });
            // This sends the same request as a user of type 4 by rewriting the user JSON. The
            // returned codes are sorted and joined so the comparison doesn't depend on row order.
            string Codes() => string.Join(",", JsonHelper.JsonToDbArray(db.Call("system.query.copybill.data.get", Request(1021008,
                @"{""menuid"":""1021008"",""filter_begdate"":""" + Day(100) + @""",""filter_enddate"":""" + Day(0) + @"""}").Replace(@"""type"":1", @"""type"":4")).Data)
                .Select(r => r.GetString("code")).OrderBy(c => c));
            // R2 belongs to the other depot and R3 is unconfirmed, so both drop out. R4, at 60
            // days back, still lies inside the 100-day filter.
            Assert.Equal("LS1,LS4", Codes());
            db.Exec(@"UPDATE b_depot SET paramjson = '{""P1021"":30}' WHERE id = 'D01'");   // the last 30 days only
            // With a 30-day setting in the depot's paramjson, R4 drops out even though the filter
            // still spans 100 days, so the narrower window wins.
            Assert.Equal("LS1", Codes());
        }

        [Fact]
        public void DataAdd_CopiesLinesAndLabels_AndReTotalsStylesAndHead()
        {
            Bills();
            Copy();
            var lines = db.Query("SELECT clothing_id,nums,x_price,discount,s_price,comment,style_code FROM u_plansub WHERE code='TGT' ORDER BY clothing_id");
            // The lines are copied one for one, keeping each clothing's quantity, discount and
            // comment.
            Assert.Equal(new[] { "C11:3", "C12:2", "C21:1" }, lines.Select(l => l.GetString("clothing_id") + ":" + l.GetInt32("nums")));
            Assert.Equal(0.8m, lines[0].GetDecimal("discount"));
            Assert.Equal("a", lines[1].GetString("comment"));
            var styles = db.Query("SELECT id,boxid,style_id,nums,s_price FROM u_planstyle WHERE code='TGT' ORDER BY boxid");
            // Style rows are rebuilt from the lines and numbered L00001, L00002 in order. ST1 gets
            // 3 + 2 = 5 and ST2 gets 1.
            Assert.Equal(new[] { "L00001:ST1:5", "L00002:ST2:1" }, styles.Select(s => s.GetString("boxid") + ":" + s.GetString("style_id") + ":" + s.GetInt32("nums")));
            // The copied lines point at the new target style rows by id, not at the source's SS1
            // and SS2.
            Assert.Equal(styles[0].GetString("id"), lines[0].GetString("style_code"));
            var head = db.Query("SELECT znums,spsums,jcsums,xpsums,jpsums FROM u_plan WHERE id='TGT'")[0];
            // Worked totals: znums 3+2+1 = 6; spsums 3·80 + 2·80 + 1·100 = 500; jcsums 5·40 + 1·50
            // = 250; xpsums 6·100 = 600; jpsums 5·90 + 1·120 = 570.
            Assert.Equal(new[] { 6m, 500m, 250m, 600m, 570m },
                new[] { "znums", "spsums", "jcsums", "xpsums", "jpsums" }.Select(head.GetDecimal));
            // The label on SRC is copied into a new label row under TGT.
            Assert.Equal("TM001", db.Query("SELECT tmid FROM tm_formlist WHERE code='TGT'").Single().GetString("tmid"));
        }

        [Theory]
        [InlineData("u_indent", 1020101)]
        [InlineData("u_quota", 1021001)]
        [InlineData("u_sell", 1021002)]
        [InlineData("u_outindentchk", 1023003)]
        [InlineData("u_outindentset", 1023004)]
        [InlineData("u_outindent", 1023005)]
        public void DataAdd_WritesTheHeadTotals_OfOrderAllocationSaleAndReturnTargets(string bill, int menu)
        {
            db.Exec(string.Format(@"INSERT INTO b_style(id,styleid,j_cost,j_price) VALUES('ST1','K001',40,90);
                INSERT INTO b_clothing(id,style_id) VALUES('C11','ST1'),('C12','ST1');
                INSERT INTO {0}(id,code) VALUES('SRC','N1'),('TGT','N2');
                INSERT INTO {0}sub(id,code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price) VALUES
                    ('L1','SRC','C11',3,40,90,100,0.8,80),('L2','SRC','C12',2,40,90,100,1,100)", bill));
            Copy(menu: menu);
            var head = db.Query("SELECT znums,spsums,jcsums,xpsums,jpsums FROM " + bill + " WHERE id='TGT'")[0];
            // Worked totals: znums 3+2 = 5; spsums 3·80 + 2·100 = 440; jcsums 5·40 = 200; xpsums
            // 5·100 = 500; jpsums 5·90 = 450. This holds for each bill table listed.
            Assert.Equal(new[] { 5m, 440m, 200m, 500m, 450m }, new[] { "znums", "spsums", "jcsums", "xpsums", "jpsums" }.Select(head.GetDecimal));
        }

        [Theory]
        [InlineData("", 3, 1, 1)]
        [InlineData(@",""filter_addnums"":""1""", 8, 1, 1)]
        [InlineData(@",""filter_addnums"":""1"",""filter_refnums"":""1""", 2, -1, 0)]
        [InlineData(@",""filter_refnums"":""1""", -3, -1, 0)]
        public void DataAdd_ReplacesAddsOrReturnsTheQuantity(string flags, int c11, int c21, int labels)
        {
            Bills();
            // TGT already holds C11×5 before the copy, which is what lets the four cases tell
            // replacing apart from adding and returning.
            db.Exec(@"INSERT INTO u_planstyle(id,code,boxid,style_id,nums) VALUES('TS1','TGT','L00001','ST1',5);
                INSERT INTO u_plansub(id,code,style_code,clothing_id,nums,x_price,s_price) VALUES('TL1','TGT','TS1','C11',5,100,80)");
            // With no flags, C11 becomes 3 (replaced). With filter_addnums, it becomes 5+3 = 8.
            // With both flags, it becomes 5−3 = 2. With filter_refnums alone, it becomes −3. C21
            // is new, so it is 1 or −1. Labels are copied only when refnums is not set.
            Copy(flags);
            Assert.Equal(c11, Nums("C11"));
            Assert.Equal(c21, Nums("C21"));
            // The extra ±2 is the C12 line, which isn't checked on its own. For example, addnums
            // gives 8 + 1 + 2 = 11.
            Assert.Equal(c11 + c21 + (flags.Contains("ref") ? -2 : 2), db.Query("SELECT znums FROM u_plan WHERE id='TGT'")[0].GetInt32("znums"));
            Assert.Equal(labels, db.Query("SELECT tmid FROM tm_formlist WHERE code='TGT'").Count);
        }

        [Fact]
        public void DataAdd_FromABillWithoutLines_FailsAndLeavesTheTargetAsItWas()
        {
            Bills();
            // SRC has no lines under code NONE, so the copy throws ArgumentException naming
            // style_id. The checks that follow show the target kept no lines and its znums stayed
            // at 0.
            var e = Assert.Throws<ArgumentException>(() => Copy(source: "NONE"));
            Assert.Contains("style_id", e.Message);
            Assert.Empty(db.Query("SELECT id FROM u_plansub WHERE code='TGT'"));
            Assert.Equal(0, db.Query("SELECT znums FROM u_plan WHERE id='TGT'")[0].GetInt32("znums"));
        }

        [Fact]
        public void DataAdd_IntoAnOrder_RefreshesPricesFromTheStyles_WhenAsked()
        {
            Bills();
            // The order tables are seeded by copying the plan's source lines, so SRC in u_indent
            // has the same C11, C12 and C21 lines.
            db.Exec(@"INSERT INTO u_indent(id,code,depot_id) VALUES('SRC','DH0001','D01'),('TGT','DH0002','D01');
                INSERT INTO u_indentsub(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price)
                    SELECT id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price FROM u_plansub");
            Copy(@",""filter_refresh_price"":""1""", 1020101);
            var line = db.Query("SELECT x_price,s_price FROM u_indentsub WHERE code='TGT' AND clothing_id='C11'")[0];
            // With filter_refresh_price, x_price comes from b_style (110 for ST1) instead of the
            // copied 100, and s_price is 110 × 0.8 = 88 using the line's discount.
            Assert.Equal(110m, line.GetDecimal("x_price"));
            Assert.Equal(88m, line.GetDecimal("s_price"));
            Assert.Equal(88m, db.Query("SELECT s_price FROM u_indentstyle WHERE code='TGT' AND style_id='ST1'")[0].GetDecimal("s_price"));
            // The head spsums is 88 × 5 for ST1 plus 130 × 1 for ST2's refreshed price at discount
            // 1, which is 570.
            Assert.Equal(88m * 5 + 130m, db.Query("SELECT spsums FROM u_indent WHERE id='TGT'")[0].GetDecimal("spsums"));
        }

        [Fact]
        public void DataAdd_ToAnInboundBill_CopiesItsLinesBoxesAndLabels_AndSumsThePickSummary()
        {
            Bills("u_indepot", 1020109);
            // The source has two boxes tied to SRC by cz_id: box 1 holds C11×3 and C12×2, and box
            // 2 holds C21×1.
            db.Exec(@"INSERT INTO u_tmbox(id,code,cz_id,sellbox,depot_id,znums,comment) VALUES('BX1','X1','SRC',1,'D01',5,'box one'),('BX2','X2','SRC',2,'D01',1,'');
                INSERT INTO u_tmboxsub(id,code,clothing_id,nums) VALUES('BS1','BX1','C11',3),('BS2','BX1','C12',2),('BS3','BX2','C21',1)");
            Copy(menu: 1020109);
            Assert.Equal(6, db.Query("SELECT SUM(nums) AS n FROM u_indepotsub WHERE code='TGT'")[0].GetInt32("n"));
            // The boxes are copied to TGT with their order and per-box totals kept (5 then 1).
            Assert.Equal(new[] { 5, 1 }, db.Query("SELECT znums FROM u_tmbox WHERE cz_id='TGT' ORDER BY sellbox").Select(r => r.GetInt32("znums")));
            Assert.Single(db.Query("SELECT id FROM tm_formlist WHERE code='TGT'"));
            var pick = db.Query("SELECT box_nums, box_count FROM u_sellpick WHERE code='TGT'").Single();
            // The pick summary adds the box quantities, 5 + 1 = 6, and counts 2 boxes.
            Assert.Equal((6, 2), (pick.GetInt32("box_nums"), pick.GetInt32("box_count")));
            Assert.Equal(6, db.Query("SELECT znums FROM u_indepot WHERE id='TGT'")[0].GetInt32("znums"));
        }
    }
}
