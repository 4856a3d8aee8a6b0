/*
 * Runs the box-mark queries and updates for transfer bills. GetTmBox1021021 builds a
 * multi-statement SQL script step by step on one SqlBuilderEntity. The script collects box headers
 * into #temp_data, fills in depot codes and names, and then returns the rows. The order in which
 * pieces are appended is the order in which SQL Server runs them. The other two methods each send
 * a single statement: one adds to a pick's box count, and one recalculates a box header's total
 * from its detail rows.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.Domain;

namespace CALDATIX.System.DataAccess.query
{
    public partial class DACopyformQuery
    {
        /// <summary>
        /// 箱唛记录查询调拨单形式
        /// </summary>
        public DbArray GetTmBox1021021(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity builder = new SqlBuilderEntity(db);
            // The date filter applies to this column of the bill (alias b). Index 1 selects
            // chk_date and 2 selects sure_date; 0 or any other value keeps cr_date.
            string sql_date = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
            {
                sql_date = "cr_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 1)
            {
                sql_date = "chk_date";
            }
            if (p.Get("filter_date_index").AsInt32 == 2)
            {
                sql_date = "sure_date";
            }

            //获取用户权限中发出、收获部门
            builder.AddPowerSetdpt(p);
            builder.AddPowerGetdpt(p);

            // sql_date is joined into the SQL text, but it can only be one of three fixed column
            // names. The four empty VARCHAR columns are placeholders that the UPDATE further down
            // fills in.
            builder.Sql.AppendLine(@"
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
INNER JOIN dbo.u_selljh AS b ON a.cz_id = b.id
WHERE EXISTS(SELECT 1 FROM #setdpt t1 WHERE b.setdepot_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE b.depot_id=t2.id)
AND b." + sql_date + " BETWEEN @filter_begdate AND @filter_enddate" +
                @"
AND b.code LIKE '%' + @filter_screen + '%'");

            #region 是否限制查询的品牌数据
            // With P1002033 on, a bill is kept only if at least one of its u_selljhsub lines is
            // clothing of a brand the user has selected. This clause must follow the WHERE above
            // and come before the UPDATE.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                builder.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_selljhsub AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS clothing_id 
            FROM dbo.b_clothing AS t1 (NOLOCK)
            INNER JOIN b_style AS t2 (NOLOCK) ON t1.style_id = t2.id
            INNER JOIN dbo.plat_user_brand AS t3 ON t2.brand_id = t3.brand_id
            WHERE t3.user_id = @user_id AND t3.selection = 1
        ) AS k2 ON k1.clothing_id = k2.clothing_id
    ) AS r1
	WHERE r1.code = b.id
)");
            }
            #endregion

            // The UPDATE uses inner joins, so a row whose depot id has no b_depot match keeps its
            // empty strings but still appears in the final SELECT.
            builder.Sql.AppendLine(@"
UPDATE a SET a.setdepotid = c.depotid, a.setdepot_name = c.s_name,
             a.depotid = d.depotid, a.depot_name = d.s_name
FROM #temp_data AS a
INNER JOIN dbo.b_depot AS c ON a.setdepot_id = c.id
INNER JOIN dbo.b_depot AS d ON a.depot_id = d.id

SELECT id,code,sellbox,znums,cr_name,cr_date,bill,setdepotid,setdepot_name,depotid,depot_name,comment
FROM #temp_data
ORDER BY bill,code,sellbox;");

            // Day bounds are padded to whole days. The end is .997 because SQL Server datetime
            // would round .999 up to the next day. A null screen becomes "", so LIKE '%%' matches
            // every non-null code.
            return builder.Query(new
                    {
                        filter_begdate = p.Get("filter_begdate").Value + " 00:00:00.000",
                        filter_enddate = p.Get("filter_enddate").Value + " 23:59:59.997",
                        filter_screen = p.Get("filter_screen").Value ?? "",
                        user_id = p.User_Id
                    });
        }

        /// <summary>
        /// 更新装箱数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="where"></param>
        public void editBoxNums(DbBase db, object where)
        {
            // A null box_nums or @nums counts as 0, so the first call on a pick just sets the
            // count. The where object must supply both nums and code.
            db.Execute("update u_sellpick set box_nums = isnull(box_nums,0)+isnull(@nums,0) where code = @code",
                       where);
        }

        /// <summary>
        /// 刷新箱唛明细表总箱数
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public int refreshSummarySub(DbBase db, string id)
        {
            // The total is summed from u_tmboxsub for this header. It is written to u_tmbox.znums
            // and returned by the same batch. With no detail rows, SUM gives NULL and znums is set
            // to NULL.
            string sql = @"DECLARE @znum INT;
SET @znum = (SELECT SUM(nums) FROM dbo.u_tmboxsub t1 WHERE t1.code = @id);
UPDATE a
SET a.znums = @znum
FROM dbo.u_tmbox AS a
WHERE a.id = @id;

SELECT @znum AS znums;";
            return db.QueryItem(sql, new { id }).GetInt32("znums");
        }
    }
}
