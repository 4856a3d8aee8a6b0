/*
 * Moves copied clothing lines into the detail tables of three document families (u_msell,
 * u_outindentsq, u_outindentchk, matching method suffixes 1022005, 1023001 and 1023003), and lists
 * documents filtered by date, depot rights and brand. get…sub_nums stages a table-valued parameter
 * into a caller-named table, which get…sub later reads back, so both calls need the same name and
 * must run in that order. add…sub merges lines into a detail table by order code and clothing
 * item. The style methods and update…stylecomment keep style rows and detail comments linked
 * through style_code, and getsummany/updatesummany roll detail totals into the header row.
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
    /// 销售订单查询相关数据访问层
    /// </summary>
    public partial class DACopyformQuery
    {

        /// <summary>
        /// 复制款式数量
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">复制到订单号</param>
        /// <param name="dt_sub_nums">数据源表</param>
        /// <param name="temp">临时表</param>
        /// <param name="p">增加或删除标记</param>
        public void get1022005sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            //定义变量
            StringBuilder sql = new StringBuilder();

            //insert sql
            sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@code AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,
       a.x_price AS get_x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.get_s_price / a.x_price END) AS get_discount,a.get_s_price,
       a.comment

     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,
     --c.px_price AS get_x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.get_s_price/c.px_price END AS get_discount,a.get_s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");

            //带入参数
            List<SqlParameter> args = new List<SqlParameter>();
            // The statement above creates the table with SELECT … INTO, so it fails if a table of
            // that name already exists, and its column aliases become the columns get1022005sub
            // returns. The inner joins drop lines whose clothing_id has no b_clothing row or whose
            // clothing has no b_style row. discount is s_price over x_price kept to six decimals:
            // x_price 200 and s_price 150 give 0.750000, and a zero or null x_price yields 1
            // instead of dividing by zero. get_discount does the same with get_s_price.
            SqlParameter arg = new SqlParameter();
            arg.ParameterName = "@type_data_copybillsub_nums";
            arg.SqlDbType = SqlDbType.Structured;
            // Must name a user-defined table type in the database, and the DataTable columns are
            // matched to it by position, not by name.
            arg.TypeName = "type_data_copybillsub_nums";
            arg.Value = dt_sub_nums;
            args.Add(arg);
            // A SqlParameter whose value is null counts as not supplied and the command would
            // fail, so a null id becomes an empty string; every staged row then gets that value as
            // code.
            args.Add(new SqlParameter("@code", id ?? string.Empty));

            //插入页面临时表
            db.Execute2(sql.ToString(), args);

        }
        /// <summary>
        /// 复制款式数量明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="temp">临时表</param>
        public DbArray get1022005sub(DbBase db, string temp)
        {
            // Reads every column of the table staged by get1022005sub_nums, so temp has to be the
            // same name passed there.
            string sql = "select * from " + temp;

            return db.Query(sql);
        }
        /// <summary>
        /// 复制款式款式明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">订单号</param>
        public DbArray get1022005stylecode(DbBase db, string id)
        {
            // Maps each style already on order @id to its style row id, returned as style_code,
            // together with the style-level prices and discounts, including the get_ variants.
            string sql = "select style_id,id AS style_code,x_price,discount,s_price,get_x_price,get_discount,get_s_price FROM dbo.u_msellstyle WHERE code=@id";

            return db.Query(sql, new { id });
        }
        /// <summary>
        /// 复制数量保存数量明细数据
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="data_sub">数据源表</param>
        /// <param name="id">复制到订单号</param>
        /// <param name="p">增加或删除标记</param>
        public void add1022005sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            //定义变量
            StringBuilder sql = new StringBuilder();

            //insert sql
            sql.AppendLine(@"
MERGE dbo.u_msellsub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,
           a.x_price,a.discount,a.s_price,a.get_x_price,a.get_discount,a.get_s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@code AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");

            //update sql
            if (p.CheckParameter("filter_addnums"))
            {
                //加数量
                if (!p.CheckParameter("filter_refnums"))
                {
                    //正单
                    sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                }
                else
                {
                    //红单
                    sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
                }
            }
            else 
            {
                //不加数量
                if (!p.CheckParameter("filter_refnums"))
                {
                    //正单
                    sql.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    //红单
                    sql.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }

            // The UPDATE SET fragment appended just before is chosen by filter_addnums and
            // filter_refnums. For an existing aa.nums of 5 and an incoming bb.nums of 3 it gives:
            // add and normal 8, add and red 2, replace and normal 3, replace and red -3. ISNULL
            // treats a missing count as 0. This second fragment is picked by filter_refnums alone.
            if (!p.CheckParameter("filter_refnums"))//正单
            {
            // Starts with a comma so it continues the SET list opened by the nums fragment, which
            // must be appended first. Matched rows also take the incoming prices, get_ prices and
            // comment. Unmatched lines are inserted with a fresh id from dbo.func_newid() and
            // @code rather than the source id and code. The red branch below differs only by
            // storing -1 * bb.nums.
            sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,
aa.get_x_price = bb.get_x_price,aa.get_discount = bb.get_discount,aa.get_s_price = bb.get_s_price,
aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,
       discount,s_price,get_x_price,get_discount,get_s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,
      bb.discount,bb.s_price,bb.get_x_price,bb.get_discount,bb.get_s_price,bb.comment);");
            }
            else
            {
                //红单
                sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,
aa.get_x_price = bb.get_x_price,aa.get_discount = bb.get_discount,aa.get_s_price = bb.get_s_price,
aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,
       discount,s_price,get_x_price,get_discount,get_s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,
      bb.discount,bb.s_price,bb.get_x_price,bb.get_discount,bb.get_s_price,bb.comment);");

            }



            //带入参数
            List<SqlParameter> args = new List<SqlParameter>();
            // The MERGE above matches target rows only within order @code by clothing_id, so
            // detail rows of other orders are untouched. If two incoming rows share a clothing_id
            // that already exists on the order, SQL Server rejects the MERGE for updating one
            // target row twice; if that clothing_id is new, both rows are inserted.
            SqlParameter arg = new SqlParameter();
            arg.ParameterName = "@type_data_copybillsub";
            arg.SqlDbType = SqlDbType.Structured;
            arg.TypeName = "type_data_copybillsub";
            arg.Value = data_sub;
            args.Add(arg);
            // Supplies the order code for both the ON clause and the inserted rows; null becomes
            // an empty string so the parameter always has a value.
            args.Add(new SqlParameter("@code", id ?? string.Empty));

            //合并到数量明细表
            db.Execute2(sql.ToString(), args);

        }
        /// <summary>
        /// 清除款式明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">订货单号</param>
        public void clear1022005style(DbBase db, string id)
        {
            // Deletes every style row of order @id while the u_msellsub detail rows stay, so
            // get1022005style can rebuild style rows from them.
            string sql = "delete u_msellstyle where code=@id";

            db.Execute(sql, new { id });
        }
        /// <summary>
        /// 获取款式明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">订货单号</param>
        public DbArray get1022005style(DbBase db, string id)
        {
            // Collapses detail rows into one row per style: nums is summed, while prices,
            // discounts and comment take MAX, so if lines of one style differ, the largest value
            // is reported. id is the largest style_code among those lines, and
            // update1022005stylecomment joins detail style_code to u_msellstyle.id. boxid numbers
            // the result 1, 2, 3… in styleid order, so styles A01 and B02 get 1 and 2.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment,
    MAX(a.get_x_price) as get_x_price,MAX(a.get_s_price) as get_s_price,MAX(a.get_discount) as get_discount
FROM u_msellsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";

            return db.Query(sql, new { id });
        }
        /// <summary>
        /// 保存款式明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="d">保存款式数据</param>
        public void add1022005style(DbBase db, object d)
        {
            // Writes one style row from d; for update1022005stylecomment to relink comments, its
            // id must equal the style_code held by the matching detail rows.
            db.Insert("u_msellstyle", d);
        }

        /// <summary>
        /// 获取订货单汇总
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">操作单号</param>
        public DbObject getsummany1022005(DbBase db, string id)
        {
            // Totals the detail rows of order @id: the quantity, plus quantity-weighted amounts at
            // each price. Lines of 2 at s_price 100 and 3 at s_price 50 give znums 5 and spsums
            // 350. Red lines carry negative nums and reduce every total. With no detail rows, SUM
            // yields NULL in each column rather than 0.
            return db.QueryItem(@"select sum(nums) as znums,sum(nums*s_price) as spsums,
sum(nums*j_cost) as jcsums,sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums,
sum(nums*get_x_price) AS getxpsums,sum(nums*get_s_price) AS getspsums 
from u_msellsub where code=@id", new { id });
        }

        /// <summary>
        /// 更新订货单汇总
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="data">汇总数据</param>
        /// <param name="code">订货单号</param>
        public void updatesummany1022005(DbBase db, object data, string code)
        {
            // Writes the summary object onto the u_msell row whose id equals code, the same value
            // stored as code in the detail and style tables.
            db.Update("u_msell", data, new { id = code });
        }
        /// <summary>
        /// 更新订货单明细备注
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">订货单号</param>
        public void update1022005stylecomment(DbBase db, string id)
        {
            // Copies each style row's comment onto every detail row of the same order whose
            // style_code equals that style row's id; detail rows with no matching style row keep
            // their own comment.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_msellsub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_msellstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id });

        }
        /// <summary>
        /// 获取销售订单列表
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="p">获取参数</param>
        public DbArray get1023001(DbFactory db, CloudParamEntity p)
        {

            //业务权限店铺过滤
            SqlBuilderEntity strSql = new SqlBuilderEntity(db);
            // The SQL appended below reads #setdpt, #getdpt and #dpt, and these calls run on the
            // same builder before that SELECT is appended.
            strSql.AddPowerSetdpt(p);
            strSql.AddPowerGetdpt(p);
            strSql.AddPowerDepot(p);

            // Picks the column the date range applies to: filter_date_index 0 uses cr_date, 1
            // chk_date, 2 sure_date, and any other value keeps cr_date. The name is concatenated
            // into the SQL, so only these three fixed names can reach it.
            string date_name = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                date_name = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                date_name = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                date_name = "sure_date";
            }
            // d_type = 0 limits this list to one kind of document (get1023002 uses 1), and
            // ISNULL(a.znums,0)!=0 hides documents whose total quantity is zero or null. BETWEEN
            // includes both @filter_begdate and @filter_enddate.
            strSql.AppendLine(@"
SELECT a.id,a.code,a.selltype,b.depotid AS setdepotid,b.s_name AS setdepot_name ,
   	   c.depotid,c.s_name AS depot_name,a.znums,a.xpsums,
	   a.cr_name,a.cr_date,a.comment,a.bill
FROM u_outindentsq a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE a.d_type = 0
AND ISNULL(a.znums,0)!=0
AND a." + date_name + @" BETWEEN @filter_begdate AND @filter_enddate");

            // Supplier and customer users need both the sending depot in #setdpt and the receiving
            // depot in #getdpt. Employees are checked only on the sending depot against #dpt, and
            // other user types get no depot condition from these branches.
            if (p.UserType == EnumUserType.SUPPLIER || p.UserType == EnumUserType.CUSTOMER )
            {
                strSql.AppendLine(@"
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
            }
            if (p.UserType == EnumUserType.EMPLOYEES )
            {
                strSql.AppendLine("AND EXISTS(SELECT 1 FROM #dpt t1 WHERE a.setdepot_id = t1.id)");
            }

            // When system parameter P1002033 is on, a document is kept if any of its style rows
            // has a style whose brand is selected for this user in plat_user_brand. It is also
            // kept if it is a d_type 0 document with states 0 that has no style rows at all, so
            // documents without styles are not hidden by the brand rule.
            if (p.SystemParams.GetBoolean( "P1002033"))
            {
                strSql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_outindentsqstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_outindentsq AS s1 (NOLOCK)
	    LEFT JOIN u_outindentsqstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 0 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            // Results are sorted newest-created first, whichever date column the range was applied
            // to.
            strSql.AppendLine("order by a.cr_date desc;");

            // Property names must match the @ names in the SQL: filter_begdate and filter_enddate
            // come from the request filters, and user_id comes from the current user and is read
            // only by the brand filter.
            return db.Query(strSql.ToSql(), new { p.Depot_Id, filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id });
        }
        /// <summary>
        /// 获取退货单列表
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="p">获取参数</param>
        public DbArray get1023002(DbFactory db, CloudParamEntity p)
        {

            //业务权限店铺过滤
            SqlBuilderEntity strSql = new SqlBuilderEntity(db);
            // Unlike get1023001, only sending and receiving depot rights are added and no
            // user-type branch follows, so the SELECT below always requires matches in both
            // #setdpt and #getdpt.
            strSql.AddPowerSetdpt(p);
            strSql.AddPowerGetdpt(p);

            // Same mapping as in get1023001: 0 cr_date, 1 chk_date, 2 sure_date, otherwise
            // cr_date.
            string date_name = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                date_name = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                date_name = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                date_name = "sure_date";
            }
            strSql.AppendLine(@"
select a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_outindentsq a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0 and a.d_type = 1
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + date_name + @" BETWEEN @filter_begdate  AND @filter_enddate");

            // The brand rule mirrors get1023001, with the style-less fallback limited to d_type 1
            // documents in states 0.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                strSql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_outindentsqstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_outindentsq AS s1 (NOLOCK)
	    LEFT JOIN u_outindentsqstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 1 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            strSql.AppendLine("order by a.cr_date desc;");

            return db.Query(strSql.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id });
        }
        /// <summary>
        /// 复制款式数量
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">复制到订单号</param>
        /// <param name="dt_sub_nums">数据源表</param>
        /// <param name="temp">临时表</param>
        /// <param name="p">增加或删除标记</param>
        public void get1023001sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            //定义变量
            StringBuilder sql = new StringBuilder();

            //insert sql
            sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@code AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");

            //带入参数
            List<SqlParameter> args = new List<SqlParameter>();
            // Same staging as get1022005sub_nums but without the get_ price columns, so the temp
            // table, and the rows get1023001sub returns, have fewer columns. discount is still
            // s_price / x_price to six decimals, or 1 when x_price is zero or null.
            SqlParameter arg = new SqlParameter();
            arg.ParameterName = "@type_data_copybillsub_nums";
            arg.SqlDbType = SqlDbType.Structured;
            arg.TypeName = "type_data_copybillsub_nums";
            arg.Value = dt_sub_nums;
            args.Add(arg);
            // An empty string replaces a null id so @code always has a value.
            args.Add(new SqlParameter("@code", id ?? string.Empty));

            //插入页面临时表
            db.Execute2(sql.ToString(), args);

        }
        /// <summary>
        /// 复制款式数量明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="temp">临时表</param>
        public DbArray get1023001sub(DbBase db, string temp)
        {
            // Returns the rows staged by get1023001sub_nums under the same temp name.
            string sql = "select * from " + temp;

            return db.Query(sql);
        }
        /// <summary>
        /// 复制款式款式明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">订单号</param>
        public DbArray get1023001stylecode(DbBase db, string id)
        {
            // Lists the style rows of order @id with their id as style_code; only x_price,
            // discount and s_price are carried for this document type.
            string sql = "select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_outindentsqstyle WHERE code=@id";

            return db.Query(sql, new { id });
        }
        /// <summary>
        /// 复制数量保存数量明细数据
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="data_sub">数据源表</param>
        /// <param name="id">复制到订单号</param>
        /// <param name="p">增加或删除标记</param>
        public void add1023001sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            //定义变量
            StringBuilder sql = new StringBuilder();

            //insert sql
            sql.AppendLine(@"
MERGE dbo.u_outindentsqsub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@code AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");

            //update sql
            if (p.CheckParameter("filter_addnums"))
            {
                //加数量
                if (!p.CheckParameter("filter_refnums"))
                {
                    //正单
                    sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                }
                else
                {
                    //红单
                    sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
                }
            }
            else 
            {
                //不加数量
                if (!p.CheckParameter("filter_refnums"))
                {
                    //正单
                    sql.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    //红单
                    sql.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }

            // As in add1022005sub, the preceding nums fragment decides how matched quantities
            // change. This fragment continues the SET list with prices and comment, and for
            // unmatched lines inserts bb.nums, or -1 * bb.nums on a red copy, so a red copy of 4
            // items inserts -4.
            if (!p.CheckParameter("filter_refnums"))//正单
            {
            sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                //红单
                sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");

            }



            //带入参数
            List<SqlParameter> args = new List<SqlParameter>();
            // The MERGE above matches on order @code and clothing_id in u_outindentsqsub. Incoming
            // rows that repeat an existing clothing_id make the MERGE fail rather than update one
            // row twice.
            SqlParameter arg = new SqlParameter();
            arg.ParameterName = "@type_data_copybillsub";
            arg.SqlDbType = SqlDbType.Structured;
            arg.TypeName = "type_data_copybillsub";
            arg.Value = data_sub;
            args.Add(arg);
            args.Add(new SqlParameter("@code", id ?? string.Empty));

            //合并到数量明细表
            db.Execute2(sql.ToString(), args);

        }
        /// <summary>
        /// 清除款式明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">订货单号</param>
        public void clear1023001style(DbBase db, string id)
        {
            // Removes all style rows of order @id from u_outindentsqstyle, leaving the detail rows
            // for get1023001style to regroup.
            string sql = "delete u_outindentsqstyle where code=@id";

            db.Execute(sql, new { id });
        }
        /// <summary>
        /// 获取款式明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">订货单号</param>
        public DbArray get1023001style(DbBase db, string id)
        {
            // Returns one row per style with summed nums and the MAX of the other columns. boxid
            // counts from 1 in styleid order, and id is the largest style_code among that style's
            // detail rows.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment
FROM u_outindentsqsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";

            return db.Query(sql, new { id });
        }
        /// <summary>
        /// 保存款式明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="d">保存款式数据</param>
        public void add1023001style(DbBase db, object d)
        {
            // The inserted row's id must match the detail style_code for update1023001stylecomment
            // to find it.
            db.Insert("u_outindentsqstyle", d);
        }

        /// <summary>
        /// 获取订货单汇总
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">操作单号</param>
        public DbObject getsummany1023001(DbBase db, string id)
        {
            // Totals the detail rows of order @id without the get_ amounts: lines of 2 and -1 at
            // x_price 120 give znums 1 and xpsums 120. With no rows, every total is NULL.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outindentsqsub where code=@id
             ", new { id });
        }

        /// <summary>
        /// 更新订货单汇总
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="data">汇总数据</param>
        /// <param name="code">订货单号</param>
        public void updatesummany1023001(DbBase db, object data, string code)
        {
            // Writes the totals onto the u_outindentsq header whose id equals code.
            db.Update("u_outindentsq", data, new { id = code });
        }
        /// <summary>
        /// 更新订货单明细备注
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">订货单号</param>
        public void update1023001stylecomment(DbBase db, string id)
        {
            // Pushes style comments down to the detail rows linked by style_code, within order @id
            // only.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_outindentsqsub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_outindentsqstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id });

        }
        /// <summary>
        /// Lists u_outindentchk documents for a date range, with the same depot-rights and brand
        /// filters as get1023002 but no d_type condition, so every document kind in that table can
        /// appear.
        /// </summary>
        public DbArray get1023003(DbFactory db, CloudParamEntity p)
        {
            //业务权限店铺过滤
            SqlBuilderEntity strSql = new SqlBuilderEntity(db);
            strSql.AddPowerSetdpt(p);
            strSql.AddPowerGetdpt(p);

            // 0 selects cr_date, 1 chk_date and 2 sure_date; any other index keeps cr_date.
            string date_name = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                date_name = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                date_name = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                date_name = "sure_date";
            }
            strSql.AppendLine(@"
select a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_outindentchk a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0 
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + date_name + @" BETWEEN @filter_begdate  AND @filter_enddate");

            // Brand rule as in get1023001, checked against u_outindentchkstyle; the style-less
            // fallback keeps any states 0 document with no style rows, whatever its kind.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                strSql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_outindentchkstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_outindentchk AS s1 (NOLOCK)
	    LEFT JOIN u_outindentchkstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            strSql.AppendLine("order by a.cr_date desc;");

            return db.Query(strSql.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id });
        }
        /// <summary>
        /// 复制款式数量
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">复制到订单号</param>
        /// <param name="dt_sub_nums">数据源表</param>
        /// <param name="temp">临时表</param>
        /// <param name="p">增加或删除标记</param>
        public void get1023003sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            //定义变量
            StringBuilder sql = new StringBuilder();

            //insert sql
            sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@code AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");

            //带入参数
            List<SqlParameter> args = new List<SqlParameter>();
            // Stages lines exactly as get1023001sub_nums does; the temp name must not already
            // exist, because SELECT INTO creates the table.
            SqlParameter arg = new SqlParameter();
            arg.ParameterName = "@type_data_copybillsub_nums";
            arg.SqlDbType = SqlDbType.Structured;
            arg.TypeName = "type_data_copybillsub_nums";
            arg.Value = dt_sub_nums;
            args.Add(arg);
            args.Add(new SqlParameter("@code", id ?? string.Empty));

            //插入页面临时表
            db.Execute2(sql.ToString(), args);

        }
        /// <summary>
        /// 复制款式数量明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="temp">临时表</param>
        public DbArray get1023003sub(DbBase db, string temp)
        {
            // Reads back the table written by get1023003sub_nums under the same name.
            string sql = "select * from " + temp;

            return db.Query(sql);
        }
        /// <summary>
        /// 复制款式款式明细
        /// </summary>
        /// <param name="db">数据库操作类</param>
        /// <param name="id">订单号</param>
        public DbArray get1023003stylecode(DbBase db, string id)
        {
            // Same as get1023001stylecode but reading u_outindentchkstyle.
            string sql = "select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_outindentchkstyle WHERE code=@id";

            return db.Query(sql, new { id });
        }
    }
}
