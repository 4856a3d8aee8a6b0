/*
 * Tests the member and merchant queries and the screen helper APIs against a fresh TestDb. Each
 * test seeds rows, calls an API by name with a JSON request, and compares Data or the thrown
 * ResultException message. The constructor sets up a three-level merchant chain, M0 to M1 to M3,
 * an open depot D01 with help code ms, and a closed depot D02. Several tests share one account
 * seed, so the same sums, 1260 and -300, recur across them.
 */
using System;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// The VIP and merchant queries and the small screen helpers: tool menus, quick depot input,
    /// merchant return control, memory-table scripts, print counts and app registration.
    /// </summary>
    public class QueryJobsTests : IDisposable
    {
        private readonly TestDb db = new TestDb();

        public QueryJobsTests()
        {
            db.Exec(@"INSERT INTO b_merchant(id,parentid,merchantid,s_name,m_type) VALUES('M0',NULL,'M000','Head',1),('M1','M0','M001','Acme',1),('M3','M1','M003','Shop3',10);
                INSERT INTO b_depot(id,merchant_id,depotid,s_name,helpid,states) VALUES('D01','M1','D01','Main shop','ms',1),('D02','M1','D02','Closed',NULL,0)");
        }

        public void Dispose() { db.Dispose(); }

        private static string Request(string paramsJson, int type = 1, int menu = 0)
        {
            // Reuses the request built in QueryStyleTests, passing the user type, then swaps
            // menu_id 0 for the given menu.
            return QueryStyleTests.Request(paramsJson, null, type).Replace(@"""menu_id"":0", @"""menu_id"":" + menu);
        }

        [Theory]
        [InlineData("system.query.vipuser.base.get", "", "会员卡号不能为空！")]
        [InlineData("system.query.vipuser.item.get", "V 01", "会员卡号格式不正确！")]
        public void Vip_BlankOrBadlyFormedCardNumber_IsRefused(string api, string code, string message)
        {
            Assert.Equal(message, Assert.Throws<ResultException>(() => db.Call(api, Request(@"{""vipcode"":""" + code + @"""}"))).Message);
        }

        [Fact]
        public void Vip_Lookup_FindsTheMemberByMobile_WithTypeAccountAndWishes_AnUnknownCardIsRefused()
        {
            // The member is found by mobile number, not by card. The expected type name joins the
            // type's code and name as "01-Gold".
            db.Exec(@"INSERT INTO vip_type(id,code,name) VALUES('T1','01','Gold');
                INSERT INTO vip_cardvip(id,viptype_id,states) VALUES('VC1','T1',1);
                INSERT INTO vip_user(id,depot_id,mobtel,vipcode,vipcard_id) VALUES('V1','D01','13900000001','V001','VC1');
                INSERT INTO vip_account(vipuser_id,balance) VALUES('V1',20);
                INSERT INTO vip_user_ext(vipuser_id,st_hope_gift) VALUES('V1','tea')");
            var vip = JsonHelper.JsonToDbObject(db.Call("system.query.vipuser.item.get", Request(@"{""vipcode"":""13900000001""}")).Data);
            Assert.Equal(("V001", "01-Gold", 20m, "tea"), (vip.GetString("vipcode"), vip.GetString("viptype_name"), vip.GetDecimal("balance"), vip.GetString("st_hope_gift")));
            // With P100042 unset, the mobile number comes back unmasked.
            Assert.Equal("13900000001", vip.GetString("pwd_lb_mobtel"));
            db.Exec("INSERT INTO sys_params(code,value) VALUES('P100042','1')");   // hide the middle of the member's numbers
            vip = JsonHelper.JsonToDbObject(db.Call("system.query.vipuser.base.get", Request(@"{""vipcode"":""13900000001""}")).Data);
            // Masking keeps the first three and last three digits of the mobile number and the
            // first and last characters of the card number.
            Assert.Equal(("139*****001", "V**1"), (vip.GetString("pwd_lb_mobtel"), vip.GetString("pwd_lb_vipcode")));
            Assert.Equal("会员【V009】不存在！", Assert.Throws<ResultException>(() => db.Call("system.query.vipuser.base.get", Request(@"{""vipcode"":""V009""}"))).Message);
        }

        [Fact]
        public void MerchantAccount_AThirdLevelShopHasNoAccount_HQReadsTheParents_ADealerItsOwn_CutToTwoPlaces()
        {
            // These values trace through the checks below. M1's available sum is 1000 + 500.129 −
            // 200 − 50 + 10 = 1260.129, and its balance is 200 − 500.129 = −300.129. Both are cut
            // to two places, to 1260.12 and −300.12, not rounded to .13.
            db.Exec(@"UPDATE b_merchant SET p_xysums = 1000 WHERE id = 'M1';
                INSERT INTO s_merchant_account(merchant_id,yssums,yfsums,tzsums,fcsums) VALUES('M0',0,100.5,0,0),('M1',500.129,200,50,10)");
            // M3 is the third level down, so Data is null.
            Assert.Null(db.Call("business.system.merchantacc.item.get", Request(@"{""merchant_id"":""M3""}")).Data);
            var own = JsonHelper.JsonToDbObject(db.Call("business.system.merchantacc.item.get", Request(@"{""merchant_id"":""M1""}", 2)).Data);
            Assert.Equal((1260.12m, -300.12m, 1000m), (own.GetDecimal("ky_sums"), own.GetDecimal("mq_sums"), own.GetDecimal("p_xysums")));
            // With the default user type 1, the account read is the parent M0's, whose balance is
            // its yfsums of 100.5.
            var parent = JsonHelper.JsonToDbObject(db.Call("business.system.merchantacc.item.get", Request(@"{""merchant_id"":""M1""}")).Data);
            Assert.Equal(("M0", 100.5m), (parent.GetString("id"), parent.GetDecimal("mq_sums")));
            Assert.Equal("结算方编号不能为空！", Assert.Throws<ResultException>(() => db.Call("business.system.merchantacc.item.get", Request("{}"))).Message);
        }

        [Fact]
        public void MerchantSums_GiveTheBalanceAndTheAvailableBalance()
        {
            db.Exec(@"UPDATE b_merchant SET p_xysums = 1000 WHERE id = 'M1';
                INSERT INTO s_merchant_account(merchant_id,yssums,yfsums,tzsums,fcsums) VALUES('M1',500,200,50,10)");
            var sums = JsonHelper.JsonToDbObject(db.Call("business.system.merchant.account.get", Request(@"{""merchant_id"":""M1""}")).Data);
            // Uses the same arithmetic as the account item without fractions: 1000 + 500 − 200 −
            // 50 + 10 = 1260, and 200 − 500 = −300. An unknown merchant yields "{}".
            Assert.Equal((1260m, -300m), (sums.GetDecimal("ky_sums"), sums.GetDecimal("acc_sums")));
            Assert.Equal("{}", db.Call("business.system.merchant.account.get", Request(@"{""merchant_id"":""M9""}")).Data);
        }

        [Fact]
        public void DepotParams_AreReadOnce_ThenServedFromTheCache()
        {
            db.Exec("INSERT INTO b_depot_params(depot_id) VALUES('D01')");
            Assert.Equal("D01", JsonHelper.JsonToDbObject(db.Call("business.system.merchant.depot.params.get", Request(@"{""depot_id"":""D01""}")).Data).GetString("depot_id"));
            // Deleting the row does not change the next answer, which shows the first read was
            // cached. D09 was never read and returns "{}".
            db.Exec("DELETE FROM b_depot_params");
            Assert.Equal("D01", JsonHelper.JsonToDbObject(db.Call("business.system.merchant.depot.params.get", Request(@"{""depot_id"":""D01""}")).Data).GetString("depot_id"));
            Assert.Equal("{}", db.Call("business.system.merchant.depot.params.get", Request(@"{""depot_id"":""D09""}")).Data);
        }

        /// <summary>
        /// No menu rows are seeded, so both ways of naming the menu, from menu_id or from params
        /// menuid, yield an empty list.
        /// </summary>
        [Theory]
        [InlineData(1020115, "{}")]
        [InlineData(0, @"{""menuid"":""1020101""}")]
        public void ToolMenus_ListsTheScreensMenus(int menu, string param)
        {
            Assert.Equal("[]", db.Call("business.system.formtool.menus.get", Request(param, 1, menu)).Data);
        }

        [Theory]
        [InlineData(0, "2", "ms", "D01")]
        [InlineData(0, "3", "D01", "D01")]
        [InlineData(0, "2", "D02", "")]
        public void QuickDepotInput_FindsAnOpenDepotByCodeNameOrHelpCode(int menu, string type, string val, string found)
        {
            // When nothing is found Data is null, so "{}" is parsed instead and the test expects
            // an empty id. D02 is closed, so its code finds nothing.
            var data = db.Call("system.forminput.depotitem.get", Request(@"{""depot_val"":""" + val + @""",""depotype"":""" + type + @"""}", 1, menu)).Data;
            Assert.Equal(found, JsonHelper.JsonToDbObject(data ?? "{}").GetString("id"));
        }

        [Fact]
        public void QuickDepotInput_OnTheExchangeScreens_GivesTheReceivingDepotWithItsMerchantsAvailableSums()
        {
            db.Exec("UPDATE b_merchant SET p_xysums = 1000 WHERE id = 'M1'; INSERT INTO s_merchant_account(merchant_id,yssums,yfsums,tzsums,fcsums) VALUES('M1',500,200,50,10)");
            // On menu 1020114 the match is by name, and the row carries M1's available sum of 1260
            // and balance of −300.
            var row = JsonHelper.JsonToDbObject(db.Call("system.forminput.depotitem.get", Request(@"{""depot_val"":""Main shop"",""depotype"":""2""}", 1, 1020114)).Data);
            Assert.Equal(("D01", 1260m, -300m), (row.GetString("id"), row.GetDecimal("ky_sums"), row.GetDecimal("mq_sums")));
        }

        [Fact]
        public void QuickDepotInput_BlankInput_ReturnsNothing()
        {
            // A value of a single space counts as blank.
            Assert.Null(db.Call("system.forminput.depotitem.get", Request(@"{""depot_val"":"" "",""depotype"":""2""}")).Data);
        }

        [Theory]
        [InlineData("200", 180, -20, -1)]
        [InlineData("180", 180, 0, 1)]
        public void ReturnControl_AllowsUpToTheSmallerLimitLessReturnsUsed(string sums, int left, int diff, int tag)
        {
            // M1's two view rows sum as returns used 100 + 20 = 120, limit one 500 + 0 = 500 and
            // limit two 250 + 50 = 300. The smaller limit, 300, less 120 leaves 180. A request of
            // 200 gives a difference of −20 and tag −1; a request of 180 gives 0 and tag 1.
            db.Exec(@"INSERT INTO view_merchant_outindent_control_sums(merchant_id,thzy_sums,yxkt_sums1,yxkt_sums2) VALUES('M1',100,500,250),('M1',20,0,50)");
            var row = JsonHelper.JsonToDbObject(db.Call("system.merchant.outindent.basecontrol.get", Request(@"{""merchant_id"":""M1"",""sums"":""" + sums + @"""}")).Data);
            Assert.Equal((300m, left, diff, tag), (row.GetDecimal("kt_sums"), row.GetInt32("mqkt_sums"), row.GetInt32("cy_sums"), row.GetInt32("tag")));
            // The short name joins the merchant's code and name with a space.
            Assert.Equal("M001 Acme", row.GetString("shutname"));
        }

        [Fact]
        public void ReturnControl_RefusesABlankCustomer()
        {
            Assert.Equal("客户编号不能为空！", Assert.Throws<ResultException>(() => db.Call("system.merchant.outindent.basecontrol.get", Request("{}"))).Message);
        }

        /// <summary>
        /// The key selects a stored script, and the temp table name is spliced into it. A value
        /// carrying a second statement gets no script back, and neither does a blank key.
        /// </summary>
        [Theory]
        [InlineData("200100120S001", null, "a.d_type in(0,2)")]
        [InlineData("200100120S002", null, "AND a.sure > 0\n")]
        [InlineData("10001136S002", "#t1", "u_outindentchksub a,b_clothing b,dbo.b_style c,#t1 d")]
        [InlineData("10001136S001", "#t1; DROP TABLE b_style", null)]
        [InlineData("", null, null)]
        public void QueryScripts_ByKey_WithOnlyASafeTableNameSpliced(string key, string table, string expected)
        {
            string data = db.Call("business.system.querysql.init.get", Request(@"{""query_sql_key"":""" + key + @""",""temptable"":""" + table + @"""}")).Data;
            if (expected == null) Assert.Null(data); else Assert.Contains(expected, data.Replace("\r", ""));
        }

        [Fact]
        public void PrintCount_AddsOneAPrint_ToOneBillOrEachOfAList()
        {
            db.Call("system.form.printinfo.count.add", Request(@"{""id"":""B001""}"));
            // With filter_mulite set to 1, the id parameter is parsed as a JSON list and each
            // listed bill is counted once. B001 therefore ends at 2 prints and B002 at 1, and both
            // record the requesting user's name.
            db.Call("system.form.printinfo.count.add", Request(@"{""id"":""[{\""id\"":\""B001\""},{\""id\"":\""B002\""}]"",""filter_mulite"":""1""}"));
            var rows = db.Query("SELECT id, prn_count, prn_name FROM sys_form_printinfo ORDER BY id");
            Assert.Equal(new[] { "B001:2:Ann", "B002:1:Ann" }, rows.Select(r => r.GetString("id") + ":" + r.GetInt32("prn_count") + ":" + r.GetString("prn_name")));
            Assert.Equal("单据编号不能为空！", Assert.Throws<ResultException>(() => db.Call("system.form.printinfo.count.add", Request("{}"))).Message);
        }

        [Fact]
        public void AppRegistration_Dispatches_AndDoesNothing()
        {
            // Calls the gateway directly rather than through db. The result is null, and the name
            // must still be registered.
            Assert.Null(CALDATIX.Host.ApiGateway.Invoke("business.system.apps.reg", Request("{}")));
            Assert.Contains("business.system.apps.reg", CALDATIX.Host.ApiGateway.Names);
        }
    }
}
