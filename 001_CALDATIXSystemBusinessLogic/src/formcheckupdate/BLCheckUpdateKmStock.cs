/*
 * Caps the quantities on one document's detail lines at the stock held in the header's
 * setdepot_id, then deletes lines whose quantity ends at zero. Each method runs one SQL batch on
 * the caller's db, with @id as the document id. The three methods besides UpdateSellJhsub also
 * delete style rows left with no detail line.
 */
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.BusinessLogic.formcheckupdate
{
    public class BLCheckUpdateKmStock : BaseBusiness
    {
        public BLCheckUpdateKmStock(CloudParamEntity p)
        {
            // p is stored in self.Params before any method of the instance is called.
            this.self.Params = p;
        }

        /// <summary>
        /// Trims each u_selljhsub line to stock as UpdateOutindentsetsub does, then deletes the
        /// lines left at zero.
        /// </summary>
        public void UpdateSellJhsub(DbFactory db, string id)
        {
            SqlBuilderEntity s = new SqlBuilderEntity(db);

            // Worked example of the CASE: nums 10 with stock 4 becomes 4, and stock 15 keeps 10.
            // Stock 0, negative stock, or no b_stock row (ISNULL gives 0) all become 0. The nolock
            // hint reads b_stock without taking shared locks.
            s.AppendLine(@"MERGE INTO u_selljhsub AS a
USING
(
	SELECT b.id,CASE WHEN ISNULL(c.k_num,0) > ISNULL(b.nums,0) THEN b.nums 
        WHEN ISNULL(c.k_num,0)<=0 THEN 0 ELSE c.k_num END AS nums
	FROM dbo.u_selljh a
	INNER JOIN u_selljhsub b ON a.id = b.code 
	LEFT JOIN b_stock c(nolock) ON a.setdepot_id = c.depot_id AND b.clothing_id = c.clothing_id
	WHERE a.id = @id		
	) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;

--删除数量为0的明细
DELETE a FROM u_selljhsub a WHERE a.code = @id AND a.nums=0");
            // The anonymous object binds @id once for both statements in the batch.
            s.Execute(new
            {
                id=id
            });
        }

        public void UpdateOutindentsetsub(DbFactory db, string id) {
            SqlBuilderEntity s = new SqlBuilderEntity(db);
            // The detail-line delete runs before the style delete, so a style whose lines all
            // dropped to 0 finds no remaining line and is removed too.
            s.AppendLine(@"MERGE INTO u_outindentsetsub AS a
USING
(
	SELECT b.id,CASE WHEN ISNULL(c.k_num,0) > ISNULL(b.nums,0) THEN b.nums 
        WHEN ISNULL(c.k_num,0)<=0 THEN 0 ELSE c.k_num END AS nums
	FROM dbo.u_outindentset a
	INNER JOIN u_outindentsetsub b ON a.id = b.code 
	LEFT JOIN b_stock c(nolock) ON a.setdepot_id = c.depot_id AND b.clothing_id = c.clothing_id
	WHERE a.id = @id		
	) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;

--删除数量为0的明细
DELETE a FROM u_outindentsetsub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_outindentsetstyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_outindentsetsub t1 WHERE t1.code = @id and t1.style_code=a.id)
AND a.code = @id");
            s.Execute(new
            {
                id = id
            });
        }

        public void UpdateMovesub(DbFactory db, string id)
        {
            SqlBuilderEntity s = new SqlBuilderEntity(db);
            // This is the same batch as UpdateOutindentsetsub, applied to u_move, u_movesub and
            // u_movestyle.
            s.AppendLine(@"MERGE INTO u_movesub AS a
USING
(
	SELECT b.id,CASE WHEN ISNULL(c.k_num,0) > ISNULL(b.nums,0) THEN b.nums 
        WHEN ISNULL(c.k_num,0)<=0 THEN 0 ELSE c.k_num END AS nums
	FROM dbo.u_move a
	INNER JOIN u_movesub b ON a.id = b.code 
	LEFT JOIN b_stock c(nolock) ON a.setdepot_id = c.depot_id AND b.clothing_id = c.clothing_id
	WHERE a.id = @id		
	) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;

--删除数量为0的明细
DELETE a FROM u_movesub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_movestyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_movesub t1 WHERE t1.code = @id and t1.style_code=a.id)
AND a.code = @id");
            s.Execute(new
            {
                id = id
            });
        }

        public void UpdateMsellsub(DbFactory db, string id) {
            SqlBuilderEntity s = new SqlBuilderEntity(db);
            // This is the same batch for u_msell, u_msellsub and u_msellstyle. Style rows are
            // matched to lines by style_code equal to the style's id.
            s.AppendLine(@"MERGE INTO u_msellsub AS a
USING
(
	SELECT b.id,CASE WHEN ISNULL(c.k_num,0) > ISNULL(b.nums,0) THEN b.nums 
        WHEN ISNULL(c.k_num,0)<=0 THEN 0 ELSE c.k_num END AS nums
	FROM dbo.u_msell a
	INNER JOIN u_msellsub b ON a.id = b.code 
	LEFT JOIN b_stock c(nolock) ON a.setdepot_id = c.depot_id AND b.clothing_id = c.clothing_id
	WHERE a.id = @id		
	) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums = b.nums;

--删除数量为0的明细
DELETE a FROM u_msellsub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_msellstyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_msellsub t1 WHERE t1.code = @id and t1.style_code=a.id)
AND a.code = @id");
            s.Execute(new
            {
                id = id
            });
        }
    }
}
