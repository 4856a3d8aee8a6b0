/*
 * Supports copying lines between bills of three kinds, each stored as a header table (u_plan,
 * u_make, u_plansked) with a per-item detail table (…sub) and a per-style table (…style). For each
 * kind, a list query finds source bills the user may see, and a second step expands the chosen
 * items, sent as a table-valued parameter, into a caller-named temp table with style costs and a
 * computed discount. A MERGE then adds that data to the target bill's detail rows. For the plan
 * and make kinds, further methods clear the style rows, re-aggregate them from the details, total
 * the details into the header and push style comments back to the details. CopyTmid copies
 * tm_formlist rows from one bill code to another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using System.Data;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.DataAccess.query
{
    /// <summary>
    /// 复制单据
    /// </summary>
    public partial class DACopyformQuery
    {
        #region 下货计划单 1020106
        /// <summary>
        /// 加载单据列表数据
        /// </summary>
        public DbArray get1020106(DbFactory db,CloudParamEntity p)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            //日期条件
            string filter_date = "cr_date";
            // filter_date_index picks the date column that bounds the range: 0 is cr_date, 1
            // chk_date, 2 sure_date, and any other value keeps cr_date, so only these fixed column
            // names are ever concatenated into the SQL.
            if (p.Get("filter_date_index").AsInt32 == 0) filter_date = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 1) filter_date = "chk_date";
            if (p.Get("filter_date_index").AsInt32 == 2) filter_date = "sure_date";
            //权限赋值
            sb.AddPowerSupplier(p);
            // The SELECT below reads #supp and #getdpt, so both temp tables must exist in the
            // session when it runs; a bill is listed only when its supplier and its depot both
            // appear in them.
            sb.AddPowerGetdpt(p);

            // Bills whose znums is null or zero are dropped, and BETWEEN makes the date range
            // inclusive at both ends.
            sb.AppendLine(@"
SELECT a.id, a.code, a.selltype, b.supplierid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_plan a
INNER JOIN dbo.b_supplier b ON a.supplier_id=b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE (1 = 1) AND ISNULL(a.znums,0)!=0
AND EXISTS(SELECT 1 FROM #supp t1 WHERE a.supplier_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + filter_date + " BETWEEN @filter_begdate AND @filter_enddate");

            //启用款式权限是
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                // A bill passes the style check if any of its style rows has a style whose brand
                // the user has selected in plat_user_brand, or if it has states = 0 and no style
                // rows at all, found by the LEFT JOIN yielding a null id.
                sb.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_planstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_plan AS s1 (NOLOCK)
	    LEFT JOIN u_planstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            // Newest bills come first; this must be appended last because it closes the WHERE
            // clause built above.
            sb.AppendLine(@"order by a.cr_date desc;");

            // @user_id is always passed, even when the style clause that uses it was not appended.
            return db.Query(sb.ToSql(),
                new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id }
                );
        }

        public void CopyTmid(DbBase db, int menuid, string copyid, string name, string id, string time,int copy_type)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // The NOT IN leaves out every tmid already present under @id, and DISTINCT folds
            // duplicate source rows, so each remaining tmid is inserted once under @id with a
            // fresh dbo.func_newid() key.
            sb.AppendLine(@"
merge into @@dblabel.dbo.tm_formlist as t
using
(
select distinct code,tmid,clothingid,clothing_id,nums from @@dblabel.dbo.tm_formlist where tmid not in( select tmid from @@dblabel.dbo.tm_formlist  where code=@id ) and code=@copyid
)s on  t.tmid=s.tmid and s.code=@id 
when not matched then 
insert(id,menuid,code,tmid,clothingid,clothing_id,nums,cr_name,cr_date)values(dbo.func_newid(),@menuid,@id,s.tmid,s.clothingid,s.clothing_id,s.nums,@name,@time);
");
            sb.Query(new { id, copyid, menuid, name, time });
        }

        /// <summary>
        /// Expands the posted item quantities into a new table named by temp, joining each
        /// clothing_id to its style for j_cost and j_price and stamping every row with the target
        /// code.
        /// </summary>
        public void get1020106sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder();
            // discount is s_price / x_price rounded into NUMERIC(18,6), with 1 when x_price is
            // null or zero; for example x_price 200 and s_price 150 give 0.75. Items whose
            // clothing_id or style is missing in b_clothing or b_style are dropped by the inner
            // joins, and SELECT INTO fails if a table with that name already exists.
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

            List<SqlParameter> list_parms = new List<SqlParameter>();
            SqlParameter parms = new SqlParameter () ;
            // A structured parameter carries the whole DataTable in one round trip; TypeName must
            // name the server's user-defined table type, and the DataTable's columns must match
            // that type's layout.
            parms.ParameterName = "@type_data_copybillsub_nums";
            parms.SqlDbType = SqlDbType.Structured;
            parms.TypeName = "type_data_copybillsub_nums"; 
            parms.Value = dt_sub_nums ;
            list_parms.Add (parms);
            // A SqlParameter whose Value is null is treated as not supplied, so a null id is sent
            // as an empty string to keep @code defined.
            list_parms.Add(new SqlParameter("@code", id ?? string.Empty));
            db.Execute2(sb.ToString(), list_parms);
        }
        /// <summary>
        /// Reads back the table that get1020106sub_nums created, so it must run after that call and
        /// where the same table name is visible.
        /// </summary>
        public DbArray get1020106sub(DbBase db, string temp)
        {
            string sql = "select * from " + temp;
            return db.Query(sql);
        }
        /// <summary>
        /// Lists the target bill's style rows, exposing each row's id as style_code so detail lines
        /// can be linked to their style row.
        /// </summary>
        public DbArray get1020106stylecode(DbBase db, string id)
        {
            string sql = @"select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_planstyle WHERE code=@id";
            return db.Query(sql,new { id });
        }
        public void add1020106sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder ();
            sb.AppendLine(@"
MERGE dbo.u_plansub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@id AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");

            // With an existing quantity of 5 and an incoming 3: addnums alone gives 8, addnums
            // with refnums gives 2, neither gives 3, and refnums alone gives -3. ISNULL treats a
            // missing quantity as 0.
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

            // Both branches overwrite prices, discount and comment on matched rows; they differ
            // only in the quantity of new rows, which refnums negates, so an incoming 3 is
            // inserted as -3.
            if (!p.CheckParameter("filter_refnums"))
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }

            // Uses the type_data_copybillsub table type, which carries style_code and the cost and
            // price columns that the MERGE reads.
            List<SqlParameter> list_parms = new List<SqlParameter>();
            SqlParameter parms = new SqlParameter();
            parms.ParameterName = "@type_data_copybillsub";
            parms.SqlDbType = SqlDbType.Structured;
            parms.TypeName = "type_data_copybillsub";
            parms.Value = data_sub;
            list_parms.Add(parms);
            list_parms.Add(new SqlParameter("@id", id ?? string.Empty));
            db.Execute2(sb.ToString(), list_parms);
        }
        /// <summary>
        /// Removes all style rows of the bill, so the style rows can be rebuilt from the detail
        /// lines without duplicates.
        /// </summary>
        public void clear1020106style(DbBase db,string id)
        {
            string sql = @"delete u_planstyle where code=@id";
            db.Execute(sql, new { id });
        }
        public DbArray get1020106style(DbBase db, string id)
        {
            // Builds one row per style from the bill's detail lines: quantities are summed, while
            // id, prices, discount and comment take the MAX over the style's lines. boxid numbers
            // the rows 1, 2, 3 in styleid order. For example, two lines of one style with nums 2
            // and 3 give a single row with nums 5.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_plansub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";

            return db.Query(sql, new { id });
        }
        public void add1020106style(DbBase db, object d)
        {
            // d is inserted into u_planstyle as given; its shape must match the table's columns.
            db.Insert("u_planstyle",d);
        }
        //根据编号获取合计数
        public DbObject getsummany1020106(DbBase db, string id)
        {
            // Totals the bill's detail lines; for example, lines of (2 at s_price 100) and (3 at
            // s_price 50) give znums 5 and spsums 350. With no lines, every sum comes back null.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_plansub where code=@id
             ", new { id });
        }
        //更新合计数
        public void updatesummany1020106(DbBase db, object data,string code)
        {
            // Writes the totals object onto the u_plan header row whose id equals code.
            db.Update("u_plan", data, new { id = code });
        }

        public void update1020106stylecomment(DbBase db, string id)
        {
            // Each detail line whose style_code equals a style row's id under the same bill takes
            // that style row's comment; lines with no matching style row keep theirs.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_plansub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_planstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id });
        }
        #endregion

        #region 复制正价订货单 1020115
        /// <summary>
        /// 加载单据列表数据
        /// </summary>
        public DbArray get1020115(DbFactory db, CloudParamEntity p)
        {
            // Same listing as get1020106, over u_make and u_makestyle; here the permission calls
            // run before the date column is chosen, which does not change the query.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            //权限赋值
            sb.AddPowerSupplier(p);
            sb.AddPowerGetdpt(p);

            //日期条件
            string filter_date = "cr_date";
            // Same mapping as for 1020106: index 1 is chk_date, 2 is sure_date, and anything else
            // stays cr_date.
            if (p.Get("filter_date_index").AsInt32 == 0) filter_date = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 1) filter_date = "chk_date";
            if (p.Get("filter_date_index").AsInt32 == 2) filter_date = "sure_date";
            sb.AppendLine(@"
SELECT a.id, a.code, a.selltype, b.supplierid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
FROM u_make a
INNER JOIN dbo.b_supplier b ON a.supplier_id=b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE (1 = 1) AND ISNULL(a.znums,0)!=0
AND EXISTS(SELECT 1 FROM #supp t1 WHERE a.supplier_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + filter_date + " BETWEEN @filter_begdate  AND @filter_enddate");

            //启用款式权限是
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                // Style permission check over u_makestyle, with the same two ways for a bill to
                // pass as in the 1020106 listing.
                sb.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_makestyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_make AS s1 (NOLOCK)
	    LEFT JOIN u_makestyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            sb.AppendLine(@"order by a.cr_date desc;");
            // Passes the same three parameters as the 1020106 listing.
            return db.Query(sb.ToSql(),
                new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id }
                );
        }
        /// <summary>
        /// Same expansion into a temp table as get1020106sub_nums, including the discount of 1 when
        /// x_price is zero or null.
        /// </summary>
        public void get1020115sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder();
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

            List<SqlParameter> list_parms = new List<SqlParameter>();
            SqlParameter parms = new SqlParameter();
            parms.ParameterName = "@type_data_copybillsub_nums";
            parms.SqlDbType = SqlDbType.Structured;
            parms.TypeName = "type_data_copybillsub_nums";
            // The DataTable must match the type_data_copybillsub_nums table type on the server.
            parms.Value = dt_sub_nums;
            list_parms.Add(parms);
            // The empty-string fallback keeps @code supplied when id is null.
            list_parms.Add(new SqlParameter("@code", id ?? string.Empty));
            db.Execute2(sb.ToString(), list_parms);
        }
        /// <summary>
        /// Must follow get1020115sub_nums, which created the table named temp.
        /// </summary>
        public DbArray get1020115sub(DbBase db, string temp)
        {
            string sql = "select * from " + temp;
            return db.Query(sql);
        }
        public DbArray get1020115stylecode(DbBase db, string id)
        {
            // Same style_code lookup as for 1020106, from u_makestyle.
            string sql = @"select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_makestyle WHERE code=@id";
            return db.Query(sql, new { id });
        }
        /// <summary>
        /// Same MERGE rules as add1020106sub, applied to u_makesub.
        /// </summary>
        public void add1020115sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"
MERGE dbo.u_makesub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@id AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");

            // Quantity rule as in add1020106sub: 5 existing and 3 incoming give 8, 2, 3 or -3
            // depending on the two flags.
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

            // With refnums set, newly inserted lines take the negated quantity.
            if (!p.CheckParameter("filter_refnums"))
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }

            List<SqlParameter> list_parms = new List<SqlParameter>();
            SqlParameter parms = new SqlParameter();
            parms.ParameterName = "@type_data_copybillsub";
            parms.SqlDbType = SqlDbType.Structured;
            parms.TypeName = "type_data_copybillsub";
            parms.Value = data_sub;
            list_parms.Add(parms);
            list_parms.Add(new SqlParameter("@id", id ?? string.Empty));
            // Runs the MERGE with the table-valued parameter and @id.
            db.Execute2(sb.ToString(), list_parms);
        }
        public void clear1020115style(DbBase db, string id)
        {
            // Clears u_makestyle rows for the bill before the style rows are rebuilt.
            string sql = @"delete u_makestyle where code=@id";
            db.Execute(sql, new { id });
        }
        public DbArray get1020115style(DbBase db, string id)
        {
            // Same per-style aggregation as get1020106style, over u_makesub.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_makesub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";

            return db.Query(sql, new { id });
        }
        public void add1020115style(DbBase db, object d)
        {
            db.Insert("u_makestyle", d);
        }
        //根据编号获取合计数
        public DbObject getsummany1020115(DbBase db, string id)
        {
            // Same totals as getsummany1020106, taken from u_makesub; a bill with no lines yields
            // nulls.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_makesub where code=@id
             ", new { id });
        }
        //更新合计数
        public void updatesummany1020115(DbBase db, object data, string code)
        {
            // Updates the u_make header whose id equals code.
            db.Update("u_make", data, new { id = code });
        }

        public void update1020115stylecomment(DbBase db, string id)
        {
            // Copies style comments onto the u_makesub lines linked by style_code.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_makesub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_makestyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id });
        }
        #endregion

        #region 复制补单 1020107
        /// <summary>
        /// 加载单据列表数据
        /// </summary>
        public DbArray get1020107(DbFactory db, CloudParamEntity p)
        {
            // Same listing over u_plansked and u_planskedstyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);

            //权限赋值
            sb.AddPowerSupplier(p);
            sb.AddPowerGetdpt(p);

            //日期条件
            string filter_date = "cr_date";
            // Index 1 is chk_date, 2 is sure_date, and any other value stays cr_date.
            if (p.Get("filter_date_index").AsInt32 == 0) filter_date = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 1) filter_date = "chk_date";
            if (p.Get("filter_date_index").AsInt32 == 2) filter_date = "sure_date";
            sb.AppendLine(@"
select a.id, a.code, a.selltype, b.supplierid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_plansked a
INNER JOIN dbo.b_supplier b ON a.supplier_id=b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0
AND EXISTS(SELECT 1 FROM #supp t1 WHERE a.supplier_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + filter_date + " BETWEEN @filter_begdate  AND @filter_enddate");

            //启用款式权限是
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                // Style permission check against u_planskedstyle, with the same rules as the
                // 1020106 listing.
                sb.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_planskedstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_plansked AS s1 (NOLOCK)
	    LEFT JOIN u_planskedstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            sb.AppendLine(@"order by a.cr_date desc;");
            // Sorted newest first and run with the same parameters as the other listings.
            return db.Query(sb.ToSql(),
                new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id }
                );
        }
        /// <summary>
        /// Same temp-table expansion and discount rule as get1020106sub_nums.
        /// </summary>
        public void get1020107sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"
SELECT dbo.func_newid() AS id,@code AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price / c.px_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");

            List<SqlParameter> list_parms = new List<SqlParameter>();
            SqlParameter parms = new SqlParameter();
            parms.ParameterName = "@type_data_copybillsub_nums";
            parms.SqlDbType = SqlDbType.Structured;
            parms.TypeName = "type_data_copybillsub_nums";
            parms.Value = dt_sub_nums;
            list_parms.Add(parms);
            // Same null-to-empty handling of id for @code.
            list_parms.Add(new SqlParameter("@code", id ?? string.Empty));
            db.Execute2(sb.ToString(), list_parms);
        }
        /// <summary>
        /// Reads back the table that get1020107sub_nums created under this name.
        /// </summary>
        public DbArray get1020107sub(DbBase db, string temp)
        {
            string sql = "select * from " + temp;
            return db.Query(sql);
        }
        public DbArray get1020107stylecode(DbBase db, string id)
        {
            // Style rows of the bill from u_planskedstyle, with id exposed as style_code.
            string sql = @"select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_planskedstyle WHERE code=@id";
            return db.Query(sql, new { id });
        }
        /// <summary>
        /// Same MERGE and flag rules as add1020106sub, applied to u_planskedsub.
        /// </summary>
        public void add1020107sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"
MERGE dbo.u_planskedsub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@id AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");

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

            // With refnums set, new lines are inserted with negated quantities, as in the other
            // kinds.
            if (!p.CheckParameter("filter_refnums"))
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }

            List<SqlParameter> list_parms = new List<SqlParameter>();
            SqlParameter parms = new SqlParameter();
            parms.ParameterName = "@type_data_copybillsub";
            parms.SqlDbType = SqlDbType.Structured;
            parms.TypeName = "type_data_copybillsub";
            parms.Value = data_sub;
            list_parms.Add(parms);
            list_parms.Add(new SqlParameter("@id", id ?? string.Empty));
            // Runs the MERGE with data_sub as the table-valued parameter and @id as the target
            // bill.
            db.Execute2(sb.ToString(), list_parms);
        }
        public void clear1020107style(DbBase db, string id)
        {
            // Deletes every u_planskedstyle row of the bill.
            string sql = @"delete u_planskedstyle where code=@id";
            db.Execute(sql, new { id });
        }
        #endregion
    }
}
