using System;
using System.IO;
using Cloud.Public;
using Cloud.Public.Entity;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace CALDATIX.Tests
{
    /// <summary>
    /// A fresh database made from db/schema.sql for one test (the stand-in makes the file when
    /// it is new), and calls through the gateway against it.
    /// </summary>
    public sealed class TestDb : IDisposable
    {
        private readonly string path = Path.Combine(Path.GetTempPath(), "caldatix-test-" + Guid.NewGuid().ToString("N") + ".db");

        public TestDb()
        {
            Environment.SetEnvironmentVariable("CALDATIX_DB", path);
        }

        /// <summary>A connection to this test's database, for arranging rows and reading them back.</summary>
        public DbFactory Open() { return new DbFactory(); }

        /// <summary>Runs the SQL on this test's database.</summary>
        public void Exec(string sql, object param = null)
        {
            using (var db = Open()) db.Execute(sql, param);
        }

        /// <summary>The rows of a query on this test's database.</summary>
        public DbArray Query(string sql, object param = null)
        {
            using (var db = Open()) return db.Query(sql, param);
        }

        /// <summary>Runs a call through the gateway, the way the host does.</summary>
        public CloudDataEntity Call(string api, string requestJson)
        {
            return CALDATIX.Host.ApiGateway.Invoke(api, requestJson) as CloudDataEntity;
        }

        public void Dispose()
        {
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            File.Delete(path);
        }
    }
}
