/*
 * Tests the bill-approval check and the stock-occupation query by seeding a fresh TestDb, calling
 * each API by name with a JSON request, then reading the returned Tag, Data and MessageInfo or the
 * tables the call rewrote. Request builds that JSON, Bill writes a bill head and its sub-table
 * lines, and Listed runs the query text a failing check returns. In the seeded stock, k_num is
 * treated as on hand and p_num as allocatable: D01 holds K1 at 10 and 5, and K2 at 10 and 1. Each
 * test disposes its own database, so no rows carry over between tests.
 */
using System;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// The bill check before approval (system.form.check.get) and the lines of other bills that
    /// hold a depot's allocatable stock (system.query.kpstock.occupy.item.get).
    /// </summary>
    public class FormCheckTests : IDisposable
    {
        /// <summary>
        /// One database per test instance; Dispose releases it after every test.
        /// </summary>
        private readonly TestDb db = new TestDb();

        public FormCheckTests()
        {
            // D01 is the sending depot and D02 the receiving one; M2 carries a deposit balance of
            // 100, which the deposit refusal case reports.
            db.Exec(@"INSERT INTO b_depot(id,merchant_id,depotid,s_name,states) VALUES('D01','M1','001','总仓',1),('D02','M2','002','一店',1);
                INSERT INTO b_merchant(id,m_type,dj_sums) VALUES('M1',0,0),('M2',0,100);
                INSERT INTO b_style(id,styleid,s_name) VALUES('S1','A100','衬衫');
                INSERT INTO b_color(id,colorid,colorname) VALUES('C1','01','白');
                INSERT INTO b_size(id,sizeid,showorder) VALUES('Z1','M',1),('Z2','L',2);
                INSERT INTO b_clothing(id,clothingid,style_id,color_id,size_id) VALUES('K1','A10001M','S1','C1','Z1'),('K2','A10001L','S1','C1','Z2');
                INSERT INTO b_stock(depot_id,clothing_id,k_num,p_num) VALUES('D01','K1',10,5),('D01','K2',10,1)");
        }

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// The requesting user is u1, whose own depot is D01. Params carry the bill id, the menu
        /// and the requested states as strings. Data always names D02 as the receiving depot; the
        /// sending depot and the date can be overridden.
        /// </summary>
        private static string Request(int menu, string id, int states, string setdepot = "D01", string date = "2026-03-02")
        {
            return @"{""user"":{""id"":""u1"",""name"":""Ann"",""type"":1,""depotid"":""D01""},""menu_id"":" + menu
                + @",""params"":{""id"":""" + id + @""",""menuid"":""" + menu + @""",""states"":""" + states + @"""},"
                + @"""data"":{""setdepot_id"":""" + setdepot + @""",""depot_id"":""D02"",""date"":""" + date + @""",""d_type"":0}}";
        }

        /// <summary>A bill head (from D01 to D02 unless given) with its lines (item, quantity).</summary>
        private void Bill(string table, string id, string lines, string extra = "", string depot = "D02")
        {
            // The head's code equals its id, so line rows join to it by code. A non-empty extra
            // must start with a comma and supply byref and cz_id values, for example ",1,'P1'".
            // Every head starts unapproved with sure 0.
            db.Exec("INSERT INTO " + table + "(id,code,depot_id,setdepot_id,date,sure" + (extra == "" ? "" : ",byref,cz_id") + ") VALUES(@id,@id,@depot,'D01','2026-03-02',0" + extra + ")", new { id, depot });
            foreach (var line in lines.Split(','))
            {
                var p = line.Split(':');
                // Each line is "item:qty" and its id is the bill id plus the item. Repeating an
                // item within one bill would therefore give two lines the same id.
                db.Exec("INSERT INTO " + table + "sub(id,code,clothing_id,nums) VALUES(@lid,@id,@c,@n)", new { lid = id + p[0], id, c = p[0], n = int.Parse(p[1]) });
            }
        }

        /// <summary>The failing lines the returned query lists, by item.</summary>
        private string[] Listed(CloudDataEntity result)
        {
            // The check returns SQL text in Data rather than rows, so the test runs it and keeps
            // the clothingid of each failing line.
            return db.Query(result.Data).Select(r => r.GetString("clothingid")).ToArray();
        }

        /// <summary>
        /// Expected prices trace as follows. K8 takes style 101's x_price of 120, and its s_price
        /// becomes 120 × 0.8 = 96. K9 gets 2 × 3 = 6 pieces at 40 with no discount. The total is 2
        /// × 96 + 6 × 40 = 432.
        /// </summary>
        [Fact]
        public void Check_OrderWithSizeRatios_ExpandsTheCombinedItem_AtTheStylesCurrentPrices()
        {
            // P1002034: the combined K8 (style 101) expands into 3 of K9 (style 102) per piece;
            // the prices are then refreshed from the styles and the order re-totalled.
            db.Exec(@"INSERT INTO sys_params(code,value) VALUES('P1002034','1');
                INSERT INTO b_style(id,styleid,j_cost,j_price,x_price) VALUES('101','T100',60,150,120),('102','T200',20,50,40);
                INSERT INTO b_clothing(id,style_id) VALUES('K8','101'),('K9','102');
                INSERT INTO b_quotadp(clothing_id,sure) VALUES('K8',1);
                INSERT INTO b_quotadpsub(clothing_id,dp_clothing_id,dp_nums,sure) VALUES('K8','K9',3,1);
                INSERT INTO u_indentstyle(id,code,boxid,style_id,nums,x_price,discount,s_price) VALUES('Y1','O1','L00001','101',2,100,0.8,80)");
            Bill("u_indent", "O1", "K8:2");
            // Points the line at the style row Y1 and sets the old prices, 100, 0.8 and 80, that
            // the check must replace.
            db.Exec("UPDATE u_indentsub SET style_code='Y1',x_price=100,discount=0.8,s_price=80");
            db.Call("system.form.check.get", Request(1020101, "O1", 1));
            var lines = db.Query("SELECT clothing_id,nums,x_price,s_price FROM u_indentsub ORDER BY clothing_id");
            Assert.Equal(new[] { "K8:2:120:96", "K9:6:40:40" }, lines.Select(l => string.Join(":", l.GetString("clothing_id"), l.GetInt32("nums"), l.GetDecimal("x_price"), l.GetDecimal("s_price"))));
            Assert.Equal(2 * 96m + 6 * 40m, db.Query("SELECT spsums FROM u_indent")[0].GetDecimal("spsums"));
        }

        /// <summary>
        /// K1 needs 3 of the 5 allocatable, so it passes. K2 needs 2 but only 1 is allocatable, so
        /// only the A10001L line is listed.
        /// </summary>
        [Fact]
        public void Check_QuotaShortOfAllocatableStock_TagsItAndListsTheShortLine()
        {
            Bill("u_quota", "Q1", "K1:3,K2:2");
            var result = db.Call("system.form.check.get", Request(1021001, "Q1", 1));
            Assert.Equal(1, result.Tag);
            Assert.Equal(new[] { "A10001L" }, Listed(result));
        }

        [Fact]
        public void Occupy_ListsTheOpenApprovedBillsHoldingTheBillsShortItemsAtItsDepot()
        {
            // Q1 is the bill being checked and stays unapproved. Q0 is an approved bill from D01
            // holding 4 of K2.
            Bill("u_quota", "Q1", "K1:3,K2:2");
            Bill("u_quota", "Q0", "K1:1,K2:4");
            // Q9 is approved but, after the update, runs from D02 to D01, so it does not draw on
            // D01's stock and must not be listed.
            Bill("u_quota", "Q9", "K1:7", depot: "D01");
            db.Exec(@"UPDATE u_quota SET sure = 1, sure_name = 'Ann', sure_date = '2026-03-01 09:30:00' WHERE id IN ('Q0','Q9');
                UPDATE u_quota SET setdepot_id = 'D02' WHERE id = 'Q9'");
            // States 0 is passed here; the result is parsed as JSON rows rather than as query
            // text.
            var rows = JsonHelper.JsonToDbArray(db.Call("system.query.kpstock.occupy.item.get", Request(1021001, "Q1", 0)).Data);
            // Only the bill's items short of allocatable stock at D01 are looked up: K2 (2 > 1), not K1 (3 <= 5).
            Assert.Equal(new[] { "Q0:配货单:2026-03-01:A10001L:4" }, rows.Select(r =>
                r.GetString("code") + ":" + r.GetString("d_type") + ":" + r.GetString("sure_date") + ":" + r.GetString("clothingid") + ":" + r.GetInt32("nums")));
        }

        /// <summary>
        /// The cases separate on hand (k_num) from allocatable (p_num). Sending 11 of K1 exceeds
        /// its 10 on hand. Planning 6 exceeds its 5 allocatable. A transfer of 9 of K2 passes
        /// against 10 on hand even though only 1 is allocatable. The last case, 12 of K2, exceeds
        /// its 10 on hand.
        /// </summary>
        [Theory]
        [InlineData(1020111, "u_outdepot", "K1:3", 0, "D01")]    // out of the depot: on hand enough
        [InlineData(1020111, "u_outdepot", "K1:11", 2, "D01")]   // more than on hand
        [InlineData(1022001, "u_moveplan", "K1:5", 0, "D02")]    // transfer plan: allocatable enough
        [InlineData(1022001, "u_moveplan", "K1:6", 1, "D02")]    // more than allocatable
        [InlineData(1022003, "u_move", "K2:9", 0, "D02")]        // transfer: on hand counts, not allocatable
        [InlineData(1023004, "u_outindentset", "K2:12", 2, "D02")]
        public void Check_StockRules_PassOrTagTheBill(int menu, string table, string lines, int tag, string depot)
        {
            Bill(table, "B1", lines, depot: depot);
            Assert.Equal(tag, db.Call("system.form.check.get", Request(menu, "B1", 1)).Tag);
        }

        /// <summary>
        /// The approved box X1 is tied to the sale by cz_id. Boxing 3 of K1 matches the sale and
        /// passes. Boxing 2 tags the bill 3 and lists the K1 line.
        /// </summary>
        [Theory]
        [InlineData("K1:3", 0)]
        [InlineData("K1:2", 3)]
        public void Check_SellPackedBoxes_MustMatchTheBill(string boxed, int tag)
        {
            Bill("u_sell", "S1", "K1:3");
            db.Exec("INSERT INTO u_tmbox(id,cz_id,sure) VALUES('X1','S1',1); INSERT INTO u_tmboxsub(id,code,clothing_id,nums) VALUES('x1','X1',@c,@n)",
                new { c = boxed.Split(':')[0], n = int.Parse(boxed.Split(':')[1]) });
            var result = db.Call("system.form.check.get", Request(1021002, "S1", 1));
            Assert.Equal(tag, result.Tag);
            if (tag == 3) Assert.Equal(new[] { "A10001M" }, Listed(result));
        }

        [Fact]
        public void Check_InboundOverItsPlan_ListsTheLineWithTheColumns()
        {
            // The plan ends up with K1:2 and K2:1. Its extra K2 line uses Bill's id scheme, bill
            // id plus item.
            Bill("u_indepotplan", "P1", "K1:2");
            // The inbound bill refers to plan P1 through cz_id with byref 1. It receives 3 of K1
            // against 2 planned, so K1 is over; K2 matches its plan at 1.
            Bill("u_indepot", "I1", "K1:3,K2:1", ",1,'P1'");
            db.Exec(@"INSERT INTO u_indepotplansub(id,code,clothing_id,nums) VALUES('P1K2','P1','K2',1);
                INSERT INTO b_stock(depot_id,clothing_id,k_num,p_num) VALUES('D02','K1',10,0),('D02','K2',10,0)");
            var result = db.Call("system.form.check.get", Request(1020109, "I1", 1));
            Assert.Equal(2, result.Tag);
            Assert.Equal(new[] { "A10001M" }, Listed(result));
            // The returned message names the ref_cynums column among those it reports.
            Assert.Contains("ref_cynums", result.MessageInfo);
        }

        [Fact]
        public void Check_QuotaOverTheReceivingDepotsMaximum_IsTag8()
        {
            // D02 already holds 2 of K1 and may hold at most 4, so receiving 3 more takes it to 5
            // and the bill is tagged 8.
            Bill("u_quota", "Q1", "K1:3");
            db.Exec("INSERT INTO b_stock(depot_id,clothing_id,k_num,p_num) VALUES('D02','K1',2,2); INSERT INTO stock_depot_data(depot_id,clothing_id,m_nums) VALUES('D02','K1',4)");
            var result = db.Call("system.form.check.get", Request(1021001, "Q1", 1));
            Assert.Equal(8, result.Tag);
            Assert.Equal(new[] { "A10001M" }, Listed(result));
        }

        /// <summary>
        /// Only u_inventorysub lines are written, against 10 of K1 on hand at D02. An adjustment of
        /// -11 would leave -1 on hand, while -10 leaves exactly 0. A stock-take count of 9 differs
        /// from the 10 on hand, while 10 matches.
        /// </summary>
        [Theory]
        [InlineData(1020114, "K1:-11", 9996)]  // adjustment below zero on hand
        [InlineData(1020114, "K1:-10", 0)]
        [InlineData(1020113, "K1:9", 9996)]    // stock-take count differs from on hand
        [InlineData(1020113, "K1:10", 0)]
        public void Check_InventoryBills_HandOnToTheInventoryPlugin(int menu, string lines, int tag)
        {
            var p = lines.Split(':');
            db.Exec("INSERT INTO b_stock(depot_id,clothing_id,k_num,p_num) VALUES('D02','K1',10,0)");
            db.Exec("INSERT INTO u_inventorysub(id,code,clothing_id,nums) VALUES('v1','V1',@c,@n)", new { c = p[0], n = int.Parse(p[1]) });
            Assert.Equal(tag, db.Call("system.form.check.get", Request(menu, "V1", 1)).Tag);
        }

        [Theory]
        [InlineData("stopped", "已停用")]
        [InlineData("locked", "锁帐日期")]
        [InlineData("negative", "明细数量不允许小于零")]
        [InlineData("unboxed", "请装箱扫描后再进行审核")]
        [InlineData("approved", "单据已审核登帐")]
        [InlineData("deposit", "期末订金余额:100.00")]
        public void Check_RefusesTheBill(string kind, string message)
        {
            // The request defaults to the quota Q1. The negative, unboxed and deposit cases
            // replace it with a request for their own bill.
            string request = Request(1021001, "Q1", 1);
            Bill("u_quota", "Q1", "K1:1");
            if (kind == "stopped") db.Exec("UPDATE b_depot SET states = 0 WHERE id = 'D02'");
            // Locks D01's accounts at the same date as the bill's date.
            if (kind == "locked") db.Exec("UPDATE b_depot SET lockzm_date = '2026-03-02' WHERE id = 'D01'");
            if (kind == "negative") { Bill("u_indent", "O1", "K1:-1"); request = Request(1020101, "O1", 1); }
            if (kind == "unboxed") { Bill("u_sell", "S1", "K1:1"); request = Request(1021002, "S1", 1); }
            if (kind == "approved") db.Exec("UPDATE u_quota SET states = 1 WHERE id = 'Q1'");
            if (kind == "deposit")
            {
                // Certificate C1 for M2 is for 150, set against M2's deposit balance of 100, which
                // the message reports as 100.00.
                db.Exec("INSERT INTO sys_params(code,value) VALUES('P1010001','1'); INSERT INTO u_merchantcert(id,merchant_id,sums) VALUES('C1','M2',150)");
                request = Request(1081023, "C1", 1);
            }
            var ex = Assert.ThrowsAny<Exception>(() => db.Call("system.form.check.get", request));
            // The call may wrap the refusal, so the message is read from the inner exception when
            // one is present.
            Assert.Contains(message, (ex.InnerException ?? ex).Message);
        }

        [Fact]
        public void Check_InboundOverItsPlanPlusTheAllowance_AsksForTheOverRangeConfirmation()
        {
            // P1003021 sets the allowance at 5 percent over the plan. P1003018 holds the text that
            // allows approval of an over-range bill.
            db.Exec("INSERT INTO sys_params(code,value) VALUES('P1003021','5'),('P1003018','明细超出通知数量范围可审核')");
            Bill("u_indepot", "I1", "K1:3", ",1,'IP1'");
            // The plan totals 100, so 105 stays within the 5 percent allowance and 106 exceeds it.
            // Only the over-range call is tagged 9996, with the bill id returned in Data.
            db.Exec("INSERT INTO u_indepotplan(id,znums) VALUES('IP1',100); UPDATE u_indepot SET znums = 105");
            Assert.NotEqual(9996, db.Call("system.form.check.get", Request(1020109, "I1", 1)).Tag);
            db.Exec("UPDATE u_indepot SET znums = 106");
            var over = db.Call("system.form.check.get", Request(1020109, "I1", 1));
            Assert.Equal(9996, over.Tag);
            Assert.Equal("I1", JsonHelper.JsonToDbObject(over.Data).GetString("id"));
        }

        [Fact]
        public void Check_ReceiptPlanOverItsSchedulesPlusTheAllowance_AsksForTheOverRangeConfirmation()
        {
            db.Exec("INSERT INTO sys_params(code,value) VALUES('P1003021','5')");
            Bill("u_indepotplan", "IP1", "K1:3", ",1,'PL1'");
            // The two schedules under PL1 total 60 + 40 = 100, so the same 105 and 106 limits
            // apply as for the inbound plan.
            db.Exec("INSERT INTO u_plansked(id,cz_id,znums) VALUES('PS1','PL1',60),('PS2','PL1',40); UPDATE u_indepotplan SET znums = 105");
            Assert.NotEqual(9996, db.Call("system.form.check.get", Request(1020108, "IP1", 1)).Tag);   // the schedules' 100 and 5%
            db.Exec("UPDATE u_indepotplan SET znums = 106");
            var over = db.Call("system.form.check.get", Request(1020108, "IP1", 1));
            Assert.Equal((9996, "IP1"), (over.Tag, JsonHelper.JsonToDbObject(over.Data).GetString("id")));
        }

        [Fact]
        public void Check_FranchiseReturnRequest_RefusesMoreThanWasShipped_AndHandsOnItemsNeverSentToItsDepot()
        {
            // Builds a chain in which an indent leads to a quota, which leads to an approved sale
            // to D02 of 3 of K1. D01 is set to d_type 80.
            db.Exec(@"INSERT INTO sys_params(code,value) VALUES('P1022006','1');
                UPDATE b_depot SET d_type = 80 WHERE id = 'D01';
                INSERT INTO u_indent(id,sure) VALUES('IND5',1); INSERT INTO u_quota(id,cz_id,sure) VALUES('Q5','IND5',1);
                INSERT INTO u_sell(id,cz_id,depot_id,sure) VALUES('SL5','Q5','D02',1); INSERT INTO u_sellsub(id,code,clothing_id,nums) VALUES('s5','SL5','K1',3)");
            Bill("u_outindentsq", "SQ1", "K1:5");
            db.Exec("UPDATE u_outindentsq SET setmerchant_id = 'M2'");
            // The request returns 5 of K1 but only 3 were shipped, so the check throws this exact
            // message.
            Assert.Equal("加盟商正常退货申请订发明细超出!", Assert.Throws<ResultException>(() => db.Call("system.form.check.get", Request(1023001, "SQ1", 1))).Message);
            // After the sale is raised to 5 the quantity check passes. P1022009 then makes the
            // check tag the request 9996 and name the items in Data instead of refusing it.
            db.Exec("UPDATE u_sellsub SET nums = 5; INSERT INTO sys_params(code,value) VALUES('P1022009','1')");
            var result = db.Call("system.form.check.get", Request(1023001, "SQ1", 1));
            Assert.Equal(9996, result.Tag);   // K1 never went to D01 by a sale, transfer or cross-area bill
            Assert.Contains("A10001M", JsonHelper.JsonToDbObject(result.Data).GetString("items"));
        }

        [Fact]
        public void Check_BoxingHeldByAnotherUserInRedis_RefusesTheCollectionBill()
        {
            Bill("u_selljh", "J1", "K1:1");
            db.Exec("INSERT INTO u_tmbox(id,cz_id,sure) VALUES('X1','J1',1); INSERT INTO u_tmboxsub(id,code,clothing_id,nums) VALUES('x1','X1','K1',2)");
            // The key is built from the prefix, the menu and the bill id.
            string key = "TMBOX_1021012_J1";
            using (var redis = new RedisHelper()) redis.Set(key, "u2", 30);
            var ex = Assert.ThrowsAny<Exception>(() => db.Call("system.form.check.get", Request(1021012, "J1", 1)));
            Assert.Contains("其他用户在装箱", (ex.InnerException ?? ex).Message);
            using (var redis = new RedisHelper()) redis.Set(key, "u1", 30);
            // Once the key names u1, the requesting user, the check proceeds. It then tags 3
            // because the box holds 2 of K1 against the bill's 1.
            Assert.Equal(3, db.Call("system.form.check.get", Request(1021012, "J1", 1)).Tag);
        }
    }
}
