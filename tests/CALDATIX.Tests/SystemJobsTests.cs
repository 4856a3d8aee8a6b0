using System;
using System.Linq;
using Cloud.Public;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// The system jobs: payment methods, the API and operation logs, the SQL console and the
    /// screen controls.
    /// </summary>
    public class SystemJobsTests : IDisposable
    {
        private readonly TestDb db = new TestDb();

        public void Dispose() { db.Dispose(); }

        private const string User = @"""user"":{""id"":""u1"",""name"":""Ann"",""type"":1,""depot_id"":""D01""}";

        [Fact]
        public void Skfs_ListsCashFirst_AndOnlyTheDepotsOwnWhenP1137IsSet()
        {
            db.Exec(@"INSERT INTO view_skfs(id,lookid,code,name,bysys,value_bit,by_set3,states,by_not_vsb,showorder) VALUES
                (1,'01','01','微信支付',0,0,0,1,0,1),(2,'02','02','现金',1,0,0,1,0,2),(3,'03','03','刷卡支付',0,0,0,1,0,3),(9001,'91','91','预售',0,0,0,1,0,4);
                INSERT INTO b_depotskfs(depot_id,skfs_id,selection) VALUES('D01',3,1)");
            var all = JsonHelper.JsonToDbArray(db.Call("system.lookup.skfs.get", "{" + User + "}").Data);
            Assert.Equal(new[] { "现金", "微信支付", "刷卡支付" }, all.Select(r => r.GetString("name")));
            db.Exec("INSERT INTO sys_params(code,value) VALUES('P1137','1')");
            var own = JsonHelper.JsonToDbArray(db.Call("system.lookup.skfs.get", "{" + User + "}").Data);
            Assert.Equal(new[] { "刷卡支付" }, own.Select(r => r.GetString("name")));
        }
    }
}
