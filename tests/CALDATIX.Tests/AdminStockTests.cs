/*
 * Runs the stock administration jobs and the bill editor's reference figures against a fresh
 * TestDb. Each job is driven through db.Call with JSON built by AdminJobsTests.Request, and its
 * results are read back with SQL. Seed helpers (Movements, Records, StyleStock) insert the rows
 * the jobs read. Stock and Figures flatten the results into short strings for comparison. The
 * editor caches menu settings in Redis, so Dispose removes those keys before it disposes the
 * database.
 */
using System;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// The administration jobs on stock: recalculating stock and merchant balances, and the
    /// period close of the stock records.
    /// </summary>
    public class AdminStockTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own
        /// TestDb and no rows carry over between tests.
        /// </summary>
        private readonly TestDb db = new TestDb();

        public void Dispose()
        {
            // The editor's menu settings are cached under this database's name: drop them with it.
            using (var redis = StackExchange.Redis.ConnectionMultiplexer.Connect(Environment.GetEnvironmentVariable("CALDATIX_REDIS") ?? "localhost:6379"))
            {
                // Keys are listed on every server and deleted through the default database. The
                // pattern matches only keys prefixed with this database's Redis name, so cache
                // entries of other databases stay.
                foreach (var server in redis.GetServers())
                    foreach (var key in server.Keys(pattern: myHelper.DataBaseRedisKeyName + ":*")) redis.GetDatabase().KeyDelete(key);
            }
            db.Dispose();
        }

        /// <summary>
        /// Passes null as the middle argument of the shared builder and forwards the type. The
        /// tests pass 4 to narrow a job to the requesting user's scope.
        /// </summary>
        private static string Request(object param, int type = 1) { return AdminJobsTests.Request(param, null, type); }

        /// <summary>Stock lines as depot/clothing:k/p/zt.</summary>
        private string Stock()
        {
            // Ordered by depot, then clothing, so the joined string is stable. A NULL count reads
            // as empty, so "D01/C2:4/4/" means no transit figure.
            return string.Join(",", db.Query("SELECT depot_id, clothing_id, k_num, p_num, zt_num FROM b_stock ORDER BY depot_id, clothing_id")
                .Select(r => r.GetString("depot_id") + "/" + r.GetString("clothing_id") + ":" + r.GetString("k_num") + "/" + r.GetString("p_num") + "/" + r.GetString("zt_num")));
        }

        private void Movements()
        {
            // Worked figures: D01/C1 moves 10 in and 3 out, giving 7; D01/C2 gives 4 and D02/C2
            // gives 6. Transport rows with get_sure 0 or NULL count as in transit (5 for D01/C1, 1
            // for D02/C2), and the received row is skipped. Quota rows with ov_sure 0 cut
            // allocatable stock by ph_nums minus fh_nums, so D01/C1 drops to 7-(4-1)=4 and D02/C2
            // stays 6. The o1 and o2 lines hold stale figures that the jobs must replace.
            db.Exec(@"INSERT INTO b_depot(id) VALUES('D01'),('D02');
                INSERT INTO b_style(id,brand_id) VALUES('S1','BR1'),('S2','BR2');
                INSERT INTO b_clothing(id,style_id) VALUES('C1','S1'),('C2','S1'),('C3','S2');
                INSERT INTO b_stock(id,depot_id,clothing_id,k_num,p_num,zt_num) VALUES('o1','D01','C1',99,99,99),('o2','D02','C2',50,50,0);
                INSERT INTO b_stock_total(depot_id,clothing_id,io_type,nums) VALUES('D01','C1',1,10),('D01','C1',-1,3),('D01','C2',1,4),('D02','C2',1,6);
                INSERT INTO view_stock_transport(depot_id,clothing_id,nums,get_sure) VALUES('D01','C1',5,0),('D01','C1',2,1),('D02','C2',1,NULL);
                INSERT INTO view_stock_formquota(depot_id,clothing_id,ov_sure,ph_nums,fh_nums) VALUES('D01','C1',0,4,1),('D01','C1',1,9,0),('D02','C2',0,2,2)");
        }

        [Theory]
        [InlineData(1, "权限初始化完成", "")]
        [InlineData(2, "目前库存计算完成", "D01/C1:7/7/,D01/C2:4/4/,D02/C2:6/6/")]
        [InlineData(3, "在途库存计算完成", "D01/C1:7/7/5,D01/C2:4/4/,D02/C2:6/6/1")]
        [InlineData(4, "可配库存计算完成", "D01/C1:7/4/5,D01/C2:4/4/,D02/C2:6/6/1")]
        public void CalcDepotStyleStock_StepByStep_RebuildsCurrentTransitAndAllocatableStock(int steps, string message, string expected)
        {
            Movements();
            string said = null;
            // The steps add up: each case runs tasks 1 through steps in order, so step 4's figures
            // rest on steps 2 and 3. Only the last step's message is checked. Step 1 alone leaves
            // no stock lines, as the first case's empty expectation shows.
            for (int task = 1; task <= steps; task++)
                said = db.Call("business.system.calcstock.dptsty.set", Request(new { taskindex = task })).MessageInfo;
            Assert.Equal(message, said);
            Assert.Equal(expected, Stock());
        }

        [Fact]
        public void CalcDepotStyleStock_KeepsToTheUsersStyles_AndIgnoresAnUnknownStep()
        {
            Movements();
            // u1 selects only BR2, whose only style S2 owns C3. That makes the added o3 line the
            // one line in this user's scope.
            db.Exec("INSERT INTO plat_user_brand(user_id,brand_id,selection) VALUES('u1','BR2',1); INSERT INTO b_stock(id,depot_id,clothing_id,k_num) VALUES('o3','D01','C3',1)");
            db.Call("business.system.calcstock.dptsty.set", Request(new { taskindex = 1 }, 4));
            // Task 9 has no step, so its message is null and nothing changes. The final stock
            // shows o3 removed by step 1, while o1 and o2 keep their stale figures.
            Assert.Null(db.Call("business.system.calcstock.dptsty.set", Request(new { taskindex = 9 }, 4)).MessageInfo);
            Assert.Equal("D01/C1:99/99/99,D02/C2:50/50/0", Stock());
        }

        [Fact]
        public void CalcDepotStock_RebuildsTheUsersDepotsLines_AndAddsTheMissingOnes()
        {
            Movements();
            // Only D01's lines are rebuilt, with all three steps' figures. The D01/C2 line, absent
            // before, is created, and D02's stale line stays 50/50/0.
            db.Call("business.system.calcstock.depot.set", Request(null, 4));
            Assert.Equal("D01/C1:7/4/5,D01/C2:4/4/,D02/C2:50/50/0", Stock());
        }

        [Fact]
        public void CalcMerchantSums_RetotalsTheBalancesOfTheUsersMerchants()
        {
            db.Exec(@"INSERT INTO b_merchant(id) VALUES('M1'),('M2');
                INSERT INTO s_merchant_account(merchant_id,yfsums,yssums) VALUES('M1',1,1),('M3',5,5);
                INSERT INTO view_merchant_account_records(merchant_id,fc_sums,yf_sums,kq_sums,th_sums,ys_sums) VALUES('M1',100,10,5,20,30),('M1',50,NULL,NULL,NULL,NULL),('M2',7,0,0,0,1);
                INSERT INTO view_merchant_account_records_ovsure(merchant_id,phwf_sums,phfc_sums) VALUES('M1',3,4)");
            // M1's stale 1/1 balance is replaced by the totals of its two records, and the second
            // record's NULL columns add nothing. M2 gets a new row. M3, which is not in
            // b_merchant, keeps 5/5 with empty pending columns.
            db.Call("business.system.calcsums.merchant.set", Request(null));
            Assert.Equal(new[] { "M1:165:50:3:4", "M2:7:1::", "M3:5:5::" }, db.Query("SELECT * FROM s_merchant_account ORDER BY merchant_id")
                .Select(r => r.GetString("merchant_id") + ":" + r.GetInt32("yfsums") + ":" + r.GetInt32("yssums") + ":" + r.GetString("phwf_sums") + ":" + r.GetString("phfc_sums")));
        }

        private void Records()
        {
            // r1 is in January and has a receive time; r2 is in February and has none. The 'old'
            // log row and the k0 close are there to be replaced.
            db.Exec(@"INSERT INTO view_stock_records(id,io_type,sure_date,sure_date2,depot_id,clothing_id,nums,getsure_date) VALUES
                ('r1',1,'2020-01-05 10:00:00','2020-01-05','D01','C1',3,'2020-01-06 09:30:00'),('r2',-1,'2020-02-05 10:00:00','2020-02-05','D01','C1',1,NULL);
                INSERT INTO stock_jxc_records(id) VALUES('old'); INSERT INTO b_jxc_stockset(keycode,jzdate) VALUES('k0','2019-12-31')");
        }

        [Fact]
        public void JxcRecordsSet_CarriesTheRecordsUpToTheDate_AndKeepsOnlyThatClose()
        {
            Records();
            db.Call("business.system.jxcrecords.data.set", Request(new { date = "2020-01-31" }));
            // Single proves that the 'old' row went and that r2, which falls after the date, was
            // not carried. getsure_date2 keeps only the date part of r1's receive time.
            var row = db.Query("SELECT id, getsure_date2 FROM stock_jxc_records").Single();
            Assert.Equal(("r1", "2020-01-06"), (row.GetString("id"), row.GetString("getsure_date2")));
            Assert.StartsWith("2020-01-31", db.Query("SELECT jzdate FROM b_jxc_stockset").Single().GetString("jzdate"));
            // Temporary tables the job builds are named with a tmp prefix; this checks that they
            // are dropped once it finishes.
            Assert.Empty(db.Query("SELECT name FROM sqlite_master WHERE name LIKE 'tmp%'"));
        }

        [Fact]
        public void JxcRecordsTask_CarriesTheRecordsOf60DaysAgo_ClearsTheLog_AndKeepsOnlyThatClose()
        {
            Records();
            // With no date given, the cutoff is sixty days before today, so both 2020 records fall
            // before it.
            db.Call("business.system.jxcrecords.task.set", Request(null));
            Assert.Equal(new[] { "r1", "r2" }, db.Query("SELECT id FROM stock_jxc_records ORDER BY id").Select(r => r.GetString("id")));
            var close = db.Query("SELECT keycode, jzdate FROM b_jxc_stockset").Single();
            // A new close row with a fresh key replaces k0 instead of updating it.
            Assert.NotEqual("k0", close.GetString("keycode"));
            Assert.StartsWith(DateTime.Now.AddDays(-60).ToString("yyyy-MM-dd"), close.GetString("jzdate"));
            Assert.Empty(db.Query("SELECT name FROM sqlite_master WHERE name LIKE 'tmp%'"));
        }

        // ---- reference data of the two-dimensional bill editor ----

        private void StyleStock()
        {
            // Worked figures: sender D01 holds 5 of C1 (size S) and 2 of C2 (size M), total 7.
            // Receiver D02 holds 7 of C1. Its retail RT1, approved two days ago, sold 4 of C2,
            // which falls inside the 7-day and 15-day windows. @day is bound from the anonymous
            // object.
            db.Exec(@"INSERT INTO b_size(id,sizeid,sizename,showorder) VALUES('Z1','S','S',1),('Z2','M','M',2);
                INSERT INTO b_clothing(id,style_id,color_id,size_id) VALUES('C1','S1','RED','Z1'),('C2','S1','RED','Z2');
                INSERT INTO b_stock(id,depot_id,clothing_id,k_num,p_num,zt_num) VALUES('a','D01','C1',5,3,1),('b','D01','C2',2,2,0),('c','D02','C1',7,7,0);
                INSERT INTO u_retail(id,depot_id,sure,sure_date) VALUES('RT1','D02',1,@day);
                INSERT INTO u_retailsub(code,clothing_id,nums) VALUES('RT1','C2',4)", new { day = DateTime.Now.AddDays(-2) });
        }

        private static string EditRequest(int menuid, int type = 1, string style = "S1")
        {
            // The params carry the style, colour and menu. The second object names D01 as
            // setdepot_id and D02 as depot_id, which the figures treat as the receiver.
            return AdminJobsTests.Request(new { style_id = style, color_id = "RED", menuid }, new { setdepot_id = "D01", depot_id = "D02" }, type);
        }

        /// <summary>The figures given, as label:sizes/total.</summary>
        private string Figures(int menuid, int type = 1)
        {
            // Data is a JSON array of rows. s1 and s2 are the quantities of the first and second
            // size in showorder, and sall is their sum.
            var rows = JsonHelper.JsonToDbArray(db.Call("system.query.formedit.data.get", EditRequest(menuid, type)).Data);
            return string.Join(",", rows.Select(r => r.GetString("d_type") + ":" + r.GetInt32("s1") + "/" + r.GetInt32("s2") + "/" + r.GetInt32("sall")));
        }

        [Fact]
        public void FormEditData_GivesTheMenusChosenFiguresBySize()
        {
            StyleStock();
            // Only settings with selection 1 are shown, so 1001 and 2004 give the two rows checked
            // below and 2001 is left out.
            db.Exec("INSERT INTO s_formedit_info(menuid,info_id,selection) VALUES(1021002,'1001',1),(1021002,'2004',1),(1021002,'2001',0)");
            var result = db.Call("system.query.formedit.data.get", EditRequest(1021002));
            Assert.Equal("发货地目前库存:5/2/7,收货地销售明细:0/4/4", Figures(1021002));
            // MessageInfo lists the size columns, ordered by showorder.
            Assert.Equal(new[] { "S", "M" }, JsonHelper.JsonToDbArray(result.MessageInfo).Select(s => s.GetString("sizeid")));
        }

        [Theory]
        [InlineData(1021001, 1, "发货地销售明细,发货地15天销售,发货地7天销售,发货地目前库存,发货地在途库存,发货地总库存,发货地可配库存,收货地销售明细,收货地15天销售,收货地7天销售,收货地目前库存,收货地在途库存,收货地总库存,收货地已配未发")]
        [InlineData(1020108, 1, "发货地在途库存,收货地销售明细,收货地15天销售,收货地7天销售,收货地目前库存,收货地在途库存,收货地总库存")]
        [InlineData(1021002, 4, "发货地销售明细,发货地目前库存,发货地在途库存,发货地可配库存,发货地总库存")]
        [InlineData(1021002, 2, "发货地目前库存,发货地可配库存,收货地销售明细,收货地目前库存,收货地在途库存")]
        [InlineData(3001001, 4, "收货地销售明细,收货地目前库存,收货地在途库存")]
        [InlineData(1021008, 1, "发货地销售明细,发货地15天销售,发货地7天销售,发货地目前库存,发货地可配库存")]
        public void FormEditData_WithoutSettings_ShowsWhatTheUserAndMenuAllow(int menuid, int type, string expected)
        {
            // Without s_formedit_info rows, the default list depends on the menu and on the type
            // passed in, as each case shows.
            StyleStock();
            var rows = JsonHelper.JsonToDbArray(db.Call("system.query.formedit.data.get", EditRequest(menuid, type)).Data);
            Assert.Equal(expected, string.Join(",", rows.Select(r => r.GetString("d_type"))));
        }

        [Fact]
        public void FormEditData_ForTheReceivingMenu_ReadsTheReceivingDepotAsSender()
        {
            StyleStock();
            // On menu 1021008 the sender rows read D02: its stock of 7 C1 and 0 C2, and the retail
            // sale of 4 size M within the last seven days.
            Assert.Contains("发货地目前库存:7/0/7", Figures(1021008));
            Assert.Contains("发货地7天销售:0/4/4", Figures(1021008));
        }

        [Fact]
        public void FormEditParamsSet_RefreshesTheCachedSettingsOfEachMenu()
        {
            StyleStock();
            db.Exec("INSERT INTO view_formedit_menu(menuid) VALUES(1021002); INSERT INTO s_formedit_info(menuid,info_id,selection) VALUES(1021002,'1001',1),(1021002,'2001',0)");
            // This first call caches the menu's settings in Redis, so the selection flip on the
            // next line does not change the second call's result.
            Assert.Equal("发货地目前库存:5/2/7", Figures(1021002));
            db.Exec("UPDATE s_formedit_info SET selection = 1 - selection");
            Assert.Equal("发货地目前库存:5/2/7", Figures(1021002));
            // Reloading the settings of the menus in view_formedit_menu leaves 2001 as the only
            // selected setting, which gives D02's current stock as the receiver.
            db.Call("system.query.formedit.data.params.set", AdminJobsTests.Request(null));
            Assert.Equal("收货地目前库存:7/0/7", Figures(1021002));
        }

        [Fact]
        public void FormEditData_RequiresTheStyle()
        {
            // An empty style is refused before any figure is read, so this test needs no seed
            // data.
            var e = Assert.Throws<ResultException>(() => db.Call("system.query.formedit.data.get", EditRequest(1021002, 1, "")));
            Assert.Equal("款式编号不能为空！", e.Message);
        }
    }
}
