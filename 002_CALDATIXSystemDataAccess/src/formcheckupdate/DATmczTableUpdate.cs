/*
 * Reconciles the detail rows of inbound (indepot), outbound (outdepot), move and msell bills with
 * scanned counts in u_tmtake, which share the bill's code and clothing_id. For each bill kind
 * there is a chain of steps: a Check method, a Get…Sub query that computes corrected quantities,
 * Update…Sub to write them back per item, Delete…Sub to drop zero rows, then the style rows are
 * deleted and rebuilt from a per-style summary, and the header totals are refreshed. The style and
 * total queries only read rows whose nums is not zero, so they give the corrected figures only if
 * they run after the updates and deletes. Every method runs on the DbBase it is given and opens no
 * transaction of its own, so the caller decides whether the chain is atomic.
 */
using Cloud.Public;
using System;
namespace CALDATIX.System.DataAccess.formcheckupdate {
public class DATmczTableUpdate {
    /// <summary>
    /// True when at least one scanned row with nonzero nums matches a detail row on both code and
    /// clothing_id; scans for items not on the bill are ignored.
    /// </summary>
    public Boolean CheckIndepotCount(DbBase db, String id) {
        return db.ExistsSql(@"SELECT TOP 1 1
FROM dbo.u_indepotsub a
INNER JOIN u_tmtake b ON a.code=b.code AND b.clothing_id = a.clothing_id
WHERE a.code=@id AND b.nums!=0", new { id });
    }
    public DbArray GetIndepotSub(DbBase db, String id) {
        return db.Query(@"DECLARE @cz_id BIGINT;
SELECT @cz_id = a.cz_id FROM dbo.u_indepot AS a WHERE a.id = @id;

WITH sub AS
(
	SELECT CAST(NULL AS BIGINT) AS id,clothing_id,nums AS cznums,NULL AS nums
    FROM dbo.u_indepotplansub
	WHERE code = @cz_id
	UNION ALL
    SELECT id, clothing_id,null AS cznums,nums
    FROM dbo.u_tmtake
	WHERE code = @id
    --已入库
    UNION ALL
    SELECT NULL AS id,t2.clothing_id,-1 * t2.nums AS cznums,NULL AS nums
    FROM dbo.u_indepot AS t1,dbo.u_indepotsub AS t2 
    WHERE t1.id = t2.code AND t1.sure > 0 AND t1.cz_id = @cz_id
)
SELECT a.clothing_id,
	   SUM(ISNULL(a.cznums, 0)) AS nums
FROM sub a
LEFT JOIN dbo.view_b_clothing b ON a.clothing_id=b.id
LEFT JOIN dbo.view_b_style c ON b.style_id=c.id 
LEFT JOIN dbo.view_b_color d ON b.color_id=d.id
LEFT JOIN dbo.view_b_size e ON b.size_id=e.id
LEFT JOIN dbo.u_tmtake f ON f.code = @id AND b.id = f.clothing_id
GROUP BY a.clothing_id,c.styleid,c.s_name,d.colorid,d.colorname ,e.sizeid,b.clothingid
HAVING SUM(ISNULL(a.cznums, 0)) <= SUM(ISNULL(a.nums, 0)) AND SUM(ISNULL(a.cznums, 0)) != 0", new { id });
    }
    public void UpdateIndepotSub(DbBase db, Object data, String clothing_id,String id) {
        // Matches on both the bill (code) and clothing_id, so a mismatched pair updates nothing.
        db.Update("u_indepotsub", data, new { code = id, clothing_id });
    }
    /// <summary>
    /// Deletes rows whose nums is 0 or NULL; the outbound, move and msell versions test nums = 0,
    /// so they keep rows with NULL.
    /// </summary>
    public void DeleteIndepotSub(DbBase db, String id) {
        db.Execute(@"DELETE a from dbo.u_indepotsub a WHERE a.code=@id and isnull(a.nums,0)=0", new { id });
    }
    public void DeleteIndepotStyle(DbBase db, String id) {
        db.Delete("u_indepotstyle", new { code = id });
    }
    /// <summary>
    /// Produces one row per style from the bill's nonzero lines, with quantities summed. Prices and
    /// comment are taken with MAX, so lines that differ yield the largest value. boxid numbers the
    /// styles from 1 in styleid order.
    /// </summary>
    public DbArray GetIndepotStyleSummary(DbBase db, String id) {
        String sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_indepotsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.nums!=0 AND a.code=@id
GROUP BY b.style_id,c.styleid";
        return db.Query(sql, new { id });
    }
    /// <summary>
    /// Expects rows shaped like the rows GetIndepotStyleSummary returns.
    /// </summary>
    public void AddIndepotStyle(DbBase db, Object data) {
        db.Insert("u_indepotstyle", data);
    }
    /// <summary>
    /// Returns the total quantity and the quantity-weighted total of each price column. When the
    /// bill has no rows, every sum is NULL, and a line with a NULL price adds nothing to that
    /// price's total.
    /// </summary>
    public DbObject GetIndepotSummany(DbBase db, String id) {
        return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_indepotsub where code=@id
             ", new { id });
    }
    /// <summary>
    /// Writes to the header row whose id equals the bill code.
    /// </summary>
    public void UpdateIndepotSummany(DbBase db, Object data, String code) {
        db.Update("u_indepot", data, new { id = code });
    }
    public Boolean CheckOutdepotCount(DbBase db, String id) {
        return db.ExistsSql(@"SELECT TOP 1 1
FROM dbo.u_outdepotsub a
INNER JOIN u_tmtake b ON a.code=b.code AND b.clothing_id = a.clothing_id
WHERE a.code=@id AND b.nums!=0", new { id });
    }
    /// <summary>
    /// Each detail line becomes the smaller of its own quantity and its scanned count, with NULL
    /// read as 0. Example: detail 5 and scanned 3 gives 3; scanned 8 gives 5. A line that was never
    /// scanned gets 0, so DeleteOutdepotSub removes it afterwards.
    /// </summary>
    public DbArray GetOutdepotSub(DbBase db, String id) {
        return db.Query(@"SELECT a.clothing_id,CASE WHEN ISNULL(a.nums,0)>ISNULL(b.nums,0) THEN ISNULL(b.nums,0) ELSE ISNULL(a.nums,0) END AS nums
FROM dbo.u_outdepotsub a
LEFT JOIN u_tmtake b ON a.code=b.code AND b.clothing_id = a.clothing_id
WHERE a.code=@id", new { id });
    }
    public void UpdateOutdepotSub(DbBase db, Object data, String clothing_id,String id) {
        db.Update("u_outdepotsub", data, new { code = id, clothing_id });
    }
    public void DeleteOutdepotSub(DbBase db, String id) {
        db.Execute(@"DELETE a from dbo.u_outdepotsub a WHERE a.code=@id and a.nums=0", new { id });
    }
    public void DeleteOutdepotStyle(DbBase db, String id) {
        db.Delete("u_outdepotstyle", new { code = id });
    }
    public DbArray GetOutdepotStyleSummary(DbBase db, String id) {
        String sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_outdepotsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.nums!=0 AND a.code=@id
GROUP BY b.style_id,c.styleid";
        return db.Query(sql, new { id });
    }
    public void AddOutdepotStyle(DbBase db, Object data) {
        db.Insert("u_outdepotstyle", data);
    }
    public DbObject GetOutdepotSummany(DbBase db, String id) {
        return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outdepotsub where code=@id
             ", new { id });
    }
    public void UpdateOutdepotSummany(DbBase db, Object data, String code) {
        db.Update("u_outdepot", data, new { id = code });
    }
    /// <summary>
    /// Same test as CheckIndepotCount, run against move detail rows.
    /// </summary>
    public Boolean CheckMoveSetCount(DbBase db, String id) {
        return db.ExistsSql(@"SELECT TOP 1 1
FROM dbo.u_movesub a
INNER JOIN u_tmtake b ON a.code=b.code AND b.clothing_id = a.clothing_id
WHERE a.code=@id AND b.nums!=0", new { id });
    }
    /// <summary>
    /// Same capping rule as GetOutdepotSub, applied to move detail lines.
    /// </summary>
    public DbArray GetMoveSetSub(DbBase db, String id) {
        return db.Query(@"SELECT a.clothing_id,CASE WHEN ISNULL(a.nums,0)>ISNULL(b.nums,0) THEN ISNULL(b.nums,0) ELSE ISNULL(a.nums,0) END AS nums
FROM dbo.u_movesub a
LEFT JOIN u_tmtake b ON a.code=b.code AND b.clothing_id = a.clothing_id
WHERE a.code=@id", new { id });
    }
    public void UpdateMoveSetSub(DbBase db, Object data, String clothing_id,String id) {
        db.Update("u_movesub", data, new { code = id, clothing_id });
    }
    public void DeleteMoveSetSub(DbBase db, String id) {
        db.Execute(@"DELETE a from dbo.u_movesub a WHERE a.code=@id and a.nums=0", new { id });
    }
    public void DeleteMoveSetStyle(DbBase db, String id) {
        db.Delete("u_movestyle", new { code = id });
    }
    public DbArray GetMoveSetStyleSummary(DbBase db, String id) {
        String sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_movesub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.nums!=0 AND a.code=@id
GROUP BY b.style_id,c.styleid";
        return db.Query(sql, new { id });
    }
    public void AddMoveSetStyle(DbBase db, Object data) {
        db.Insert("u_movestyle", data);
    }
    public DbObject GetMoveSetSummany(DbBase db, String id) {
        return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_movesub where code=@id
             ", new { id });
    }
    public void UpdateMoveSetSummany(DbBase db, Object data, String code) {
        db.Update("u_move", data, new { id = code });
    }
    /// <summary>
    /// Removes every scanned row for the bill, whatever its count.
    /// </summary>
    public void DeleteTmcz(DbBase db, String id) {
        db.Delete("u_tmtake", new { code = id });
    }
    /// <summary>
    /// Same test as CheckIndepotCount, run against msell detail rows.
    /// </summary>
    public Boolean CheckMSellSetCount(DbBase db, String id) {
        return db.ExistsSql(@"SELECT TOP 1 1
FROM dbo.u_msellsub a
INNER JOIN u_tmtake b ON a.code=b.code AND b.clothing_id = a.clothing_id
WHERE a.code=@id AND b.nums!=0", new { id });
    }
    /// <summary>
    /// Same capping rule as GetOutdepotSub, applied to msell detail lines.
    /// </summary>
    public DbArray GetMSellSetSub(DbBase db, String id) {
        return db.Query(@"SELECT a.clothing_id,CASE WHEN ISNULL(a.nums,0)>ISNULL(b.nums,0) THEN ISNULL(b.nums,0) ELSE ISNULL(a.nums,0) END AS nums
FROM dbo.u_msellsub a
LEFT JOIN u_tmtake b ON a.code=b.code AND b.clothing_id = a.clothing_id
WHERE a.code=@id", new { id });
    }
    public void UpdateMSellSetSub(DbBase db, Object data, String clothing_id,String id) {
        db.Update("u_msellsub", data, new { code = id, clothing_id });
    }
    public void DeleteMSellSetSub(DbBase db, String id) {
        db.Execute(@"DELETE a from dbo.u_msellsub a WHERE a.code=@id and a.nums=0", new { id });
    }
    /// <summary>
    /// Uses the same plan arithmetic as GetIndepotSub but returns scanned count minus remaining
    /// plan quantity, which is the surplus. Zero remainders are kept. Example: remaining 6 and
    /// scanned 7 gives 1. An item scanned 3 times but absent from the plan has remainder 0 and
    /// returns 3. Items whose remainder exceeds the scans are left out.
    /// </summary>
    public DbArray getIndepotScanCySub(DbBase db, String id) {
        String sql = @"DECLARE @cz_id BIGINT;
SELECT @cz_id = a.cz_id FROM dbo.u_indepot AS a WHERE a.id = @id;

WITH sub AS
(
	SELECT CAST(NULL AS BIGINT) AS id,clothing_id,nums AS cznums,NULL AS nums
    FROM dbo.u_indepotplansub
	WHERE code = @cz_id
	UNION ALL
    SELECT id, clothing_id,null AS cznums,nums
    FROM dbo.u_tmtake
	WHERE code = @id
    --已入库
    UNION ALL
    SELECT NULL AS id,t2.clothing_id,-1 * t2.nums AS cznums,NULL AS nums
    FROM dbo.u_indepot AS t1,dbo.u_indepotsub AS t2 
    WHERE t1.id = t2.code AND t1.sure > 0 AND t1.cz_id = @cz_id
)
SELECT a.clothing_id,
	   SUM(ISNULL(a.nums, 0)) - SUM(ISNULL(a.cznums, 0)) AS nums
FROM sub a
LEFT JOIN dbo.view_b_clothing b ON a.clothing_id=b.id
LEFT JOIN dbo.view_b_style c ON b.style_id=c.id 
LEFT JOIN dbo.view_b_color d ON b.color_id=d.id
LEFT JOIN dbo.view_b_size e ON b.size_id=e.id
LEFT JOIN dbo.u_tmtake f ON f.code = @id AND b.id = f.clothing_id
GROUP BY a.clothing_id,c.styleid,c.s_name,d.colorid,d.colorname ,e.sizeid,b.clothingid
HAVING SUM(ISNULL(a.cznums, 0)) <= SUM(ISNULL(a.nums, 0))";
        return db.Query(sql, new { id });
    }
    /// <summary>
    /// Runs two statements in one batch. The first lowers nums to cz_nums wherever nums is larger;
    /// when cz_nums is NULL it counts as 0, so nums becomes NULL. The second then deletes scans for
    /// items that have no inbound detail line on this bill.
    /// </summary>
    public void deleteTmCySub(DbBase db, String id) {
        String sql = @"UPDATE u_tmtake SET nums = cz_nums WHERE code = @id and ISNULL(nums,0)>ISNULL(cz_nums,0);
delete a from u_tmtake a
where not exists(select 1 from u_indepotsub t1 where t1.code = @id and a.clothing_id=t1.clothing_id)
    and a.code = @id;";
        db.Execute(sql, new { id });
    }
    /// <summary>
    /// Updates the same header row as UpdateIndepotSummany, but with any column set.
    /// </summary>
    public void UpdateIndepot(DbBase db, Object data, String id) {
        db.Update("u_indepot", data, new { id });
    }
    public void DeleteMSellSetStyle(DbBase db, String id) {
        db.Delete("u_msellstyle", new { code = id });
    }
    /// <summary>
    /// Msell counterpart of GetIndepotStyleSummary, with the same grouping, MAX prices and boxid
    /// numbering.
    /// </summary>
    public DbArray GetMSellSetStyleSummary(DbBase db, String id) {
        String sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_msellsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.nums!=0 AND a.code=@id
GROUP BY b.style_id,c.styleid";
        return db.Query(sql, new { id });
    }
    public void AddMSellSetStyle(DbBase db, Object data) {
        db.Insert("u_msellstyle", data);
    }
    /// <summary>
    /// Msell counterpart of GetIndepotSummany; a bill with no rows yields NULL totals.
    /// </summary>
    public DbObject GetMSellSetSummany(DbBase db, String id) {
        return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_msellsub where code=@id
             ", new { id });
    }
    /// <summary>
    /// The msell header is matched on id = bill code.
    /// </summary>
    public void UpdateMSellSetSummany(DbBase db, Object data, String code) {
        db.Update("u_msell", data, new { id = code });
    }
}
}
