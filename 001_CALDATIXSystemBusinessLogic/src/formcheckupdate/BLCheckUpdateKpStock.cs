/*
 * Caps the line quantities of several bill types so that no line exceeds the p_num stock in
 * b_stock. For the two methods in the returns region, the cap is instead what a referenced bill
 * leaves open, and lines emptied by the cap can then be removed. Each Update method handles one
 * bill id with SQL on the db passed in. Its matching Delete method should run after it: it drops
 * sub lines whose nums is 0, then the bill's style rows that no remaining sub line points to. No
 * method reads instance state; UpdateIndepotSubRef also returns the lines it cut, and
 * UpdateIndepot writes the bill header.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Plat.DataAccess;
using Cloud.Public.Domain;
using Cloud.Public.DataAccess;
using Cloud.Public.BusinessLogic;
using Cloud.Public.BusinessLogic.domain;
using Cloud.Public.BusinessLogic.domain.scm;
using Cloud.Domain.BusinessLogic;
using Cloud.DataService.BusinessLogic;
using CALDATIX.System.DataAccess;
using CALDATIX.System.DataAccess.formcheckupdate;

namespace CALDATIX.System.BusinessLogic.formcheckupdate
{
    /// <summary>
    /// 按照库存检查并修改单据明细,针对大库(退大仓)存数据
    /// </summary>
    public class BLCheckUpdateKpStock:BaseBusiness
    {
        /// <summary>
        /// 构造函数
        ///</summary>
        public BLCheckUpdateKpStock(CloudParamEntity p)
        {
            // Params is handed to the base class; none of the methods in this class read it.
            self.Params = p;
        }

        /// <summary>
        /// 出库单
        /// </summary>
        public void UpdateOutdepotSub(DbFactory db, string id)
        {
            #region 更新明细数量使库存不为负
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // Per line, the new nums is the old nums when p_num is larger, 0 when p_num is null or
            // not positive, and p_num otherwise. For example, p_num 5 with nums 8 gives 5, p_num
            // 12 with nums 8 keeps 8, and no b_stock row gives 0. Stock is matched on the header's
            // depot_id, whereas the other bill types use setdepot_id, and it is read with nolock.
            // A line whose nums is null keeps null when p_num is positive.
            sb.AppendLine(@"
MERGE INTO dbo.u_outdepotsub AS a
USING
(
	SELECT b.id,CASE WHEN ISNULL(c.p_num,0) > ISNULL(b.nums,0) THEN b.nums 
           WHEN ISNULL(c.p_num,0)<=0 THEN 0 ELSE c.p_num END AS nums
	FROM dbo.u_outdepot AS a
	INNER JOIN dbo.u_outdepotsub AS b ON a.id = b.code 
	LEFT JOIN b_stock c(nolock) ON a.depot_id = c.depot_id AND b.clothing_id = c.clothing_id
	WHERE a.id = @id		
) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;");
            // The anonymous object's id supplies @id; lines set to 0 stay in the bill until
            // DeleteOutdepotSubByNumsInZero runs.
            sb.Execute(new { id });
            #endregion
        }

        /// <summary>
        /// 出库单
        /// </summary>
        public void DeleteOutdepotSubByNumsInZero(DbBase db, string id)
        {
            #region 删除数量为0的明细
            // The line delete must come first, because the style delete keeps only style rows
            // whose id is still used as style_code by a remaining line of this bill. Lines with
            // null nums are not removed.
            db.Execute(@"
--删除数量为0的明细
DELETE a FROM dbo.u_outdepotsub AS a WHERE a.code = @id AND a.nums = 0

--删除数量为0的款式明细
DELETE a FROM dbo.u_outdepotstyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM dbo.u_outdepotsub AS t1 WHERE t1.code = @id and t1.style_code = a.id)
AND a.code = @id", new { id });
            #endregion
        }
                
        /// <summary>
        /// 批发订货单
        /// </summary>
        public void UpdateQuotaSub(DbFactory db, string id)
        {
            #region 更新明细数量使库存不为负
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // This uses the same clamp as UpdateOutdepotSub, but stock is matched on
            // u_quota.setdepot_id, so a line with no b_stock row for that depot and clothing
            // becomes 0.
            sb.AppendLine(@"MERGE INTO u_quotasub AS a
USING
(
	SELECT b.id,CASE WHEN ISNULL(c.p_num,0) > ISNULL(b.nums,0) THEN b.nums 
        WHEN ISNULL(c.p_num,0)<=0 THEN 0 ELSE c.p_num END AS nums
	FROM dbo.u_quota a
	INNER JOIN u_quotasub b ON a.id = b.code 
	LEFT JOIN b_stock c(nolock) ON a.setdepot_id = c.depot_id AND b.clothing_id = c.clothing_id
	WHERE a.id = @id		
	) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;
");
            // Follow with DeleteQuotaSubByNumsInZero to drop the lines zeroed here.
            sb.Execute(new { id });
            #endregion
        }

        /// <summary>
        /// 批发订货单，删除数量为0的明细
        /// </summary>
        public void DeleteQuotaSubByNumsInZero(DbBase db, string id)
        {
            #region 删除数量为0的明细
            // This is the same two-step delete, lines first and then orphaned style rows, for
            // u_quotasub and u_quotastyle.
            db.Execute(@"
--删除数量为0的明细
DELETE a FROM u_quotasub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_quotastyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_quotasub t1 WHERE t1.code=@id and t1.style_code=a.id)
AND a.code = @id", new { id });
            #endregion
        }

        /// <summary>
        /// 批发发货单
        /// </summary>
        public void UpdateSellSub(DbFactory db, string id)
        {
            #region 更新明细数量使库存不为负
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // Stock comes from u_sell.setdepot_id; for example, stock 3 with a line of 5 yields 3,
            // and stock -1 yields 0.
            sb.AppendLine(@"MERGE INTO u_sellsub AS a
USING
(
	SELECT b.id,CASE WHEN ISNULL(c.p_num,0) > ISNULL(b.nums,0) THEN b.nums 
        WHEN ISNULL(c.p_num,0)<=0 THEN 0 ELSE c.p_num END AS nums
	FROM dbo.u_sell a
	INNER JOIN u_sellsub b ON a.id = b.code 
	LEFT JOIN b_stock c(nolock) ON a.setdepot_id = c.depot_id AND b.clothing_id = c.clothing_id
	WHERE a.id = @id		
	) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;
");
            // Zeroed lines remain until DeleteSellSubByNumsInZero is called.
            sb.Execute(new { id });
            #endregion
        }

        /// <summary>
        /// 批发发货单，删除数量为0的明细
        /// </summary>
        public void DeleteSellSubByNumsInZero(DbBase db, string id)
        {
            #region 删除数量为0的明细
            // A style row survives while at least one remaining u_sellsub line of the bill carries
            // its id as style_code.
            db.Execute(@"
--删除数量为0的明细
DELETE a FROM u_sellsub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_sellstyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_sellsub t1 WHERE t1.code = @id and t1.style_code=a.id)
AND a.code = @id", new { id });
            #endregion
        }

        /// <summary>
        /// 调拨方案
        /// </summary>
        public void UpdateMovePlanSub(DbBase db, string id)
        {
            #region 更新明细数量使库存不为负
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // The depot is u_moveplan.setdepot_id; lines at or below p_num are written back
            // unchanged.
            sb.AppendLine(@"MERGE INTO u_moveplansub AS a
USING
(
	SELECT b.id,CASE WHEN ISNULL(c.p_num,0) > ISNULL(b.nums,0) THEN b.nums 
        WHEN ISNULL(c.p_num,0)<=0 THEN 0 ELSE c.p_num END AS nums
	FROM dbo.u_moveplan a
	INNER JOIN u_moveplansub b ON a.id = b.code 
	LEFT JOIN b_stock c(nolock) ON a.setdepot_id = c.depot_id AND b.clothing_id = c.clothing_id
	WHERE a.id = @id		
	) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;
");
            sb.Execute(new { id });
            #endregion
        }

        /// <summary>
        /// 调拨方案，删除数量为0的明细
        /// </summary>
        public void DeleteMovePlanSubByNumsInZero(DbBase db, string id)
        {
            #region 删除数量为0的明细
            // The two-step delete runs for u_moveplansub, then u_moveplanstyle.
            db.Execute(@"
--删除数量为0的明细
DELETE a FROM u_moveplansub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_moveplanstyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_moveplansub t1 WHERE t1.code = @id and t1.style_code=a.id)
AND a.code = @id", new { id });
            #endregion
        }

        /// <summary>
        /// 调拨单
        /// </summary>
        public void UpdateMovesub(DbBase db, string id)
        {
            #region 更新明细数量使库存不为负
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // Lines are capped against b_stock at u_move.setdepot_id, with the same rule as the
            // other Update methods.
            sb.AppendLine(@"MERGE INTO u_movesub AS a
USING
(
	SELECT b.id,CASE WHEN ISNULL(c.p_num,0) > ISNULL(b.nums,0) THEN b.nums 
        WHEN ISNULL(c.p_num,0)<=0 THEN 0 ELSE c.p_num END AS nums
	FROM dbo.u_move a
	INNER JOIN u_movesub b ON a.id = b.code 
	LEFT JOIN b_stock c(nolock) ON a.setdepot_id = c.depot_id AND b.clothing_id = c.clothing_id
	WHERE a.id = @id		
	) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;
");
            sb.Execute(new { id });
            #endregion
        }

        /// <summary>
        /// 调拨单，删除数量为0的明细
        /// </summary>
        public void DeleteMoveSubByNumsInZero(DbBase db, string id)
        {
            #region 删除数量为0的明细
            // The two-step delete runs for u_movesub, then u_movestyle.
            db.Execute(@"
--删除数量为0的明细
DELETE a FROM u_movesub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_movestyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_movesub t1 WHERE t1.code = @id and t1.style_code=a.id)
AND a.code = @id", new { id });
            #endregion
        }

        /// <summary>
        /// 移仓发货单
        /// </summary>
        public void UpdateMSellsub(DbBase db, string id)
        {
            #region 更新明细数量使库存不为负
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // Lines are capped against b_stock at u_msell.setdepot_id, with the same rule as the
            // other Update methods.
            sb.AppendLine(@"MERGE INTO u_msellsub AS a
USING
(
	SELECT b.id,CASE WHEN ISNULL(c.p_num,0) > ISNULL(b.nums,0) THEN b.nums 
        WHEN ISNULL(c.p_num,0)<=0 THEN 0 ELSE c.p_num END AS nums
	FROM dbo.u_msell a
	INNER JOIN u_msellsub b ON a.id = b.code 
	LEFT JOIN b_stock c(nolock) ON a.setdepot_id = c.depot_id AND b.clothing_id = c.clothing_id
	WHERE a.id = @id		
	) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;
");
            sb.Execute(new { id });
            #endregion
        }

        /// <summary>
        /// 移仓发货单，删除数量为0的明细
        /// </summary>
        public void DeleteMSellSubByNumsInZero(DbBase db, string id)
        {
            #region 删除数量为0的明细
            // The two-step delete runs for u_msellsub, then u_msellstyle.
            db.Execute(@"
--删除数量为0的明细
DELETE a FROM u_msellsub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_msellstyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_msellsub t1 WHERE t1.code = @id and t1.style_code=a.id)
AND a.code = @id", new { id });
            #endregion
        }

        /// <summary>
        /// 外购入库单
        /// </summary>
        public void UpdateOutIndentSetSub(DbBase db, string id)
        {
            #region 更新明细数量使库存不为负
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // For this bill type too, the cap is the p_num stock at the header's setdepot_id.
            sb.AppendLine(@"MERGE INTO u_outindentsetsub AS a
USING
(
	SELECT b.id,CASE WHEN ISNULL(c.p_num,0) > ISNULL(b.nums,0) THEN b.nums 
        WHEN ISNULL(c.p_num,0)<=0 THEN 0 ELSE c.p_num END AS nums
	FROM dbo.u_outindentset AS a
	INNER JOIN u_outindentsetsub AS b ON a.id = b.code 
	LEFT JOIN b_stock c(nolock) ON a.setdepot_id = c.depot_id AND b.clothing_id = c.clothing_id
	WHERE a.id = @id		
) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;");
            sb.Execute(new { id });
            #endregion
        }

        /// <summary>
        /// 外购入库单，删除数量为0的明细
        /// </summary>
        public void DeleteOutIndentSetSubByNumsInZero(DbBase db, string id)
        {
            #region 删除数量为0的明细
            // The two-step delete runs for u_outindentsetsub, then u_outindentsetstyle.
            db.Execute(@"
--删除数量为0的明细
DELETE a FROM u_outindentsetsub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_outindentsetstyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_outindentsetsub t1 WHERE t1.code = @id and t1.style_code=a.id)
AND a.code = @id", new { id });
            #endregion
        }
        #region 退货类单据
        /// <summary>
        /// 批发订货单，退货
        /// </summary>
        public void UpdateQuotaSubRef(DbFactory db, string id)
        {
            #region 更新明细数量使差额小于0
            // This limits this quota's lines to what the bill named by its cz_id still leaves open
            // after what has already been used against that cz_id.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // #temp_sub sums u_indentsub nums per clothing for the bill named by this quota's
            // cz_id. #temp_cz gathers the used quantities from two sources: lines of quotas with
            // that cz_id that have sure > 0 and ov_sure 0 (this quota included when it qualifies),
            // and, for quotas with ov_sure > 0, the u_sellsub lines of sells with sure > 0 that
            // reference them. Lines whose clothing is absent from the referenced bill are deleted.
            // The others are lowered to referenced minus used only where they exceed it:
            // referenced 10 with used 7 turns a line of 5 into 3, and a line of 2 stays 2.
            sb.AppendLine(@"
--参照明细数量
IF OBJECT_ID('tempdb..#temp_sub') <> 0 drop table #temp_sub
SELECT a.clothing_id,b.style_id,b.color_id,b.size_id,SUM(a.nums) AS nums,MAX(a.j_cost) AS j_cost,
		MAX(a.x_price) AS x_price,MAX(a.j_price) AS j_price,MAX(a.discount) AS discount,
		MAX(a.s_price) AS s_price,MAX(a.comment) AS comment
INTO #temp_sub
FROM u_indentsub AS a 
INNER JOIN dbo.b_clothing AS b ON a.clothing_id=b.id
WHERE a.code = (SELECT TOP 1 cz_id FROM u_quota WHERE id = @id)
GROUP BY a.clothing_id,b.style_id,b.color_id,b.size_id

--参照数量，(有结案，则取发货)
IF OBJECT_ID('tempdb..#temp_cz') <> 0 drop table #temp_cz
CREATE TABLE #temp_cz
(
    clothing_id BIGINT,
    nums INT
)
--参照数量，配货数量，非结案单据（只包含登账单据）
INSERT INTO #temp_cz(clothing_id,nums)
SELECT b.clothing_id,SUM(b.nums) AS nums
FROM dbo.u_quota AS a 
INNER JOIN u_quotasub AS b ON a.id = b.code
WHERE ISNULL(a.ov_sure,0) = 0 AND a.cz_id = (SELECT TOP 1 t1.cz_id FROM u_quota AS t1 WHERE t1.id = @id) AND a.sure>0
GROUP BY b.clothing_id

--参照数量，结案单据取发货数量
INSERT INTO #temp_cz(clothing_id,nums)
SELECT c.clothing_id,SUM(c.nums) AS nums
FROM dbo.u_quota AS a
INNER JOIN dbo.u_sell AS b ON a.id = b.cz_id
INNER JOIN dbo.u_sellsub AS c ON b.id = c.code
WHERE b.cz_id > 0 AND b.sure > 0 AND a.ov_sure > 0 
	  AND a.cz_id = (SELECT TOP 1 t1.cz_id FROM dbo.u_quota AS t1 WHERE t1.id = @id)
GROUP BY c.clothing_id

--汇总差异数量
IF OBJECT_ID('tempdb..#temp_cysub') <> 0 drop table #temp_cysub
SELECT a.clothing_id,c.style_id,c.color_id,c.size_id,SUM(a.nums) AS nums
INTO #temp_cysub
FROM #temp_cz AS a
INNER JOIN dbo.b_clothing AS c ON a.clothing_id = c.id
GROUP BY a.clothing_id,c.style_id,c.color_id,c.size_id

--删除不存在的明细
DELETE a
FROM dbo.u_quotasub AS a
WHERE a.code = @id
AND NOT EXISTS(SELECT TOP 1 1 FROM #temp_sub AS b WHERE a.clothing_id = b.clothing_id)

--更新数量 ，只更新数量超出的
MERGE INTO u_quotasub AS a
USING
(
    SELECT aa.clothing_id,ISNULL(aa.nums,0) - ISNULL(bb.nums,0) AS nums
    FROM #temp_sub AS aa
    LEFT JOIN #temp_cysub AS bb ON aa.clothing_id = bb.clothing_id
) AS b ON a.clothing_id = b.clothing_id AND a.nums > b.nums AND a.code = @id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;");
            // Lines lowered to 0 here are not deleted by this method.
            sb.Execute(new { id });
            #endregion
        }

        /// <summary>
        /// 其他入库单，入库
        /// </summary>
        public DbArray UpdateIndepotSubRef(DbFactory db, string id)
        {
            #region 更新明细数量使差额小于0
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // For each clothing on this bill, plan_nums comes from the u_indepotplansub lines of
            // the plan named by cz_id, in_nums from other u_indepot bills with the same cz_id and
            // sure > 0, and bd_nums from this bill. #temp_main keeps only clothing where plan - in
            // - bd < 0, and its nums column holds the excess bd - (plan - in). The MERGE then cuts
            // each larger line to plan - in. For example, plan 10, in 6 and bd 7 give a remaining
            // 4 and an excess 3, so the line becomes 4.
            sb.AppendLine(@"
DECLARE @cz_id BIGINT;
SELECT @cz_id = cz_id FROM dbo.u_indepot AS a WHERE a.id = @id;

IF OBJECT_ID('tempdb..#temp_sub') <> 0 DROP TABLE #temp_sub;
CREATE TABLE #temp_sub
(
    clothing_id BIGINT,
    plan_nums INT,
    in_nums INT,
    bd_nums INT
)
INSERT INTO #temp_sub(clothing_id,plan_nums,in_nums,bd_nums)
SELECT b.clothing_id,b.nums AS plan_nums,CAST(NULL AS INT) AS in_nums,CAST(NULL AS INT) AS bd_nums
FROM u_indepotplan AS a
INNER JOIN dbo.u_indepotplansub AS b ON a.id = b.code
WHERE a.id = @cz_id

INSERT INTO #temp_sub(clothing_id,plan_nums,in_nums,bd_nums)
SELECT b.clothing_id,NULL,b.nums AS in_nums,NULL
FROM u_indepot AS a
INNER JOIN u_indepotsub AS b ON a.id = b.code
WHERE a.sure > 0 AND a.cz_id = @cz_id AND a.id <> @id

INSERT INTO #temp_sub(clothing_id,plan_nums,in_nums,bd_nums)
SELECT b.clothing_id,NULL,NULL,b.nums
FROM u_indepot AS a
INNER JOIN u_indepotsub AS b ON a.id = b.code
WHERE a.id = @id

IF OBJECT_ID('tempdb..#temp_main') <> 0 DROP TABLE #temp_main;
SELECT a.clothing_id,SUM(a.plan_nums) AS plan_nums,SUM(a.in_nums) AS in_nums,SUM(a.bd_nums) AS bd_nums,
	   SUM(ISNULL(a.bd_nums,0)) - SUM(ISNULL(a.plan_nums,0) - ISNULL(a.in_nums,0)) AS nums
INTO #temp_main
FROM #temp_sub AS a
WHERE EXISTS(SELECT 1 FROM u_indepotsub AS mm WHERE mm.clothing_id = a.clothing_id AND mm.code = @id)
GROUP BY a.clothing_id
HAVING SUM(ISNULL(a.plan_nums,0) - ISNULL(a.in_nums,0) - ISNULL(a.bd_nums,0)) < 0;

--更新数量
MERGE INTO u_indepotsub AS a
USING
(
    SELECT aa.clothing_id,ISNULL(aa.plan_nums,0) - ISNULL(aa.in_nums,0) AS nums
    FROM #temp_main AS aa
) AS b ON a.clothing_id = b.clothing_id AND a.nums > b.nums AND a.code = @id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;

SELECT * FROM #temp_main");
            // The #temp_main rows are returned, holding the plan, received, this bill's quantity
            // and the excess for each clothing that was over. An empty result means no line
            // exceeded what the plan leaves open.
            return sb.Query(new { id });
            #endregion
        }
        
        /// <summary>
        /// 其他入库单，删除数量为0的明细
        /// </summary>
        public void DeleteIndepotSubByNumsInZero(DbBase db, string id)
        {
            #region 删除数量为0的明细
            // This is the same two-step delete, for u_indepotsub and u_indepotstyle. It is needed
            // after UpdateIndepotSubRef, which sets lines to 0 when the plan is already fully
            // received.
            db.Execute(@"
--删除数量为0的明细
DELETE a FROM u_indepotsub AS a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_indepotstyle AS a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_indepotsub AS t1 WHERE t1.code = @id AND t1.style_code = a.id)
AND a.code = @id", new { id });
            #endregion
        }


        /// <summary>
        /// This passes the caller's data to db.Update for the u_indepot row keyed by id; unlike the
        /// other methods, it targets the bill header rather than its lines.
        /// </summary>
        public void UpdateIndepot(DbBase db, object data, string id)
        {
            #region 更新单据
            db.Update("u_indepot", data, new { id });
            #endregion
        }
        #endregion
    }
}
