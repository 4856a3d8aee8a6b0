/*
 * Exercises the stock query jobs and the HQ and shop sales charts by calling each job by name
 * through TestDb with a JSON request and checking the decoded rows. The constructor seeds one
 * style, S1, in two colours and two sizes, stock at depots D01 and D02, and four retail sales.
 * Each sale's confirmed flag and date decide whether it counts. Tests add any further rows their
 * job reads, and SellToday adds today's member and non-member sales that the chart tests share.
 * Requests come from QueryStyleTests.Request, so every call runs as user u1 at depot D01, with
 * type 1 for HQ and type 4 for a shop.
 */
using System;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// The stock query jobs (a depot's stock of a style, a style-colour's reference figures,
    /// send/return records, demand gaps) and the HQ user chart.
    /// </summary>
    public class QueryStockTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from its own database
        /// and seed rows, which Dispose releases.
        /// </summary>
        private readonly TestDb db = new TestDb();

        public QueryStockTests()
        {
            // today carries a time of day and tenDaysAgo only the date; R1 and R4 fall today, R2
            // ten days back and R3 years back, so a 7-day window, a 15-day window and an all-time
            // count each see a different set of sales.
            string today = DateTime.Today.ToString("yyyy-MM-dd") + " 10:00:00", tenDaysAgo = DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd");
            // K1 and K2 are colour C1 in sizes S and M, and K3 is colour C2 in size S; R4 is the
            // only unconfirmed sale (sure = 0).
            db.Exec(@"INSERT INTO b_size(id,sizeid,sizename,showorder) VALUES('Z1','S','Small',1),('Z2','M','Medium',2);
                INSERT INTO b_clothing(id,clothingid,style_id,color_id,size_id,styleid,colorid,sizeid) VALUES
                    ('K1','ST00101S','S1','C1','Z1','ST001','01','S'),('K2','ST00101M','S1','C1','Z2','ST001','01','M'),('K3','ST00102S','S1','C2','Z1','ST001','02','S');
                INSERT INTO b_stock(depot_id,clothing_id,k_num,p_num,zt_num) VALUES
                    ('D01','K1',5,3,2),('D01','K2',0,0,1),('D01','K3',4,4,0),('D02','K1',9,9,0);
                INSERT INTO u_retail(id,depot_id,sure,sure_date) VALUES('R1','D01',1,@today),('R2','D01',1,@tenDaysAgo),('R3','D01',1,'2020-01-01'),('R4','D01',0,@today);
                INSERT INTO u_retailsub(code,clothing_id,nums) VALUES('R1','K1',1),('R2','K2',2),('R3','K1',4),('R4','K1',8)",
                new { today, tenDaysAgo });
        }

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// Shares the request envelope of QueryStyleTests, so the user is u1 at depot D01, with
        /// type 1 unless a test passes another.
        /// </summary>
        private static string Request(string paramsJson, string data = null, int type = 1)
        {
            return QueryStyleTests.Request(paramsJson, data, type);
        }

        [Fact]
        public void DepotStyleStock_ListsTheNonZeroSizesOfTheStyleAtTheDepot()
        {
            // D01 holds K1 5, K2 0 and K3 4, so the zero-stock size M of colour 01 drops out; both
            // lists are sorted before comparing because the row order is not checked.
            var rows = JsonHelper.JsonToDbArray(db.Call("system.query.dptsty.knum.get", Request(@"{""depot_id"":""D01"",""style_id"":""S1""}")).Data);
            Assert.Equal(new[] { "01S:5", "02S:4" }, rows.Select(r => r.GetString("colorid") + r.GetString("sizeid") + ":" + r.GetInt32("nums")).OrderBy(x => x));
        }

        [Fact]
        public void ColourFigures_HQSeesBothSidesInOrder_SizeBySize()
        {
            // With style S1, colour C1 and D02 as the sending depot, eleven rows come back; s1 and
            // s2 are sizes S (K1) and M (K2), and sall is their sum.
            var rows = JsonHelper.JsonToDbArray(db.Call("system.query.dptstycolor.kcinfo.get",
                Request(@"{""style_id"":""S1"",""color_id"":""C1"",""menuid"":""1021001""}", @"{""setdepot_id"":""D02"",""depot_id"":""D01""}")).Data);
            Assert.Equal(11, rows.Count);
            Assert.Equal(9m, rows[3].GetDecimal("sall"));                                   // sending depot's stock
            string Sizes(DbObject r) { return r.GetInt32("s1") + "/" + r.GetInt32("s2") + "=" + r.GetInt32("sall"); }
            // Traced from the seed: sold counts confirmed R1 and R3 for K1 (1 + 4 = 5) and R2 for
            // K2 (2), leaving out unconfirmed R4's 8; the 15-day window drops R3 (1/2), and the
            // 7-day window also drops R2 (1/0); stock and transit are D01's k_num 5/0 and zt_num
            // 2/1.
            Assert.Equal(new[] { "5/2=7", "1/2=3", "1/0=1", "5/0=5", "2/1=3", "2/0=2" },
                new[] { 5, 6, 7, 8, 9, 10 }.Select(i => Sizes(rows[i])));                // sold, 15 days, 7 days, stock, in transit, allocated not sent
        }

        [Fact]
        public void ColourFigures_AShopOnTheShopMenu_GetsItsSalesStockAndTransit()
        {
            // As a shop user (type 4) on the shop menu the job returns three rows: sales 7 (5 + 2
            // over all time), stock 5, and in transit 3 (2 + 1).
            var rows = JsonHelper.JsonToDbArray(db.Call("system.query.dptstycolor.kcinfo.get",
                Request(@"{""style_id"":""S1"",""color_id"":""C1"",""menuid"":""3001001""}", @"{""depot_id"":""D01""}", 4)).Data);
            Assert.Equal(new[] { 7m, 5m, 3m }, rows.Select(r => r.GetDecimal("sall")));
        }

        [Theory]
        [InlineData("system.query.dptsty.knum.get", @"{""depot_id"":"""",""style_id"":""S1""}", "仓店编号不能为空！")]
        [InlineData("system.query.dptsty.knum.get", @"{""depot_id"":""D01"",""style_id"":""S 1""}", "款式编号格式不正确！")]
        [InlineData("system.query.dptstycolor.kcinfo.get", @"{""style_id"":""S1"",""color_id"":""""}", "颜色编号不能为空！")]
        public void StockQueries_RefuseABlankOrBadlyFormedCode(string api, string param, string message)
        {
            // The exception message is compared exactly, so rewording a refusal breaks this test.
            Assert.Equal(message, Assert.Throws<ResultException>(() => db.Call(api, Request(param, "{}"))).Message);
        }

        [Theory]
        [InlineData(1, "D02", "P2")]
        [InlineData(4, "D03", "P1")]
        public void SellOutRecords_ListTheSendsOfTheOneColour_SizeBySize(int type, string sender, string parent)
        {
            // Both cases end in the same single row: an HQ user (type 1) with sender D02, and a
            // shop user (type 4) whose sender D03 shares D01's parent P1.
            db.Exec(@"INSERT INTO b_depot(id,depotid,parentid) VALUES('D01','DP01','P1'),(@sender,'DP09',@parent);
                INSERT INTO b_stylesubs(style_id,size_id,states) VALUES('S1','Z1',1),('S1','Z2',1);
                INSERT INTO u_sell(id,depot_id,setdepot_id,sure,sure_date,selltype) VALUES('SL1','D01',@sender,1,'2026-03-02','A');
                INSERT INTO u_sellsub(id,code,clothing_id,nums,discount,s_price) VALUES('a1','SL1','K1',3,1,100),('a2','SL1','K2',2,1,100),('a3','SL1','K3',5,1,100)",
                new { sender, parent });
            var result = db.Call("system.query.dptstycolor.sellout.records.get",
                Request(@"{""style_id"":""S1"",""color_id"":""C1"",""menuid"":""1021002""}", @"{""depot_id"":""D01""}", type));
            // Single fails if K3, colour C2's 5 pieces, were listed as a row of its own; only C1's
            // K1 3 and K2 2 remain, giving 3/2=5.
            var row = db.Query(result.Data).Single();
            Assert.Equal("C1 商品发货 3/2=5", row.GetString("color_id") + " " + row.GetString("formtype_name") + " " + row.GetInt32("s1") + "/" + row.GetInt32("s2") + "=" + row.GetInt32("sall"));
        }

        [Fact]
        public void DemandGap_IsTheOrderLessItsPostedQuotas_ByColourAndSize()
        {
            // Order IND1 asks for K1 5 and K2 3; posted quota Q1 takes 2 of K1, while unposted
            // Q2's 3 of K2 is not subtracted, giving 5 - 2 = 3 and 3 - 0 = 3.
            db.Exec(@"INSERT INTO b_color(id,colorid,colorname) VALUES('C1','01','Red');
                INSERT INTO b_stylesubs(style_id,size_id,states) VALUES('S1','Z1',1),('S1','Z2',1);
                INSERT INTO u_indent(id,sure) VALUES('IND1',1);
                INSERT INTO u_indentsub(id,code,clothing_id,nums) VALUES('i1','IND1','K1',5),('i2','IND1','K2',3);
                INSERT INTO u_quota(id,cz_id,sure) VALUES('Q1','IND1',1),('Q2','IND1',0);
                INSERT INTO u_quotasub(id,code,clothing_id,nums) VALUES('q1','Q1','K1',2),('q2','Q2','K2',3)");
            var result = db.Call("system.query.dptsty.xqphcy.data.get", Request(@"{""depot_id"":""D01"",""style_id"":""S1"",""cz_id"":""IND1""}"));
            var row = db.Query(result.Data).Single();
            Assert.Equal("01 Red 3/3=6", row.GetString("colorid") + " " + row.GetString("color_name") + " " + row.GetInt32("s1") + "/" + row.GetInt32("s2") + "=" + row.GetInt32("sall"));
        }

        /// <summary>Today's sales R5 (to the member V1, made today) and R6, both of style S1, on top of the constructor's R1.</summary>
        private void SellToday()
        {
            // Same time of day as the constructor's today, so R1 falls on the same day as R5 and
            // R6.
            string today = DateTime.Today.ToString("yyyy-MM-dd") + " 10:00:00";
            // R5 sells 2 of K1 at 100 (200) and R6 sells 3 of K2 at 30 (90); u_retailemp splits R5
            // into 150 for E1 and 50 for E2 and gives R6's 90 to E2, while E3 sells nothing.
            db.Exec(@"INSERT INTO b_depot(id,depotid,s_name,states) VALUES('D01','D01','Shop',1);
                INSERT INTO b_style(id,st_xl) VALUES('S1','Tee');
                INSERT INTO b_looksub(id,code,name) VALUES('L1','1004','Tee'),('L2','1004','Pants'),('L3','1000','Brand');
                INSERT INTO b_employe(id,code,name,depot_id) VALUES('E1','E01','Bob','D01'),('E2','E02','Cat','D01'),('E3','E03','Dan','D01');
                INSERT INTO vip_user(id,depot_id,cr_date) VALUES('V1','D01',@today);
                INSERT INTO u_retail(id,depot_id,vipuser_id,sure,sure_date) VALUES('R5','D01','V1',1,@today),('R6','D01',NULL,1,@today);
                INSERT INTO u_retailsub(code,clothing_id,nums,s_price,emp_id) VALUES('R5','K1',2,100,'E1'),('R6','K2',3,30,'E2');
                INSERT INTO u_retailemp(code,emp_id,sums) VALUES('R5','E1',150),('R5','E2',50),('R6','E2',90)", new { today });
        }

        [Fact]
        public void HQChart_CountsTodaysMembersAndTheirSales()
        {
            SellToday();
            // Each chart field holds a JSON array as a string, so it is decoded a second time.
            var chart = JsonHelper.JsonToDbObject(db.Call("system.query.chart.zbuser.get", Request("{}")).Data);
            var count = JsonHelper.JsonToDbArray(chart.GetString("depot_retail_vip_count")).Single();
            // One member (V1) joined today; all sales come to 200 + 90 = 290, since R1's line sets
            // no s_price; the member's R5 comes to 200, and pieces to R1's 1 + 2 + 3 = 6.
            Assert.Equal((1, 290m, 200m, 6), (count.GetInt32("vipcount"), count.GetDecimal("z_spsums"), count.GetDecimal("vip_spsums"), count.GetInt32("znums")));
            // The last seven days, a row each (a DATE keeps only the day); today's confirmed sales R1, R5 and R6 count.
            var days = JsonHelper.JsonToDbArray(chart.GetString("depot_7day_retail"));
            Assert.Equal(Enumerable.Range(0, 7).Select(d => DateTime.Today.AddDays(-d).ToString("yyyy-MM-dd")).OrderBy(d => d), days.Select(r => r.GetString("sure_date")).OrderBy(d => d));
            Assert.Equal(6, days.Single(r => r.GetString("sure_date") == DateTime.Today.ToString("yyyy-MM-dd")).GetInt32("nums"));
            // The style types are the look-up rows of code 1004, with their sales.
            var types = JsonHelper.JsonToDbArray(chart.GetString("depot_style_st_xl_retail"));
            // Pants has no sales, so its sums is empty rather than 0, and the brand row of code
            // 1000 is not listed.
            Assert.Equal(new[] { "Tee 290", "Pants " }, types.Select(r => r.GetString("st_xl") + " " + (r.IsNullOrEmpty("sums") ? "" : r.GetDecimal("sums").ToString("0"))));
        }

        [Theory]
        [InlineData(false, "E01 200,E02 90,E03 ")]
        [InlineData(true, "E01 150,E02 140,E03 ")]
        public void ShopChart_RanksTheStaffByTodaysSales(bool byStaffShares, string expected)
        {
            SellToday();
            // With P1009006 set to 1 the ranking follows the shares in u_retailemp (E1 150, E2 50
            // + 90 = 140) instead of the line amounts on u_retailsub (E1 200, E2 90).
            if (byStaffShares) db.Exec("INSERT INTO sys_params(code,value) VALUES('P1009006','1')");
            var chart = JsonHelper.JsonToDbObject(db.Call("system.query.chart.zbuser.get", Request("{}", null, 4)).Data);
            var staff = JsonHelper.JsonToDbArray(chart.GetString("depot_day_retail"));
            // The employee code comes back in the depotid field and the rank in xuhao, and E3 is
            // listed with an empty amount.
            Assert.Equal(expected, string.Join(",", staff.OrderBy(r => r.GetInt32("xuhao")).Select(r => r.GetString("depotid") + " " + (r.IsNullOrEmpty("spsums") ? "" : r.GetDecimal("spsums").ToString("0")))));
        }

        [Fact]
        public void DataTest_AnswersWithTheTime()
        {
            // Only the leading time of day is matched, so anything may follow it.
            Assert.Matches(@"^\d{1,2}:\d{2}:\d{2}", db.Call("system.query.dptsty.data.test", Request("{}")).Data);
        }
    }
}
