/*
 * Tests the bill-line APIs against a TestDb that the constructor seeds with two active BR1 styles,
 * an inactive BR2 style, their barcodes and indent IND1. Request builds the JSON envelope by hand,
 * making u1 type 1 and any other user type 0. This lets tests switch to u2, who holds only BR1.
 * Several APIs return a table name in Data rather than rows, and Rows or inline queries read that
 * table back. The later tests check refusals: duplicate and unknown serials, approved bills, blank
 * keys, and unknown menus or methods.
 */
using System;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// Bill lines: barcode input, serial barcodes, scans against a reference bill, viewing lines,
    /// adding picked styles and deleting lines by style. Bill IND1 (indent, menu 1020101) holds
    /// style S1 (lines K1 x1, K2 x2 at 90) and style S2 (line K3 x2 at 120).
    /// </summary>
    public class BillLinesTests : IDisposable
    {
        /// <summary>
        /// A new instance, and so a new database, is built for every test.
        /// </summary>
        private readonly TestDb db = new TestDb();

        public BillLinesTests()
        {
            // Barcodes join the style code, colour code and size, e.g. ST001 + 01 + M = ST00101M.
            // IND1's lines total 5 pieces worth 1*90+2*90+2*120=510. u2 is linked only to BR1, so
            // S3 is outside u2's brands.
            db.Exec(@"INSERT INTO b_looksub(id,code,name) VALUES('BR1','1000','Brand One'),('BR2','1000','Brand Two');
                INSERT INTO b_style(id,brand_id,styleid,helpid,s_name,states,j_cost,j_price,x_price) VALUES
                    ('S1','BR1','ST001','h1','Shirt',1,40,100,100),('S2','BR1','ST002','h2','Pants',1,50,120,120),('S3','BR2','ST003','h3','Coat',0,60,200,200);
                INSERT INTO b_color(id,colorid,colorname) VALUES('C1','01','Red');
                INSERT INTO b_size(id,sizeid,sizename,showorder) VALUES('Z1','M','M',1),('Z2','L','L',2);
                INSERT INTO b_clothing(id,clothingid,style_id,color_id,size_id) VALUES
                    ('K1','ST00101M','S1','C1','Z1'),('K2','ST00101L','S1','C1','Z2'),('K3','ST00201M','S2','C1','Z1'),('K4','ST00301M','S3','C1','Z1');
                INSERT INTO u_indent(id,sure) VALUES('IND1',0);
                INSERT INTO u_indentstyle(id,code,style_id,nums,x_price,s_price) VALUES('IS1','IND1','S1',3,100,90),('IS2','IND1','S2',2,120,120);
                INSERT INTO u_indentsub(id,code,style_code,clothing_id,nums,x_price,s_price,j_cost,j_price) VALUES
                    ('L1','IND1','IS1','K1',1,100,90,40,100),('L2','IND1','IS1','K2',2,100,90,40,100),('L3','IND1','IS2','K3',2,120,120,50,120);
                INSERT INTO u_inventory(id,d_type) VALUES('INV1',1);
                INSERT INTO plat_user_brand(user_id,brand_id,selection) VALUES('u2','BR1',1)");
        }

        public void Dispose() { db.Dispose(); }

        /// <summary>A request of user u1 (headquarters) or u2 (a plain user), from the menu.</summary>
        private static string Request(string paramsJson, int menu = 1020101, string data = "null", string user = "u1")
        {
            // The envelope is built by concatenation, so paramsJson and data must already be valid
            // JSON, and data defaults to the literal null. menu_id is written as a number, while
            // the tests pass menuid inside params as a string.
            string type = user == "u1" ? "1" : "0";
            return @"{""user"":{""id"":""" + user + @""",""name"":""Ann"",""type"":" + type + @",""depotid"":""D01""},""menu_id"":" + menu
                + @",""params"":" + paramsJson + @",""data"":" + data + "}";
        }

        /// <summary>
        /// Ordering by clothing_id puts K1, K2 and K3 in that order, matching the barcode order in
        /// the assertions.
        /// </summary>
        private DbArray Rows(string table) { return db.Query("SELECT * FROM " + table + " ORDER BY clothing_id"); }

        /// <summary>
        /// Read fresh on every call, so each assertion sees the head's totals as they are at that
        /// moment.
        /// </summary>
        private DbObject Head() { return db.Query("SELECT znums, spsums FROM u_indent WHERE id = 'IND1'")[0]; }

        [Fact]
        public void TminputQuery_ListsTheBillsLinesBySize()
        {
            // Data holds the name of the table with the bill's lines, one row per clothing.
            var result = db.Call("system.formsub.tminput.query", Request(@"{""id"":""IND1"",""menuid"":""1020101""}"));
            var rows = Rows(result.Data);
            Assert.Equal(new[] { "ST00101M", "ST00101L", "ST00201M" }, rows.Select(r => r.GetString("clothingid")));
            // K3's line is 2 pieces at 120, so its amount is 240.
            Assert.Equal(240m, rows[2].GetDecimal("spsums"));
        }

        [Theory]
        [InlineData(1021002, "u_sell")]   // sale
        [InlineData(1020115, "u_make")]   // production order
        public void LineViews_OfASaleAndAProductionBill_ListTheirLines(int menu, string bill)
        {
            // The style and line tables are named by adding "style" and "sub" to the head table's
            // name. K1 is size M and K2 is size L.
            db.Exec("INSERT INTO " + bill + "(id,code) VALUES('SL1','XS1'); INSERT INTO " + bill + "style(id,code,style_id) VALUES('SS1','SL1','S1'); INSERT INTO "
                + bill + "sub(id,code,style_code,clothing_id,nums,s_price) VALUES('SL1a','SL1','SS1','K2',3,90),('SL1b','SL1','SS1','K1',1,90)");
            foreach (var api in new[] { "system.formsub.tminput.query", "system.formsub.view.get" })
            {
                // Both APIs return a table name. Sorting sizeid descending puts M before L, so K1
                // with 1 piece comes first.
                var rows = db.Query("SELECT * FROM " + db.Call(api, Request(@"{""id"":""SL1"",""menuid"":""" + menu + @"""}", menu)).Data + " ORDER BY sizeid DESC");
                Assert.Equal(new[] { "ST00101M:1", "ST00101L:3" }, rows.Select(r => r.GetString("clothingid") + ":" + r.GetInt32("nums")));
            }
        }

        [Fact]
        public void TminputEdit_SetsTheLinesQuantity_AndReTotalsTheBill()
        {
            // K1's quantity is replaced (1 becomes 4), not added to, and the bill is then
            // retotalled: znums 4+2+2=8 and spsums 4*90+2*90+2*120=780.
            db.Call("system.formsub.tminput.edit", Request(@"{""id"":""IND1"",""menuid"":""1020101""}", data: @"{""clothing_id"":""K1"",""nums"":4}"));
            Assert.Equal(4, db.Query("SELECT nums FROM u_indentsub WHERE id = 'L1'")[0].GetInt32("nums"));
            Assert.Equal(8, Head().GetInt32("znums"));
            Assert.Equal(780m, Head().GetDecimal("spsums"));
        }

        /// <summary>Scans K1 x2 and K2 x3 (both style S1) onto bill B9 of the menu; both are listed.</summary>
        private void ScanTwice(int menu, string bill)
        {
            // Only the head row exists, so the add call must create the style row and the lines
            // itself.
            db.Exec("INSERT INTO " + bill + "(id) VALUES('B9')");
            string req = @"{""id"":""B9"",""menuid"":""" + menu + @"""}";
            // Both scans carry s_price 90, so the totals checked below are 5 pieces and 5*90=450.
            db.Call("system.formsub.tminput.add", Request(req, menu, @"{""clothing_id"":""K1"",""nums"":2,""s_price"":90}"));
            db.Call("system.formsub.tminput.add", Request(req, menu, @"{""clothing_id"":""K2"",""nums"":3,""s_price"":90}"));
            var rows = Rows(db.Call("system.formsub.tminput.query", Request(req, menu)).Data);
            Assert.Equal(new[] { "ST00101M", "ST00101L" }, rows.Select(r => r.GetString("clothingid")));
        }

        [Theory]
        [InlineData(1020101, "u_indent")]
        [InlineData(1021001, "u_quota")]
        [InlineData(1023001, "u_outindentsq")]
        [InlineData(1020107, "u_plansked")]
        [InlineData(1020110, "u_outdepotplan")]
        [InlineData(1023003, "u_outindentchk")]
        [InlineData(1021008, "u_retail")]
        public void TminputAdd_ScansAreListedAndTotalled_UnderOneStyleRow(int menu, string bill)
        {
            ScanTwice(menu, bill);
            var head = db.Query("SELECT znums, spsums FROM " + bill + " WHERE id = 'B9'")[0];
            Assert.Equal((5, 450m), (head.GetInt32("znums"), head.GetDecimal("spsums")));
            var style = db.Query("SELECT boxid, style_id, nums FROM " + bill + "style WHERE code = 'B9'").Single();
            // Both scans share style S1 and so land on one style row with nums 2+3. Its box number
            // starts at L00001 on these bills.
            Assert.Equal(("L00001", "S1", 5), (style.GetString("boxid"), style.GetString("style_id"), style.GetInt32("nums")));
        }

        [Fact]
        public void TminputAdd_InventoryCountAddsOneStyleRow_AndARescanSetsTheCountAndTotals()
        {
            ScanTwice(1020113, "u_inventory");
            // On the stock-take menu, a rescan of K2 with 4 replaces its count of 3 instead of
            // adding to it. The style row and head total become 2+4=6, and the box number starts
            // at AV0001.
            db.Call("system.formsub.tminput.add", Request(@"{""id"":""B9"",""menuid"":""1020113""}", 1020113, @"{""clothing_id"":""K2"",""nums"":4}"));
            var style = db.Query("SELECT boxid, style_id, nums FROM u_inventorystyle WHERE code = 'B9'").Single();
            Assert.Equal(("AV0001", "S1", 6), (style.GetString("boxid"), style.GetString("style_id"), style.GetInt32("nums")));
            Assert.Equal(4, db.Query("SELECT nums FROM u_inventorysub WHERE code = 'B9' AND clothing_id = 'K2'").Single().GetInt32("nums"));
            Assert.Equal(6, db.Query("SELECT znums FROM u_inventory WHERE id = 'B9'")[0].GetInt32("znums"));
        }

        [Fact]
        public void ViewGet_ListsTheLines_AndShowsPriceColumnsOnlyWithTheRight()
        {
            // MessageInfo carries the column definitions. With no plat_menupower row, no price
            // column is listed.
            var plain = db.Call("system.formsub.view.get", Request(@"{""id"":""IND1"",""menuid"":""1020101""}"));
            Assert.Equal(3, Rows(plain.Data).Count);
            Assert.DoesNotContain("\"s_price\"", plain.MessageInfo);
            // Price viewing is on and cost viewing is off, so s_price appears and j_cost does not.
            db.Exec("INSERT INTO plat_menupower(user_id,menu_id,by_viewprice,by_viewcost) VALUES('u1',1020101,1,0)");
            var priced = db.Call("system.formsub.view.get", Request(@"{""id"":""IND1"",""menuid"":""1020101""}"));
            var fields = JsonHelper.JsonToDbArray(priced.MessageInfo).Select(f => f.GetString("FieldName")).ToList();
            Assert.Contains("s_price", fields);
            Assert.DoesNotContain("j_cost", fields);
        }

        [Fact]
        public void AddStyleSet_AddsEveryActiveStyleOnce()
        {
            // Runs twice on IND9, which has no head row. The second run adds nothing, and the
            // inactive S3 is never added.
            for (int i = 0; i < 2; i++) db.Call("system.form.addstyle.sub.set", Request(@"{""id"":""IND9"",""menuid"":""1020101""}"));
            var rows = db.Query("SELECT style_id, boxid, s_price, discount FROM u_indentstyle WHERE code = 'IND9' ORDER BY style_id");
            Assert.Equal(new[] { "S1", "S2" }, rows.Select(r => r.GetString("style_id")));
            // S2's row takes the style's x_price of 120 with discount 1.
            Assert.Equal(("AV0001", 120m, 1m), (rows[1].GetString("boxid"), rows[1].GetDecimal("s_price"), rows[1].GetDecimal("discount")));
        }

        [Fact]
        public void ClothtmBoxAdd_RecordsTheSerial_AndAScanOutRemovesIt()
        {
            // The {0} marker is filled with Replace because string.Format would read the JSON's
            // own braces as format items.
            string scan = @"{""code"":""IND1"",""tmid"":""ST00101M0001"",""clothingid"":""ST00101M"",""clothing_id"":""K1"",""nums"":""{0}"",""box_id"":""B1""}";
            // nums 1 records the serial. The row stores select_priceset 1 and the user name from
            // the envelope.
            db.Call("business.system.clothtm.box.add", Request(scan.Replace("{0}", "1"), 1022004));
            var row = db.Query("SELECT tmid, box_id, select_priceset, user_name FROM tm_formlist").Single();
            Assert.Equal(("ST00101M0001", "B1", 1, "Ann"), (row.GetString("tmid"), row.GetString("box_id"), row.GetInt32("select_priceset"), row.GetString("user_name")));
            // nums -1 scans the same serial out, which deletes its row.
            db.Call("business.system.clothtm.box.add", Request(scan.Replace("{0}", "-1"), 1022004));
            Assert.Empty(db.Query("SELECT id FROM tm_formlist"));
        }

        [Fact]
        public void ClothtmBoxCheck_PassesANewSerial_WritingNothing()
        {
            // Checking a serial not yet on the bill succeeds and inserts nothing.
            db.Call("business.system.clothtm.box.check", Request(@"{""code"":""IND1"",""tmid"":""ST00101M0009"",""nums"":""1""}"));
            Assert.Empty(db.Query("SELECT id FROM tm_formlist"));
        }

        [Fact]
        public void ClothtmItemAdd_RecordsEveryPostedSerialOnTheBill()
        {
            // data is a JSON array, and each element becomes one serial row on the bill named by
            // code.
            db.Call("business.system.clothtm.item.add", Request(@"{""code"":""IND1""}", data:
                @"[{""tmid"":""ST00101L0001"",""clothingid"":""ST00101L"",""clothing_id"":""K2"",""nums"":1},{""tmid"":""ST00101L0002"",""clothingid"":""ST00101L"",""clothing_id"":""K2"",""nums"":1}]"));
            var rows = db.Query("SELECT code, tmid FROM tm_formlist ORDER BY tmid");
            Assert.Equal(new[] { "ST00101L0001", "ST00101L0002" }, rows.Select(r => r.GetString("tmid")));
            Assert.All(rows, r => Assert.Equal("IND1", r.GetString("code")));
        }

        [Fact]
        public void ClothtmRuleGet_SplitsTheScanIntoItsProductBarcode()
        {
            // The scan is the product barcode ST00101L followed by a serial; Tag 1001 marks a
            // match.
            var result = db.Call("business.system.clothtm.rule.get", Request(@"{""clothing"":""ST00101L0007""}"));
            var body = JsonHelper.JsonToDbObject(result.Data);
            Assert.Equal(1001, result.Tag);
            Assert.Equal(("ST00101L0007", "ST00101L"), (body.GetString("tmid"), body.GetString("clothingid")));
        }

        [Fact]
        public void CzsubGet_SetsTheScansBesideTheReturnBillsLines()
        {
            // OUT1 has no head row. Its quantities come from its lines, and its scans come from
            // u_tmtake.
            db.Exec(@"INSERT INTO u_outdepotsub(id,code,clothing_id,nums,x_price) VALUES('O1','OUT1','K1',5,100),('O2','OUT1','K3',1,120);
                INSERT INTO u_tmtake(id,code,clothing_id,nums) VALUES('T1','OUT1','K1',3)");
            var result = db.Call("business.system.tminput.czsub.get", Request(@"{""id"":""OUT1"",""menuid"":""1020111""}", 1020111));
            var rows = Rows(result.Data);
            // cznums carries the bill quantity, and nums carries the scanned count along with the
            // scan's id. K3 was never scanned, so its nums is 0.
            Assert.Equal((5, 3, "T1"), (rows[0].GetInt32("cznums"), rows[0].GetInt32("nums"), rows[0].GetString("id")));
            Assert.Equal((1, 0), (rows[1].GetInt32("cznums"), rows[1].GetInt32("nums")));
        }

        [Fact]
        public void StyleinputGet_PagesTheUsersActiveStylesMatchingTheText()
        {
            // The text ST00 matches all three styles, but u2 holds only BR1 and S3 is also
            // inactive, which leaves ST001 and ST002.
            var result = db.Call("system.business.styleinput.item.get", Request(@"{""style"":""ST00"",""dtype"":""3""}", user: "u2"));
            Assert.Equal(2, result.RecordCount);
            Assert.Equal(new[] { "ST001", "ST002" }, JsonHelper.JsonToDbArray(result.Data).Select(r => r.GetString("styleid")));
        }

        [Fact]
        public void DelstyleGet_DeletesTheUsersStyles_AndReTotals()
        {
            // Adds a BR2 style line that lies outside u2's brands.
            db.Exec(@"INSERT INTO u_indentstyle(id,code,style_id,nums,s_price) VALUES('IS3','IND1','S3',1,200);
                INSERT INTO u_indentsub(id,code,style_code,clothing_id,nums,s_price) VALUES('L4','IND1','IS3','K4',1,200)");
            // u2 deletes only the styles of u2's brands, so S1 and S2 go. IND1 is then retotalled
            // from the remaining L4: 1 piece at 200.
            db.Call("system.business.delstyle.item.get", Request(@"{""id"":""IND1"",""menuid"":""1020101""}", user: "u2"));
            Assert.Equal(new[] { "L4" }, db.Query("SELECT id FROM u_indentsub").Select(r => r.GetString("id")));
            Assert.Equal((1, 200m), (Head().GetInt32("znums"), Head().GetDecimal("spsums")));
        }

        [Fact]
        public void DelstyleGet_OnAStockTakeAdjustment_DeletesTheUsersStyles()
        {
            db.Exec(@"INSERT INTO u_inventorystyle(id,code,style_id,nums) VALUES('VS1','INV1','S1',1),('VS3','INV1','S3',1);
                INSERT INTO u_inventorysub(id,code,style_code,clothing_id,nums) VALUES('V1','INV1','VS1','K1',1),('V4','INV1','VS3','K4',1)");
            // The stock-take adjustment menu handles INV1 the same way: the BR1 line V1 goes and
            // BR2's V4 stays.
            db.Call("system.business.delstyle.item.get", Request(@"{""id"":""INV1"",""menuid"":""1020117""}", 1020117, user: "u2"));
            Assert.Equal(new[] { "V4" }, db.Query("SELECT id FROM u_inventorysub").Select(r => r.GetString("id")));
        }

        [Fact]
        public void DelstyleBillsub_DeletesTheNamedStyle_AndTheTotalsKeepTheRest()
        {
            // style_id is a JSON array encoded inside a string that names styles by styleid; ST002
            // is S2.
            db.Call("system.business.delstyle.billsub.item.get", Request(@"{""id"":""IND1"",""menuid"":""1020101"",""style_id"":""[{\""styleid\"":\""ST002\""}]""}"));
            Assert.Equal(new[] { "IS1" }, db.Query("SELECT id FROM u_indentstyle").Select(r => r.GetString("id")));
            // The remaining S1 lines give 1+2=3 pieces and 3*90=270, and the style row's own nums
            // stays 3.
            Assert.Equal((3, 270m), (Head().GetInt32("znums"), Head().GetDecimal("spsums")));
            Assert.Equal(3, db.Query("SELECT nums FROM u_indentstyle WHERE id = 'IS1'")[0].GetInt32("nums"));
        }

        // ---- the rules these rest on ----

        [Theory]
        [InlineData("business.system.clothtm.box.check")]
        [InlineData("business.system.clothtm.box.add")]
        public void DuplicateSerial_IsRefused(string api)
        {
            // The serial is already on IND1, so both check and add must refuse it without writing
            // anything.
            db.Exec("INSERT INTO tm_formlist(id,code,tmid,clothing_id,nums) VALUES('t1','IND1','ST00101M0001','K1',1)");
            var e = Assert.Throws<ResultException>(() => db.Call(api, Request(@"{""code"":""IND1"",""tmid"":""ST00101M0001"",""nums"":""1""}")));
            Assert.Contains("流水码重复", e.Message);
            Assert.Single(db.Query("SELECT id FROM tm_formlist"));
        }

        [Fact]
        public void UnknownBarcode_DoesNotMatchARule_AndCannotBeScannedOut()
        {
            var result = db.Call("business.system.clothtm.rule.get", Request(@"{""clothing"":""XX99""}"));
            // An unmatched scan returns Tag -1 and an empty clothingid rather than raising an
            // error.
            Assert.Equal(-1, result.Tag);
            Assert.Equal("", JsonHelper.JsonToDbObject(result.Data).GetString("clothingid"));
            // Scanning out a serial that was never recorded is refused.
            var e = Assert.Throws<ResultException>(() => db.Call("business.system.clothtm.box.add", Request(@"{""code"":""IND1"",""tmid"":""XX99"",""nums"":""-1""}")));
            Assert.Contains("没有扫描过此流水码", e.Message);
        }

        [Fact]
        public void DeletedStyle_OnAnApprovedBill_IsRefusedAndTheTotalsStay()
        {
            // znums 5 differs from the lines' real total of 7, so an unchanged 5 afterwards shows
            // that no retotal ran.
            db.Exec("UPDATE u_indent SET sure = 1, znums = 5 WHERE id = 'IND1'");
            var e = Assert.Throws<ResultException>(() => db.Call("system.business.delstyle.billsub.item.get",
                Request(@"{""id"":""IND1"",""menuid"":""1020101"",""style_id"":""[{\""styleid\"":\""ST002\""}]""}")));
            Assert.Contains("已审核", e.Message);
            Assert.Equal(3, db.Query("SELECT id FROM u_indentsub").Count);
            Assert.Equal(5, Head().GetInt32("znums"));
        }

        [Theory]
        [InlineData("system.formsub.tminput.query", "单据编号不能为空")]
        [InlineData("system.formsub.tminput.edit", "单据编号不能为空")]
        [InlineData("system.formsub.tminput.add", "单据编号不能为空")]
        [InlineData("system.formsub.view.get", "单据编号不能为空")]
        [InlineData("business.system.tminput.czsub.get", "单据编号不能为空")]
        [InlineData("system.form.addstyle.sub.set", "单据编号不能为空")]
        [InlineData("system.business.delstyle.item.get", "单据编号不能为空")]
        [InlineData("system.business.styleinput.item.get", "款式不能为空")]
        [InlineData("business.system.clothtm.rule.get", "录入条码为空")]
        public void BlankBillOrCode_IsRefused(string api, string message)
        {
            // One params object serves every API: an empty id and style, and a clothing of a
            // single space, which is refused as blank too.
            var e = Assert.Throws<ResultException>(() => db.Call(api, Request(@"{""id"":"""",""menuid"":""1020101"",""style"":"""",""clothing"":"" ""}")));
            Assert.Contains(message, e.Message);
        }

        [Fact]
        public void Refusals_OfAnUnknownScreen_AndAnUnknownAddMethod()
        {
            // A menu_id of 0 in the envelope is refused with the message to reopen the screen.
            var e = Assert.Throws<ResultException>(() => db.Call("business.system.clothtm.box.add", Request(@"{""code"":""IND1"",""tmid"":""A1"",""nums"":""1""}", 0)));
            Assert.Contains("请重新打开界面", e.Message);
            // A menu with a method name that has no builder is refused.
            e = Assert.Throws<ResultException>(() => db.Call("system.form.addstyle.sub.set", Request(@"{""id"":""IND9"",""menuid"":""1099999"",""method"":""NoSuch""}")));
            Assert.Contains("业务构造方法不存在", e.Message);
        }

        [Fact]
        public void CzsubGet_ForAnInboundBill_SetsItsScansBesideWhatThePlanStillAwaits()
        {
            // IN0 is approved and has already taken 1 of K2, so the plan still awaits 3-1=2. IN1
            // is the draft whose lines count as scans.
            db.Exec(@"INSERT INTO u_indepot(id,cz_id,sure) VALUES('IN1','P1',0),('IN0','P1',1);
                INSERT INTO u_indepotplansub(id,code,clothing_id,nums,x_price) VALUES('p1','P1','K1',5,100),('p2','P1','K2',3,80);
                INSERT INTO u_indepotsub(id,code,clothing_id,nums,x_price) VALUES('a1','IN1','K1',3,100),('a2','IN1','K1',1,100),('a0','IN0','K2',1,80)");
            var rows = Rows(db.Call("business.system.tminput.czsub.get", Request(@"{""id"":""IN1"",""menuid"":""1020109""}", 1020109)).Data);
            // K1's two lines give two scans, counted once each; K2's price is the plan's alone.
            Assert.Equal(new[] { "K1:5:4:100", "K2:2:0:80" }, rows.Select(r => r.GetString("clothing_id") + ":" + r.GetInt32("cznums") + ":" + r.GetInt32("nums") + ":" + r.GetDecimal("x_price")));
        }
    }
}
