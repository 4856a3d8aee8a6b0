/*
 * Three parallel sets of data-access methods build and maintain bills stored as a header table
 * (u_indent, u_quota, u_sell), a per-size detail table (the matching ...sub table) and a per-style
 * table (the matching ...style table). Incoming size rows arrive as a table-valued parameter;
 * get...sub_nums joins them with clothing and style data into a caller-named table, get...sub
 * reads that table back, and add...sub merges rows into the detail table. Style rows are then
 * rebuilt: clear...style deletes them, get...style groups the detail rows by style, and
 * add...style inserts each row. getsummany... totals the detail rows and updatesummany... writes
 * the totals to the header. For quota and sell bills, a list query filters headers by depot
 * permission, a chosen date column and an optional brand restriction.
 */
using Cloud.Public;
using Cloud.Public.Domain;
using Cloud.Public.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace CALDATIX.System.DataAccess.query
{
    public partial class DACopyformQuery
    {
        #region 编辑单据带款式尺码
        public void get1020101sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            StringBuilder sb_sql = new StringBuilder();
            // SELECT INTO creates the table named by temp, so that name must be a valid table name
            // that does not exist yet. j_cost and j_price come from b_style, not from the input.
            // Discount is s_price / x_price: for x_price 200 and s_price 150 it is 0.750000; a
            // NULL or zero x_price gives 1 instead of a divide-by-zero. Input rows whose
            // clothing_id has no b_clothing row, or whose clothing has no b_style row, are dropped
            // by the inner joins.
            sb_sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@id AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");
            var my = new List<SqlParameter>();
            SqlParameter sp_nums = new SqlParameter();
            sp_nums.ParameterName = "@type_data_copybillsub_nums";
            // A structured parameter is sent as a table-valued parameter. TypeName must name the
            // server-side table type, and the DataTable's columns must line up with that type's
            // columns.
            sp_nums.SqlDbType = SqlDbType.Structured;
            sp_nums.TypeName = "type_data_copybillsub_nums";
            sp_nums.Value = dt_sub_nums;
            my.Add(sp_nums);
            // A null id is sent as DBNull, so every generated row would get a NULL code.
            my.Add(new SqlParameter("@id", (object)id ?? DBNull.Value));
            db.Execute2(sb_sql.ToString(), my);
        }
        public DbArray get1020101sub(DbBase db, string temp)
        {
            // Reads back the table that get1020101sub_nums created under the same name, so it must
            // be called after that method. The name is concatenated into the SQL text.
            string sql = @"select * from " + temp;
            return db.Query(sql);
        }
        public DbArray get1020101stylecode(DbBase db, string id)
        {
            // The style row's id is returned under the name style_code. That is the column detail
            // rows use to point at their style row, as the join in update1020101stylecomment
            // shows.
            string sql = "select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_indentstyle WHERE code=@id";
            return db.Query(sql, new { id });
        }
        public void add1020101sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            StringBuilder sb_sql = new StringBuilder();
            // Rows are matched on the bill code and clothing_id. A target row with no source row
            // is left untouched, because there is no WHEN NOT MATCHED BY SOURCE clause. If two
            // source rows share a clothing_id and match one target row, SQL Server rejects the
            // MERGE.
            sb_sql.AppendLine(@"
MERGE dbo.u_indentsub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@id AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");
            // The two flags choose how an existing quantity changes. With an existing 5 and an
            // incoming 3: filter_addnums alone gives 8; filter_addnums with filter_refnums gives
            // 2; neither flag gives 3; filter_refnums alone gives -3.
            if (p.CheckParameter("filter_addnums"))
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sb_sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                }
                else
                {
                    sb_sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
                }
            }
            else
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sb_sql.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    sb_sql.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }
            // Both branches update the same price, discount and comment columns. They differ only
            // in the inserted quantity: with filter_refnums set, a new row stores -1 * nums, so an
            // incoming 3 is stored as -3. A new row's id always comes from func_newid and its code
            // from @id, not from the source row's id or code.
            if (!p.CheckParameter("filter_refnums"))
            {
                sb_sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                sb_sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }

            var my = new List<SqlParameter>();
            SqlParameter sp_sub = new SqlParameter();
            sp_sub.ParameterName = "@type_data_copybillsub";
            sp_sub.SqlDbType = SqlDbType.Structured;
            sp_sub.TypeName = "type_data_copybillsub";
            sp_sub.Value = data_sub;
            my.Add(sp_sub);
            my.Add(new SqlParameter("@id", (object)id ?? DBNull.Value));
            db.Execute2(sb_sql.ToString(), my);

        }
        public void clear1020101style(DbBase db, string id)
        {
            // Removes every style row of the bill so the rows can be rebuilt from the detail
            // table. It must run before new style rows are added, or old and new rows would both
            // remain.
            string sql = "delete u_indentstyle where code=@id";
            db.Execute(sql, new { id });
        }
        public DbArray get1020101style(DbBase db, string id)
        {
            // Detail rows are grouped per style. For example, two sizes with nums 2 and 3 become
            // one row with nums 5. boxid numbers the groups in styleid order, starting at 1. When
            // sizes of one style differ in style_code, price or comment, MAX keeps the highest
            // value, so the values are not averaged.
            var str_sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_indentsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";
            return db.Query(str_sql, new { id });
        }
        public void add1020101style(DbBase db, object d)
        {
            // Inserts one style row into u_indentstyle; the caller supplies the column values in
            // d.
            db.Insert("u_indentstyle", d);
        }
        public DbObject getsummany1020101(DbBase db, string id)
        {
            // Each total is a SUM over the bill's detail rows. For rows (nums 2, s_price 100) and
            // (nums 3, s_price 80), znums is 5 and spsums is 440. A bill with no detail rows gets
            // NULL in every column, not 0, and a row with a NULL factor adds nothing to that
            // product sum.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_indentsub where code=@id
             ", new { id });
        }
        public void updatesummany1020101(DbBase db, object data, string code)
        {
            // Writes the supplied column values to the u_indent row whose id equals code; the
            // totals from getsummany1020101 fit this call.
            db.Update("u_indent", data, new { id = code });
        }
        public void update1020101stylecomment(DbBase db, string id)
        {
            // Copies each style row's comment onto every detail row of the same bill whose
            // style_code equals that style row's id. Detail rows with no matching style row keep
            // their own comment. The style rows must already exist, so this runs after they are
            // rebuilt.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_indentsub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_indentstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id });
        }
        #endregion
        #region 单据部分入库带款式尺码
        public DbArray get1021001(DbFactory db, CloudParamEntity p)
        {
            // The SQL appended below filters on the temp tables #setdpt and #getdpt. These two
            // builder calls take p and are made on the same builder before that SQL.
            var builder = new SqlBuilderEntity(db);
            builder.AddPowerSetdpt(p);
            builder.AddPowerGetdpt(p);
            // The date column is chosen from a fixed set: index 1 gives chk_date, 2 gives
            // sure_date, and 0 or any other value leaves cr_date. Only these literal names are put
            // into the SQL text.
            var str_date = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                str_date = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                str_date = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                str_date = "sure_date";
            }
            // Bills whose znums is NULL or 0 are left out. BETWEEN includes both the start and end
            // values, and a bill is listed only if both of its depots appear in the permission
            // tables.
            builder.AppendLine(@"
select a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_quota a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0 
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + str_date + " BETWEEN @filter_begdate  AND @filter_enddate");

            // With system parameter P1002033 on, a bill is kept in either of two cases. It has a
            // style row whose style's brand is selected for the current user in plat_user_brand.
            // Or it has states 0 and no style rows at all, which the LEFT JOIN with an empty s2.id
            // detects. UNION ALL can repeat a code, but EXISTS makes the repeats harmless.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                builder.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_quotastyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_quota AS s1 (NOLOCK)
	    LEFT JOIN u_quotastyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            builder.AppendLine(@"order by a.cr_date desc;");
            // user_id is always passed, though the SQL uses it only when the brand filter above
            // was added.
            return db.Query(builder.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id });  
        }
        public void get1021001sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            StringBuilder sb_sql = new StringBuilder();
            // Does the same as get1020101sub_nums: it creates the named table with style costs and
            // the derived discount. The resulting rows go into the u_quotasub merge.
            sb_sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@id AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");
            var my = new List<SqlParameter>();
            SqlParameter sp_nums = new SqlParameter();
            sp_nums.ParameterName = "@type_data_copybillsub_nums";
            sp_nums.SqlDbType = SqlDbType.Structured;
            sp_nums.TypeName = "type_data_copybillsub_nums";
            sp_nums.Value = dt_sub_nums;
            my.Add(sp_nums);
            my.Add(new SqlParameter("@id", (object)id ?? DBNull.Value));
            db.Execute2(sb_sql.ToString(), my);
        }
        public DbArray get1021001sub(DbBase db, string temp)
        {
            // Must run after get1021001sub_nums has created the table named temp.
            string sql = @"select * from " + temp;
            return db.Query(sql);
        }
        public DbArray get1021001stylecode(DbBase db, string id)
        {
            // Returns the quota bill's style rows, with each style row id under the name
            // style_code.
            string sql = "select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_quotastyle WHERE code=@id";
            return db.Query(sql, new { id });
        }
        public void add1021001sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            StringBuilder sb_sql = new StringBuilder();
            // This is the same merge as add1020101sub, here targeting u_quotasub. The flags
            // filter_addnums and filter_refnums choose add, subtract, replace or negate, and
            // filter_refnums alone decides the sign of inserted quantities.
            sb_sql.AppendLine(@"
MERGE dbo.u_quotasub AS aa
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
                    sb_sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                }
                else
                {
                    sb_sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
                }
            }
            else
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sb_sql.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    sb_sql.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }
            // Inserted rows are negated only when filter_refnums is set; for example, an incoming
            // 4 is stored as -4.
            if (!p.CheckParameter("filter_refnums"))
            {
                sb_sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                sb_sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }

            var my = new List<SqlParameter>();
            SqlParameter sp_sub = new SqlParameter();
            sp_sub.ParameterName = "@type_data_copybillsub";
            sp_sub.SqlDbType = SqlDbType.Structured;
            sp_sub.TypeName = "type_data_copybillsub";
            sp_sub.Value = data_sub;
            my.Add(sp_sub);
            my.Add(new SqlParameter("@id", (object)id ?? DBNull.Value));
            db.Execute2(sb_sql.ToString(), my);

        }
        public void clear1021001style(DbBase db, string id)
        {
            // Deletes every quota style row of the bill before the rows are rebuilt from
            // u_quotasub.
            string sql = "delete u_quotastyle where code=@id";
            db.Execute(sql, new { id });
        }
        public DbArray get1021001style(DbBase db, string id)
        {
            // Groups u_quotasub rows per style, summing nums and keeping the highest value of each
            // price and comment. boxid counts from 1 in styleid order.
            var str_sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_quotasub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";
            return db.Query(str_sql, new { id });
        }
        public void add1021001style(DbBase db, object d)
        {
            // Inserts one row into u_quotastyle using the values the caller supplies.
            db.Insert("u_quotastyle", d);
        }
        public DbObject getsummany1021001(DbBase db, string id)
        {
            // Totals from u_quotasub for one bill; a bill with no detail rows gives NULL in every
            // column.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_quotasub where code=@id
             ", new { id });
        }
        public void updatesummany1021001(DbBase db, object data, string code)
        {
            // Writes the given values to the u_quota header whose id equals code.
            db.Update("u_quota", data, new { id = code });
        }
        public void update1021001stylecomment(DbBase db, string id)
        {
            // Pushes style comments from u_quotastyle down to the matching u_quotasub rows of the
            // same bill.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_quotasub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_quotastyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id });
        }
        #endregion
        #region 单据销售带款式尺码
        public DbArray get1021002(DbFactory db, CloudParamEntity p)
        {
            // This list query also calls AddPowerDepot. Its SQL below refers only to #setdpt and
            // #getdpt.
            var builder = new SqlBuilderEntity(db);
            builder.AddPowerSetdpt(p);
            builder.AddPowerGetdpt(p);
            builder.AddPowerDepot(p);
            // Uses the same date-column choice as get1021001: 1 gives chk_date, 2 gives sure_date,
            // and anything else gives cr_date.
            var str_date = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                str_date = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                str_date = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                str_date = "sure_date";
            }
            // Unlike the quota list, the zero-quantity filter is commented out, so bills with
            // znums of 0 or NULL are listed too.
            builder.AppendLine(@"
SELECT a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
FROM u_sell a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE 1 = 1 
--AND ISNULL(a.znums,0)!=0 
AND a." + str_date + " BETWEEN @filter_begdate  AND @filter_enddate");

            // Depot filters apply only to the user types tested here. A user of any other type
            // sees every sell bill in the date range, subject only to the brand filter.
            if (p.UserType == EnumUserType.DEALER || p.UserType == EnumUserType.CLOUD)
            {
                builder.AppendLine(@"
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
            }

            if (p.UserType == EnumUserType.SHOP)
            {
                // A SHOP user on menu 2001010 sees only bills with sure greater than 0. Other SHOP
                // users get the same two depot filters without that condition.
                if (p.MenuId == 2001010)
                {
                    builder.AppendLine(@"AND a.sure > 0 
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
                }
                else
                {
                    builder.AppendLine(@"
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
                }
            }

            // Applies the same brand or empty-pending rule as the quota list, against u_sellstyle
            // and u_sell.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                builder.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_sellstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_sell AS s1 (NOLOCK)
	    LEFT JOIN u_sellstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            builder.AppendLine(@"order by a.cr_date desc;");
            // Returns bills newest first by cr_date, whichever date column was used for the range.
            return db.Query(builder.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id }); 
        }
        public void get1021002sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            StringBuilder sb_sql = new StringBuilder();
            // Builds the named table for a sell bill, with the same discount rule: a NULL or zero
            // x_price gives 1.
            sb_sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@id AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");
            var my = new List<SqlParameter>();
            SqlParameter sp_nums = new SqlParameter();
            sp_nums.ParameterName = "@type_data_copybillsub_nums";
            sp_nums.SqlDbType = SqlDbType.Structured;
            sp_nums.TypeName = "type_data_copybillsub_nums";
            sp_nums.Value = dt_sub_nums;
            my.Add(sp_nums);
            my.Add(new SqlParameter("@id", (object)id ?? DBNull.Value));
            db.Execute2(sb_sql.ToString(), my);
        }
        public DbArray get1021002sub(DbBase db, string temp)
        {
            // Reads the table that get1021002sub_nums created; it must be called after that
            // method.
            string sql = @"select * from " + temp;
            return db.Query(sql);
        }
        public DbArray get1021002stylecode(DbBase db, string id)
        {
            // Returns the sell bill's style rows, with each style row id under the name
            // style_code.
            string sql = "select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_sellstyle WHERE code=@id";
            return db.Query(sql, new { id });
        }
        public void add1021002sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            StringBuilder sb_sql = new StringBuilder();
            // Merges size rows into u_sellsub by bill code and clothing_id. Duplicate clothing_id
            // values in the input that hit one existing row make the MERGE fail.
            sb_sql.AppendLine(@"
MERGE dbo.u_sellsub AS aa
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
                    sb_sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                }
                else
                {
                    sb_sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
                }
            }
            else
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    sb_sql.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    sb_sql.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }
            // With filter_refnums set, inserted rows store the negated quantity; the updated price
            // columns are the same in both branches.
            if (!p.CheckParameter("filter_refnums"))
            {
                sb_sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                sb_sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }

            var my = new List<SqlParameter>();
            SqlParameter sp_sub = new SqlParameter();
            sp_sub.ParameterName = "@type_data_copybillsub";
            sp_sub.SqlDbType = SqlDbType.Structured;
            sp_sub.TypeName = "type_data_copybillsub";
            sp_sub.Value = data_sub;
            my.Add(sp_sub);
            my.Add(new SqlParameter("@id", (object)id ?? DBNull.Value));
            db.Execute2(sb_sql.ToString(), my);

        }
        public void clear1021002style(DbBase db, string id)
        {
            // Deletes every sell style row of the bill before the rows are rebuilt.
            string sql = "delete u_sellstyle where code=@id";
            db.Execute(sql, new { id });
        }
        public DbArray get1021002style(DbBase db, string id)
        {
            // Groups u_sellsub rows per style the same way as for the other two bill kinds.
            var str_sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_sellsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";
            return db.Query(str_sql, new { id });
        }
        public void add1021002style(DbBase db, object d)
        {
            // Inserts one row into u_sellstyle using the values the caller supplies.
            db.Insert("u_sellstyle", d);
        }
        public DbObject getsummany1021002(DbBase db, string id)
        {
            // Totals from u_sellsub; for example, rows (nums 1, j_cost 50) and (nums 4, j_cost 50)
            // give jcsums 250.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_sellsub where code=@id
             ", new { id });
        }
        public void updatesummany1021002(DbBase db, object data, string code)
        {
            // Writes the given values to the u_sell header whose id equals code.
            db.Update("u_sell", data, new { id = code });
        }
        public void update1021002stylecomment(DbBase db, string id)
        {
            // Copies comments from u_sellstyle onto the u_sellsub rows of the same bill that point
            // to them through style_code.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_sellsub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_sellstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id });
        }
        #endregion
    }
}
