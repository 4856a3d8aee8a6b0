/*
 * Builds and runs SQL Server statements that copy detail rows into bills and keep the bills'
 * derived data in step. The add*sub methods MERGE a table-valued parameter of copied rows into
 * u_outdepotplansub or u_outdepotsub. The clear/get/add style methods rebuild the per-style tables
 * from those detail rows. The getsummany/updatesummany pairs recompute totals and write them to
 * the header row. The style and total queries read the detail tables, so they reflect only merges
 * already executed. The get10201xx methods list source bill headers from u_outdepot or u_indent,
 * filtered by a chosen date column, permission temp tables and, optionally, the user's selected
 * brands.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;

namespace CALDATIX.System.DataAccess.query
{
    /// <summary>
    /// 复制单据专用类
    /// </summary>
    public partial class DACopyformQuery
    {
        #region 1020110 查询 上架还货单
        /// <summary>
        /// 添加上架还货明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void add1020110sub(DbBase db, DataTable  data_sub,string id, CloudParamEntity p) {
            // Rows are matched on the target bill (@id) plus clothing_id. A matched row is updated
            // and an unmatched one is inserted with a fresh id from dbo.func_newid() and code @id.
            // The source rows' own id and code are selected but never written.
            StringBuilder sql_str = new StringBuilder();
            sql_str.AppendLine(@"
MERGE dbo.u_outdepotplansub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@id AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");
            // The two flags give four quantity rules. For an existing nums of 5 and a copied nums
            // of 3: addnums alone gives 8, addnums with refnums gives 2, neither flag gives 3, and
            // refnums alone gives -3. ISNULL treats a missing side as 0.
            if (p.CheckParameter("filter_addnums"))//检查数量+
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sql_str.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                }
                else
                {
                    sql_str.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
                }

            }
            else
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sql_str.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    sql_str.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }

            // This text begins with a comma, so it continues the SET list appended just above; the
            // two appends must stay in this order. Price, discount and comment are always
            // overwritten from the source. With filter_refnums, new rows are inserted with negated
            // nums, matching the negation on the update side.
            if (!p.CheckParameter("filter_refnums"))
            {
                sql_str.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                sql_str.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }

            // The DataTable is sent as the user-defined table type type_data_copybillsub, so its
            // columns must fit that type. A null id becomes an empty string, which then matches
            // only detail rows whose code is ''.
            List<SqlParameter> sql_p = new List<SqlParameter>() {
                new SqlParameter(){ ParameterName="@type_data_copybillsub",SqlDbType=SqlDbType.Structured,TypeName="type_data_copybillsub",Value=data_sub},
                new SqlParameter(){ ParameterName="@id",Value=id ?? string.Empty},
            };
            db.Execute2(sql_str.ToString(), sql_p);
        }

        /// <summary>
        /// 清空款式表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void clear1020110style(DbBase db, string id) {
            // Removes every style row of the bill. Callers rebuild them from the detail rows with
            // get1020110style and add1020110style.
            string sql = "delete u_outdepotplanstyle where code=@id";
            db.Execute(sql, new { id = id });
        }

        /// <summary>
        /// 查询上架还货款式表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbArray get1020110style(DbBase db,string id) {
            // Produces one row per style of the bill by grouping the detail rows on b.style_id and
            // c.styleid. nums is summed, while the other columns take MAX. For two rows of one
            // style with nums 2 and 3 and s_price 10 and 12, the result is nums 5 and s_price 12.
            // boxid numbers the styles 1..n in styleid order. The id column is the highest
            // style_code.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_outdepotplansub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";
            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 添加上架还货款式表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="d"></param>
        public void add1020110style(DbBase db,object d) {
            // Only inserts. Nothing here removes earlier rows for the bill, so clear1020110style
            // is what keeps a rebuild from adding rows beside old ones.
            db.Insert("u_outdepotplanstyle", d);
        }

        /// <summary>
        /// 求上架还货的各种汇总值
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject getsummany1020110(DbBase db, string id) {
            // Returns a single row of totals for the bill. For detail rows of nums 2 and -1, both
            // at s_price 10, it gives znums 1 and spsums 10. With no detail rows, each sum is
            // NULL. Rows with a NULL factor drop out of the sum that uses it.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outdepotplansub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 更新上架还货单的汇总值
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void updatesummany1020110(DbBase db, object data, string code) {
            // The code argument is matched against the header's id column, the same key the detail
            // rows carry in their code column.
            db.Update("u_outdepotplan", data, new { id = code });
        }

        /// <summary>
        /// 更新上架还货明细表款式备注
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void update1020110stylecomment(DbBase db, string id) {
            // Copies each style row's comment onto every detail row of the bill whose style_code
            // equals that style row's id. Detail rows with no matching style row keep their
            // comment.
            db.Execute($@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_outdepotplansub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_outdepotplanstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id = id });
        }
        #endregion

        #region 查询配货出库
        /// <summary>
        /// 查询配货出库 单据 头表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get1020111(DbFactory db, CloudParamEntity p)
        {
            // The permission helpers run first. The statement below reads #supp and #getdpt, and
            // this method does no other setup for them.
            SqlBuilderEntity sql_o = new SqlBuilderEntity(db);
            sql_o.AddPowerSupplier(p);
            sql_o.AddPowerGetdpt(p);

            // filter_date_index 0 selects cr_date, 1 selects chk_date and 2 selects sure_date. Any
            // other value keeps cr_date. Only these three literals are ever interpolated as the
            // column name.
            string sql_date_str = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                sql_date_str = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                sql_date_str = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                sql_date_str = "sure_date";
            }

            // Lists u_outdepot headers whose znums is neither NULL nor 0, whose supplier is in
            // #supp and whose depot is in #getdpt. BETWEEN includes both end dates.
            sql_o.AppendLine($@"
select a.id, a.code, a.selltype, b.supplierid as depotid,b.s_name AS depot_name ,
	c.depotid as setdepotid,c.s_name AS setdepot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_outdepot a
INNER JOIN dbo.b_supplier b ON a.supplier_id=b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0
AND EXISTS(SELECT 1 FROM #supp t1 WHERE a.supplier_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a.{sql_date_str} BETWEEN @filter_begdate  AND @filter_enddate");

            #region 款式过滤
            // When system parameter P1002033 is true, a bill is kept only if one of two things
            // holds. Either one of its u_outdepotstyle rows belongs to a style whose brand the
            // current user has with selection = 1 in plat_user_brand, or it has states = 0 and no
            // style rows at all. The LEFT JOIN with ISNULL(s2.id,'') = '' finds that second case.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                // Doubles single quotes so the user id stays within the quoted literal below. A
                // null User_Id is interpolated as empty text.
                string user_id = p.User_Id?.Replace("'", "''");
                sql_o.AppendLine($@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_outdepotstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = '{user_id}' AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_outdepot AS s1 (NOLOCK)
	    LEFT JOIN u_outdepotstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            #endregion

            // Sorts newest first by cr_date, even when another date column is used for the filter.
            sql_o.AppendLine("order by a.cr_date desc;");

            // Only the two range ends are bound as parameters, and their values are passed through
            // unchanged.
            return db.Query(sql_o.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value });
        }

        /// <summary>
        /// 查询配货出库单据使用的明细数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="dt_sub_nums"></param>
        /// <param name="temp"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public  void get1020111sub_nums(DbBase db,string id, DataTable dt_sub_nums,string temp, CloudParamEntity p)
        {
            // Doubles single quotes because the bill id is written into the SQL as a literal that
            // fills the code column of every output row.
            string code = id?.Replace("'", "''");
            StringBuilder sql_str = new StringBuilder();
            // SELECT INTO creates the table named by temp, so that name must not exist yet. j_cost
            // and j_price come from the style, while x_price and s_price come from the input.
            // discount is s_price / x_price, or 1 when x_price is NULL or 0: s_price 80 with
            // x_price 100 gives 0.800000. Input rows whose clothing or style is not found are
            // dropped by the inner joins.
            sql_str.AppendLine($@"
SELECT dbo.func_newid() AS id,'{code}' AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO {temp} 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");
            //设置进去
            List<SqlParameter> sql_p = new List<SqlParameter>() {
                new SqlParameter(){ ParameterName="@type_data_copybillsub_nums",SqlDbType=SqlDbType.Structured,TypeName="type_data_copybillsub_nums",Value= dt_sub_nums},
            };
            // The DataTable is sent as table type type_data_copybillsub_nums. Its columns must
            // include clothing_id, nums, x_price, s_price and comment.
            db.Execute2(sql_str.ToString(), sql_p);
            
        }

        /// <summary>
        /// 查询配货出库单据使用的明细数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="temp"></param>
        /// <returns></returns>
        public DbArray get1020111sub(DbBase db,string temp)
        {
            // Reads back the table that get1020111sub_nums filled, so it must be called after it
            // with the same temp name. If that name is a session temporary table, it must also use
            // the same connection. The name is concatenated in as an identifier.
            string sql = "select * from " + temp;
            return db.Query(sql);
        }

        /// <summary>
        /// 得到配货出库单据款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbArray get1020111stylecode(DbBase db, string id)
        {
            // Renames the style row's id to style_code because detail rows refer to their style
            // row through style_code.
            string sql = "select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_outdepotstyle WHERE code=@id";
            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 添加配货出库明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void add1020111sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            // Uses the same merge rules as add1020110sub, including the four quantity cases and
            // the negated insert under filter_refnums, but targets u_outdepotsub.
            StringBuilder sql_str = new StringBuilder();
            sql_str.AppendLine(@"
MERGE dbo.u_outdepotsub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@id AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");
            // For an existing nums of 5 and a copied nums of 3: addnums alone gives 8, both flags
            // give 2, neither gives 3, and refnums alone gives -3.
            if (p.CheckParameter("filter_addnums"))//检查数量+
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sql_str.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                }
                else
                {
                    sql_str.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
                }
                
            }
            else
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sql_str.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    sql_str.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }

            // The leading comma continues the SET clause appended above, so these appends must
            // stay in order.
            if (!p.CheckParameter("filter_refnums"))
            {
                sql_str.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                sql_str.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }

            // The DataTable must fit type_data_copybillsub. A null id becomes an empty string.
            List<SqlParameter> sql_p = new List<SqlParameter>() {
                new SqlParameter(){ ParameterName="@type_data_copybillsub",SqlDbType=SqlDbType.Structured,TypeName="type_data_copybillsub",Value=data_sub},
                new SqlParameter(){ ParameterName="@id",Value=id ?? string.Empty},
            };
            db.Execute2(sql_str.ToString(), sql_p);
        }

        /// <summary>
        /// 清空款式表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void clear1020111style(DbBase db, string id)
        {
            // Deletes all u_outdepotstyle rows of the bill before the style rows are rebuilt.
            string sql = "delete u_outdepotstyle where code=@id";
            db.Execute(sql, new { id = id });
        }

        /// <summary>
        /// 查询配货出库表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbArray get1020111style(DbBase db, string id)
        {
            // Groups u_outdepotsub rows per style, summing nums and taking MAX of each price and
            // the comment. boxid counts 1..n by styleid.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_outdepotsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";
            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 添加配货出库款式表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="d"></param>
        public void add1020111style(DbBase db, object d)
        {
            // Inserts one style row. Existing rows are left in place unless clear1020111style ran
            // first.
            db.Insert("u_outdepotstyle", d);
        }

        /// <summary>
        /// 求配货出库的各种汇总值
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject getsummany1020111(DbBase db, string id)
        {
            // Returns znums and the value sums for the bill's detail rows. All are NULL when the
            // bill has no rows.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outdepotsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 更新配货出库单的汇总值
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void updatesummany1020111(DbBase db, object data, string code)
        {
            // Writes the totals to the u_outdepot row whose id equals code.
            db.Update("u_outdepot", data, new { id = code });
        }

        /// <summary>
        /// 更新配货出库明细表款式备注
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void update1020111stylecomment(DbBase db, string id)
        {
            // Pushes each style row's comment down to the detail rows whose style_code equals that
            // style row's id.
            db.Execute($@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_outdepotsub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_outdepotstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id = id });
        }

        #endregion

        #region 配货入库
        /// <summary>
        /// 查询配货入库 单据 头表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get1020101(DbFactory db, CloudParamEntity p)
        {
            // Lists u_indent headers with d_type = 0. The setting depot must be in #setdpt and the
            // receiving depot in #getdpt, and both temp tables are read by the statement below.
            SqlBuilderEntity sql_o = new SqlBuilderEntity(db);
            sql_o.AddPowerSetdpt(p);
            sql_o.AddPowerGetdpt(p);

            // Maps 0, 1 and 2 to cr_date, chk_date and sure_date. Other values fall back to
            // cr_date.
            string sql_date_str = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                sql_date_str = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                sql_date_str = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                sql_date_str = "sure_date";
            }

            sql_o.AppendLine($@"
SELECT a.id,a.code,a.selltype,b.depotid setdepotid,b.s_name AS setdepot_name,
   	   c.depotid,c.s_name AS depot_name,a.znums,a.xpsums,
	   a.cr_name,a.cr_date,a.comment,a.bill
FROM u_indent a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE ISNULL(a.znums,0)!=0  
AND a.d_type = 0
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a.{sql_date_str} BETWEEN @filter_begdate AND @filter_enddate");

            #region 款式过滤

            // With P1002033 on, a bill is kept if a style in u_indentstyle has a brand the user
            // has selected, or if it is a d_type 0 bill with states = 0 and no style rows.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                // Doubles single quotes so the user id stays inside the literal; null becomes
                // empty text.
                string user_id = p.User_Id?.Replace("'", "''");
                sql_o.AppendLine($@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_indentstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = '{user_id}' AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_indent AS s1 (NOLOCK)
	    LEFT JOIN u_indentstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 0 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            #endregion

            sql_o.AppendLine("ORDER BY a.cr_date desc;");

            // Only the date range is bound as parameters. Results are sorted newest first by
            // cr_date.
            return db.Query(sql_o.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value });
        }

        /// <summary>
        /// 查询 单据 头表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get1020102(DbFactory db, CloudParamEntity p)
        {
            // Lists u_indent headers with d_type = 1. It also calls AddPowerDepot, because Store
            // users are filtered through #dpt below.
            SqlBuilderEntity sql_o = new SqlBuilderEntity(db);
            sql_o.AddPowerSetdpt(p);
            sql_o.AddPowerGetdpt(p);
            sql_o.AddPowerDepot(p);

            // 0, 1 and 2 select cr_date, chk_date and sure_date. Any other value keeps cr_date.
            string sql_date_str = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                sql_date_str = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                sql_date_str = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                sql_date_str = "sure_date";
            }

            sql_o.AppendLine($@"
SELECT a.id,a.code,a.selltype,b.depotid AS setdepotid,b.s_name AS setdepot_name,
       c.depotid,c.s_name AS depot_name,a.znums,a.xpsums,
	   a.cr_name,a.cr_date,a.comment,a.bill
FROM u_indent a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE ISNULL(a.znums,0)!=0
AND a.d_type = 1
AND a.{sql_date_str} BETWEEN @filter_begdate  AND @filter_enddate");

            // The depot restriction depends on the user type. Area and Shop users are filtered
            // through #setdpt and #getdpt, and Store users only through #dpt on the receiving
            // depot. Any other user type gets no depot restriction from this method.
            if (p.UserType == EnumUserType.Area || p.UserType == EnumUserType.Shop)
            {
                sql_o.AppendLine(@"
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
            }
            if (p.UserType == EnumUserType.Store)
            {
                sql_o.AppendLine("AND EXISTS(SELECT 1 FROM #dpt t1 WHERE a.depot_id=t1.id)");
            }

            #region 款式过滤
          // Same brand rule as get1020101, but the branch for bills without style rows is limited
          // to d_type 1.
          if (p.SystemParams.GetBoolean("P1002033"))
            {
                string user_id = p.User_Id?.Replace("'", "''");
                sql_o.AppendLine($@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_indentstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = '{user_id}' AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_indent AS s1 (NOLOCK)
	    LEFT JOIN u_indentstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 1 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            #endregion


            sql_o.AppendLine("order by a.cr_date desc;");

            // Sorts newest first by cr_date and binds the two date range ends.
            return db.Query(sql_o.ToSql(), new { depot_id = p.Depot_Id, filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value });
        }

        /// <summary>
        /// 查询 单据 头表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get1020103(DbFactory db, CloudParamEntity p)
        {
            // Lists u_indent headers with d_type = 2, using the same nonzero znums, permission
            // temp tables and date range as get1020101.
            SqlBuilderEntity sql_o = new SqlBuilderEntity(db);
            sql_o.AddPowerSetdpt(p);
            sql_o.AddPowerGetdpt(p);


            // 0, 1 and 2 select cr_date, chk_date and sure_date. Other values keep cr_date.
            string sql_date_str = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                sql_date_str = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                sql_date_str = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                sql_date_str = "sure_date";
            }

            sql_o.AppendLine($@"select a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
 
from u_indent a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0 
and a.d_type = 2
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a.{sql_date_str} BETWEEN @filter_begdate  AND @filter_enddate");

            #region 款式过滤

            // The brand rule matches the other header queries, with the no-style branch limited to
            // d_type 2 bills.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                string user_id = p.User_Id?.Replace("'", "''");
                sql_o.AppendLine($@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_indentstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = '{user_id}' AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_indent AS s1 (NOLOCK)
	    LEFT JOIN u_indentstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 2 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            #endregion



            sql_o.AppendLine("order by a.cr_date desc;");

            return db.Query(sql_o.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value });
        }

        /// <summary>
        /// 查询 单据 头表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get1020104(DbFactory db, CloudParamEntity p)
        {
            // Lists u_indent headers with d_type = 3, under the same filters as get1020103.
            SqlBuilderEntity sql_o = new SqlBuilderEntity(db);
            sql_o.AddPowerSetdpt(p);
            sql_o.AddPowerGetdpt(p);


            // Uses the same mapping of filter_date_index to one of the three date columns.
            string sql_date_str = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                sql_date_str = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                sql_date_str = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                sql_date_str = "sure_date";
            }

            sql_o.AppendLine($@"select a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
 
from u_indent a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0 
and a.d_type = 3
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a.{sql_date_str} BETWEEN @filter_begdate  AND @filter_enddate");

            #region 款式过滤
           // The no-style branch of the brand rule is limited to d_type 3 bills with states = 0.
           if (p.SystemParams.GetBoolean("P1002033"))
            {
                string user_id = p.User_Id?.Replace("'", "''");
                sql_o.AppendLine($@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_indentstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = '{user_id}' AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_indent AS s1 (NOLOCK)
	    LEFT JOIN u_indentstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 3 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            #endregion


            sql_o.AppendLine("order by a.cr_date desc;");

            return db.Query(sql_o.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value });
        }

        /// <summary>
        /// 查询 单据 头表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get1020105(DbFactory db, CloudParamEntity p)
        {
            // Lists u_indent headers with d_type = 4, under the same filters as get1020103.
            SqlBuilderEntity sql_o = new SqlBuilderEntity(db);
            sql_o.AddPowerSetdpt(p);
            sql_o.AddPowerGetdpt(p);




            // 0, 1 and 2 select cr_date, chk_date and sure_date. Other values keep cr_date.
            string sql_date_str = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                sql_date_str = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                sql_date_str = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                sql_date_str = "sure_date";
            }

            sql_o.AppendLine($@"select a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
 
from u_indent a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0 
and a.d_type = 4
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a.{sql_date_str} BETWEEN @filter_begdate  AND @filter_enddate");

            #region 款式过滤
            // The no-style branch of the brand rule is limited to d_type 4 bills with states = 0.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                string user_id = p.User_Id?.Replace("'", "''");
                sql_o.AppendLine($@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_indentstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = '{user_id}' AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_indent AS s1 (NOLOCK)
	    LEFT JOIN u_indentstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 4 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            #endregion


            sql_o.AppendLine("order by a.cr_date desc;");

            // Binds only the two date range ends. Results are sorted newest first by cr_date.
            return db.Query(sql_o.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value });
        }
       #endregion
    }
}
