/*
 * Builds and runs SQL Server queries for retail sales dashboard charts, and each method returns
 * the DbArray from SqlBuilderEntity.Query. Most methods first fill a temp table #dpt with the
 * depots to include. For depot users that is only their own depot; for everyone else it is
 * whatever AddPowerDepot2 appends. The SQL that follows joins to #dpt, so that step must come
 * first in the same batch. The two employee rankings skip #dpt and filter on @depot_id directly.
 * Every method binds p.Depot_Id as @depot_id.
 */
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.DataAccess.query
{
    public class DAUserChart
    {
        /// <summary>
        /// 当天门店销售排行榜
        /// </summary>
        public DbArray getDepotdayRetail(DbBase db,CloudParamEntity p)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // Depot users are limited to their own depot, and the select-into creates #dpt in the
            // same batch that later joins to it.
            if (p.UserType == EnumUserType.Depot)
            {
                sb.Append(@"select id into #dpt from b_depot where id = @depot_id;");
            }
            else
            {
                // The SQL appended here has to leave a #dpt table with an id column, because the
                // query below inner-joins on it.
                sb.AddPowerDepot2(p);
            }
            // The LEFT JOINs keep depots with no confirmed sales today, and those depots get a
            // NULL spsums. In the DESC order they sort after every real total, with depotid
            // breaking ties among them. Depots with d_type 0 or 1 are excluded, and at most 100
            // rows come back.
            sb.AppendLine(@"WITH sub AS 
(
	SELECT a.depotid,a.s_name AS depot_name,SUM(c.nums*c.s_price) AS spsums
	FROM dbo.b_depot (NOLOCK) a
	LEFT JOIN u_retail (NOLOCK) b ON a.id = b.depot_id AND b.sure>0 AND CAST(b.sure_date AS DATE) = CAST(GETDATE() AS DATE)
	LEFT JOIN u_retailsub(NOLOCK) c ON b.id = c.code 
	INNER JOIN #dpt p1 ON a.id = p1.id
	WHERE a.d_type NOT IN(0,1)
	GROUP BY a.depotid,a.s_name
	)
SELECT TOP 100 ROW_NUMBER()OVER(ORDER BY spsums DESC,CASE WHEN sub.spsums IS NULL THEN sub.depotid END) AS xuhao, 
        *
FROM sub 
ORDER BY spsums DESC,CASE WHEN sub.spsums IS NULL THEN sub.depotid END");
            
            var query = sb.Query(new { depot_id = p.Depot_Id });
            return query;
        }
        public DbArray getDepotdayRetail3(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AppendLine(@"WITH sub AS
(
	SELECT b.emp_id,SUM(b.nums*b.s_price) AS sums FROM dbo.view_u_retail a,dbo.view_u_retailsub b
	WHERE a.id = b.code AND a.sure > 0 AND CAST(a.sure_date AS DATE) = CAST(GETDATE() AS DATE)
		AND a.depot_id = @depot_id
	GROUP BY b.emp_id
	)
SELECT ROW_NUMBER()OVER(ORDER BY t2.sums DESC,CASE WHEN t2.sums IS NULL THEN t1.code END) AS xuhao,
	t1.code AS depotid,t1.name AS depot_name,t2.sums AS spsums
FROM dbo.b_employe t1
LEFT JOIN sub t2 ON t1.id = t2.emp_id
WHERE t1.depot_id = @depot_id;");

            var query = sb.Query(new { depot_id = p.Depot_Id });
            return query;
        }
        /// <summary>
        /// 当天会员销售情况
        /// </summary>
        public DbArray getDepotRetailvipCount(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            if (p.UserType == EnumUserType.Depot)
            {
                sb.Append(@"select id into #dpt from b_depot where id = @depot_id;");
            }
            else
            {
                sb.AddPowerDepot2(p);
            }
            // @vipcount is computed first: VIP users created today in the #dpt depots. It is
            // attached to the single summary row. vip_spsums adds only lines whose sale has a
            // non-zero vipuser_id. For example, a non-VIP sale of 2 x 50 adds 100 to z_spsums and
            // 0 to vip_spsums. With no sales today the sums are NULL.
            sb.AppendLine(@"DECLARE @vipcount INT;
SELECT @vipcount = COUNT(*) FROM view_vip_user a,#dpt t1 
WHERE CAST(a.cr_date AS DATE) = CAST(GETDATE() AS DATE) and a.depot_id = t1.id;

SELECT SUM(b.nums * b.s_price) AS z_spsums,
	SUM(CASE ISNULL(a.vipuser_id,0) WHEN 0 THEN 0.00 ELSE b.nums*b.s_price END ) AS vip_spsums,
	SUM(b.nums) AS znums,@vipcount AS vipcount
FROM dbo.view_u_retail a,dbo.view_u_retailsub b,#dpt t2
WHERE a.id = b.code AND a.sure > 0
	AND CAST(a.sure_date AS DATE) = CAST(GETDATE() AS DATE)
    AND a.depot_id = t2.id
    ;");

            var query = sb.Query(new { depot_id = p.Depot_Id });
            return query;
        }
        public DbArray get7dayVipuserRetail(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            if (p.UserType == EnumUserType.Depot)
            {
                sb.Append(@"select id into #dpt from b_depot where id = @depot_id;");
            }
            else
            {
                sb.AddPowerDepot2(p);
            }
            // #table gets one row for today and one for each of the six days before it, so days
            // without sales still appear with NULL nums and sums. The DATE column drops the time
            // part of GETDATE(). The filter > GETDATE()-7 covers exactly those seven days, and
            // only sales with a non-zero vipuser_id count.
            sb.Append(@"CREATE TABLE #table 
(
	sure_date DATE PRIMARY KEY,
	nums INT,
	sums NUMERIC(18,2)
	)
INSERT INTO #table(sure_date)VALUES(GETDATE());
INSERT INTO #table(sure_date)VALUES(GETDATE()-1);
INSERT INTO #table(sure_date)VALUES(GETDATE()-2);
INSERT INTO #table(sure_date)VALUES(GETDATE()-3);
INSERT INTO #table(sure_date)VALUES(GETDATE()-4);
INSERT INTO #table(sure_date)VALUES(GETDATE()-5);
INSERT INTO #table(sure_date)VALUES(GETDATE()-6);

WITH sub AS 
(
	SELECT CAST(a.sure_date AS DATE) AS sure_date,SUM(b.nums) AS nums,
		SUM(b.s_price*b.nums) AS spsums
	FROM u_retail(NOLOCK) AS a,dbo.u_retailsub(NOLOCK) AS b,#dpt t1
	WHERE a.id = b.code AND a.sure>0
        and a.depot_id = t1.id and isnull(a.vipuser_id,0)<>0
		AND CAST(a.sure_date AS DATE) > CAST(GETDATE()-7 AS DATE)
	GROUP BY CAST(a.sure_date AS DATE) 
	)
UPDATE aa
SET aa.nums = bb.nums,
	aa.sums = bb.spsums
FROM #table aa,sub bb
WHERE aa.sure_date = bb.sure_date;

SELECT * FROM #table;");

            var query = sb.Query(new { depot_id = p.Depot_Id });
            return query;
        }
        /// <summary>
        /// Same ranking as getDepotdayRetail3, except the totals come from the sums column of
        /// view_u_retailemp instead of nums*s_price.
        /// </summary>
        public DbArray getDepotdayRetail2(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AppendLine(@"WITH sub AS
(
	SELECT b.emp_id,SUM(b.sums) AS sums FROM dbo.view_u_retail a,dbo.view_u_retailemp b
	WHERE a.id = b.code AND a.sure > 0 AND CAST(a.sure_date AS DATE) = CAST(GETDATE() AS DATE)
		AND a.depot_id = @depot_id
	GROUP BY b.emp_id
	)
SELECT ROW_NUMBER()OVER(ORDER BY t2.sums DESC,CASE WHEN t2.sums IS NULL THEN t1.code END) AS xuhao,
	t1.code AS depotid,t1.name AS depot_name,t2.sums AS spsums
FROM dbo.b_employe t1
LEFT JOIN sub t2 ON t1.id = t2.emp_id
WHERE t1.depot_id = @depot_id;");

            var query = sb.Query(new { depot_id = p.Depot_Id });
            return query;
        }
        public DbArray getDepotSellNoGetData(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            if (p.UserType == EnumUserType.Depot)
            {
                sb.Append(@"select id into #dpt from b_depot where id = @depot_id;");
            }
            else
            {
                sb.AddPowerDepot2(p);
            }
            // Returns the 100 latest rows by sure_date for depots in #dpt. The codes and names of
            // both the setdepot_id and depot_id depots are joined in.
            sb.AppendLine(@"SELECT TOP 100 a.*,b.depotid AS setdepotid,b.s_name AS setdepot_name,
	c.depotid AS depotid,c.s_name AS depot_name
FROM [view_sell_move_msell_outindent_noget] a
LEFT JOIN dbo.b_depot b ON a.setdepot_id = b.id
LEFT JOIN dbo.b_depot c ON a.depot_id = c.id
INNER JOIN #dpt t1 on a.depot_id = t1.id
ORDER BY sure_date DESC;");

            var query = sb.Query(new { depot_id = p.Depot_Id });
            return query;
        }
        public DbArray getStylexlRetail(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            if (p.UserType == EnumUserType.Depot)
            {
                sb.Append(@"select id into #dpt from b_depot where id = @depot_id;");
            }
            else
            {
                sb.AddPowerDepot2(p);
            }
            // DATEDIFF(dd,...)<=7 keeps today plus the seven days before it, eight days in all.
            // The totals per st_xl go to #retail_xl. The names listed under code '1004' are then
            // left-joined, so a name with no sales gets NULL sums and sorts after the others. Only
            // the top 10 rows are kept.
            sb.Append(@"SELECT s1.st_xl,SUM(b.nums) AS nums,SUM(b.nums*b.s_price) AS sums
INTO #retail_xl
FROM u_retail(NOLOCK) AS a,dbo.u_retailsub(NOLOCK) AS b,
	b_clothing c,b_style s1,#dpt t1
WHERE a.id = b.code AND a.sure>0 AND DATEDIFF(dd,a.sure_date,GETDATE())<=7
	AND b.clothing_id = c.id 
	AND c.style_id = s1.id
    and a.depot_id = t1.id
GROUP BY s1.st_xl;

WITH sub AS 
(
	SELECT a.name AS st_xl,b.sums 
	FROM view_looksub a
	LEFT JOIN #retail_xl b ON a.name = b.st_xl
	WHERE a.code = '1004'
	)
SELECT TOP 10 * FROM sub ORDER BY sub.sums desc;
");
            var query = sb.Query(new { depot_id = p.Depot_Id });
            return query;
        }
        /// <summary>
        /// 往前7天销售记录
        /// </summary>
        public DbArray get7dayDepotRetail(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            if (p.UserType == EnumUserType.Depot)
            {
                sb.Append(@"select id into #dpt from b_depot where id = @depot_id;");
            }
            else
            {
                sb.AddPowerDepot2(p);
            }
            // Same seven-day layout as get7dayVipuserRetail, but this counts every confirmed sale,
            // VIP or not.
            sb.Append(@"CREATE TABLE #table 
(
	sure_date DATE PRIMARY KEY,
	nums INT,
	sums NUMERIC(18,2)
	)
INSERT INTO #table(sure_date)VALUES(GETDATE());
INSERT INTO #table(sure_date)VALUES(GETDATE()-1);
INSERT INTO #table(sure_date)VALUES(GETDATE()-2);
INSERT INTO #table(sure_date)VALUES(GETDATE()-3);
INSERT INTO #table(sure_date)VALUES(GETDATE()-4);
INSERT INTO #table(sure_date)VALUES(GETDATE()-5);
INSERT INTO #table(sure_date)VALUES(GETDATE()-6);

WITH sub AS 
(
	SELECT CAST(a.sure_date AS DATE) AS sure_date,SUM(b.nums) AS nums,
		SUM(b.s_price*b.nums) AS spsums
	FROM u_retail(NOLOCK) AS a,dbo.u_retailsub(NOLOCK) AS b,#dpt t1
	WHERE a.id = b.code AND a.sure>0
        and a.depot_id = t1.id
		AND CAST(a.sure_date AS DATE) > CAST(GETDATE()-7 AS DATE)
	GROUP BY CAST(a.sure_date AS DATE) 
	)
UPDATE aa
SET aa.nums = bb.nums,
	aa.sums = bb.spsums
FROM #table aa,sub bb
WHERE aa.sure_date = bb.sure_date;

SELECT * FROM #table;");

            var query = sb.Query(new { depot_id = p.Depot_Id });
            return query;
        }
    }
}
