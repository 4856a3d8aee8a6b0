/*
 * Tests for the administration APIs: report tools, public accounts, scheduled events and form
 * settings. Each test seeds rows through its own TestDb with Exec or the Report and Param helpers.
 * It then calls an API by name with a request envelope built by Request, and checks the tables
 * with Query or checks the call's Data and MessageInfo. A refusal is expected as a ResultException
 * whose Message is the exact text the API gives. The report tests share one layout: a report in
 * s_report and its params in s_report_params, linked by the param's code column.
 */
using System;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// The administration jobs: report tools, public accounts, scheduled events and form settings.
    /// </summary>
    public class AdminJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for every test, so each test gets its own
        /// TestDb, and no rows carry over between tests.
        /// </summary>
        private readonly TestDb db = new TestDb();

        /// <summary>
        /// xUnit calls this after each test, which releases that test's TestDb.
        /// </summary>
        public void Dispose() { db.Dispose(); }

        /// <summary>A request of a user of the given type (1 headquarters, 4 depot) at depot D01.</summary>
        internal static string Request(object param, object data = null, int type = 1)
        {
            // The envelope holds the user, a fixed menu_id, the params and the data. The @ only
            // lets C# use the keyword as a member name, so the member is still named params. A
            // null param becomes an empty object, but a null data stays null. Later tests expect
            // "Ann" (the name) in the userid, edt_userid and modifyuser columns, "u1" (the id) in
            // user_id, and D01 wherever the user's depot reaches a query.
            return JsonHelper.ModelToJson(new
            {
                user = new { id = "u1", name = "Ann", type = type, depotid = "D01" },
                menu_id = 1090001,
                @params = param ?? new { },
                data = data
            });
        }

        /// <summary>
        /// Seeds a report with states 1 and no scripts, enough for the edit, delete and
        /// duplicate-check tests.
        /// </summary>
        private void Report(string id, string code, string name)
        {
            db.Exec("INSERT INTO s_report(id,states,code,name) VALUES(@id,1,@code,@name)", new { id, code, name });
        }

        /// <summary>
        /// The param's p_text is given the same value as p_name. The default (p_default) and the
        /// list source (p_listdata) stay null unless passed.
        /// </summary>
        private void Param(string id, string report, int xuhao, string name, int type, string def = null, string list = null)
        {
            db.Exec("INSERT INTO s_report_params(id,code,p_xuhao,p_name,p_text,p_type,p_default,p_listdata) VALUES(@id,@report,@xuhao,@name,@name,@type,@def,@list)",
                new { id, report, xuhao, name, type, def, list });
        }

        // ---- report tools ----

        [Fact]
        public void ReportAdd_StoresTheItemWithTheUser()
        {
            // The data sends sel_dpt as true, and the stored column is read back as 1. userid
            // comes from the request user's name, not from the data.
            db.Call("business.system.reprottools.item.add", Request(null, new { id = "R1", states = 1, code = "RP01", name = "Sales", sel_dpt = true }));
            var row = db.Query("SELECT code, name, sel_dpt, userid FROM s_report WHERE id = 'R1'").Single();
            Assert.Equal(("RP01", "Sales", 1, "Ann"), (row.GetString("code"), row.GetString("name"), row.GetInt32("sel_dpt"), row.GetString("userid")));
        }

        [Fact]
        public void ReportEdit_SavesTheFieldsOfThatReport()
        {
            Report("R1", "RP01", "Sales");
            Report("R2", "RP02", "Stock");
            // A second report is seeded so the assertion shows that only R1 changes: ordered by
            // id, R1 now reads "Sales by depot" and R2 keeps "Stock".
            db.Call("business.system.reprottools.item.edit", Request(null, new { id = "R1", states = 0, code = "RP01", name = "Sales by depot" }));
            Assert.Equal(new[] { "Sales by depot", "Stock" }, db.Query("SELECT name FROM s_report ORDER BY id").Select(r => r.GetString("name")));
        }

        [Fact]
        public void ReportDel_RemovesTheReportAndItsParams()
        {
            Report("R1", "RP01", "Sales");
            Report("R2", "RP02", "Stock");
            // There is one param under each report. Deleting R1 must take P1 with it and leave
            // both R2 and P2.
            Param("P1", "R1", 1, "a", 1);
            Param("P2", "R2", 1, "a", 1);
            db.Call("business.system.reprottools.item.del", Request(null, new { id = "R1" }));
            Assert.Equal("R2", db.Query("SELECT id FROM s_report").Single().GetString("id"));
            Assert.Equal("P2", db.Query("SELECT id FROM s_report_params").Single().GetString("id"));
        }

        [Fact]
        public void ReportSqlEdit_StoresBothScripts()
        {
            Report("R1", "RP01", "Sales");
            db.Call("business.system.reporttools.sql.edit", Request(null, new { id = "R1", sql_fields = "f", sql_query = "q" }));
            // sql_fields and sql_query are saved together in one call, and the editor's name lands
            // in edt_userid.
            var row = db.Query("SELECT sql_fields, sql_query, edt_userid FROM s_report").Single();
            Assert.Equal(("f", "q", "Ann"), (row.GetString("sql_fields"), row.GetString("sql_query"), row.GetString("edt_userid")));
        }

        [Fact]
        public void ParamsAdd_StoresTheParamUnderItsReport()
        {
            // No s_report row R1 is seeded; the param is still expected to be stored, under code
            // R1.
            db.Call("business.system.reprottools.params.add", Request(null, new { id = "P1", code = "R1", p_xuhao = 1, p_name = "io", p_text = "方向", p_type = 1 }));
            Assert.Equal("R1", db.Query("SELECT code FROM s_report_params WHERE id = 'P1'").Single().GetString("code"));
        }

        [Fact]
        public void ParamsEdit_ChangesThatParam()
        {
            Param("P1", "R1", 1, "io", 1);
            // The param starts with number 1 and type 1. The edit must rewrite its number, text
            // and type, reading back as (2, "In/out", 3).
            db.Call("business.system.reprottools.params.edit", Request(null, new { id = "P1", code = "R1", p_xuhao = 2, p_name = "io", p_text = "In/out", p_type = 3, p_default = "1" }));
            var row = db.Query("SELECT p_xuhao, p_text, p_type FROM s_report_params").Single();
            Assert.Equal((2, "In/out", 3), (row.GetInt32("p_xuhao"), row.GetString("p_text"), row.GetInt32("p_type")));
        }

        [Fact]
        public void ParamsDel_RemovesOnlyThatParam()
        {
            Param("P1", "R1", 1, "a", 1);
            Param("P2", "R1", 2, "b", 1);
            // Two params share report R1, and deleting P1 must leave its sibling P2.
            db.Call("business.system.reprottools.params.del", Request(null, new { id = "P1" }));
            Assert.Equal("P2", db.Query("SELECT id FROM s_report_params").Single().GetString("id"));
        }

        [Fact]
        public void ReportInit_DrawsEachParamByItsType_InItsOrder()
        {
            // D01 and D02 belong to merchant M1 and D03 to M2. The type-5 param's list SQL selects
            // only M1's depots, so its ListData is expected to be D01 and D02.
            db.Exec("INSERT INTO b_depot(id,merchant_id) VALUES('D01','M1'),('D02','M1'),('D03','M2')");
            // P5 is inserted first but has the highest p_xuhao. The result lists the params by
            // p_xuhao, not by insert order.
            Param("P5", "R1", 5, "dpt", 5, null, "select id as value from b_depot where merchant_id = 'M1' order by id");
            Param("P1", "R1", 1, "code", 1);
            Param("P2", "R1", 2, "day", 2);
            Param("P3", "R1", 3, "on", 3, "1");
            Param("P4", "R1", 4, "io", 4, "-1", "1\r\n-1");
            var result = db.Call("business.system.reprottools.report.init", Request(new { id = "R1" }));
            var ps = JsonHelper.JsonToDbArray(result.MessageInfo);
            Assert.Equal(new[] { "code", "day", "on", "io", "dpt" }, ps.Select(p => p.GetString("ParamName")));
            // Types 1 to 4 come back unchanged, but the SQL-list param of type 5 is reported as
            // type 4, the same as the fixed list.
            Assert.Equal(new[] { 1, 2, 3, 4, 4 }, ps.Select(p => p.GetInt32("ParamType")));
            // Expected defaults: type 1 with no default gives "", type 2 gives today's date as
            // yyyy-MM-dd, type 3 with "1" gives true, type 4 keeps "-1", and type 5 with no
            // default gives "".
            Assert.Equal(new object[] { "", DateTime.Now.ToString("yyyy-MM-dd"), true, "-1", "" }, ps.Select(p => p.GetValue("DefaultValue")));
            // The fixed list "1\r\n-1" is split at the line break into the values "1" and "-1".
            Assert.Equal(new[] { "1", "-1" }, ps[3].GetArray("ListData").Select(v => v.GetString("value")));
            Assert.Equal(new[] { "D01", "D02" }, ps[4].GetArray("ListData").Select(v => v.GetString("value")));
            // When the report has params, they come in MessageInfo, and Data is an empty object.
            Assert.Equal("{}", result.Data);
        }

        [Fact]
        public void ReportInit_WithoutParams_SaysSo()
        {
            // R9 has no params, so Data carries noparam true and MessageInfo is null.
            var result = db.Call("business.system.reprottools.report.init", Request(new { id = "R9" }));
            Assert.True(JsonHelper.JsonToDbObject(result.Data).GetBoolean("noparam"));
            Assert.Null(result.MessageInfo);
        }

        [Theory]
        [InlineData(1, 1, "D01:8,D02:7")]
        [InlineData(1, -1, "D01:2")]
        [InlineData(4, 1, "D01:8")]
        public void ReportQuery_ParamsAndTheUsersDepotReachTheSql_WithinTheUsersDepots(int userType, int ioType, string expected)
        {
            // Inside the SQL literal, doubled quotes stand for single quotes. The query script
            // reads @io_type from the data and @depotid from the user, and joins #dpt for the
            // depots the user may see. Stock totals: D01 io 1 is 5+3=8, D02 io 1 is 7, D01 io -1
            // is 2. So headquarters with io 1 sees "D01:8,D02:7", io -1 finds only D01's 2, and a
            // depot user sees only its own D01:8.
            db.Exec(@"INSERT INTO s_report(id,code,name,sel_dpt,sql_fields,sql_query) VALUES('R1','RP01','Sales',1,
                'insert into @@tablefields(field_name,field_label,field_width) values(''depot_id'',''店铺'',100),(''nums'',''数量'',80);
                 insert into @@summaryfields(field_name,field_type) values(''nums'',''sum''),(''depot_id'','''');',
                'select a.depot_id, sum(a.nums) as nums, @depotid as user_depot into @@temptable from b_stock_total a, #dpt t
                 where a.depot_id = t.id and a.io_type = @io_type group by a.depot_id');
                INSERT INTO b_depot(id) VALUES('D01'),('D02');
                INSERT INTO b_stock_total(depot_id,clothing_id,io_type,nums) VALUES('D01','C1',1,5),('D01','C2',1,3),('D01','C1',-1,2),('D02','C1',1,7)");
            var result = db.Call("business.system.reprottools.report.query", Request(new { id = "R1" }, new { io_type = ioType }, userType));
            // Data names the table the query script filled in place of @@temptable, and the test
            // reads its rows directly.
            var rows = db.Query("SELECT depot_id, nums, user_depot FROM " + result.Data + " ORDER BY depot_id");
            Assert.Equal(expected, string.Join(",", rows.Select(r => r.GetString("depot_id") + ":" + r.GetInt32("nums"))));
            Assert.All(rows, r => Assert.Equal("D01", r.GetString("user_depot")));  // the caller's own depot
            var fields = JsonHelper.JsonToDbArray(result.MessageInfo);
            // The field list follows @@tablefields. SumType is "SUM" for the field summed as sum
            // and "" for the field with an empty summary type.
            Assert.Equal(new[] { "depot_id:店铺:100:", "nums:数量:80:SUM" },
                fields.Select(f => f.GetString("FieldName") + ":" + f.GetString("FieldLabel") + ":" + f.GetInt32("FieldWidth") + ":" + f.GetString("SumType")));
        }

        [Fact]
        public void RoleAdd_GrantsTheReportsWithAdd_AndWithdrawsThemWithout()
        {
            // Grant R3 to ROLE1 already exists, with role_type 6.
            db.Exec("INSERT INTO plat_role_sule(role_type,role_id,data_id) VALUES(6,'ROLE1','R3')");
            // With add "1", R1, R2 and a repeated R1 must end as one row each. The second call has
            // no add flag and withdraws R3, leaving only R1 and R2.
            db.Call("business.system.reporttools.role.add", Request(new { id = "ROLE1", add = "1" }, new[] { new { id = "R1" }, new { id = "R2" }, new { id = "R1" } }));
            db.Call("business.system.reporttools.role.add", Request(new { id = "ROLE1" }, new[] { new { id = "R3" } }));
            Assert.Equal(new[] { "6:ROLE1:R1", "6:ROLE1:R2" }, db.Query("SELECT role_type, role_id, data_id FROM plat_role_sule ORDER BY data_id")
                .Select(r => r.GetInt32("role_type") + ":" + r.GetString("role_id") + ":" + r.GetString("data_id")));
        }

        [Theory]
        [InlineData("business.system.reprottools.item.add", @"{""id"":""R9"",""code"":""RP01"",""name"":""New""}", "报表编号不能重复！")]
        [InlineData("business.system.reprottools.item.add", @"{""id"":""R9"",""code"":""RP09"",""name"":""Stock""}", "报表名称不能重复！")]
        [InlineData("business.system.reprottools.item.edit", @"{""id"":""R1"",""code"":""RP02"",""name"":""Sales""}", "报表编号不能重复！")]
        [InlineData("business.system.reprottools.item.edit", @"{""id"":""R1"",""code"":""RP01"",""name"":""Stock""}", "报表名称不能重复！")]
        [InlineData("business.system.reprottools.params.add", @"{""id"":""P9"",""code"":""R1"",""p_xuhao"":1,""p_name"":""z""}", "参数序号不能重复！")]
        [InlineData("business.system.reprottools.params.add", @"{""id"":""P9"",""code"":""R1"",""p_xuhao"":9,""p_name"":""a""}", "参数名称不能重复！")]
        [InlineData("business.system.reprottools.params.edit", @"{""id"":""P2"",""code"":""R1"",""p_xuhao"":1,""p_name"":""b""}", "参数序号不能重复！")]
        [InlineData("business.system.reprottools.params.edit", @"{""id"":""P2"",""code"":""R1"",""p_xuhao"":2,""p_name"":""a""}", "参数名称不能重复！")]
        [InlineData("business.system.reporttools.sql.edit", @"{""id"":""R9"",""sql_query"":""x""}", "报表已删除，请重新获取数据！")]
        public void ReportTools_RefuseRepeatsWithinTheirScope_AndGoneReports(string api, string data, string message)
        {
            // Seed for the duplicate cases: R1 (RP01, Sales) and R2 (RP02, Stock); P1 and P2 under
            // R1 with numbers 1 and 2 and names a and b; P3 under R2. Each case clashes with
            // exactly one seeded value. P9 under R1 with number 1 clashes with P1, and with name a
            // it clashes with P1 too. An edit of R1 or P2 clashes only with another row, not with
            // itself.
            Report("R1", "RP01", "Sales");
            Report("R2", "RP02", "Stock");
            Param("P1", "R1", 1, "a", 1);
            Param("P2", "R1", 2, "b", 1);
            Param("P3", "R2", 3, "c", 1);
            // The data is passed as a parsed token, not as text, and the exception's message must
            // match exactly.
            var e = Assert.Throws<ResultException>(() => db.Call(api, Request(null, Newtonsoft.Json.Linq.JToken.Parse(data))));
            Assert.Equal(message, e.Message);
        }

        [Fact]
        public void ReportQuery_OfAGoneReport_IsRefused()
        {
            // Querying a report that has no row is refused.
            var e = Assert.Throws<ResultException>(() => db.Call("business.system.reprottools.report.query", Request(new { id = "R9" })));
            Assert.Equal("报表已删除！", e.Message);
        }

        // ---- public accounts ----

        [Fact]
        public void AccountAdd_StoresTheAccountAtTopLevel_WithTheTablesStates()
        {
            // states 1 is sent, yet the stored account is expected with states 0. parent_id is
            // "0", and modifyuser holds the user's name.
            db.Call("business.system.plat.accounts.add", Request(null, new { id = "W1", code = "WX01", name = "Shop", wxpub_appid = "wxa", states = 1 }));
            var row = db.Query("SELECT parent_id, states, code, wxpub_appid, modifyuser FROM plat_accounts").Single();
            Assert.Equal(("0", 0, "WX01", "wxa", "Ann"), (row.GetString("parent_id"), row.GetInt32("states"), row.GetString("code"), row.GetString("wxpub_appid"), row.GetString("modifyuser")));
        }

        [Fact]
        public void AccountEdit_SavesTheFields_OrOnlyTheParamsWhenAsked()
        {
            db.Exec("INSERT INTO plat_accounts(id,code,name,states) VALUES('W1','WX01','Shop',0)");
            db.Call("business.system.plat.accounts.edit", Request(null, new { id = "W1", states = 1, code = "WX01", name = "Shop 2" }));
            // With filter_save_params in the params, only paramjson is saved. The states and name
            // written by the first call (1 and "Shop 2") must survive.
            db.Call("business.system.plat.accounts.edit", Request(new { filter_save_params = "1", id = "W1", paramjson = "{\"P1001027\":\"款式大类\"}" }));
            var row = db.Query("SELECT states, name, paramjson FROM plat_accounts").Single();
            Assert.Equal((1, "Shop 2", "{\"P1001027\":\"款式大类\"}"), (row.GetInt32("states"), row.GetString("name"), row.GetString("paramjson")));
        }

        [Theory]
        [InlineData("W1", null)]
        [InlineData("W2", "已启用，不允许删除！")]
        [InlineData("W9", "记录不存在！")]
        public void AccountDel_DeletesOnlyAnExistingDisabledAccount(string id, string message)
        {
            // W1 is disabled (states 0) and W2 is enabled (states 1).
            db.Exec("INSERT INTO plat_accounts(id,code,name,states) VALUES('W1','WX01','A',0),('W2','WX02','B',1)");
            // Record.Exception returns null when nothing is thrown, so a successful delete
            // compares a null message. Success leaves one row; either refusal leaves both.
            var e = Record.Exception(() => db.Call("business.system.plat.accounts.del", Request(new { id })));
            Assert.Equal(message, e?.Message);
            Assert.Equal(message == null ? 1 : 2, db.Query("SELECT id FROM plat_accounts").Count);
        }

        [Fact]
        public void AccountAddList_LinksTheUsersDepots_MovesADepot_AndUnlinksThem()
        {
            // D02 starts linked to W2.
            db.Exec("INSERT INTO b_depot(id) VALUES('D01'),('D02'),('D03'); INSERT INTO plat_accounts_dpt(webchat_id,depot_id) VALUES('W2','D02')");
            // Lists the links as account:depot in depot order, joined with SQL string
            // concatenation.
            string Links() => string.Join(",", db.Query("SELECT webchat_id || ':' || depot_id AS l FROM plat_accounts_dpt ORDER BY depot_id").Select(r => r.GetString("l")));
            // filter_dpt links W1 to the depots not yet linked, D01 and D03, while D02 stays with
            // W2.
            db.Call("business.system.plat.accounts.addlist", Request(new { filter_dpt = "1", webchat_id = "W1" }));
            Assert.Equal("W1:D01,W2:D02,W1:D03", Links());
            // filter_add_depot moves D03 from W1 to W2 rather than adding a second link.
            db.Call("business.system.plat.accounts.addlist", Request(new { filter_add_depot = "1", webchat_id = "W2", depot_id = "D03" }));
            Assert.Equal("W1:D01,W2:D02,W2:D03", Links());
            // This call is made as a depot user (type 4). The two delete flags unlink D02 from W2
            // and leave the other links.
            db.Call("business.system.plat.accounts.addlist", Request(new { filter_deldpt = "1", filter_del_depot = "1", webchat_id = "W2", depot_id = "D02" }, null, 4));
            Assert.Equal("W1:D01,W2:D03", Links());
        }

        [Fact]
        public void AccountAddList_LinksEachBrandToOneAccount_AndUnlinksItFromAny()
        {
            db.Exec("INSERT INTO plat_accounts_brand(webchat_id,brand_id) VALUES('W1','B1'),('W1','B3')");
            // B1 already belongs to W1 and stays there; only B2 is linked to W2.
            db.Call("business.system.plat.accounts.addlist", Request(new { filter_brand_add = "1", webchat_id = "W2" }, new[] { new { id = "B1" }, new { id = "B2" } }));
            // The unlink names W2, yet W1's link to B3 is expected to go, since the final table
            // has no B3.
            db.Call("business.system.plat.accounts.addlist", Request(new { filter_type_del_brand_item = "1", webchat_id = "W2", brand_id = "B3" }));
            Assert.Equal(new[] { "W1:B1", "W2:B2" }, db.Query("SELECT webchat_id || ':' || brand_id AS l FROM plat_accounts_brand ORDER BY brand_id").Select(r => r.GetString("l")));
        }

        [Fact]
        public void AccountRegParams_DefinesTheSettings_WithDefaultsAmongTheirOptions()
        {
            var items = JsonHelper.JsonToDbArray(db.Call("business.system.plat.accounts.regparams", Request(null)).Data);
            // Fourteen settings are expected, and the ninth (index 8) has the key P1001038.
            Assert.Equal(14, items.Count);
            Assert.Equal("P1001038", items[8].GetString("Key"));
            // Every combox setting's default must be one of its own list values, and every check
            // setting defaults to false.
            foreach (var combo in items.Where(i => i.GetString("EditType") == "combox"))
                Assert.Contains(combo.GetString("DefaultValue"), combo.GetArray("ListData").Select(v => v.GetString("value")));
            Assert.All(items.Where(i => i.GetString("EditType") == "check"), i => Assert.False(i.GetBoolean("DefaultValue")));
        }

        [Theory]
        [InlineData("business.system.plat.accounts.add", "W3", " ", "C", "编号不能为空！")]
        [InlineData("business.system.plat.accounts.add", "W3", "WX03", "", "名称不能为空！")]
        [InlineData("business.system.plat.accounts.add", "W3", "WX01", "C", "编号已经存在！")]
        [InlineData("business.system.plat.accounts.add", "W3", "WX03", "A", "名称已经存在！")]
        [InlineData("business.system.plat.accounts.edit", "W2", "WX01", "B", "编号已经存在！")]
        [InlineData("business.system.plat.accounts.edit", "W2", "WX02", "A", "名称已经存在！")]
        [InlineData("business.system.plat.accounts.edit", "W2", "", "B", "编号不能为空！")]
        public void AccountAddEdit_RequireACodeAndName_UniqueAmongOtherAccounts(string api, string id, string code, string name, string message)
        {
            // Two accounts are seeded. The case with code " " shows that a code of spaces counts
            // as blank. Editing W2 with its own code WX02 and W1's name A fails only on the name,
            // so an edit is not checked against its own row.
            db.Exec("INSERT INTO plat_accounts(id,code,name) VALUES('W1','WX01','A'),('W2','WX02','B')");
            var e = Assert.Throws<ResultException>(() => db.Call(api, Request(null, new { id, code, name })));
            Assert.Equal(message, e.Message);
        }

        // ---- scheduled events ----

        [Theory]
        [InlineData(1081024, 1081024001L, "business.pricechange.task.retailprice.sure")]
        [InlineData(1022002, 1022002001L, "business.moverz.plan.tomsell.task")]
        [InlineData(1090027, 1090027001L, "business.viptumtj.task.tjnum.sure")]
        [InlineData(1020101, 0L, null)]
        [InlineData(0, 0L, null)]
        public void ScheduleMenuReg_OffersTheMenusEvent(int menuid, long id, string api)
        {
            // A known menu offers one event whose id is the menu id times 1000 plus 1, for example
            // 1081024 gives 1081024001. Menu 1020101 gives an empty list.
            string data = db.Call("system.schedule.data.menu.reg", Request(new { menuid })).Data;
            Assert.Equal(api == null ? new string[0] : new[] { id + ":" + api }, JsonHelper.JsonToDbArray(data).Select(i => i.GetString("id") + ":" + i.GetString("api_code")));
            // Data is null only for menu id 0, which is why the line above reads that case as an
            // empty list.
            Assert.Equal(menuid == 0, data == null);
        }

        [Fact]
        public void ScheduleItemAdd_StoresAWaitingEvent()
        {
            // The time is one day ahead in yyyy-MM-dd HH:mm:ss, which is 19 characters. The stored
            // set_date is cut to that length before comparing.
            string when = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss");
            db.Call("system.schedule.data.item.add", Request(null, new { menuid = 1081024, id = 1081024001, set_date = when, set_text = "TJ001", type_name = "登帐", api_code = "business.pricechange.task.retailprice.sure" }));
            var row = db.Query("SELECT states, sch_id, set_date, exec_nums, user_id FROM plat_api_schedule").Single();
            // A new event waits with states 0 and exec_nums 0. sch_id holds the data's id, and
            // user_id holds the user id "u1", not the name.
            Assert.Equal((0, 1081024001, when, 0, "u1"), (row.GetInt32("states"), row.GetInt32("sch_id"), row.GetString("set_date").Substring(0, 19), row.GetInt32("exec_nums"), row.GetString("user_id")));
        }

        [Theory]
        [InlineData(0, 1, "a.b", "x", 1, "界面编号不正确，不允许此操作！")]
        [InlineData(1081024, 0, "a.b", "x", 1, "事务编号不正确，不允许此操作！")]
        [InlineData(1081024, 1, "", "x", 1, "事务接口不正确，不允许此操作！")]
        [InlineData(1081024, 1, "a.b", " ", 1, "计划描述不能为空，不允许此操作！")]
        [InlineData(1081024, 1, "a.b", "x", -1, "计划时间不允许小于当前时间！")]
        public void ScheduleItemAdd_RefusesAnIncompleteOrPastEvent(int menuid, int id, string api, string text, int days, string message)
        {
            // Each case breaks one field. The last case uses days -1, which puts set_date a day in
            // the past.
            var data = new { menuid, id, api_code = api, set_text = text, set_date = DateTime.Now.AddDays(days).ToString("yyyy-MM-dd HH:mm:ss") };
            var e = Assert.Throws<ResultException>(() => db.Call("system.schedule.data.item.add", Request(null, data)));
            Assert.Equal(message, e.Message);
            // A refused event must leave no row behind.
            Assert.Empty(db.Query("SELECT id FROM plat_api_schedule"));
        }

        [Fact]
        public void ScheduleItemEdit_CancelsOnlyWithStatesMinusOne()
        {
            db.Exec("INSERT INTO plat_api_schedule(id,states) VALUES('E1',0),('E2',0)");
            db.Call("system.schedule.data.item.edit", Request(new { id = "E1", states = "1" }));
            // states "1" leaves E1 at 0, and only "-1" changes E2, to -1.
            db.Call("system.schedule.data.item.edit", Request(new { id = "E2", states = "-1" }));
            Assert.Equal(new[] { 0, -1 }, db.Query("SELECT states FROM plat_api_schedule ORDER BY id").Select(r => r.GetInt32("states")));
        }

        // ---- form settings ----

        [Theory]
        [InlineData("1021001", null, @"{""query"":""business.quota.sub.crossfields.get"",""delete"":""business.quota.dimen.del""}")]
        [InlineData("1021001", "1", @"{""query"":""business.Indent.sub.indentfields.get""}")]
        [InlineData("1020107", null, @"{""query"":""business.produce.sub.planskedfields.get""}")]
        [InlineData("1020107", "1", @"{""query"":""business.produce.sub.makefields.get""}")]
        [InlineData("3001039", null, @"{""query"":""business.move.sub.msellfields.get""}")]
        [InlineData("1020117", null, @"{""query"":""business.inventory.sub.inventoryfields.get""}")]
        [InlineData("9999999", "1", "{}")]
        public void FormConfigTwodmEditApi_MapsTheMenuToItsLinesApi(string menuid, string viewref, string expected)
        {
            // filter_viewref "1" picks the other lines API for menus that have two. An unknown
            // menu gives "{}".
            Assert.Equal(expected, db.Call("system.formconfig.twodmedit.getapi", Request(new { menuid, filter_viewref = viewref })).Data);
        }

        [Theory]
        [InlineData(1023001, "business.tmbox.outindentsq.sub.copy", 9)]
        [InlineData(1023002, "business.tmbox.outindentsq.sub.copy", 11)]
        [InlineData(3001013, "business.tmbox.outindentsq.sub.copy", 11)]
        [InlineData(1021028, "business.tmbox.selljh.sub.copy", 10)]
        [InlineData(1022006, "business.tmbox.msellset.sub.copy", 5)]
        [InlineData(1020101, null, 0)]
        public void FormConfigTmboxApicode_GivesTheMenusBoxApisAndType(int menuid, string copy, int dtype)
        {
            // For the box menus, the copy API and the document type depend on the menu. Menu
            // 1020101 gives no APIs and type 0.
            var o = JsonHelper.JsonToDbObject(db.Call("system.formconfig.tmboxstand.apicode.get", Request(new { menuid })).Data);
            Assert.Equal(copy, o.GetValue("apicode_copy_form") as string);
            // The add-ref API is expected to be the copy API with ".sub.copy" replaced by
            // ".ref.add", so business.tmbox.selljh.sub.copy gives business.tmbox.selljh.ref.add.
            Assert.Equal(copy?.Replace(".sub.copy", ".ref.add"), o.GetValue("apicode_add_ref") as string);
            Assert.Equal(dtype, o.GetInt32("apicode_dtype"));
        }
    }
}
