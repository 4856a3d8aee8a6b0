/*
 * Checks the data-rights work tables that SqlBuilderEntity.AddPowerX fills for a user, and the
 * GetX subqueries on CloudParamEntity, against one seeded set of merchants, depots, suppliers,
 * styles and grants. Grant rows in s_datahtysub hang off user u2's hierarchy H1 and carry d_type
 * and by1 columns; one H2 row belongs to no test user. Power runs one AddPowerX call on a fresh
 * builder and reads back the ids in the work table it names, so each test states which ids a kind
 * of user gets. The last two tests cover a work table read from another connection and
 * table-valued key-list parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Cloud.Public;
using Xunit;

namespace CALDATIX.Tests
{
    /// <summary>
    /// The data rights the DA queries rest on (SqlBuilderEntity.AddPowerX and the request's
    /// GetX subqueries), and the builder's work tables and key-list parameters.
    /// </summary>
    public class SqlBuilderRightsTests : IDisposable
    {
        private readonly TestDb db = new TestDb();

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// M3 sits under M1; H1's rows for D21, D12, S2 and M2 have by1 1, while those for D01 and
        /// S3 have by1 0.
        /// </summary>
        public SqlBuilderRightsTests()
        {
            // HQ's merchant M0 with franchisee M1 (depots D11, D12) under it; M2 (depot D21) apart.
            db.Exec(@"INSERT INTO b_merchant(id,parentid) VALUES('M0',NULL),('M1','M0'),('M2','M0'),('M3','M1');
                INSERT INTO b_depot(id,merchant_id) VALUES('D01','M0'),('D11','M1'),('D12','M1'),('D21','M2');
                INSERT INTO b_supplier(id) VALUES('S1'),('S2'),('S3');
                INSERT INTO b_style(id,brand_id) VALUES('ST1','B1'),('ST2','B2'),('ST3','B3');
                INSERT INTO plat_user_brand(user_id,brand_id,selection) VALUES('u2','B2',1),('u2','B3',0);
                INSERT INTO plat_userdata(id,user_id,datahty_id) VALUES('1','u2','H1');
                INSERT INTO s_datahtysub(id,code,data_id,d_type,by1) VALUES
                    ('a','H1','D21',6,1),('b','H1','D01',6,0),('c','H1','D21',3,1),('d','H1','D12',4,1),
                    ('e','H1','S2',5,1),('f','H1','S3',5,0),('g','H1','M2',2,1),('h','H2','S1',5,1)");
        }

        /// <summary>
        /// Builds a parameter object whose UserInfo holds id, type, depot and merchant, with empty
        /// strings when depot and merchant are not given.
        /// </summary>
        private static CloudParamEntity User(string id, int type, string depot = "", string merchant = "")
        {
            var p = new CloudParamEntity();
            p.UserInfo.Set("id", id).Set("type", type).Set("depotid", depot).Set("merchant_id", merchant);
            return p;
        }

        /// <summary>The ids the table filled by the AddPowerX call holds for the user.</summary>
        private static string[] Power(Action<SqlBuilderEntity, CloudParamEntity> add, string table, CloudParamEntity p)
        {
            // Each call has its own DbFactory, disposed when the using ends, so each Power reads
            // only what its own AddPowerX put in the table.
            using (var conn = new DbFactory())
            {
                var sb = new SqlBuilderEntity(conn, p);
                add(sb, p);
                // The SELECT is appended after the AddPowerX batch and runs with it; ORDER BY id
                // makes the array comparable with the expected list.
                sb.AppendLine("SELECT id FROM " + table + " ORDER BY id;");
                return sb.Query().Select(r => r.GetString("id")).ToArray();
            }
        }

        [Theory]
        [InlineData(1, "", "", "D01,D11,D12,D21")] // headquarters: every depot
        [InlineData(4, "D11", "M1", "D11")]        // a depot user: its own depot
        [InlineData(3, "D11", "M1", "D11,D12,D21")] // a franchisee: its merchant's depots and D21 granted
        [InlineData(5, "", "", "D21")]             // a supplier: the depot granted (by1 = 1), not D01 (by1 = 0)
        public void Depots_FollowTheUserKind(int type, string depot, string merchant, string expected)
        {
            // Power is given the table that AddPowerDepot fills, #dpt.
            Assert.Equal(expected.Split(','), Power((sb, p) => sb.AddPowerDepot(p), "#dpt", User("u2", type, depot, merchant)));
        }

        [Fact]
        public void SendingAndReceivingDepots_AreGrantedApart()
        {
            var p = User("u2", 5);
            // For the supplier kind the sending side gives D21 and the receiving side gives D12,
            // H1's only depot with d_type 4, so the two directions read their grants apart; HQ
            // still receives from all four depots.
            Assert.Equal(new[] { "D21" }, Power((sb, q) => sb.AddPowerSetdpt(q), "#setdpt", p));
            Assert.Equal(new[] { "D12" }, Power((sb, q) => sb.AddPowerGetdpt(q), "#getdpt", p));
            Assert.Equal(new[] { "D01", "D11", "D12", "D21" }, Power((sb, q) => sb.AddPowerGetdpt(q), "#getdpt", User("u1", 1)));
        }

        [Fact]
        public void Styles_FollowTheBrandsSelectedForTheUser()
        {
            // u2's brands are B2 (selection 1) and B3 (selection 0), so a franchisee sees only
            // ST2; HQ sees all three styles, and u9, with no brand rows, sees none.
            Assert.Equal(new[] { "ST2" }, Power((sb, p) => sb.AddPowerStyle(p), "#sty", User("u2", 3)));
            Assert.Equal(new[] { "ST1", "ST2", "ST3" }, Power((sb, p) => sb.AddPowerStyle(p), "#sty", User("u2", 1)));
            Assert.Empty(Power((sb, p) => sb.AddPowerStyle(p), "#sty", User("u9", 4, "D11")));
        }

        [Fact]
        public void SuppliersAndMerchants_AreThoseGranted_AndAFranchiseeSeesItsOwnMerchants()
        {
            // S1 is granted only in hierarchy H2, which is not u2's, and S3 has by1 0, so only S2
            // remains.
            Assert.Equal(new[] { "S2" }, Power((sb, p) => sb.AddPowerSupplier(p), "#supp", User("u2", 3, "D11", "M1")));
            // A franchisee of M1 gets M1, its child M3 and the granted M2, but not the parent M0.
            Assert.Equal(new[] { "M1", "M2", "M3" }, Power((sb, p) => sb.AddPowerMerchant(p), "#jms", User("u2", 3, "D11", "M1")));
            Assert.Equal(new[] { "M2" }, Power((sb, p) => sb.AddPowerCstmer(p), "#cstmer", User("u2", 5)));
            // HQ gets all four merchants.
            Assert.Equal(4, Power((sb, p) => sb.AddPowerMerchant(p), "#jms", User("u1", 1)).Length);
        }

        [Fact]
        public void RequestSubqueries_LimitToTheGrantedRows_ByTheGrantFlagAsked()
        {
            var p = User("u2", 5);
            // Each GetSupplier string is a subquery on the column it is given (a.id), wrapped in
            // EXISTS here.
            Func<string, string[]> ids = sub => db.Query("SELECT a.id FROM b_supplier a WHERE EXISTS(" + sub + ") ORDER BY a.id")
                .Select(r => r.GetString("id")).ToArray();
            Assert.Equal(new[] { "S2" }, ids(p.GetSupplier(1, "a.id")));
            // Flag 0 also lets in S3, whose grant row has by1 0.
            Assert.Equal(new[] { "S2", "S3" }, ids(p.GetSupplier(0, "a.id")));
            Assert.Equal(new[] { "S1", "S2", "S3" }, ids(User("u1", 1).GetSupplier(1, "a.id")));
            // A quote in the user id stays inside the literal.
            Assert.Empty(ids(User("x' OR '1'='1", 5).GetSupplier(0, "a.id")));
        }

        [Fact]
        public void WorkTable_OutlivesTheBatch_AndUserTablesAreNamedPerUser()
        {
            var p = User("u2", 3, "D11", "M1");
            using (var conn = new DbFactory())
            {
                var sb = new SqlBuilderEntity(conn, p);
                // ##dpt@user becomes ##dpt_u2 in the built SQL, and @@temptable becomes the table
                // whose name TableName gives.
                sb.AddPowerDepotUser(p);
                sb.AppendLine("SELECT t1.id INTO @@temptable FROM @@dbstock.dbo.b_depot t1, ##dpt@user t2 WHERE t1.id = t2.id;");
                sb.Execute();
                Assert.Contains("##dpt_u2", sb.ToSql());
                // A second connection reads that table after Execute and finds the three depots
                // D11, D12 and D21, so the table outlives the batch.
                using (var other = new DbFactory())
                    Assert.Equal(3, other.Query("SELECT id FROM " + sb.TableName).Count);
            }
        }

        [Fact]
        public void KeyListParameter_StandsForATableOfItsRows()
        {
            // Rows D11 and D21 go into the key-list table, which the query reads as a table with a
            // [value] column.
            var keys = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(keys, "D11");
            sfDataTableHelper.AddTypeKeylistRow(keys, "D21");
            using (var conn = new DbFactory())
            {
                conn.AddParameterKeyList("@id", keys);
                Assert.Equal(2, conn.Query("SELECT id FROM b_depot WHERE id IN (SELECT [value] FROM @id)").Count);
                // The parameters are cleared so that @id is not sent again with the MERGE.
                conn.ClearParameters();
                var lines = new DataTable();
                lines.Columns.Add("id", typeof(string));
                lines.Columns.Add("merchant_id", typeof(string));
                lines.Rows.Add("D11", "M9");
                lines.Rows.Add("D99", "M9");
                var tvp = new SqlParameter { ParameterName = "@type_data", SqlDbType = SqlDbType.Structured, TypeName = "type_data", Value = lines };
                // D11 already exists, so it is updated with @m's M8 rather than the row's M9; D99
                // is new, so it is inserted with its own M9.
                conn.Execute2(@"MERGE dbo.b_depot AS aa USING (SELECT a.id, a.merchant_id FROM @type_data a) AS bb ON aa.id = bb.id
WHEN MATCHED THEN UPDATE SET aa.merchant_id = @m
WHEN NOT MATCHED THEN INSERT(id, merchant_id) VALUES(bb.id, bb.merchant_id);",
                    new List<SqlParameter> { tvp, new SqlParameter("@m", "M8") });
                Assert.Equal("M8", conn.QueryItem("SELECT merchant_id FROM b_depot WHERE id = 'D11'").GetString("merchant_id"));
                Assert.Equal("M9", conn.QueryItem("SELECT merchant_id FROM b_depot WHERE id = 'D99'").GetString("merchant_id"));
            }
        }
    }
}
