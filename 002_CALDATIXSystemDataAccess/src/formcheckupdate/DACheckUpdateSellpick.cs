/*
 * Rewrites a sales bill's detail quantities so they equal what its boxes hold. The boxes are the
 * u_tmbox rows whose cz_id is the bill id, and their u_tmboxsub lines are summed per clothing_id.
 * existsTmbox reports whether any such box exists. Each update method sends one batch to
 * db.Execute with @id bound to the bill id and deletes the detail rows left at zero.
 */
using System;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.DataAccess.formcheckupdate
{
    public class DACheckUpdateSellpick
    {
        /// <summary>
        /// True when the bill has at least one box (u_tmbox whose cz_id is the bill's id).
        /// </summary>
        public bool existsTmbox(DbBase db,string billId)
        {
            return db.ExistsSql("SELECT TOP 1 1 FROM dbo.u_tmbox WHERE cz_id = @id", new { id = billId });
        }
        /// <summary>
        /// HAVING drops clothing whose box total is zero, so the LEFT JOIN sets that detail row to
        /// 0 and the DELETE removes it. For example, boxes holding 3 and -3 of one item net to 0,
        /// and that line is dropped.
        /// </summary>
        public void updateSellJhSub(DbBase db, String bill_id)
        {
            //更新明细数量(为匹配模板中的数量)
            string sql = @"SELECT b.clothing_id,SUM(b.nums) AS nums 
INTO #tmbox
FROM u_tmbox a,dbo.u_tmboxsub b
WHERE a.id=b.code AND a.cz_id=@id
GROUP BY b.clothing_id HAVING SUM(b.nums)<>0;

UPDATE a
SET a.nums = ISNULL(b.nums,0)
FROM dbo.u_selljhsub a
LEFT JOIN #tmbox b ON a.clothing_id=b.clothing_id
WHERE a.code=@id;

--删除数量为0的明细
DELETE a FROM u_selljhsub a WHERE a.code = @id AND a.nums=0";
            object parms = new { id = bill_id };
            db.Execute(sql, parms);
        }
        /// <summary>
        /// Style nums and the u_sell header totals are recomputed before zero rows are deleted,
        /// which leaves the sums unchanged because those rows add 0. Style rows left without any
        /// u_sellsub row are removed last.
        /// </summary>
        public void updateSellSub(DbBase db,String bill_id)
        {
            //更新明细数量(为匹配模板中的数量)
            string sql = @"SELECT b.clothing_id,SUM(b.nums) AS nums 
INTO #tmbox
FROM u_tmbox a,dbo.u_tmboxsub b
WHERE a.id=b.code AND a.cz_id=@id
GROUP BY b.clothing_id HAVING SUM(b.nums)<>0;

UPDATE a
SET a.nums = ISNULL(b.nums,0)
FROM dbo.u_sellsub a
LEFT JOIN #tmbox b ON a.clothing_id=b.clothing_id
WHERE a.code=@id;

--更新合计
WITH sub AS
(
	SELECT a.style_code AS id,SUM(a.nums) AS nums
	FROM u_sellsub a
	WHERE a.code=@id 
	GROUP BY a.style_code
	) 
UPDATE a
SET a.nums=b.nums
FROM dbo.u_sellstyle a,sub b
WHERE a.id=b.id;

WITH sub AS
(
	SELECT a.code AS id,SUM(a.nums) AS nums,
		SUM(a.nums*s_price) AS spsums,
		SUM(a.nums*a.j_cost) AS jcsums,
		SUM(a.nums*a.j_price) AS jpsums,
		SUM(a.nums*a.x_price) AS xpsums
	FROM u_sellsub a
	WHERE a.code=@id 
	GROUP BY a.code
	) 
UPDATE a
SET a.znums=b.nums,
	a.xpsums=b.xpsums,
	a.jcsums=b.jcsums,
	a.jpsums=b.jpsums,
	a.spsums=b.spsums
FROM dbo.u_sell a,sub b
WHERE a.id=b.id;

--删除数量为0的明细
DELETE a FROM u_sellsub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_sellstyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_sellsub t1 WHERE t1.style_code=a.id)
AND a.code = @id";
            object parms = new { id = bill_id };
            db.Execute(sql, parms);
        }

    }
}
