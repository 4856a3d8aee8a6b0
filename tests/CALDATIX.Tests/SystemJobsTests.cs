/*
 * Exercises the system jobs by calling each by name through TestDb: payment-method lookup, the API
 * invoke log, the edit and operation logs, the query-states control and the SQL console. Request
 * builds one envelope for all of them: user u1 named Ann, of type 1, at depot D01, with menu_id
 * 1020101 and page_index 1. Any extra members are spliced in ahead of params. Each test seeds the
 * rows its job reads, then checks the decoded Data, the RecordCount, the Tag or the exception
 * raised.
 */
using System;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// The system jobs: payment methods, the API and operation logs, the SQL console and the
    /// screen controls.
    /// </summary>
    public class SystemJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test starts on an empty database of
        /// its own.
        /// </summary>
        private readonly TestDb db = new TestDb();

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// extra is raw JSON text placed before params, so any member it holds must end with a
        /// comma.
        /// </summary>
        private static string Request(string paramsJson, string extra = "")
        {
            return @"{""user"":{""id"":""u1"",""name"":""Ann"",""type"":1,""depotid"":""D01""},""menu_id"":1020101,""page_index"":1," + extra + @"""params"":" + paramsJson + "}";
        }

        [Fact]
        public void Skfs_ListsCashFirst_AndOnlyTheDepotsOwnWhenP1137IsSet()
        {
            // The cash row is the only one with bysys = 1 and is listed first although its
            // showorder is 2; the 9001 row is not listed.
            db.Exec(@"INSERT INTO view_skfs(id,lookid,code,name,bysys,value_bit,by_set3,states,by_not_vsb,showorder) VALUES
                (1,'01','01','微信支付',0,0,0,1,0,1),(2,'02','02','现金',1,0,0,1,0,2),(3,'03','03','刷卡支付',0,0,0,1,0,3),(9001,'91','91','预售',0,0,0,1,0,4);
                INSERT INTO b_depotskfs(depot_id,skfs_id,selection) VALUES('D01',3,1)");
            var all = JsonHelper.JsonToDbArray(db.Call("system.lookup.skfs.get", Request("{}")).Data);
            Assert.Equal(new[] { "现金", "微信支付", "刷卡支付" }, all.Select(r => r.GetString("name")));
            // With P1137 set to 1, only D01's selected method, id 3, is left.
            db.Exec("INSERT INTO sys_params(code,value) VALUES('P1137','1')");
            var own = JsonHelper.JsonToDbArray(db.Call("system.lookup.skfs.get", Request("{}")).Data);
            Assert.Equal(new[] { "刷卡支付" }, own.Select(r => r.GetString("name")));
        }

        [Fact]
        public void InvokeLog_PagesTheFilteredRows_NewestFirst_WithTheirCount()
        {
            // Row a's params contain a line break, which comes back removed as "p1"; c failed, and
            // d falls outside the date range.
            db.Exec(@"INSERT INTO log_api_invoke(id,invoke_sign,invoke_params,invoke_success,cr_date) VALUES
                ('a','x.get','p
1',1,'2026-03-01'),('b','y.get','p2',1,'2026-03-05'),('c','z.get','p3',0,'2026-03-06'),('d','w.get','p4',1,'2025-01-01')");
            var result = db.Call("business.system.invokelog.page.get",
                Request(@"{""filter_states"":""1"",""filter_date"":""0"",""filter_begdate"":""2026-01-01"",""filter_enddate"":""2026-12-31""}"));
            var rows = JsonHelper.JsonToDbArray(result.Data);
            // RecordCount is the filtered total, and the rows are b then a, newest cr_date first.
            Assert.Equal(2, result.RecordCount);
            Assert.Equal(new[] { "b", "a" }, rows.Select(r => r.GetString("id")));
            Assert.Equal("p1", rows[1].GetString("invoke_params"));
        }

        [Fact]
        public void EditLog_WritesOneRowPerCall_WithTheDateItsTypeTakes()
        {
            // data is passed as extra, and its trailing comma puts it ahead of params.
            string data = @"""data"":{""id"":""B001"",""code"":""JH0001"",""sure_date"":""2026-02-03 10:00:00""},";
            db.Call("business.system.control.editlog.add", Request(@"{""filter_type"":""5""}", data));
            // The second call, of type 4, adds no row, so the single row left has type 5.
            db.Call("business.system.control.editlog.add", Request(@"{""filter_type"":""4""}", data));
            var rows = db.Query("SELECT op_type, op_date, op_menuid, op_id, op_code, cr_name FROM log_user_operate");
            Assert.Single(rows);
            Assert.Equal(5, rows[0].GetInt32("op_type"));
            // op_date comes from the data's sure_date, op_menuid from the request's menu_id, and
            // cr_name from the user's name.
            Assert.StartsWith("2026-02-03 10:00:00", rows[0].GetString("op_date"));
            Assert.Equal(1020101, rows[0].GetInt32("op_menuid"));
            Assert.Equal("JH0001", rows[0].GetString("op_code"));
            Assert.Equal("Ann", rows[0].GetString("cr_name"));
        }

        [Fact]
        public void OpLog_JoinsMenuNameAndTypeText_AndFiltersByType()
        {
            db.Exec(@"INSERT INTO plat_menu(id,name) VALUES(1020101,'进货单');
                INSERT INTO log_user_operate(op_type,op_date,op_menuid,op_id,op_code,cr_name,cr_date,comment) VALUES
                (1,'2026-01-02',1020101,'B1','JH1','Ann','2026-01-02','新增 JH1'),(20,'2026-01-03',1020101,'B1','JH1','Ann','2026-01-03','打印 JH1')");
            var result = db.Call("system.query.oplog.list.get",
                Request(@"{""begdate"":""2026-01-01"",""enddate"":""2026-12-31"",""filter_dtype"":""20""}"));
            var rows = JsonHelper.JsonToDbArray(result.Data);
            // filter_dtype 20 keeps only the second row; the menu name is joined from plat_menu by
            // op_menuid, and the type's text comes back in op_text.
            Assert.Equal(1, result.RecordCount);
            Assert.Equal("进货单", rows[0].GetString("moudle_name"));
            Assert.Equal("打印", rows[0].GetString("op_text"));
        }

        [Theory]
        [InlineData("1020108", 1)]
        [InlineData("1020101", 2)]
        [InlineData("", 2)]
        public void QueryStates_StopsAutoQueryOnlyOnTheListedMenus(string menuid, int tag)
        {
            // Of the three, only menu 1020108 gets Tag 1; another menu and a blank id get 2.
            var result = db.Call("business.system.control.querystates.get", Request(@"{""menuid"":""" + menuid + @"""}"));
            Assert.Equal(tag, Convert.ToInt32(result.Tag));
        }

        [Fact]
        public void SqlConsole_ExecutesQueriesAddsAndUpdatesRows()
        {
            // The params member is itself a JSON string holding the values for @id and @name.
            db.Call("business.system.command.sql.execute",
                Request(@"{""DbName"":""DbBase"",""sql"":""INSERT INTO plat_menu(id,name) VALUES(@id,@name)"",""params"":""{\""id\"":1,\""name\"":\""a\""}""}"));
            db.Call("business.system.command.table.add",
                Request(@"{""DbName"":""DbStock"",""tablename"":""plat_menu"",""data"":{""id"":2,""name"":""b""}}"));
            // The where member selects id 2, whose name b becomes c.
            db.Call("business.system.command.table.update",
                Request(@"{""DbName"":""DbTemp"",""tablename"":""plat_menu"",""data"":{""name"":""c""},""where"":{""id"":2}}"));
            // DbBase, DbStock, DbTemp and DbReport all reach the same plat_menu here, so the query
            // sees rows 1 "a" and 2 "c".
            var query = db.Call("business.system.command.sql.query",
                Request(@"{""DbName"":""DbReport"",""sql"":""SELECT TOP 5 id, ISNULL(name,'') AS name FROM dbo.plat_menu ORDER BY id"",""params"":""""}"));
            Assert.Equal(new[] { "a", "c" }, JsonHelper.JsonToDbArray(query.Data).Select(r => r.GetString("name")));
            // @pageindex is bound from the pageindex member, so page 2 with one row per page gives
            // id 2.
            var page = db.Call("business.system.command.sql.page.get",
                Request(@"{""pagesql"":""SELECT id FROM plat_menu ORDER BY id LIMIT 1 OFFSET @pageindex - 1"",""pageindex"":2}"));
            Assert.Equal(2, JsonHelper.JsonToDbArray(page.Data).Single().GetInt32("id"));
        }

        [Theory]
        [InlineData("business.system.command.sql.execute", @"{""DbName"":""DbBase"",""sql"":"" ""}", "没有设置SQL脚本！")]
        [InlineData("business.system.command.table.update", @"{""DbName"":""DbBase"",""tablename"":""plat_menu"",""data"":{""name"":""x""}}", "更新条件为空，不允许此操作！")]
        [InlineData("business.system.command.table.add", @"{""DbName"":""DbBase"",""tablename"":"""",""data"":{""id"":1}}", "没有设置表，不允许此操作！")]
        public void SqlConsole_RefusesAMissingScriptConditionOrTable(string api, string param, string message)
        {
            // The exception message is compared exactly, so rewording a refusal breaks this test.
            var e = Assert.Throws<ResultException>(() => db.Call(api, Request(param)));
            Assert.Equal(message, e.Message);
        }

        [Fact]
        public void TablePage_GivesThePageOfTheTableInKeyOrder_AndRefusesWhatIsNotATableName()
        {
            // The rows are inserted out of key order; with two rows per page, page 2 holds only id
            // 3.
            db.Exec("INSERT INTO plat_menu(id,name) VALUES(3,'c'),(1,'a'),(2,'b')");
            var page = db.Call("business.system.command.table.page.get",
                Request(@"{""pagetable"":""plat_menu"",""keyfields"":""id"",""pageindex"":2,""pagesize"":2}"));
            Assert.Equal("c", JsonHelper.JsonToDbArray(page.Data).Single().GetString("name"));
            // A table name carrying a second statement throws ArgumentException, and the three
            // rows still being there shows that the DELETE never ran.
            Assert.Throws<ArgumentException>(() => db.Call("business.system.command.table.page.get",
                Request(@"{""pagetable"":""plat_menu;DELETE FROM plat_menu"",""keyfields"":""id"",""pageindex"":1,""pagesize"":2}")));
            Assert.Equal(3, db.Query("SELECT * FROM plat_menu").Count);
        }
    }
}
