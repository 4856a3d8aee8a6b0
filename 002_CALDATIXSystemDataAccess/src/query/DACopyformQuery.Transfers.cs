/*
 * Builds and runs the SQL for listing and copying transfer-type bills. Three list queries cover
 * u_moveplan (one per d_type), u_move and u_msell, and a fourth over u_msell ends the file. Each
 * filters on a chosen date column, on the department permission tables, and optionally on the
 * user's style brands. For u_moveplan and u_move, a set of helpers copies detail lines into a
 * bill. A sub_nums method expands a table-valued parameter into a named temp table, and the
 * matching sub method reads it back. add…sub merges lines into the sub table, and
 * clear/get/add…style rebuild the per-style rows from those lines. getsummany and updatesummany
 * recompute the header totals, and update…stylecomment pushes style comments down to the lines.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.DataAccess.query
{
    public partial class DACopyformQuery
    {
        /// <summary>
        /// Lists u_moveplan bills with d_type 0 and a non-zero znums. The EXISTS checks read
        /// #setdpt and #getdpt, so the text added by the two AddPower calls must come first in the
        /// same builder.
        /// </summary>
        public DbArray get1022001(DbFactory db, CloudParamEntity p)
        {
            var sba = new SqlBuilderEntity(db);
            sba.AddPowerSetdpt(p);
            sba.AddPowerGetdpt(p);
            // filter_date_index picks the column that BETWEEN compares: 0 gives cr_date, 1 gives
            // chk_date, 2 gives sure_date, and any other value keeps cr_date. Only these fixed
            // names are ever concatenated into the SQL.
            var convert_date = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                convert_date = "cr_date";
            }

            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                convert_date = "chk_date";
            }

            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                convert_date = "sure_date";
            }

            // The date bounds are bound as parameters. BETWEEN includes both ends, so a bill dated
            // exactly on @filter_enddate is kept.
            sba.AppendLine(@"
select a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_moveplan a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0 and a.d_type = 0
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + convert_date + @" BETWEEN @filter_begdate  AND @filter_enddate");

            // With system parameter P1002033 on, a bill passes if at least one of its
            // u_moveplanstyle rows has a style whose brand is selected for @user_id. A bill also
            // passes if it is a d_type 0, states 0 bill with no style rows at all. For example, a
            // bill whose style rows all belong to unselected brands is dropped, and a states 1
            // bill with no style rows is dropped too.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                // 启用款式权限控制
                sba.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_moveplanstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_moveplan AS s1 (NOLOCK)
	    LEFT JOIN u_moveplanstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 0 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            // Newest bills come first. The trailing semicolon ends the batch statement.
            sba.AppendLine(@"order by a.cr_date desc;");

            // @user_id is bound even when the style block was not appended, and an unused
            // parameter is harmless. The filter values go through as raw Value objects.
            var it = new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id };
            return db.Query(sba.ToSql(), it);
        }

        /// <summary>
        /// Same listing as get1022001 but for d_type 1. The d_type 1 filter is repeated inside the
        /// style-permission fallback, so bills without style rows are judged among d_type 1 bills.
        /// </summary>
        public DbArray get1022002(DbFactory db, CloudParamEntity p)
        {
            var sba = new SqlBuilderEntity(db);
            sba.AddPowerSetdpt(p);
            sba.AddPowerGetdpt(p);
            var convert_date = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                convert_date = "cr_date";
            }

            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                convert_date = "chk_date";
            }

            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                convert_date = "sure_date";
            }

            sba.AppendLine(@"
select a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_moveplan a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0 and a.d_type = 1
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + convert_date + @" BETWEEN @filter_begdate  AND @filter_enddate");

            if (p.SystemParams.GetBoolean("P1002033"))
            {
                // 启用款式权限控制
                sba.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_moveplanstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_moveplan AS s1 (NOLOCK)
	    LEFT JOIN u_moveplanstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 1 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            sba.AppendLine(@"order by a.cr_date desc;");

            var it = new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id };
            return db.Query(sba.ToSql(), it);
        }

        public void get1022001sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            var sb = new StringBuilder();
            sb.AppendLine(@"
SELECT dbo.func_newid() AS id,@id AS code,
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

            List<SqlParameter> param = new List<SqlParameter>();
            SqlParameter p_inuv_select_style_nums = new SqlParameter();
            p_inuv_select_style_nums.ParameterName = "@type_data_copybillsub_nums";
            p_inuv_select_style_nums.SqlDbType = SqlDbType.Structured;
            p_inuv_select_style_nums.TypeName = "type_data_copybillsub_nums";
            p_inuv_select_style_nums.Value = dt_sub_nums;
            param.Add(p_inuv_select_style_nums);
            // A null id is sent as DBNull, so every copied row then gets a NULL code.
            param.Add(new SqlParameter("@id", (object)id ?? DBNull.Value));
            db.Execute2(sb.ToString(), param);
        }

        /// <summary>
        /// Returns every row of the temp table filled by get1022001sub_nums, so the same temp name
        /// must be passed and the table must still exist on this connection.
        /// </summary>
        public DbArray get1022001sub(DbBase db, string temp)
        {
            var sql = "select * from " + temp;
            return db.Query(sql);
        }

        /// <summary>
        /// Returns the bill's style rows with their id renamed style_code, alongside both price
        /// sets.
        /// </summary>
        public DbArray get1022001stylecode(DbBase db, string id)
        {
            var sql = @"select style_id,id AS style_code,x_price,discount,s_price,get_x_price,get_discount,get_s_price FROM dbo.u_moveplanstyle WHERE code=@id";
            var it = new { id = id };
            return db.Query(sql, it);
        }

        public void add1022001sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            var sb = new StringBuilder();
            sb.AppendLine(@"
MERGE dbo.u_moveplansub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,
           a.x_price,a.discount,a.s_price,a.get_x_price,a.get_discount,a.get_s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@code AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");
            // filter_addnums chooses accumulate or replace, and filter_refnums flips the sign.
            // With an existing 5 and an incoming 3: add on and ref off gives 8, add on and ref on
            // gives 2, add off and ref off gives 3, add off and ref on gives -3. ISNULL makes a
            // missing side count as 0.
            if (p.CheckParameter("filter_addnums"))
            {
                if (p.CheckParameter("filter_refnums") == false)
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
                if (p.CheckParameter("filter_refnums") == false)
                {
                    sb.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    sb.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }
            // On a match, both branches overwrite prices, discounts and comment from the source.
            // Unmatched lines are inserted with a new id; under filter_refnums, nums is stored as
            // -1 * bb.nums. The insert has no ISNULL, so a null nums stays null.
            if (p.CheckParameter("filter_refnums") == false)
            {
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,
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
                sb.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,
aa.get_x_price = bb.get_x_price,aa.get_discount = bb.get_discount,aa.get_s_price = bb.get_s_price,
aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,
       discount,s_price,get_x_price,get_discount,get_s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,
      bb.discount,bb.s_price,bb.get_x_price,bb.get_discount,bb.get_s_price,bb.comment);");
            }

            List<SqlParameter> param = new List<SqlParameter>();
            SqlParameter p_inuv_select_style_nums = new SqlParameter();
            p_inuv_select_style_nums.ParameterName = "@type_data_copybillsub";
            p_inuv_select_style_nums.SqlDbType = SqlDbType.Structured;
            p_inuv_select_style_nums.TypeName = "type_data_copybillsub";
            p_inuv_select_style_nums.Value = data_sub;
            param.Add(p_inuv_select_style_nums);
            param.Add(new SqlParameter("@code", (object)id ?? DBNull.Value));
            db.Execute2(sb.ToString(), param);
        }

        /// <summary>
        /// Removes every style row of the bill. Rebuilding with get1022001style and add1022001style
        /// without this step would leave the old rows beside the new ones.
        /// </summary>
        public void clear1022001style(DbBase db, string id)
        {
            var sql = @"delete u_moveplanstyle where code=@id";
            var it = new { id = id };
            db.Execute(sql, it);
        }

        /// <summary>
        /// Collapses the sub lines into one row per style. nums is summed, and every other value
        /// takes MAX, so when lines of one style carry different prices the largest one is
        /// reported. boxid numbers the styles 1, 2, 3… in styleid order, and id is the largest
        /// style_code among the lines.
        /// </summary>
        public DbArray get1022001style(DbBase db, string id)
        {
            var sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price, 
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment,
    MAX(a.get_x_price) as get_x_price,MAX(a.get_s_price) as get_s_price,MAX(a.get_discount) as get_discount
FROM u_moveplansub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";
            var it = new { id = id };
            return db.Query(sql, it);
        }

        /// <summary>
        /// Inserts the object d as one row of u_moveplanstyle.
        /// </summary>
        public void add1022001style(DbBase db, object d)
        {
            db.Insert("u_moveplanstyle", d);
        }

        /// <summary>
        /// Recomputes the bill totals from its sub lines. Each money total is the sum of nums ×
        /// unit price, so lines (2 at s_price 50) and (3 at s_price 40) give znums 5 and spsums
        /// 220. With no lines the aggregate still returns one row, with every total NULL.
        /// </summary>
        public DbObject getsummany1022001(DbBase db, string id)
        {
            var sql = "select sum(nums) as znums,sum(nums*s_price) as spsums,\r\n" +
                "sum(nums*j_cost) as jcsums,sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums,\r\n" +
                "sum(nums*get_x_price) AS getxpsums,sum(nums*get_s_price) AS getspsums \r\n" +
                "from u_moveplansub where code=@id";
            return db.QueryItem(sql, new { id = id });
        }

        /// <summary>
        /// Writes the totals object onto the u_moveplan row whose id equals code.
        /// </summary>
        public void updatesummany1022001(DbBase db, object data, string code)
        {
            db.Update("u_moveplan", data, new { id = code });
        }

        public void update1022001stylecomment(DbBase db, string id)
        {
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_moveplansub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_moveplanstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id = id });
        }

        /// <summary>
        /// Lists u_move bills with a non-zero znums on the chosen date column. Unlike the plan
        /// listings it has no d_type filter and also calls AddPowerDepot.
        /// </summary>
        public DbArray get1022003(DbFactory db, CloudParamEntity p)
        {
            var sba = new SqlBuilderEntity(db);
            sba.AddPowerSetdpt(p);
            sba.AddPowerGetdpt(p);
            sba.AddPowerDepot(p);
            var convert_date = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                convert_date = "cr_date";
            }

            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                convert_date = "chk_date";
            }

            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                convert_date = "sure_date";
            }

            sba.AppendLine(@"
SELECT a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
FROM u_move a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE ISNULL(a.znums,0)!=0
AND a." + convert_date + @" BETWEEN @filter_begdate  AND @filter_enddate");
            // The department EXISTS checks are appended only for 总部, 分公司 and 专卖店 users. Any other
            // user type gets no department filter here.
            if (p.UserType == EnumUserType.总部 || p.UserType == EnumUserType.分公司)
            {
                sba.AppendLine(@"
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
            }

            // For 专卖店 users, menu 2001007 additionally keeps only bills with sure > 0; other menus
            // get just the department checks.
            if (p.UserType == EnumUserType.专卖店)
            {
                if (p.MenuId == 2001007)
                {
                    sba.AppendLine(@"AND a.sure > 0 
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
                }
                else
                {
                    sba.AppendLine(@"
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
                }
            }

            // Same brand rule as the plan listings but over u_movestyle. The fallback accepts any
            // states 0 u_move bill that has no style rows.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                // 启用款式权限控制
                sba.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_movestyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_move AS s1 (NOLOCK)
	    LEFT JOIN u_movestyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            sba.AppendLine(@"order by a.cr_date desc;");

            // depot_id is bound alongside the date bounds and user_id.
            var it = new { depot_id = p.Depot_Id, filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id };
            return db.Query(sba.ToSql(), it);
        }

        /// <summary>
        /// Works like get1022001sub_nums but yields only one price set, with no get_ columns. The
        /// temp table it creates must not already exist.
        /// </summary>
        public void get1022003sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            var sb = new StringBuilder();
            sb.AppendLine(@"
SELECT dbo.func_newid() AS id,@id AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");

            List<SqlParameter> param = new List<SqlParameter>();
            SqlParameter p_inuv_select_style_nums = new SqlParameter();
            p_inuv_select_style_nums.ParameterName = "@type_data_copybillsub_nums";
            p_inuv_select_style_nums.SqlDbType = SqlDbType.Structured;
            p_inuv_select_style_nums.TypeName = "type_data_copybillsub_nums";
            p_inuv_select_style_nums.Value = dt_sub_nums;
            param.Add(p_inuv_select_style_nums);
            param.Add(new SqlParameter("@id", (object)id ?? DBNull.Value));
            db.Execute2(sb.ToString(), param);
        }

        /// <summary>
        /// Reads back the temp table created by get1022003sub_nums under the same name.
        /// </summary>
        public DbArray get1022003sub(DbBase db, string temp)
        {
            var sql = "select * from " + temp;
            return db.Query(sql);
        }

        /// <summary>
        /// Returns the u_movestyle rows of the bill with id as style_code, carrying only x_price,
        /// discount and s_price.
        /// </summary>
        public DbArray get1022003stylecode(DbBase db, string id)
        {
            var sql = @"select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_movestyle WHERE code=@id";
            var it = new { id = id };
            return db.Query(sql, it);
        }

        /// <summary>
        /// Merges into u_movesub using the same quantity matrix as add1022001sub. For example, with
        /// ref on and add off, existing 5 and incoming 3 become -3. Only the single price set and
        /// comment are overwritten or inserted.
        /// </summary>
        public void add1022003sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            var sb = new StringBuilder();
            sb.AppendLine(@"
MERGE dbo.u_movesub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@code AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");
            if (p.CheckParameter("filter_addnums"))
            {
                if (p.CheckParameter("filter_refnums") == false)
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
                if (p.CheckParameter("filter_refnums") == false)
                {
                    sb.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    sb.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }

            if (p.CheckParameter("filter_refnums") == false)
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
            }

            List<SqlParameter> param = new List<SqlParameter>();
            SqlParameter p_inuv_select_style_nums = new SqlParameter();
            p_inuv_select_style_nums.ParameterName = "@type_data_copybillsub";
            p_inuv_select_style_nums.SqlDbType = SqlDbType.Structured;
            p_inuv_select_style_nums.TypeName = "type_data_copybillsub";
            p_inuv_select_style_nums.Value = data_sub;
            param.Add(p_inuv_select_style_nums);
            param.Add(new SqlParameter("@code", (object)id ?? DBNull.Value));
            db.Execute2(sb.ToString(), param);
        }

        /// <summary>
        /// Deletes all u_movestyle rows of the bill, ahead of rebuilding them from the lines.
        /// </summary>
        public void clear1022003style(DbBase db, string id)
        {
            var sql = @"delete u_movestyle where code=@id";
            var it = new { id = id };
            db.Execute(sql, it);
        }

        /// <summary>
        /// Groups u_movesub lines per style: nums is summed, other columns take their MAX, and
        /// boxid follows styleid order.
        /// </summary>
        public DbArray get1022003style(DbBase db, string id)
        {
            var sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_movesub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";
            var it = new { id = id };
            return db.Query(sql, it);
        }

        /// <summary>
        /// Inserts the object d as one row of u_movestyle.
        /// </summary>
        public void add1022003style(DbBase db, object d)
        {
            db.Insert("u_movestyle", d);
        }

        /// <summary>
        /// Totals for a u_move bill through db.Single, without the get_ totals. An empty bill gives
        /// NULL sums.
        /// </summary>
        public DbObject getsummany1022003(DbBase db, string id)
        {
            var it = new
            {
                id = id
            };
            var sql = @"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_movesub where code=@id
             ";
            return db.Single(sql, it);
        }

        /// <summary>
        /// Writes the totals object onto the u_move row whose id equals code.
        /// </summary>
        public void updatesummany1022003(DbBase db, object data, string code)
        {
            db.Update("u_move", data, new { id = code });
        }

        /// <summary>
        /// Pushes each u_movestyle comment onto the bill's u_movesub lines that share its
        /// style_code; unmatched lines are left alone.
        /// </summary>
        public void update1022003stylecomment(DbBase db, string id)
        {
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_movesub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_movestyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id = id });
        }

        /// <summary>
        /// Lists u_msell bills with a non-zero znums. Its department, menu and style-brand rules
        /// mirror get1022003, with menu 2001009 requiring sure &gt; 0 for 专卖店 users.
        /// </summary>
        public DbArray get1022005(DbFactory db, CloudParamEntity p)
        {
            var sba = new SqlBuilderEntity(db);
            sba.AddPowerSetdpt(p);
            sba.AddPowerGetdpt(p);
            sba.AddPowerDepot(p);
            var convert_date = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                convert_date = "cr_date";
            }

            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                convert_date = "chk_date";
            }

            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                convert_date = "sure_date";
            }

            sba.AppendLine(@"
SELECT a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
FROM u_msell a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE ISNULL(a.znums,0)!=0
AND a." + convert_date + @" BETWEEN @filter_begdate  AND @filter_enddate");
            if (p.UserType == EnumUserType.总部 || p.UserType == EnumUserType.分公司)
            {
                sba.AppendLine(@"
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
            }

            if (p.UserType == EnumUserType.专卖店)
            {
                if (p.MenuId == 2001009)
                {
                    sba.AppendLine(@"AND a.sure > 0 
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
                }
                else
                {
                    sba.AppendLine(@"
AND EXISTS(SELECT 1 FROM #setdpt t1 WHERE a.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
                }
            }

            // The style-brand check runs against u_msellstyle. The fallback keeps states 0 u_msell
            // bills that have no style rows.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                // 启用款式权限控制
                sba.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_msellstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_msell AS s1 (NOLOCK)
	    LEFT JOIN u_msellstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            sba.AppendLine(@"order by a.cr_date desc;");

            // Newest bills come first, and the parameters match those bound in get1022003.
            var it = new { depot_id = p.Depot_Id, filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id };
            return db.Query(sba.ToSql(), it);
        }
    }
}
