/*
 * Runs caller-supplied SQL, row inserts and row updates against a database chosen by name, and
 * pages through tables or SQL scripts. The target is picked by comparing the "DbName" parameter
 * with fixed names in separate if statements. An unrecognised name therefore opens no connection
 * and does nothing, and the query methods then return an entity with Data unset. Statement
 * parameters arrive as JSON and are converted to a DbObject before use. Both paging methods always
 * query the base database.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess;

namespace CALDATIX.System.BusinessLogic
{
    [ApiAttr("系统管理-脚本管理-业务处理")]
    public class BLCommand : BaseBusiness
    {
        /// <summary>
        /// 执行SQL脚本
        /// </summary>
        [ApiAttr("business.system.command.sql.execute", "执行SQL脚本")]
        public void ExecuteSql()
        {
            var strSql = self.Get("sql").Value;
            // The params JSON is converted before the empty-SQL check, so conversion happens even
            // when no script was supplied.
            var pars = JsonHelper.JsonToDbObject(self.Get("params").Value);
            if (string.IsNullOrWhiteSpace(strSql))
            {
                self.ShowRaiseMessage("没有设置SQL脚本！");
            }
            // Names are compared by exact string match: DbBase, DbTemp, DbStock and DbReport are
            // recognised here.
            if (self.Get("DbName").Value == "DbBase")
            {
                using (var db = self.GetDbBase())
                {
                    db.Execute(strSql, pars);
                }
            }
            if (self.Get("DbName").Value == "DbTemp")
            {
                using (var db = self.GetDbTemp())
                {
                    db.Execute(strSql, pars);
                }
            }
            if (self.Get("DbName").Value == "DbStock")
            {
                using (var db = self.GetDbStock())
                {
                    db.Execute(strSql, pars);
                }
            }
            if (self.Get("DbName").Value == "DbReport")
            {
                using (var db = self.GetDbReport())
                {
                    db.Execute(strSql, pars);
                }
            }
        }

        /// <summary>
        /// 按SQL查询数据
        /// </summary>
        /// <returns></returns>
        [ApiAttr("business.system.command.sql.query", "按SQL查询数据")]
        public CloudDataEntity QuerySql()
        {
            var result = new CloudDataEntity();
            var strSql = self.Get("sql").Value;
            var pars = JsonHelper.JsonToDbObject(self.Get("params").Value);
            if (string.IsNullOrWhiteSpace(strSql))
            {
                self.ShowRaiseMessage("没有设置SQL脚本！");
            }
            if (self.Get("DbName").Value == "DbBase")
            {
                using (var db = self.GetDbBase())
                {
                    // The query result is serialised to JSON and stored in Data; with no matching
                    // DbName, Data stays unset.
                    result.Data = JsonHelper.ModelToJson(db.Query(strSql, pars));
                }
            }
            if (self.Get("DbName").Value == "DbTemp")
            {
                using (var db = self.GetDbTemp())
                {
                    result.Data = JsonHelper.ModelToJson(db.Query(strSql, pars));
                }
            }
            if (self.Get("DbName").Value == "DbStock")
            {
                using (var db = self.GetDbStock())
                {
                    result.Data = JsonHelper.ModelToJson(db.Query(strSql, pars));
                }
            }
            if (self.Get("DbName").Value == "DbReport")
            {
                using (var db = self.GetDbReport())
                {
                    result.Data = JsonHelper.ModelToJson(db.Query(strSql, pars));
                }
            }
            return result;
        }

        /// <summary>
        /// 后台修改表数据
        /// </summary>
        [ApiAttr("business.system.command.table.update", "后台更新表数据")]
        public void UpdateTable()
        {
            // Unlike the SQL methods, this accepts DbBase, DbStock and DbTemp only; DbReport or
            // any other name leads to no update.
            var dbname = self.Get("DbName").AsString;
            var data = self.Get("data").AsDbObject;
            var where = self.Get("where").AsDbObject;
            var tableName = self.Get("tablename").AsString;
            // ShowRaiseMessage is called with a specific message when the values, the condition or
            // the table name is missing.
            if (data.IsEmpty())
            {
                self.ShowRaiseMessage("更新数据为空，不允许此操作！");
            }
            if (where.IsEmpty())
            {
                self.ShowRaiseMessage("更新条件为空，不允许此操作！");
            }
            if (string.IsNullOrWhiteSpace(tableName))
            {
                self.ShowRaiseMessage("没有设置更新的表，不允许此操作！");
            }
            if (dbname == "DbBase")
            {
                using (var db = self.GetDbBase())
                {
                    // data supplies the column values to set and where supplies the column values
                    // rows must match.
                    db.Update(tableName, data, where);
                }
            }
            if (dbname == "DbStock")
            {
                using (var db = self.GetDbStock())
                {
                    db.Update(tableName, data, where);
                }
            }
            if (dbname == "DbTemp")
            {
                using (var db = self.GetDbTemp())
                {
                    db.Update(tableName, data, where);
                }
            }
        }

        /// <summary>
        /// 后台修改表数据 业务表新增数据
        /// </summary>
        [ApiAttr("business.system.command.table.add", "后台表新增数据")]
        public void AddTable()
        {
            // Targets the same three databases as UpdateTable: DbBase, DbStock and DbTemp.
            var dbname = self.Get("DbName").AsString;
            var data = self.Get("data").AsDbObject;
            var tableName = self.Get("tablename").AsString;
            if (data.IsEmpty())
            {
                self.ShowRaiseMessage("新增的数据为空，不允许此操作！");
            }
            if (data.IsEmpty())
            {
                self.ShowRaiseMessage("更新条件为空，不允许此操作！");
            }
            if (string.IsNullOrWhiteSpace(tableName))
            {
                self.ShowRaiseMessage("没有设置表，不允许此操作！");
            }
            if (dbname == "DbBase")
            {
                using (var db = self.GetDbBase())
                {
                    // The data object's fields become the inserted row's columns in tableName.
                    db.Insert(tableName, data);
                }
            }
            if (dbname == "DbStock")
            {
                using (var db = self.GetDbStock())
                {
                    db.Insert(tableName, data);
                }
            }
            if (dbname == "DbTemp")
            {
                using (var db = self.GetDbTemp())
                {
                    db.Insert(tableName, data);
                }
            }
        }

        /// <summary>
        /// 获取指定表数据
        /// </summary>
        /// <returns></returns>
        [ApiAttr("business.system.command.table.page.get", "分页获取指定表数据")]
        public CloudDataEntity PageQueryTable()
        {
            // pageindex and pagesize are read as integers; keyfields is passed to the procedure
            // unchanged as a string.
            var pageIndex = self.Get("pageindex").AsInt32;
            var pageTable = self.Get("pagetable").Value;
            var pageSize = self.Get("pagesize").AsInt32;
            var keyFields = self.Get("keyfields").Value;
            var fail = new CloudDataEntity();
            using (var db = self.GetDbBase())
            {
                // The table name is echoed in Value so the caller can pair the page with the table
                // it asked for.
                fail.Value = pageTable;
                // The page size is passed as @rec_count. Paging, ordering by keyfields and row
                // selection are all left to proc_query_page_table.
                fail.Data = JsonHelper.AsJson(db.Query("exec proc_query_page_table @table,@keyfields,@pageindex,@rec_count;", new
                {
                    table = pageTable,
                    keyfields = keyFields,
                    pageindex = pageIndex,
                    rec_count = pageSize
                }));
            }
            return fail;
        }


        /// <summary>
        /// 分页获取sql脚本中的数据
        /// </summary>
        /// <returns></returns>
        [ApiAttr("business.system.command.sql.page.get", "分页获取sql脚本中的数据")]
        public CloudDataEntity PageQuerySql()
        {
            var pageIndex = self.Get("pageindex").AsInt32;
            var pageSql = self.Get("pagesql").Value;
            var fail = new CloudDataEntity();
            using (var db = self.GetDbBase())
            {
                // The only parameter bound is @pageindex, so the script itself must reference it
                // and fix its own page size and ordering.
                fail.Data = JsonHelper.AsJson(db.Query(pageSql,new
                {
                    pageindex = pageIndex
                }));
            }
            return fail;
        }
    }
}
