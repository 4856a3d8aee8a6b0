/*
 * Builds and runs the SQL for three copy-bill flows of one shape, each on its own header table
 * (u_outindentchk, u_outindentset, u_outindent) with a matching sub (detail) table and style
 * table. Detail rows arrive as DataTable table-valued parameters: get1023004sub_nums and
 * get1023005sub_nums enrich them into a caller-named table, and the add…sub methods MERGE them
 * into the detail table by bill code and clothing_id, with filter_addnums and filter_refnums
 * choosing whether quantities add, subtract, replace or negate. The get…style methods roll details
 * up per style for storing through clear…style and add…style, update…stylecomment copies style
 * comments back down to details, and getsummany and updatesummany total the details onto the
 * header. get1023004 and get1023005 list bills in a date range under depot and brand filters, and
 * Getparms reads one depot's paramjson.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace CALDATIX.System.DataAccess.query
{
    /// <summary>
    /// 自动生成表达式数据操作实现
    /// </summary>
    public partial class DACopyformQuery
    {
        #region BDYC1023003
        /// <summary>
        /// 1023003PROC_U_OUTINDENTCHK_UPDATE
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="data_sub">传递的参数是表变量</param>
        /// <param name="id">ID</param>
        /// <param name="p">框架参数对象</param>
        public void add1023003sub(DbBase db, DataTable data_sub, String id, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder();
            // The source rows come from the table-valued parameter, and a detail row matches when
            // it belongs to bill @code and has the same clothing_id, so one clothing appears at
            // most once per bill. If two source rows share a clothing_id that hits the same target
            // row, SQL Server rejects the whole MERGE.
            sb.AppendLine(@"
MERGE dbo.u_outindentchksub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@code AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");
            // The two flags pick the quantity rule for an existing row. With aa.nums 5 and bb.nums
            // 3: addnums without refnums gives 8, addnums with refnums gives 2, neither gives 3,
            // refnums alone gives -3. ISNULL makes a missing quantity count as 0.
            if (p.CheckParameter("filter_addnums"))
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sb.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                }
                else
                {
                    sb.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
                }
            }
            else
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sb.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    sb.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }
            // Both branches also overwrite x_price, discount, s_price and comment on matched rows.
            // They differ only in the inserted quantity: with filter_refnums a new row of bb.nums
            // 3 is stored as -3. The insert has no ISNULL, so a NULL source quantity stays NULL.
            if (!p.CheckParameter("filter_refnums"))
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
                //XBDYC补增－负数时需要加一个负号
            }
            // A table-valued parameter must be declared Structured with the server-side type name,
            // and the DataTable columns must fit that type's layout or the call fails.
            List<SqlParameter> whereParameters = new List<SqlParameter>();
            SqlParameter whereParameter = new SqlParameter();
            whereParameter.ParameterName = "@type_data_copybillsub";
            whereParameter.SqlDbType = SqlDbType.Structured;
            whereParameter.TypeName = "type_data_copybillsub";
            whereParameter.Value = data_sub;
            whereParameters.Add(whereParameter);
            // A null id becomes an empty string. Otherwise aa.code=@code could never be true and
            // every row would be inserted with a NULL code.
            SqlParameter codeParameter = new SqlParameter("@code", id ?? string.Empty);
            whereParameters.Add(codeParameter);
            // Execute2 takes SqlParameter objects, which the table-valued parameter needs, where
            // Execute takes an anonymous object of values.
            db.Execute2(sb.ToString(), whereParameters);
        }

        /// <summary>
        /// 1023003拷贝单
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        public void clear1023003style(DbBase db, String id)
        {
            // Removes every style row of the bill, so rows added afterwards through
            // add1023003style do not stack onto earlier ones.
            string sql = @"delete u_outindentchkstyle where code=@id";
            db.Execute(sql, new { id = id });
        }

        /// <summary>
        /// 1023003拷贝单
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        public DbArray get1023003style(DbBase db, String id)
        {
            // Rolls the details up to one row per style. SUM adds quantities and MAX keeps one
            // value for each price, comment and style_code. For example, two sizes of a style with
            // nums 2 and 3 give one row with nums 5. boxid numbers the styles 1, 2, 3… in styleid
            // order. Details whose clothing or style row is missing are dropped by the inner
            // joins.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_outindentchksub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";
            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 1023003拷贝单
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="d">表达式实体数据对象</param>
        public void add1023003style(DbBase db, Object d)
        {
            // Inserts one style row whose columns come from the members of d.
            db.Insert("u_outindentchkstyle", d);
        }

        /// <summary>
        /// 1023003 汇总查询
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        /// <returns>返回一个数据记录对象</returns>
        public DbObject getsummany1023003(DbBase db, String id)
        {
            // One row of totals over the bill's details. For details (nums 2, s_price 10) and
            // (nums 3, s_price 20), znums is 5 and spsums is 80. With no detail rows, every column
            // comes back NULL.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outindentchksub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 1023003拷贝单
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="data">更新数据</param>
        /// <param name="code">单据编号</param>
        public void updatesummany1023003(DbBase db, Object data, string code)
        {
            // Writes the members of data onto the header row whose id equals code. The totals from
            // getsummany1023003 can be applied this way.
            db.Update("u_outindentchk", data, new { id = code });
        }

        /// <summary>
        /// 更新1023003款式的备注到明细中
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>

        public void update1023003stylecomment(DbBase db, String id)
        {
            // Copies each style row's comment onto the details whose style_code equals that style
            // row's id, the key get1023003style returns as id. Details with no matching style row
            // keep their comment, and the style rows must exist before this runs.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_outindentchksub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_outindentchkstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id = id });
        }
        #endregion

        #region BDYC1023004
        /// <summary>
        /// 1023004
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="p">框架参数对象</param>
        public DbArray get1023004(DbFactory db, CloudParamEntity p)
        {
            // Each AddPower call is made on the builder before any SQL text is appended. The
            // EXISTS filters below read #setdpt, #getdpt and #dpt, so those tables must be in
            // place when the query runs.
            SqlBuilderEntity sql = new SqlBuilderEntity(db);
            sql.AddPowerSetdpt(p);
            sql.AddPowerGetdpt(p);
            sql.AddPowerDepot(p);
            string dt = "cr_date";
            // filter_date_index selects which header date the range applies to: 0 is cr_date, 1 is
            // chk_date, 2 is sure_date. Any other value keeps cr_date. Only these fixed column
            // names are ever joined into the SQL.
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                dt = "cr_date";
            }
            else if (p.Get("filter_date_index").AsInt32 == 1)
            {
                dt = "chk_date";
            }
            else if (p.Get("filter_date_index").AsInt32 == 2)
            {
                dt = "sure_date";
            }
            // Bills whose znums is 0 or NULL are left out. BETWEEN includes both ends, so a bill
            // dated exactly @filter_enddate is kept.
            sql.AppendLine(@"select a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_outindentset a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where ISNULL(a.znums,0)!=0
AND a." + dt + @" BETWEEN @filter_begdate  AND @filter_enddate");
            // Company and Boss users are limited on both the sending depot (#setdpt) and the
            // receiving depot (#getdpt). Department users are limited only on the sending depot
            // through #dpt. Any other user type gets no depot filter here.
            if ((p.UserType == EnumUserType.Company)
                || (p.UserType == EnumUserType.Boss))
            {
                sql.AppendLine(@"
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
            }
            else if ((p.UserType == EnumUserType.Department))
            {
                sql.AppendLine(@"AND EXISTS(SELECT 1 FROM #dpt t1 WHERE a.setdepot_id=t1.id)");
            }
            // With system parameter P1002033 on, a bill is kept when at least one of its style
            // rows has a style whose brand is selected for @user_id in plat_user_brand. A bill
            // with states 0 and no style rows at all is also kept. Example: a bill with a style of
            // an unselected brand is hidden, while a new state-0 bill with no styles still shows.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                sql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_outindentsetstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_outindentset AS s1 (NOLOCK)
	    LEFT JOIN u_outindentsetstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            // Rows are always sorted by creation date, newest first, whichever date column the
            // range was applied to.
            sql.AppendLine(@"order by a.cr_date desc;");
            // The SQL refers to @filter_begdate, @filter_enddate and @user_id.
            return db.Query(sql.ToSql(), new { depot_id = p.Depot_Id,filter_begdate=p.Get("filter_begdate").Value,filter_enddate=p.Get("filter_enddate").Value,user_id=p.User_Id});
        }

        /// <summary>
        /// 1023004
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        /// <param name="dt_sub_nums">参数为一个类型，是一个表结构</param>
        public void get1023004sub_nums(DbBase db, String id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder();
            // Creates the table named by temp with SELECT INTO, so no table of that name may
            // already exist where it runs. Each input row gets a new id and the bill code, and
            // takes style_id, j_cost and j_price from its style. Discount is s_price / x_price,
            // kept to 6 decimals, or 1 when x_price is NULL or 0: x_price 200 and s_price 150 give
            // 0.750000. Input rows with no matching clothing or style are dropped.
            sb.AppendLine(@"
SELECT dbo.func_newid() AS id,@code AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");
            // The same table-valued parameter pattern as add1023003sub, but with the type
            // type_data_copybillsub_nums, whose column layout the DataTable must fit.
            List<SqlParameter> whereParameters = new List<SqlParameter>();
            SqlParameter whereParameter = new SqlParameter();
            whereParameter.ParameterName = "@type_data_copybillsub_nums";
            whereParameter.SqlDbType = SqlDbType.Structured;
            whereParameter.TypeName = "type_data_copybillsub_nums";
            whereParameter.Value = dt_sub_nums;
            whereParameters.Add(whereParameter);
            SqlParameter codeParameter = new SqlParameter("@code", id ?? string.Empty);
            whereParameters.Add(codeParameter);
            db.Execute2(sb.ToString(), whereParameters);


        }

        /// <summary>
        /// 1023004
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="temp">临时表</param>
        public DbArray get1023004sub(DbBase db, String temp)
        {
            // Reads back everything written by get1023004sub_nums. temp must name the same table,
            // still reachable from this connection.
            string sql = @"select * from " + temp;
            return db.Query(sql);
        }

        /// <summary>
        /// 1023004
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        public DbArray get1023004stylecode(DbBase db, String id)
        {
            // Returns each style row of the bill with its id under the name style_code, the value
            // the detail MERGE stores in u_outindentsetsub.style_code.
            string sql = @"select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_outindentsetstyle WHERE code=@id";
            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 1023004
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="data_sub">传递的参数是表变量</param>
        /// <param name="id">ID</param>
        /// <param name="p">框架参数对象</param>
        public void add1023004sub(DbBase db, DataTable data_sub, String id, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder();
            // The same MERGE and flag rules as add1023003sub, applied to u_outindentsetsub.
            sb.AppendLine(@"
MERGE dbo.u_outindentsetsub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@code AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");
            // Quantity rule for matched rows: with aa.nums 5 and bb.nums 3, the results are 8, 2,
            // 3 or -3 for addnums, addnums plus refnums, neither, or refnums alone.
            if (p.CheckParameter("filter_addnums"))
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sb.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                }
                else
                {
                    sb.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
                }
            }
            else
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sb.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    sb.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }
            // With filter_refnums, newly inserted quantities are negated. Matched rows always take
            // the source prices and comment.
            if (!p.CheckParameter("filter_refnums"))
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
                //XBDYC补增－负数时需要加一个负号
            }
            List<SqlParameter> whereParameters = new List<SqlParameter>();
            SqlParameter whereParameter = new SqlParameter();
            whereParameter.ParameterName = "@type_data_copybillsub";
            whereParameter.SqlDbType = SqlDbType.Structured;
            whereParameter.TypeName = "type_data_copybillsub";
            whereParameter.Value = data_sub;
            whereParameters.Add(whereParameter);
            // A null id becomes an empty string, so the code comparison can still match.
            SqlParameter codeParameter = new SqlParameter("@code", id ?? string.Empty);
            whereParameters.Add(codeParameter);
            db.Execute2(sb.ToString(), whereParameters);
        }

        /// <summary>
        /// 1023004
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        public void clear1023004style(DbBase db, String id)
        {
            // Clears every style row of the bill before new ones are added through
            // add1023004style.
            string sql = @"delete u_outindentsetstyle where code=@id";
            db.Execute(sql, new { id = id });
        }

        /// <summary>
        /// 1023004
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        public DbArray get1023004style(DbBase db, String id)
        {
            // One row per style, with quantities summed and boxid numbered in styleid order, for
            // example nums 2 and 3 of one style giving 5.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_outindentsetsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";
            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 1023004
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="d">表达式实体数据对象</param>
        public void add1023004style(DbBase db, Object d)
        {
            // Inserts one u_outindentsetstyle row from the members of d.
            db.Insert("u_outindentsetstyle", d);
        }

        /// <summary>
        /// 1023004 汇总查询
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        /// <returns>返回一个数据记录对象</returns>
        public DbObject getsummany1023004(DbBase db, String id)
        {
            // Returns totals over the bill's details, all NULL when there are none.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outindentsetsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 1023004
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="data">更新数据</param>
        /// <param name="code">单据编号</param>
        public void updatesummany1023004(DbBase db, Object data, string code)
        {
            // Writes the members of data onto the u_outindentset row whose id is code.
            db.Update("u_outindentset", data, new { id = code });
        }

        /// <summary>
        /// 更新1023004款式的备注到明细中
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void update1023004stylecomment(DbBase db, String id)
        {
            // Copies the style comments of the bill onto the details whose style_code equals the
            // style row id. Details without a match are left unchanged.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_outindentsetsub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_outindentsetstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id = id });
        }

        #endregion

        #region BDYC1023005
        /// <summary>
        /// 1023005
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="p">框架参数对象</param>
        public DbArray get1023005(DbFactory db, CloudParamEntity p)
        {
            // Unlike get1023004, no depot restriction is added here, and both #setdpt and #getdpt
            // are applied below for every user type.
            SqlBuilderEntity sql = new SqlBuilderEntity(db);
            sql.AddPowerSetdpt(p);
            sql.AddPowerGetdpt(p);
            string dt = "cr_date";
            // Same date-column choice as get1023004: 1 means chk_date, 2 means sure_date, anything
            // else means cr_date.
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                dt = "cr_date";
            }
            else if (p.Get("filter_date_index").AsInt32 == 1)
            {
                dt = "chk_date";
            }
            else if (p.Get("filter_date_index").AsInt32 == 2)
            {
                dt = "sure_date";
            }
            // (1 = 1) has no effect on the result. The two EXISTS clauses require both the sending
            // and the receiving depot to be in the permitted tables.
            sql.AppendLine(@"
select a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_outindent a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0 
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + dt + " BETWEEN @filter_begdate  AND @filter_enddate");
            // The brand filter of get1023004, here on u_outindentstyle and u_outindent: a bill
            // stays when it has a style of a brand the user has selected, or when it has states 0
            // and no style rows.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                sql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_outindentstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_outindent AS s1 (NOLOCK)
	    LEFT JOIN u_outindentstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            sql.AppendLine(@"order by a.cr_date desc;");
            // Only the named values in this object and in SqlBuilderEntity reach the SQL.
            return db.Query(sql.ToSql(), new { filter_begdate= p.Get("filter_begdate").Value,filter_enddate= p.Get("filter_enddate").Value,user_id= p.User_Id});
        }

        /// <summary>
        /// 1023005
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        /// <param name="dt_sub_nums">参数为一个类型，是一个表结构</param>
        public void get1023005sub_nums(DbBase db, String id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {

            StringBuilder sb = new StringBuilder();
            // Fills the caller-named table with SELECT INTO, as get1023004sub_nums does. Discount
            // falls back to 1 when x_price is 0 or NULL, so x_price 0 never divides.
            sb.AppendLine(@"
SELECT dbo.func_newid() AS id,@code AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");
            List<SqlParameter> whereParameters = new List<SqlParameter>();
            SqlParameter whereParameter = new SqlParameter();
            whereParameter.ParameterName = "@type_data_copybillsub_nums";
            whereParameter.SqlDbType = SqlDbType.Structured;
            whereParameter.TypeName = "type_data_copybillsub_nums";
            whereParameter.Value = dt_sub_nums;
            whereParameters.Add(whereParameter);
            // A null id is stored as an empty-string code in the new rows.
            SqlParameter codeParameter = new SqlParameter("@code", id ?? string.Empty);
            whereParameters.Add(codeParameter);
            db.Execute2(sb.ToString(), whereParameters);


        }

        /// <summary>
        /// 1023005
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="temp">临时表</param>
        public DbArray get1023005sub(DbBase db, String temp)
        {
            // Returns all rows of the table filled by get1023005sub_nums.
            string sql = @"select * from " +temp;
            return db.Query(sql);
        }

        /// <summary>
        /// 1023005
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        public DbArray get1023005stylecode(DbBase db, String id)
        {
            // Gives each u_outindentstyle row of the bill, with its id exposed as style_code for
            // the detail rows.
            string sql = @"select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_outindentstyle WHERE code=@id";
            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 1023005
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="data_sub">传递的参数是表变量</param>
        /// <param name="id">ID</param>
        /// <param name="p">框架参数对象</param>
        public void add1023005sub(DbBase db, DataTable data_sub, String id, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder();
            // The MERGE from add1023003sub, here aimed at u_outindentsub: the match is on the bill
            // code and clothing_id, and a duplicate clothing_id in the input that hits one row
            // makes the statement fail.
            sb.AppendLine(@"
MERGE dbo.u_outindentsub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@code AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");
            // For aa.nums 5 and bb.nums 3, the four flag combinations give 8, 2, 3 and -3.
            if (p.CheckParameter("filter_addnums"))
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sb.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                }
                else
                {
                    sb.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
                }
            }
            else
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sb.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    sb.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }
            // Only the inserted quantity changes with filter_refnums: a new row of 3 is stored as
            // -3.
            if (!p.CheckParameter("filter_refnums"))
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
                //XBDYC补增－负数时需要加一个负号
            }
            List<SqlParameter> whereParameters = new List<SqlParameter>();
            SqlParameter whereParameter = new SqlParameter();
            whereParameter.ParameterName = "@type_data_copybillsub";
            whereParameter.SqlDbType = SqlDbType.Structured;
            whereParameter.TypeName = "type_data_copybillsub";
            whereParameter.Value = data_sub;
            whereParameters.Add(whereParameter);
            SqlParameter codeParameter = new SqlParameter("@code", id ?? string.Empty);
            whereParameters.Add(codeParameter);
            db.Execute2(sb.ToString(), whereParameters);
        }

        /// <summary>
        /// 1023005
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        public void clear1023005style(DbBase db, String id)
        {
            // Deletes all u_outindentstyle rows of the bill.
            string sql = @"delete u_outindentstyle where code=@id";
            db.Execute(sql, new { id = id });
        }

        /// <summary>
        /// 1023005
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        public DbArray get1023005style(DbBase db, String id)
        {
            // Rolls details up per style in styleid order, summing nums and keeping MAX of the
            // other columns.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_outindentsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";
            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 1023005
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="d">表达式实体数据对象</param>
        public void add1023005style(DbBase db, Object d)
        {
            // Inserts one u_outindentstyle row from d.
            db.Insert("u_outindentstyle", d);
        }

        /// <summary>
        /// 1023005 汇总查询
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        /// <returns>返回一个数据记录对象</returns>
        public DbObject getsummany1023005(DbBase db, String id)
        {
            // Totals over u_outindentsub for the bill. For (nums 2, x_price 10) and (nums 1,
            // x_price 40), xpsums is 60.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outindentsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 1023005
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="data">更新数据</param>
        /// <param name="code">单据编号</param>
        public void updatesummany1023005(DbBase db, Object data, string code)
        {
            // Writes the members of data onto the u_outindent header whose id is code.
            db.Update("u_outindent", data, new { id = code });
        }

        /// <summary>
        /// 更新1023005款式的备注到明细中
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void update1023005stylecomment(DbBase db, String id)
        {
            // Pushes style comments down to the matching details of the bill. It must run after
            // the style rows are inserted.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_outindentsub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_outindentstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id = id });
        }
        #endregion

        #region 公共函数
        /// <summary>
        /// 查询仓库系统参数
        /// </summary>
        /// <param name="db">数据库操作对象</param>
        /// <param name="id">ID</param>
        public DbObject Getparms(DbFactory db, string id)
        {
            // Reads the paramjson column of one depot. A null id is sent as an empty string, and
            // no depot having that id gives no item.
            var sql = "SELECT paramjson FROM dbo.b_depot where id=@id";
            return db.QueryItem(sql.ToString(), new { id = id ?? string.Empty });
        }
        #endregion
    }
}
