/*
 * Maintains report definitions in s_report and their parameters in s_report_params, and runs a
 * report's stored SQL. The check methods throw a ResultException when a code, name, parameter
 * order or parameter name is already taken; add and edit do no checking of their own, so the check
 * is run first. execFields creates the field and summary tables and runs the report's sql_fields.
 * execReport adds the permission filters requested by the report's sel_ flags and runs sql_query.
 * Both substitute the caller's table names for placeholders.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// 报表数据访问层
    /// </summary>
    public class DAReportTools
    {
        public void checkAdd(DbBase db,dynamic data)
        {
            // data must carry code and name. Code is checked first, so a report that duplicates
            // both gets the code message.
            if (db.ExistsSql("select id from s_report where code = @code",data))
            {
                throw new Cloud.Public.Entity.ResultException("报表编号不能重复！");
            }
            if (db.ExistsSql("select id from s_report where name = @name",data))
            {
                throw new Cloud.Public.Entity.ResultException("报表名称不能重复！");
            }
        }

        public void checkEdit(DbBase db, dynamic data)
        {
            // The id <> @id term skips the row being edited, so saving a report with its own
            // unchanged code or name passes.
            if (db.ExistsSql("select id from s_report where code = @code and id <>@id", data))
            {
                throw new ResultException("报表编号不能重复！");
            }
            if (db.ExistsSql("select id from s_report where name = @name and id <>@id", data))
            {
                throw new ResultException("报表名称不能重复！");
            }
        }

        public void add(DbBase db, dynamic data)
        {
            db.Insert("s_report", data);
        }

        public void edit(DbBase db, dynamic data, dynamic where)
        {
            db.Update("s_report", data, where);
        }



        public void checkParamAdd(DbBase db, dynamic data)
        {
            // Parameter order numbers and names need to be unique only within one report code; two
            // reports may reuse them.
            if (db.ExistsSql("select id from s_report_params where code = @code and p_xuhao=@p_xuhao", data))
            {
                throw new Cloud.Public.Entity.ResultException("参数序号不能重复！");
            }
            if (db.ExistsSql("select id from s_report_params where code = @code and p_name=@p_name", data))
            {
                throw new Cloud.Public.Entity.ResultException("参数名称不能重复！");
            }
        }

        public void addParam(DbBase db, dynamic data)
        {
            db.Insert("s_report_params", data);
        }

        public void checkParamEdit(DbBase db, dynamic data)
        {
            if (db.ExistsSql("select id from s_report_params where code = @code and p_xuhao=@p_xuhao and id <> @id", data))
            {
                throw new Cloud.Public.Entity.ResultException("参数序号不能重复！");
            }
            if (db.ExistsSql("select id from s_report_params where code = @code and p_name=@p_name and id <> @id", data))
            {
                throw new Cloud.Public.Entity.ResultException("参数名称不能重复！");
            }
        }

        public void editParam(DbBase db, dynamic data, dynamic where)
        {
            db.Update("s_report_params", data, where);
        }

        public void delParam(DbBase db, dynamic where)
        {
            db.Delete("s_report_params", where);
        }


        /// <summary>
        /// Unlike getItem, this returns every column, including sql_query and sql_fields, and does
        /// not require states = 1.
        /// </summary>
        public DbObject getSql(DbFactory db, string id)
        {
            return db.QueryItem("select * from s_report where id = @id", new { id = id });
        }

        public DbObject getItem(DbFactory db, string id)
        {
            return db.QueryItem(@"SELECT id,states,code,name,comment,sel_supp,sel_jms,sel_sty,sel_setdpt,sel_getdpt,sel_dpt
FROM dbo.s_report
where id = @id
    and states = 1", new { id = id });
        }

        public DbArray getParams(DbBase db,string id)
        {
            // A parameter's code column holds its report's id, and the rows come back in p_xuhao
            // order.
            return db.Query(@"select * from s_report_params where code = @id order by p_xuhao;", new {id = id});
        }


        public string execReport(DbReport db, DbObject rpt, DbObject param,CloudParamEntity p,string tablefields)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db,p);
            // Each true sel_ flag on the report adds the matching permission filter for p before
            // the report SQL is appended.
            if(rpt.GetBoolean("sel_supp"))
            {
                sb.AddPowerSupplier(p);
            }
            if (rpt.GetBoolean("sel_jms"))
            {
                sb.AddPowerMerchant(p);
            }
            if (rpt.GetBoolean("sel_sty"))
            {
                sb.AddPowerStyle(p);
            }
            if (rpt.GetBoolean("sel_setdpt"))
            {
                sb.AddPowerSetdpt(p);
            }
            if (rpt.GetBoolean("sel_getdpt"))
            {
                sb.AddPowerGetdpt(p);
            }
            if (rpt.GetBoolean("sel_dpt"))
            {
                sb.AddPowerDepot(p);
            }
            if (rpt.GetBoolean("sel_cstmer"))
            {
                sb.AddPowerCstmer(p);
            }

            // Both spellings of the placeholder are replaced, so a report written with
            // @@TABLEFIELDS or @@tablefields uses the same table; any other casing is left as it
            // is.
            string sql = rpt.GetString("sql_query").Replace("@@TABLEFIELDS", tablefields);
            sql = sql.Replace("@@tablefields", tablefields);

            sb.Sql.AppendLine(sql);
            sb.Execute(param);

            return sb.TableName;
        }


        public void execFields(DbReport db, DbObject rpt, DbObject param, CloudParamEntity p, string tablefields, string summaryFields)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db, p);
            // Both tables are created in the same batch, ahead of sql_fields, so the field SQL can
            // fill them: field_name, field_label and field_width describe columns, while
            // field_name and field_type describe summaries.
            sb.AppendLine("create table " + tablefields + "(field_name varchar(100),field_label varchar(200),field_width int);");
            sb.AppendLine("create table " + summaryFields + "(field_name varchar(100),field_type varchar(200));");
            
            string sql = rpt.GetString("sql_fields").Replace("@@TABLEFIELDS", tablefields);
            sql = sql.Replace("@@tablefields", tablefields);
            sql = sql.Replace("@@summaryfields", summaryFields);
            sb.AppendLine(sql);

            sb.Execute(param);
        
        }


        /// <summary>
        /// 行角色时增加
        /// </summary>
        public void addRole(DbBase db, dynamic where)
        {
            // Deleting before inserting makes adding repeatable: calling it twice still leaves one
            // row for the same role_type, role_id and data_id.
            db.Execute(@"delete from plat_role_sule where role_type=@role_type and role_id = @role_id and data_id = @data_id;
insert into plat_role_sule(role_type,role_id,data_id)values(@role_type,@role_id,@data_id);", where);
        }

        /// <summary>
        /// 行角色时删除
        /// </summary>
        public void delRole(DbBase db, dynamic where)
        {
            db.Execute(@"delete from plat_role_sule where role_type=@role_type and role_id = @role_id and data_id = @data_id;", where);
        }




        public DbArray queryValue(DbBase db,string s1)
        {
            // The regex puts top 10000 after a leading select or select distinct, ignoring case,
            // so 'SELECT name FROM t' becomes 'SELECT top 10000  name FROM t'. The lookahead stops
            // a word such as selected from matching, and text that does not start with select runs
            // unchanged.
            return db.Query(Regex.Replace(s1, @"^\s*select(\s+distinct)?(?!\w)", "$0 top 10000 ", RegexOptions.IgnoreCase), null);
        }
    }
}
