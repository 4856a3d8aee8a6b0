/*
 * Rebuilds a bill's detail lines from the boxes tied to it, which are the u_tmbox rows whose cz_id
 * is the bill id. existsTmbox tests for a box line with a positive quantity, and getTmboxsub
 * returns box totals per clothing_id. clearSubNums and clearSubNums2 zero a detail table for the
 * bill, and each update*Sub method upserts one clothing line into one bill type's style and detail
 * tables. Each Delete*SubNumsByZero method drops zero lines and emptied styles, so a line that is
 * zeroed and not upserted again ends up removed.
 */
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.DataAccess.formcheckupdate
{
    public class DAFormCheckUpdateTmBox
    {
        /// <summary>
        /// 检验挑货需是否存在明细数量不为0的挑货单,
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool existsTmbox(DbFactory db,string id)
        {
            // A bill whose box lines all hold zero, negative or null quantities returns false
            // here, because ISNULL turns null into 0 and only a line above 0 counts.
            string sql = @"SELECT TOP 1 1 FROM dbo.u_tmbox a,dbo.u_tmboxsub b
WHERE a.id=b.code AND a.cz_id = @id 
	AND ISNULL(b.nums,0)>0";

            return db.ExistsSql(sql,new { id = id });
        }
        /// <summary>
        /// Sets nums to 0 on the rows of tablename whose code (bill) column equals id. The table name is
        /// passed in rather than bound as a parameter.
        /// </summary>
        public void clearSubNums(DbFactory db, string tablename, string id)
        {
            db.Update(tablename,new { nums = 0 }, new { code = id });
        }
        public void clearSubNums2(DbFactory db, string tablename, string id)
        {
            // Also zeroes get_nums and k_nums, which clearSubNums leaves as they are; the rows are
            // still chosen only by code equal to id.
            db.Update(tablename, new { nums = 0, get_nums=0,k_nums=0 }, new { code = id });
        }
        //更新单据表
        public void updateIndepotSub(DbFactory db, string id, DbObject obj)
        {
            // Every parameter, @id, @clothing_id and @nums, is bound from obj, so obj must carry
            // all three. The first MERGE only inserts: if the bill has no u_indepotstyle row for
            // the clothing's style_id, it adds one with boxid 'L00001', discount 1 and s_price
            // taken from x_price, and leaves existing style rows untouched. The second MERGE must
            // follow, since it reads style_code and prices from that style row. A matched detail
            // line has nums replaced, not added to: 5 on a line holding 2 leaves 5. An unknown
            // clothing_id gives empty sources and changes nothing.
            string sql = @"MERGE INTO dbo.u_indepotstyle AS aa
USING
(
	SELECT t1.style_id,t1.j_cost,t1.x_price,t1.j_price
	FROM dbo.b_clothing t1
	WHERE t1.id = @clothing_id
	) bb ON aa.code = @id AND aa.style_id=bb.style_id
WHEN NOT MATCHED THEN INSERT(id,code,boxid,style_id,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,'L00001',bb.style_id,bb.j_cost,bb.j_price,1,bb.x_price,bb.x_price);

MERGE INTO u_indepotsub AS aa
USING
(
	SELECT t2.id AS style_code,t1.id AS clothing_id,@nums AS nums,
			t2.j_cost,t2.j_price,t2.x_price,t2.s_price,t2.discount
	FROM dbo.b_clothing t1,u_indepotstyle t2
	WHERE t1.id = @clothing_id AND t1.style_id=t2.style_id
        AND t2.code = @id
	) AS bb ON aa.code = @id AND aa.style_code=bb.style_code
        AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN UPDATE SET nums=bb.nums
WHEN NOT MATCHED THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,@nums,bb.j_cost,bb.j_price,bb.discount,bb.x_price,bb.s_price);";
            db.Execute(sql, obj);
        }
        //更新单据表
        public void updateIndepotplanSub(DbFactory db, string id, DbObject obj)
        {
            // Same two-step upsert as updateIndepotSub, aimed at u_indepotplanstyle and
            // u_indepotplansub; obj again supplies @id, @clothing_id and @nums.
            string sql = @"MERGE INTO dbo.u_indepotplanstyle AS aa
USING
(
	SELECT t1.style_id,t1.j_cost,t1.x_price,t1.j_price
	FROM dbo.b_clothing t1
	WHERE t1.id = @clothing_id
	) bb ON aa.code = @id AND aa.style_id=bb.style_id
WHEN NOT MATCHED THEN INSERT(id,code,boxid,style_id,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,'L00001',bb.style_id,bb.j_cost,bb.j_price,1,bb.x_price,bb.x_price);

MERGE INTO u_indepotplansub AS aa
USING
(
	SELECT t2.id AS style_code,t1.id AS clothing_id,@nums AS nums,
			t2.j_cost,t2.j_price,t2.x_price,t2.s_price,t2.discount
	FROM dbo.b_clothing t1,u_indepotplanstyle t2
	WHERE t1.id = @clothing_id AND t1.style_id=t2.style_id
        AND t2.code = @id
	) AS bb ON aa.code = @id AND aa.style_code=bb.style_code
        AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN UPDATE SET nums=bb.nums
WHEN NOT MATCHED THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,@nums,bb.j_cost,bb.j_price,bb.discount,bb.x_price,bb.s_price);";
            db.Execute(sql, obj);
        }
        //更新单据表
        public void updateInventorySub(DbFactory db, string id, DbObject obj)
        {
            // Same two-step upsert as updateIndepotSub, aimed at u_inventorystyle and
            // u_inventorysub; the style row must exist before the detail MERGE can find it.
            string sql = @"MERGE INTO dbo.u_inventorystyle AS aa
USING
(
	SELECT t1.style_id,t1.j_cost,t1.x_price,t1.j_price
	FROM dbo.b_clothing t1
	WHERE t1.id = @clothing_id
	) bb ON aa.code = @id AND aa.style_id=bb.style_id
WHEN NOT MATCHED THEN INSERT(id,code,boxid,style_id,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,'L00001',bb.style_id,bb.j_cost,bb.j_price,1,bb.x_price,bb.x_price);

MERGE INTO u_inventorysub AS aa
USING
(
	SELECT t2.id AS style_code,t1.id AS clothing_id,@nums AS nums,
			t2.j_cost,t2.j_price,t2.x_price,t2.s_price,t2.discount
	FROM dbo.b_clothing t1,u_inventorystyle t2
	WHERE t1.id = @clothing_id AND t1.style_id=t2.style_id
        AND t2.code = @id
	) AS bb ON aa.code = @id AND aa.style_code=bb.style_code
        AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN UPDATE SET nums=bb.nums
WHEN NOT MATCHED THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,@nums,bb.j_cost,bb.j_price,bb.discount,bb.x_price,bb.s_price);";
            db.Execute(sql, obj);
        }
        //更新单据表
        public void updateOutindentsqSub(DbFactory db, string id, DbObject obj)
        {
            // Same two-step upsert as updateIndepotSub, aimed at u_outindentsqstyle and
            // u_outindentsqsub; a repeated call for one clothing overwrites nums.
            string sql = @"MERGE INTO dbo.u_outindentsqstyle AS aa
USING
(
	SELECT t1.style_id,t1.j_cost,t1.x_price,t1.j_price
	FROM dbo.b_clothing t1
	WHERE t1.id = @clothing_id
	) bb ON aa.code = @id AND aa.style_id=bb.style_id
WHEN NOT MATCHED THEN INSERT(id,code,boxid,style_id,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,'L00001',bb.style_id,bb.j_cost,bb.j_price,1,bb.x_price,bb.x_price);

MERGE INTO u_outindentsqsub AS aa
USING
(
	SELECT t2.id AS style_code,t1.id AS clothing_id,@nums AS nums,
			t2.j_cost,t2.j_price,t2.x_price,t2.s_price,t2.discount
	FROM dbo.b_clothing t1,u_outindentsqstyle t2
	WHERE t1.id = @clothing_id AND t1.style_id=t2.style_id
        AND t2.code = @id
	) AS bb ON aa.code = @id AND aa.style_code=bb.style_code
        AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN UPDATE SET nums=bb.nums
WHEN NOT MATCHED THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,@nums,bb.j_cost,bb.j_price,bb.discount,bb.x_price,bb.s_price);";
            db.Execute(sql, obj);
        }
        //更新单据表
        public void updateOutindentsetSub(DbFactory db, string id, DbObject obj)
        {
            // Same two-step upsert as updateIndepotSub, aimed at u_outindentsetstyle and
            // u_outindentsetsub; all parameters come from obj.
            string sql = @"MERGE INTO dbo.u_outindentsetstyle AS aa
USING
(
	SELECT t1.style_id,t1.j_cost,t1.x_price,t1.j_price
	FROM dbo.b_clothing t1
	WHERE t1.id = @clothing_id
	) bb ON aa.code = @id AND aa.style_id=bb.style_id
WHEN NOT MATCHED THEN INSERT(id,code,boxid,style_id,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,'L00001',bb.style_id,bb.j_cost,bb.j_price,1,bb.x_price,bb.x_price);

MERGE INTO u_outindentsetsub AS aa
USING
(
	SELECT t2.id AS style_code,t1.id AS clothing_id,@nums AS nums,
			t2.j_cost,t2.j_price,t2.x_price,t2.s_price,t2.discount
	FROM dbo.b_clothing t1,u_outindentsetstyle t2
	WHERE t1.id = @clothing_id AND t1.style_id=t2.style_id
        AND t2.code = @id
	) AS bb ON aa.code = @id AND aa.style_code=bb.style_code
        AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN UPDATE SET nums=bb.nums
WHEN NOT MATCHED THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,@nums,bb.j_cost,bb.j_price,bb.discount,bb.x_price,bb.s_price);";
            db.Execute(sql, obj);
        }
        public void updateMsellsetSub(DbFactory db, string id, DbObject obj)
        {
            // Same two-step upsert as updateIndepotSub for u_msellstyle and u_msellsub, but a new
            // detail line also copies get_x_price, get_discount and get_s_price from its style
            // row. The first MERGE does not set those three columns when it inserts a style row,
            // so a line under such a new style gets whatever that row holds. A matched line only
            // has nums replaced.
            string sql = @"MERGE INTO dbo.u_msellstyle AS aa
USING
(
	SELECT t1.style_id,t1.j_cost,t1.x_price,t1.j_price
	FROM dbo.b_clothing t1
	WHERE t1.id = @clothing_id
	) bb ON aa.code = @id AND aa.style_id=bb.style_id
WHEN NOT MATCHED THEN INSERT(id,code,boxid,style_id,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,'L00001',bb.style_id,bb.j_cost,bb.j_price,1,bb.x_price,bb.x_price);

MERGE INTO u_msellsub AS aa
USING
(
	SELECT t2.id AS style_code,t1.id AS clothing_id,@nums AS nums,
			t2.j_cost,t2.j_price,t2.x_price,t2.s_price,t2.discount,
            t2.get_x_price,t2.get_discount,t2.get_s_price
	FROM dbo.b_clothing t1,u_msellstyle t2
	WHERE t1.id = @clothing_id AND t1.style_id=t2.style_id
        AND t2.code = @id
	) AS bb ON aa.code = @id AND aa.style_code=bb.style_code
        AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN UPDATE SET nums=bb.nums
WHEN NOT MATCHED THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,discount,x_price,s_price,
    get_x_price,get_discount,get_s_price)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,@nums,bb.j_cost,bb.j_price,bb.discount,bb.x_price,bb.s_price,
    bb.get_x_price,bb.get_discount,bb.get_s_price);";
            db.Execute(sql, obj);
        }
        //更新单据表
        public void updateMovesetSub(DbFactory db, string id, DbObject obj)
        {
            // Same two-step upsert as updateIndepotSub, aimed at u_movestyle and u_movesub;
            // existing style rows keep their prices.
            string sql = @"MERGE INTO dbo.u_movestyle AS aa
USING
(
	SELECT t1.style_id,t1.j_cost,t1.x_price,t1.j_price
	FROM dbo.b_clothing t1
	WHERE t1.id = @clothing_id
	) bb ON aa.code = @id AND aa.style_id=bb.style_id
WHEN NOT MATCHED THEN INSERT(id,code,boxid,style_id,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,'L00001',bb.style_id,bb.j_cost,bb.j_price,1,bb.x_price,bb.x_price);

MERGE INTO u_movesub AS aa
USING
(
	SELECT t2.id AS style_code,t1.id AS clothing_id,@nums AS nums,
			t2.j_cost,t2.j_price,t2.x_price,t2.s_price,t2.discount
	FROM dbo.b_clothing t1,u_movestyle t2
	WHERE t1.id = @clothing_id AND t1.style_id=t2.style_id
        AND t2.code = @id
	) AS bb ON aa.code = @id AND aa.style_code=bb.style_code
        AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN UPDATE SET nums=bb.nums
WHEN NOT MATCHED THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,@nums,bb.j_cost,bb.j_price,bb.discount,bb.x_price,bb.s_price);";
            db.Execute(sql, obj);
        }
        //更新单据表
        public void updateSellSub(DbFactory db, string id, DbObject obj)
        {
            // Same two-step upsert as updateIndepotSub, aimed at u_sellstyle and u_sellsub; new
            // detail lines take prices from the style row, not from b_clothing directly.
            string sql = @"MERGE INTO dbo.u_sellstyle AS aa
USING
(
	SELECT t1.style_id,t1.j_cost,t1.x_price,t1.j_price
	FROM dbo.b_clothing t1
	WHERE t1.id = @clothing_id
	) bb ON aa.code = @id AND aa.style_id=bb.style_id
WHEN NOT MATCHED THEN INSERT(id,code,boxid,style_id,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,'L00001',bb.style_id,bb.j_cost,bb.j_price,1,bb.x_price,bb.x_price);

MERGE INTO u_sellsub AS aa
USING
(
	SELECT t2.id AS style_code,t1.id AS clothing_id,@nums AS nums,
			t2.j_cost,t2.j_price,t2.x_price,t2.s_price,t2.discount
	FROM dbo.b_clothing t1,u_sellstyle t2
	WHERE t1.id = @clothing_id AND t1.style_id=t2.style_id
        AND t2.code = @id
	) AS bb ON aa.code = @id AND aa.style_code=bb.style_code
        AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN UPDATE SET nums=bb.nums
WHEN NOT MATCHED THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,@nums,bb.j_cost,bb.j_price,bb.discount,bb.x_price,bb.s_price);";
            db.Execute(sql, obj);
        }
        public void updateOutdepotSub(DbFactory db, string id, DbObject obj)
        {
            // Same two-step upsert as updateIndepotSub, aimed at u_outdepotstyle and
            // u_outdepotsub; obj carries @id, @clothing_id and @nums.
            string sql = @"MERGE INTO dbo.u_outdepotstyle AS aa
USING
(
	SELECT t1.style_id,t1.j_cost,t1.x_price,t1.j_price
	FROM dbo.b_clothing t1
	WHERE t1.id = @clothing_id
	) bb ON aa.code = @id AND aa.style_id=bb.style_id
WHEN NOT MATCHED THEN INSERT(id,code,boxid,style_id,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,'L00001',bb.style_id,bb.j_cost,bb.j_price,1,bb.x_price,bb.x_price);

MERGE INTO u_outdepotsub AS aa
USING
(
	SELECT t2.id AS style_code,t1.id AS clothing_id,@nums AS nums,
			t2.j_cost,t2.j_price,t2.x_price,t2.s_price,t2.discount
	FROM dbo.b_clothing t1,u_outdepotstyle t2
	WHERE t1.id = @clothing_id AND t1.style_id=t2.style_id
        AND t2.code = @id
	) AS bb ON aa.code = @id AND aa.style_code=bb.style_code
        AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN UPDATE SET nums=bb.nums
WHEN NOT MATCHED THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,discount,x_price,s_price)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,@nums,bb.j_cost,bb.j_price,bb.discount,bb.x_price,bb.s_price);";
            db.Execute(sql, obj);
        }

        /// <summary>
        /// 获取挑货单
        /// </summary>
        /// <param name="db"></param> 
        public DbArray getTmboxsub(DbFactory db, string id)
        {
            // Sums across every box of the bill, giving one row per clothing_id; for example, X
            // with 2 in one box and 3 in another comes back as 5. Totals of zero or below are
            // returned too. SUM skips null nums, so a clothing with only null quantities yields a
            // null total.
            string sql = @"SELECT a.clothing_id,sum(a.nums) as nums
FROM u_tmboxsub a,dbo.u_tmbox b
WHERE a.code=b.id AND b.cz_id=@id
	--AND ISNULL(a.nums,0)>0
group by a.clothing_id";
            return db.Query(sql, new { id = id });
        }
        public void DeleteIndepotSubNumsByZero(DbFactory db, string id)
        {
            // The detail DELETE runs first so the style check sees only the bill's remaining
            // lines, which lets a style whose lines were all zero be removed. Rows with null nums
            // fail nums=0 and are kept. The style delete is limited to this bill through a.code
            // and checks lines through t1.code.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"--删除数量为0的明细
DELETE a FROM u_indepotsub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_indepotstyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_indepotsub t1 WHERE t1.code=@id AND t1.style_code=a.id)
AND a.code = @id");
            db.Execute(sql.ToString(), new { id = id });
        }
        public void DeleteInvertorySubNumsByZero(DbFactory db, string id)
        {
            // Same two-step cleanup as DeleteIndepotSubNumsByZero, for u_inventorysub and then
            // u_inventorystyle.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"--删除数量为0的明细
DELETE a FROM u_inventorysub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_inventorystyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_inventorysub t1 WHERE t1.code=@id AND t1.style_code=a.id)
AND a.code = @id");
            db.Execute(sql.ToString(), new { id = id });
        }
        public void DeleteIndepotplanSubNumsByZero(DbFactory db, string id)
        {
            // Same two-step cleanup as DeleteIndepotSubNumsByZero, for u_indepotplansub and then
            // u_indepotplanstyle.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"--删除数量为0的明细
DELETE a FROM u_indepotplansub a WHERE a.code = @id AND a.nums = 0

--删除数量为0的款式明细
DELETE a FROM dbo.u_indepotplanstyle a
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_indepotplansub t1 WHERE t1.code=@id AND t1.style_code=a.id)
AND a.code = @id");
            db.Execute(sql.ToString(), new { id = id });
        }
        public void DeleteOutdepotSubNumsByZero(DbFactory db, string id)
        {
            // Same two-step cleanup as DeleteIndepotSubNumsByZero, for u_outdepotsub and then
            // u_outdepotstyle.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"--删除数量为0的明细
DELETE a FROM u_outdepotsub a WHERE a.code = @id AND a.nums = 0

--删除数量为0的款式明细
DELETE a FROM dbo.u_outdepotstyle a
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_outdepotsub t1 WHERE t1.code=@id AND t1.style_code=a.id)
AND a.code = @id");
            db.Execute(sql.ToString(), new { id = id });
        }
        public void DeleteSellSubNumsByZero(DbFactory db, string id)
        {
            // Same two-step cleanup as DeleteIndepotSubNumsByZero, for u_sellsub and then
            // u_sellstyle; header totals are not touched here.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"--删除数量为0的明细
DELETE a FROM u_sellsub a WHERE a.code = @id AND a.nums= 0

--删除数量为0的款式明细
DELETE a FROM dbo.u_sellstyle a
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_sellsub t1 WHERE t1.code=@id AND t1.style_code=a.id)
AND a.code = @id");
            db.Execute(sql.ToString(), new { id = id });
        }
        public void DeleteOutindentSQSubNumsByZero(DbFactory db, string id)
        {
            // Same two-step cleanup as DeleteIndepotSubNumsByZero, for u_outindentsqsub and then
            // u_outindentsqstyle.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"--删除数量为0的明细
DELETE a FROM u_outindentsqsub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_outindentsqstyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_outindentsqsub t1 WHERE t1.code=@id AND t1.style_code=a.id)
AND a.code = @id");
            db.Execute(sql.ToString(), new { id = id });
        }
        public void DeleteOutindentSetSubNumsByZero(DbFactory db, string id)
        {
            // Same two-step cleanup as DeleteIndepotSubNumsByZero, for u_outindentsetsub and then
            // u_outindentsetstyle.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"--删除数量为0的明细
DELETE a FROM u_outindentsetsub a WHERE a.code = @id AND a.nums = 0

--删除数量为0的款式明细
DELETE a FROM dbo.u_outindentsetstyle a
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_outindentsetsub t1 WHERE t1.code=@id AND t1.style_code=a.id)
AND a.code = @id");
            db.Execute(sql.ToString(), new { id = id });
        }
        public void DeleteMoveSubNumsByZero(DbFactory db, string id)
        {
            // Same two-step cleanup as DeleteIndepotSubNumsByZero, for u_movesub and then
            // u_movestyle.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"--删除数量为0的明细
DELETE a FROM u_movesub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_movestyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_movesub t1 WHERE t1.code=@id AND t1.style_code=a.id)
AND a.code = @id");
            db.Execute(sql.ToString(), new { id = id });
        }
        public void DeleteMSellSubNumsByZero(DbFactory db, string id)
        {
            // Same two-step cleanup as DeleteIndepotSubNumsByZero, for u_msellsub and then
            // u_msellstyle.
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"--删除数量为0的明细
DELETE a FROM u_msellsub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_msellstyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_msellsub t1 WHERE t1.code=@id AND t1.style_code=a.id)
AND a.code = @id");
            db.Execute(sql.ToString(), new { id = id });
        }
    }
}
