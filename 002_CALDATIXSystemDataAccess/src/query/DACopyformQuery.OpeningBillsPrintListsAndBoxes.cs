/*
 * Runs SQL Server reads and writes for allocation bills, for the lists shown before printing
 * several transfer and sell bills, and for the boxes of outbound sells. Allocation lines are
 * merged into u_inventorysub from a table-valued parameter, regrouped per style, totalled, and
 * written back to the header through separate methods that the caller calls in turn. The
 * print-list queries share one pattern: a date column picked by filter_date_index, depot limits
 * read from temp tables, and an optional brand filter switched on by the P1002033 system
 * parameter. The box methods copy boxes and their lines from bill to bill and recompute box and
 * pick-list totals from the stored rows.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using System.Collections.Generic;
using Cloud.Public;
using Cloud.Public.Entity;


namespace CALDATIX.System.DataAccess.query
{
    public partial class DACopyformQuery
    {
        /// <summary>
        /// 复制配货单表身
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void add1020114sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            // The MERGE is built in pieces: a fixed head, then one of four SET expressions for
            // nums, then one of two tails that differ only in the sign of the inserted quantity.
            var Sql = new StringBuilder();
            // Target rows match only when they belong to bill @id and share the incoming
            // clothing_id, so lines of other bills are never touched. With no WHEN NOT MATCHED BY
            // SOURCE clause, existing lines absent from data_sub stay as they are. If data_sub
            // holds two rows for a clothing_id that already exists, SQL Server rejects the MERGE,
            // since one target row may be updated only once per statement.
            Sql.AppendLine(@"
MERGE dbo.u_inventorysub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@id AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");
            // The two flags give four outcomes for an existing line. Existing 5 and incoming 3
            // give 8 with filter_addnums alone, 2 with both flags, 3 with neither and -3 with
            // filter_refnums alone. ISNULL makes a missing count act as 0.
            if (p.CheckParameter("filter_addnums"))
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    Sql.AppendLine(@"UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                }
                else
                {
                    Sql.AppendLine(@"UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
                }
            }
            else
            {
                if (!p.CheckParameter("filter_refnums"))
                {
                    Sql.AppendLine(@"UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                }
                else
                {
                    Sql.AppendLine(@"UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
                }
            }
            // Whichever nums rule was chosen, prices, discount and comment always take the
            // incoming values. New lines get an id from dbo.func_newid(), and their nums are
            // negated when filter_refnums is set, matching the sign used for updates.
            if (!p.CheckParameter("filter_refnums"))
            {
                Sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            else
            {
                Sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            }
            // The DataTable travels as a structured parameter. TypeName must name the server's
            // table type, and data_sub's columns must line up with that type's columns by
            // position.
            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            SqlParameter parameter = new SqlParameter();
            parameter.ParameterName = "@type_data_copybillsub";
            parameter.SqlDbType = SqlDbType.Structured;
            parameter.TypeName = "type_data_copybillsub";
            parameter.Value = data_sub;
            sqlParameters.Add(parameter);
            SqlParameter idParameter = new SqlParameter("@id", id ?? string.Empty);
            sqlParameters.Add(idParameter);

            // Execute2 takes the parameter list directly, because the table-valued parameter needs
            // the explicit SqlDbType and TypeName set above.
            db.Execute2(Sql.ToString(),sqlParameters); 
        }
        /// <summary>
        /// 清除配货单的款号表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void clear1020114style(DbBase db, string id)
        {
            // Removes every per-style row of bill @id, so a fresh set can be written without
            // leaving stale styles.
            string sql = "delete u_inventorystyle where code=@id";
            db.Execute(sql, new { id = id });

        }
        /// <summary>
        /// 查询配货的款号结果表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbArray get1020114style(DbBase db, string id)
        {
            // Collapses the bill's item lines to one row per style. nums is summed, while MAX
            // picks one value per style for prices, discount and comment when the lines differ.
            // boxid is a running number 1, 2, 3… in styleid order, and id carries the style_code,
            // which update1020114stylecomment later joins against.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_inventorysub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";
            return db.Query(sql, new {id= id });
        }
        /// <summary>
        /// 插入配货的款号结果表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="d"></param>
        public  void add1020114style(DbBase db, object d)
        {
            // Inserts one per-style row. The shape of d must fit the columns of u_inventorystyle.
            db.Insert("u_inventorystyle", d);
        }

        /// <summary>
        /// 获取配货单表头汇总数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject getsummany1020114(DbBase db, string id)
        {
            // Weighted totals over all lines of the bill. Lines (nums 2, s_price 10) and (nums 3,
            // s_price 20) give znums 5 and spsums 2×10+3×20 = 80. A bill with no lines still
            // returns one row, with every sum NULL.
            string sql = @"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_inventorysub where code=@id
             ";
            return db.Single(sql, new { id = id });
        }
        /// <summary>
        /// 更新配货的表头物料总电数\数量\成本
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void updatesummany1020114(DbBase db, object data, string code)
        {
            // Writes the totals onto the header row whose id equals code. Usually data is the row
            // returned by getsummany1020114.
            db.Update("u_inventory", data, new { id = code });
        }
        /// <summary>
        /// 更新配货单表身的备注
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void update1020114stylecomment(DbBase db, string id)
        {
            // Copies each per-style comment back onto every item line of that style. Lines match
            // when their style_code equals the style row's id. Lines whose style has no row in
            // u_inventorystyle keep their own comment.
            string sql = @"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_inventorysub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_inventorystyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id";
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// 配货单(u_selljh 打印前面的选择单【1020127】打印)
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get1021028(DbFactory db, CloudParamEntity p)
        {
            // The AddPower calls on s come before any query text. The EXISTS clauses below read
            // #getdpt and #dpt, which this method does not create itself.
            SqlBuilderEntity s = new SqlBuilderEntity(db);
            s.AddPowerGetdpt(p);
            s.AddPowerDepot(p);
            string fittercolumn = "cr_date";
            // Index 0, 1 and 2 pick cr_date, chk_date and sure_date. Any other value leaves
            // cr_date. The column name is pasted into the SQL text, so it can only be one of these
            // three fixed strings.
            if (p.Get("filter_date_index").AsInt32==0)
            {
                fittercolumn = "cr_date";
            }
           if (p.Get("filter_date_index").AsInt32==1)
            {
                fittercolumn = "chk_date";
            }
           if (p.Get("filter_date_index").AsInt32==2)
            {
                fittercolumn = "sure_date";
            }
            // Lists confirmed bills (sure > 0) with a non-zero total quantity whose receiving
            // depot has d_type below 79, within the chosen date range.
            s.AppendLine(@"select a.id,a.code,a.selltype,b.depotid setdepotid,b.s_name AS setdepot_name,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
FROM dbo.u_selljh a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id = c.id
WHERE a.sure > 0 
AND ISNULL(a.znums,0) != 0
AND c.d_type < 79
AND a." + fittercolumn + " BETWEEN @filter_begdate AND @filter_enddate");
            // Agent merchant and agent joint users see only bills whose receiving depot is in
            // #getdpt, and shop users only those in #dpt. Other user types get no depot limit from
            // these clauses.
            if (p.UserType == EnumUserType.AGENTMERCHANT || p.UserType == EnumUserType.AGENTJOINT)
            {
                s.AppendLine(@"AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id = t2.id)");
            }
            if (p.UserType == EnumUserType.SHOP)
            {
                s.AppendLine(@"AND EXISTS(SELECT 1 FROM #dpt t1 WHERE a.depot_id = t1.id)");
            }
            // With P1002033 on, a bill passes if any of its lines has a style whose brand is
            // selected for the user. It also passes if it has states 0 and no lines at all, which
            // is what the LEFT JOIN with a blank s2.id detects.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                s.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM (SELECT s.code,c.style_id FROM dbo.u_selljhsub AS s (NOLOCK) INNER JOIN dbo.b_clothing AS c ON s.clothing_id = c.id) AS k1
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_selljh AS s1 (NOLOCK)
	    LEFT JOIN u_selljhsub AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            s.AppendLine(@"ORDER BY a.cr_date DESC;");
            // depotid is passed along with the other values, though the text built above refers
            // only to the dates and @user_id.
            return db.Query(s.ToSql(), new { depotid = p.Depot_Id, filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id });
        }
        /// <summary>
        /// 调出申请单[1030011]打印前面的选择单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get3001001(DbFactory db, CloudParamEntity p)
        {
            SqlBuilderEntity s = new SqlBuilderEntity(db);
            s.AddPowerDepot(p);
            // Same date-column choice as in get1021028: 0, 1 or 2 map to cr_date, chk_date or
            // sure_date, and anything else falls back to cr_date.
            string fittercolumn = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                fittercolumn = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                fittercolumn = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                fittercolumn = "sure_date";
            }
            // Picks u_indent rows with d_type 0 and ds_type 1 between depots with different
            // parentid values, limited to receiving depots in #dpt. get3001002 differs only in
            // using d_type 1.
            s.AppendLine(@"
SELECT a.id,a.code,a.selltype,b.depotid AS setdepotid,b.s_name AS setdepot_name,
	   c.depotid,c.s_name AS depot_name,a.znums,a.xpsums,
	   a.cr_name,a.cr_date,a.comment,a.bill
FROM u_indent a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE ISNULL(a.znums,0)!=0 
AND a.d_type = 0 
AND a.ds_type = 1 
AND b.parentid != c.parentid
AND EXISTS(SELECT 1 FROM #dpt t2 WHERE a.depot_id=t2.id)
AND a." + fittercolumn + " BETWEEN @filter_begdate AND @filter_enddate");
            if(p.SystemParams.GetBoolean("P1002033"))
            {
                // Here the brand check reads u_indentstyle. The no-lines branch repeats the d_type
                // and ds_type conditions, so an empty bill of another kind cannot satisfy it.
                s.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_indentstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_indent AS s1 (NOLOCK)
	    LEFT JOIN u_indentstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 0 AND s1.ds_type = 1 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            s.AppendLine(@"ORDER BY a.cr_date DESC;");
            return db.Query(s.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id });
        }
        /// <summary>
        /// 调入申请单[1030012]打印前面的选择单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get3001002(DbFactory db, CloudParamEntity p)
        {
            SqlBuilderEntity s = new SqlBuilderEntity(db);
            s.AddPowerDepot(p);
            // Same date-column choice: 0, 1 or 2 give cr_date, chk_date or sure_date, with cr_date
            // as the default.
            string fittercolumn = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                fittercolumn = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                fittercolumn = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                fittercolumn = "sure_date";
            }
            // The d_type 1 counterpart of get3001001. The same depot-parent and #dpt conditions
            // apply, and the brand clause below checks d_type 1 as well.
            s.AppendLine(@"
SELECT a.id,a.code,a.selltype,b.depotid AS setdepotid,
       b.s_name AS setdepot_name,c.depotid,c.s_name AS depot_name,a.znums,a.xpsums,
	   a.cr_name,a.cr_date,a.comment,a.bill
FROM u_indent a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE ISNULL(a.znums,0)!=0 
AND a.d_type = 1 
AND a.ds_type = 1 
AND b.parentid!=c.parentid
AND EXISTS(SELECT 1 FROM #dpt t2 WHERE a.depot_id=t2.id)
AND a." + fittercolumn + " BETWEEN @filter_begdate  AND @filter_enddate");
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                s.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_indentstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_indent AS s1 (NOLOCK)
	    LEFT JOIN u_indentstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 1 AND s1.ds_type = 1 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            s.AppendLine(@"ORDER BY a.cr_date DESC;");
            return db.Query(s.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id });
        }
        /// <summary>
        /// 批条单[1030021]打印前面的选择单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get3001003(DbFactory db, CloudParamEntity p)
        {
            SqlBuilderEntity s = new SqlBuilderEntity(db);
            s.AddPowerDepot(p);
            // Same date-column choice: 0, 1 or 2 give cr_date, chk_date or sure_date, with cr_date
            // as the default.
            string fittercolumn = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                fittercolumn = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                fittercolumn = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                fittercolumn = "sure_date";
            }
            // Unlike the u_indent lists, this one is limited by the sending depot (setdepot_id) in
            // #dpt, not the receiving one.
            s.AppendLine(@"
SELECT a.id,a.code,a.selltype,b.depotid AS setdepotid,b.s_name AS setdepot_name,
	   c.depotid,c.s_name AS depot_name,a.znums,a.xpsums,
	   a.cr_name,a.cr_date,a.comment, a.bill
FROM u_outindentsq a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE ISNULL(a.znums,0)!=0 
AND b.parentid != c.parentid
AND EXISTS(SELECT 1 FROM #dpt t2 WHERE a.setdepot_id=t2.id)
AND a." + fittercolumn + " BETWEEN @filter_begdate AND @filter_enddate");
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                // The brand check reads u_outindentsqstyle. Its no-lines branch keeps only the
                // states 0 condition.
                s.AppendLine(@"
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
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }
            s.AppendLine(@"ORDER BY a.cr_date DESC;");
            return db.Query(s.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id });
        }
        /// <summary>
        /// 批条收货单[1030022]打印前面的选择单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get3001004(DbFactory db, CloudParamEntity p)
        {
            SqlBuilderEntity s = new SqlBuilderEntity(db);
            s.AddPowerDepot(p);
            // Same date-column choice: 0, 1 or 2 give cr_date, chk_date or sure_date, with cr_date
            // as the default.
            string fittercolumn = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                fittercolumn = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                fittercolumn = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                fittercolumn = "sure_date";
            }
            // Same shape as get3001003, applied to u_outindentset and its style table, and also
            // limited by the sending depot in #dpt.
            s.AppendLine(@"
select a.id, a.code, a.selltype, b.depotid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_outindentset a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where ISNULL(a.znums,0)!=0 and b.parentid!=c.parentid
AND EXISTS(SELECT 1 FROM #dpt t2 WHERE a.setdepot_id=t2.id)
AND a." + fittercolumn + " BETWEEN @filter_begdate  AND @filter_enddate");
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                s.AppendLine(@"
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
            s.AppendLine(@"order by a.cr_date desc;");
            return db.Query(s.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id });
        }
        /// <summary>
        /// 配货出库单[1030031]打印前面的选择单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get3001031(DbFactory db, CloudParamEntity p)
        {
            SqlBuilderEntity s = new SqlBuilderEntity(db);
            s.AddPowerDepot(p);
            // Same date-column choice: 0, 1 or 2 give cr_date, chk_date or sure_date, with cr_date
            // as the default.
            string fittercolumn = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                fittercolumn = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                fittercolumn = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                fittercolumn = "sure_date";
            }
            // Returns every u_sell column plus depot names, a WMS state name and fcfs_nums, the
            // summed d_nums from u_tmtake for the bill. fcfs_nums is NULL when u_tmtake has no
            // rows for it. The INNER JOIN to b_merchant drops sells whose setmerchant_id has no
            // merchant row.
            s.AppendLine(@"
SELECT a.* ,f.wms_name,b.depotid AS setdepotid,b.s_name AS setdepot_name,c.depotid AS depotid,
       c.s_name AS depot_name,ufr.fcfs_nums fcfs_nums
FROM dbo.u_sell a
INNER JOIN dbo.b_depot b ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot c ON a.depot_id = c.id
LEFT JOIN (select t1.code,SUM(d_nums) AS fcfs_nums from u_tmtake t1 GROUP BY code) AS ufr ON ufr.code=a.id
LEFT JOIN dbo.view_wms_states f ON f.wms_states = a.wms_states
INNER JOIN dbo.b_merchant b1 ON a.setmerchant_id=b1.id
--查询总部的发货收货
WHERE a.sure > 0 and b.parentid!=c.parentid
AND EXISTS(SELECT 1 FROM #dpt t2 WHERE a.depot_id=t2.id)
AND a." + fittercolumn + " BETWEEN @filter_begdate AND @filter_enddate");
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                s.AppendLine(@"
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
            s.AppendLine(@"order by a.cr_date desc;");
            return db.Query(s.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = p.User_Id });
        }
        #region 配货出库
        /// <summary>
        /// 查询主单箱号
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool CheckTmbox(DbBase db, string id)
        {
           // True when at least one box row points at bill @id through cz_id.
           StringBuilder s=new StringBuilder();
            s.AppendLine(@"SELECT TOP 1 1 FROM dbo.u_tmbox WHERE cz_id = @id");
            return db.ExistsSql(s.ToString(),new { id = id});
        }

        /// <summary>
        /// 查询单据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="table"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetBillInfo(DbBase db, string table, string id)
        {
            StringBuilder Sql = new StringBuilder();
            // The table name is pasted into the text as given, so the caller picks which bill
            // table is read. Only the row id is a parameter.
            Sql.AppendLine("SELECT * FROM "+ table + " AS a WHERE a.id = @id");
            return db.QueryItem(Sql.ToString(),new {id = id });
        }
        /// <summary>
        /// 查询最大箱号
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetTmsellbox(DbBase db, string id)
        {
            StringBuilder Sql = new StringBuilder();
            // Returns the highest box number on the bill, or 0 when it has none. Boxes 1, 2 and 3
            // give 3, and no boxes give 0, so adding 1 yields the next free number.
            Sql.AppendLine("SELECT isnull(max(sellbox),0) sellbox FROM u_tmbox  WHERE cz_id = @id");
            return db.QueryItem(Sql.ToString(), new { id = id });
        }
        /// <summary>
        /// 查询单据的箱号
        /// </summary>
        /// <param name="db"></param>
        /// <param name="copy_id"></param>
        /// <returns></returns>
        public DbArray GetTmBox(DbBase db, string copy_id)
        {
            StringBuilder Sql=new StringBuilder();
            Sql.AppendLine("SELECT * FROM u_tmbox AS a WHERE a.cz_id = @copy_id");
            return db.Query(Sql.ToString(),new { copy_id = copy_id});
        }
        /// <summary>
        /// 增加转入箱号
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        public void AddTmBox(DbBase db, object data)
        {
             // Inserts one box header. The shape of data must fit the columns of u_tmbox.
             db.Insert("u_tmbox",data);
        }
        /// <summary>
        /// 增加转入箱号明细
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="new_id"></param>
        public void AddTmBoxSub(DbBase db, string id, string new_id)
        {
            StringBuilder Sql = new StringBuilder();
            // Duplicates every line of box @id under box @new_id, each with a fresh id from
            // dbo.func_id(). The new box's znums is left as is until UpdateBoxSummary is run for
            // @new_id.
            Sql.AppendLine(@"
INSERT INTO dbo.u_tmboxsub ( id,code,clothing_id,nums)
SELECT dbo.func_id() AS id,@new_id AS code,a.clothing_id,a.nums 
FROM dbo.u_tmboxsub AS a
WHERE a.code = @id");
            db.Execute(Sql.ToString(),new { id = id, new_id = new_id});
        }
        /// <summary>
        /// 查找发货单表身是否存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable EistsTmbox(DbBase db, string id)
        {
            // Returns all pick-list rows for bill @id. An empty table means none exists yet, which
            // is when EditSellpickSummary should be called with "insert".
            string sql = "select * from u_sellpick where code=@id";
            return db.QueryTable(sql.ToString(), new { id = id });
        }

        /// <summary>
        /// 更新发货单汇总电数
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="states"></param>
        /// <param name="name"></param>
        /// <param name="date"></param>
        public void EditSellpickSummary(DbBase db, string id, string states,string name,string date)
        {
            string sql ;
            // Only the exact string "insert" creates a row. Any other value updates the existing
            // one, and the update does nothing if no row exists.
            if (states == "insert")
            {
                // box_nums is the summed quantity of all the bill's boxes, and box_count is the
                // highest box number, not a count of rows. Boxes numbered 1, 2 and 4 holding 10, 5
                // and 7 give box_nums 22 and box_count 4. With no boxes both come out NULL. A new
                // row starts with states 0 and prn_count 0.
                sql = @"
declare @box_nums int , @box_count int 
select @box_nums=sum(znums),@box_count=max(sellbox) from u_tmbox where cz_id=@id
insert into u_sellpick(code,states,prn_count,box_nums,tz_name,tz_date,box_count) values(@id,0,0,@box_nums,@name,@date,@box_count)";
            }
            else
            {
                // Recomputes the same two totals from the current boxes, with no change to states,
                // print count or tz fields.
                sql = @"
declare @box_nums int , @box_count int 
select @box_nums=sum(znums),@box_count=max(sellbox) from u_tmbox where  cz_id=@id
update u_sellpick set box_nums=@box_nums ,box_count=@box_count  where code=@id  
";
            }
            db.Execute(sql.ToString(),new { id = id, name = name, date = date });
        }
        /// <summary>
        /// 更新箱号的数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void UpdateBoxSummary(DbBase db, string id)
        {
            // The CTE always yields exactly one row, because an aggregate without GROUP BY returns
            // one row even when nothing matches. A box with no lines therefore gets znums 0
            // through ISNULL instead of keeping its old value.
            string sql =@"
WITH sub AS
(
    SELECT @id AS code,SUM(nums) AS znums FROM u_tmboxsub WHERE code = @id
)
Update a
SET a.znums = ISNULL(b.znums,0)
FROM u_tmbox a,sub b 
WHERE a.id = b.code;";
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// 配货出库后更新的箱号信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray GetTmBox1021003(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity s = new SqlBuilderEntity(db);
            // Same date-column choice, 0, 1 or 2 to cr_date, chk_date or sure_date, but here it is
            // applied to the sell header b.
            string filterColumn = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                filterColumn = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                filterColumn = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                filterColumn = "sure_date";
            }
            s.AddPowerSetdpt(p);
            s.AddPowerGetdpt(p);
            // Dropping any leftover #temp_data first keeps SELECT INTO from failing when the table
            // still exists in the session. The depot name columns start blank as VARCHAR(100) so
            // the UPDATE below can fill them. b.code is matched as a substring of @filter_screen.
            s.Sql.AppendLine(@"
IF OBJECT_ID('tempdb..#temp_data')<>0 DROP TABLE #temp_data
SELECT a.id,a.code,b.code AS bill,a.sellbox,a.znums,a.cr_name,a.cr_date,a.cz_id,a.comment,
       b.setdepot_id,
       b.depot_id,
       CAST('' AS VARCHAR(100)) AS setdepotid,
       CAST('' AS VARCHAR(100)) AS setdepot_name,
       CAST('' AS VARCHAR(100)) AS depotid,
       CAST('' AS VARCHAR(100)) AS depot_name
INTO #temp_data
FROM dbo.u_tmbox AS a
INNER JOIN dbo.u_sell AS b ON a.cz_id = b.id
WHERE EXISTS(SELECT 1 FROM #setdpt t1 WHERE b.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE b.depot_id=t2.id)
AND b." + filterColumn + @" BETWEEN @filter_begdate AND @filter_enddate
AND b.code LIKE '%' + @filter_screen + '%'");
            // Unlike the print lists, this brand check has no branch for bills without lines, so
            // only sells with at least one style of a selected brand remain.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                s.AppendLine(@"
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
    ) AS r1
	WHERE r1.code = b.id
)");
            }
            // Depot codes and names are filled in after the filtering. A temp row whose depot id
            // has no b_depot match keeps the blank values. The result is ordered by bill code, box
            // code and box number.
            s.Sql.AppendLine(@"
UPDATE a SET a.setdepotid = c.depotid, a.setdepot_name = c.s_name,
             a.depotid = d.depotid, a.depot_name = d.s_name
FROM #temp_data AS a
INNER JOIN dbo.b_depot AS c ON a.setdepot_id = c.id
INNER JOIN dbo.b_depot AS d ON a.depot_id = d.id

SELECT id,code,sellbox,znums,cr_name,cr_date,bill,setdepotid,setdepot_name,depotid,depot_name,comment
FROM #temp_data
ORDER BY bill,code,sellbox;");
            // The bare dates are widened to whole days. A date D becomes D 00:00:00.000 through D
            // 23:59:59.997, and .997 is the last time a SQL Server datetime can hold before
            // midnight, so rows stamped late on the end day are kept.
            return s.Query(new { filter_begdate = p.Get("filter_begdate").Value+ $" 00:00:00.000", filter_enddate = p.Get("filter_enddate").Value + $" 23:59:59.997", filter_screen = p.Get("filter_screen").Value + string.Empty, user_id = p.User_Id });
        }
        #endregion
    }
}
