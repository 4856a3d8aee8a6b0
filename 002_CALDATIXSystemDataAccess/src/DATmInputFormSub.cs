/*
 * Maintains the line-item data behind many document types. Each family uses a header table (such
 * as u_plan), a per-style table (u_planstyle) and a per-item detail table (u_plansub), all keyed
 * by the same document code. Detail rows store their style row's id in style_code, so the
 * Edit…Style, Get…Summany and Update…Summany methods rebuild totals from the detail rows. Those
 * three must therefore run after the detail rows change, in the order: edit detail, recompute
 * style nums, read the sums, write them to the header. The Check, Get, Add and Update style
 * methods let a caller find or create the style row for an item before adding its detail line. The
 * class has no fields, so all state lives in the tables reached through the DbBase each method
 * receives.
 */
using System;
using System.Linq;
using System.Text;
using Cloud.Public.Entity;
using Cloud.Public;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// 销售零售单据明细
    /// </summary>
    public class DATmInputFormSub
    {

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditPlanSub(DbBase db, object data, string clothing_id, string id)
        {
            // Changes the u_plansub detail data of document id for one clothing item; the
            // anonymous object gives clothing_id and code as the columns to match. Style and
            // header totals are not touched here, so EditPlanStyle and then
            // GetPlanSummany/UpdatePlanSummany must follow for them to reflect the change.
            db.Update("u_plansub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditPlanStyle(DbBase db, string id)
        {
            // Rebuilds each style row's nums from its detail lines. The inner query sums
            // u_plansub.nums per style_code for document @id, and the join matches that style_code
            // to u_planstyle.id. Example: detail lines of 3 and 2 under style row S1 set S1.nums
            // to 5. Because of the inner join, a style row with no remaining detail lines gets no
            // matching row and keeps its previous nums.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_planstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_plansub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Only @id is bound; the style rows to update are reached through the join on
            // style_code, not through their own code column.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetPlanSummany(DbBase db, string id)
        {
            // Totals the document's detail lines into one row: znums sums quantities, and spsums,
            // jcsums, xpsums and jpsums sum nums times s_price, j_cost, x_price and j_price.
            // Example: lines (nums 3, s_price 10) and (nums 2, s_price 20) give znums 5 and spsums
            // 70. With no lines, the aggregate still returns one row but every SUM is NULL, not 0.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_plansub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdatePlanSummany(DbBase db, object data, string code)
        {
            // The header is keyed by its id column, while style and detail rows hold the same
            // value in code, so the code parameter is matched against u_plan.id here. Reading the
            // sums before the detail and style edits finish would write stale totals.
            db.Update("u_plan",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditMakeSub(DbBase db, object data, string clothing_id, string id)
        {
            // Same detail update as EditPlanSub, applied to u_makesub, matching on clothing_id and
            // the document code.
            db.Update("u_makesub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditMakeStyle(DbBase db, string id)
        {
            // Recomputes u_makestyle.nums as the per-style_code sum of u_makesub.nums for document
            // @id; style rows without detail lines keep their old value.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_makestyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_makesub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Binds only the document code; the target style rows come from the join style_code =
            // id.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetMakeSummany(DbBase db, string id)
        {
            // Same five sums as GetPlanSummany over u_makesub; an empty document yields NULL in
            // each column.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_makesub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateMakeSummany(DbBase db, object data, string code)
        {
            // Writes onto the u_make header row whose id equals code.
            db.Update("u_make",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditPlanSkedSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_planskedsub, matching one clothing item within document id.
            db.Update("u_planskedsub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditPlanSkedStyle(DbBase db, string id)
        {
            // Recomputes u_planskedstyle.nums from the u_planskedsub lines of document @id.
            // Example: lines of 4, 1 and 1 under one style row give it nums 6.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_planskedstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_planskedsub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Must run after the detail edits it is meant to reflect, since it reads u_planskedsub
            // as it stands at this point.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetPlanSkedSummany(DbBase db, string id)
        {
            // Returns the quantity and the four price-weighted sums over u_planskedsub for
            // document @id, or NULLs when it has no lines.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_planskedsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdatePlanSkedSummany(DbBase db, object data, string code)
        {
            // Updates the u_plansked header matched by id = code.
            db.Update("u_plansked",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditIndepotPlanSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_indepotplansub for one clothing item of document id.
            db.Update("u_indepotplansub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditIndepotPlanStyle(DbBase db, string id)
        {
            // Recomputes u_indepotplanstyle.nums as the sum of u_indepotplansub.nums grouped by
            // style_code for document @id, joined on style row id.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_indepotplanstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_indepotplansub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Executes the recompute with only the document code bound.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetIndepotPlanSummany(DbBase db, string id)
        {
            // Totals u_indepotplansub for document @id: quantity plus quantity times each of
            // s_price, j_cost, x_price and j_price.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_indepotplansub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateIndepotPlanSummany(DbBase db, object data, string code)
        {
            // Writes onto the u_indepotplan header whose id is code.
            db.Update("u_indepotplan",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditIndepotSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_indepotsub, matched by clothing_id and document code.
            db.Update("u_indepotsub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditIndepotStyle(DbBase db, string id)
        {
            // Sets each u_indepotstyle row's nums to the total of its u_indepotsub lines; a style
            // with lines of 10 and 5 becomes 15.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_indepotstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_indepotsub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Only document @id is bound; style rows with no lines are left unchanged by the inner
            // join.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetIndepotSummany(DbBase db, string id)
        {
            // Five totals over u_indepotsub for document @id; NULLs when no line exists.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_indepotsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateIndepotSummany(DbBase db, object data, string code)
        {
            // Updates the u_indepot header matched by id = code.
            db.Update("u_indepot",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditOutdepotPlanSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_outdepotplansub for one clothing item of document id.
            db.Update("u_outdepotplansub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditOutdepotPlanStyle(DbBase db, string id)
        {
            // Rebuilds u_outdepotplanstyle.nums from the grouped u_outdepotplansub quantities of
            // document @id.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_outdepotplanstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_outdepotplansub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Runs the statement with @id as its single parameter.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetOutdepotPlanSummany(DbBase db, string id)
        {
            // Quantity and price-weighted totals over u_outdepotplansub for document @id.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outdepotplansub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateOutdepotPlanSummany(DbBase db, object data, string code)
        {
            // Writes onto the u_outdepotplan header keyed by id = code.
            db.Update("u_outdepotplan",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditOutdepotSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_outdepotsub, matched by clothing_id and document code.
            db.Update("u_outdepotsub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditOutdepotStyle(DbBase db, string id)
        {
            // Rebuilds u_outdepotstyle.nums per style row from u_outdepotsub, joining detail
            // style_code to style id.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_outdepotstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_outdepotsub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Reads the detail rows as they stand, so it belongs after any EditOutdepotSub calls.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetOutdepotSummany(DbBase db, string id)
        {
            // Totals over u_outdepotsub for document @id; with lines (2 at x_price 50) and (1 at
            // x_price 30), xpsums is 130.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outdepotsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateOutdepotSummany(DbBase db, object data, string code)
        {
            // Updates the u_outdepot header matched by id = code.
            db.Update("u_outdepot",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditIndentSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_indentsub for one clothing item of document id.
            db.Update("u_indentsub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditIndentStyle(DbBase db, string id)
        {
            // Rebuilds u_indentstyle.nums as the per-style sum of u_indentsub.nums for document
            // @id.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_indentstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_indentsub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Only the document code is bound.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetIndentSummany(DbBase db, string id)
        {
            // Five totals over u_indentsub for document @id, NULL when it has no lines.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_indentsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateIndentSummany(DbBase db, object data, string code)
        {
            // Writes onto the u_indent header whose id equals code.
            db.Update("u_indent",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditQuotaSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_quotasub, matched by clothing_id and document code.
            db.Update("u_quotasub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditQuotaStyle(DbBase db, string id)
        {
            // Rebuilds u_quotastyle.nums from the u_quotasub lines of document @id, grouped by
            // style_code.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_quotastyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_quotasub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Style rows without any remaining quota lines keep their previous nums.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetQuotaSummany(DbBase db, string id)
        {
            // Quantity and price-weighted totals over u_quotasub for document @id.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_quotasub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateQuotaSummany(DbBase db, object data, string code)
        {
            // Updates the u_quota header keyed by id = code.
            db.Update("u_quota",data, new { id = code });
        }



        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditSellSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_sellsub for one clothing item of document id.
            db.Update("u_sellsub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditSellStyle(DbBase db, string id)
        {
            // Rebuilds u_sellstyle.nums from the u_sellsub lines of document @id; lines of 1, 1
            // and 3 under one style give it 5.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_sellstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_sellsub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Executes with only @id bound.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetSellSummany(DbBase db, string id)
        {
            // Totals over u_sellsub for document @id: jcsums, for example, is the sum of nums
            // times j_cost.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_sellsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateSellSummany(DbBase db, object data, string code)
        {
            // Writes onto the u_sell header whose id equals code.
            db.Update("u_sell",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditMovePlanSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_moveplansub, matched by clothing_id and document code.
            db.Update("u_moveplansub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditMovePlanStyle(DbBase db, string id)
        {
            // Rebuilds u_moveplanstyle.nums per style row from u_moveplansub for document @id.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_moveplanstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_moveplansub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Only the document code is bound.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetMovePlanSummany(DbBase db, string id)
        {
            // Quantity and price-weighted totals over u_moveplansub for document @id.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_moveplansub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateMovePlanSummany(DbBase db, object data, string code)
        {
            // Updates the u_moveplan header keyed by id = code.
            db.Update("u_moveplan",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditMoveSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_movesub for one clothing item of document id.
            db.Update("u_movesub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditMoveStyle(DbBase db, string id)
        {
            // Rebuilds u_movestyle.nums from the grouped u_movesub quantities of document @id.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_movestyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_movesub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Reads u_movesub at call time, so it belongs after the detail edits.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetMoveSummany(DbBase db, string id)
        {
            // Five totals over u_movesub for document @id, NULL when no line exists.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_movesub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateMoveSummany(DbBase db, object data, string code)
        {
            // Writes onto the u_move header whose id equals code.
            db.Update("u_move",data, new { id = code });
        }

        /// <summary>
        /// MSell
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditMSellSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_msellsub, matched by clothing_id and document code.
            db.Update("u_msellsub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 更新款号数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditMSellStyle(DbBase db, string id)
        {
            // Rebuilds u_msellstyle.nums as the per-style sum of u_msellsub.nums for document @id.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_msellstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_msellsub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Only @id is bound; unmatched style rows keep their nums.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetMSellSummany(DbBase db, string id)
        {
            // Quantity and price-weighted totals over u_msellsub for document @id.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_msellsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateMSellSummany(DbBase db, object data, string code)
        {
            // Updates the u_msell header keyed by id = code.
            db.Update("u_msell",data, new { id = code });
        }


        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditOutIndentsqSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_outindentsqsub for one clothing item of document id.
            db.Update("u_outindentsqsub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditOutIndentsqStyle(DbBase db, string id)
        {
            // Rebuilds u_outindentsqstyle.nums from the u_outindentsqsub lines of document @id.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_outindentsqstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_outindentsqsub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Executes with the document code as its only parameter.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetOutIndentsqSummany(DbBase db, string id)
        {
            // Five totals over u_outindentsqsub for document @id.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outindentsqsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateOutIndentsqSummany(DbBase db, object data, string code)
        {
            // Writes onto the u_outindentsq header whose id equals code.
            db.Update("u_outindentsq",data, new { id = code });
        }




        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditOutIndentchkSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_outindentchksub, matched by clothing_id and document code.
            db.Update("u_outindentchksub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditOutIndentchkStyle(DbBase db, string id)
        {
            // Rebuilds u_outindentchkstyle.nums per style row from u_outindentchksub for document
            // @id.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_outindentchkstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_outindentchksub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Only the document code is bound.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetOutIndentchkSummany(DbBase db, string id)
        {
            // Quantity and price-weighted totals over u_outindentchksub; NULLs for an empty
            // document.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outindentchksub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateOutIndentchkSummany(DbBase db, object data, string code)
        {
            // Updates the u_outindentchk header keyed by id = code.
            db.Update("u_outindentchk",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditOutIndentsetSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_outindentsetsub for one clothing item of document id.
            db.Update("u_outindentsetsub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditOutIndentsetStyle(DbBase db, string id)
        {
            // Rebuilds u_outindentsetstyle.nums from the grouped u_outindentsetsub quantities of
            // document @id.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_outindentsetstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_outindentsetsub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Reads the detail rows as they stand, so it follows the detail edits.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetOutIndentsetSummany(DbBase db, string id)
        {
            // Five totals over u_outindentsetsub for document @id.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outindentsetsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateOutIndentsetSummany(DbBase db, object data, string code)
        {
            // Writes onto the u_outindentset header whose id equals code.
            db.Update("u_outindentset",data, new { id = code });
        }




        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditOutIndentSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_outindentsub, matched by clothing_id and document code.
            db.Update("u_outindentsub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditOutIndentStyle(DbBase db, string id)
        {
            // Rebuilds u_outindentstyle.nums as the per-style sum of u_outindentsub.nums for
            // document @id.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_outindentstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_outindentsub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Only @id is bound.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetOutIndentSummany(DbBase db, string id)
        {
            // Quantity and price-weighted totals over u_outindentsub for document @id.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_outindentsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateOutIndentSummany(DbBase db, object data, string code)
        {
            // Updates the u_outindent header keyed by id = code.
            db.Update("u_outindent",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditInventorySub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_inventorysub for one clothing item of document id.
            db.Update("u_inventorysub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// 修改款号汇总表数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void EditInventoryStyle(DbBase db, string id)
        {
            // Rebuilds u_inventorystyle.nums from the u_inventorysub lines of document @id,
            // grouped by style_code.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_inventorystyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_inventorysub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Executes with only the document code bound.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// 统计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetInventorySummany(DbBase db, string id)
        {
            // Five totals over u_inventorysub for document @id, NULL when it has no lines.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_inventorysub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 修改主表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void UpdateInventorySummany(DbBase db, object data, string code)
        {
            // Writes onto the u_inventory header whose id equals code.
            db.Update("u_inventory",data, new { id = code });
        }

        //盘点单
        public void EditInventoryStockSub(DbBase db, object data, string clothing_id, string id)
        {
            // Acts on the same u_inventorysub table with the same match columns as
            // EditInventorySub, so either call gives the same result.
            db.Update("u_inventorysub",data, new { clothing_id = clothing_id, code = id });
        }
        /// <summary>
        /// Same style recompute as EditInventoryStyle, over u_inventorystyle and u_inventorysub.
        /// </summary>
        public void EditInventoryStockStyle(DbBase db, string id)
        {
            // Sums u_inventorysub.nums per style_code for document @id and copies each sum onto
            // the style row whose id matches.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_inventorystyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_inventorysub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Only @id is bound.
            db.Execute(strSql, new { id = id });
        }
       
        /// <summary>
        /// Returns the same totals as GetInventorySummany, read from u_inventorysub.
        /// </summary>
        public DbObject GetInventoryStockSummany(DbBase db, string id)
        {
            // Example: lines (nums 5, j_price 8) and (nums 5, j_price 12) give znums 10 and jpsums
            // 100.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_inventorysub where code=@id
             ", new { id = id });
        }
        /// <summary>
        /// Writes onto the same u_inventory header row as UpdateInventorySummany, matched by id =
        /// code.
        /// </summary>
        public void UpdateInventoryStockSummany(DbBase db, object data, string code)
        {
            // The header's id column holds the value that detail rows keep in code.
            db.Update("u_inventory",data, new { id = code });

        }

        //u_plansub

        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckPlanSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id already has a u_planstyle row for the style of clothing item
            // @clothing_id; the EXISTS subquery maps the item to its style_id through b_clothing.
            // An unknown clothing id leaves the subquery empty, so the result is false.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_planstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Looks up the existing style row for an item's style on a document, giving its id and the
        /// prices to copy onto a new detail line.
        /// </summary>
        public DbObject GetPlanSub(DbBase db, string clothing_id, string id)
        {
            // The statement is a single fixed string; AppendLine only adds a trailing newline,
            // which the SQL text ignores.
            StringBuilder strSql = new StringBuilder();
            // Joins the style row to b_clothing on style_id, so any clothing item of that style
            // finds the same row; the returned a.id is what detail rows store as style_code.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment FROM dbo.u_planstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // When the document has no row for that style, the query matches nothing, so
            // CheckPlanSub's result decides whether this lookup is meaningful.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddPlanSub(DbBase db, object data_sub)
        {
            // Adds one u_plansub line; EditPlanStyle counts it toward a style only if its
            // style_code equals that style row's id, and its code must be the document code for
            // the summary to include it.
            db.Insert("u_plansub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdatePlanStyle(DbBase db, int nums, string style_id, string id)
        {
            // Adds @nums to the style total of document @id; a negative value lowers it.
            db.Execute(@"UPDATE dbo.u_planstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Supplies what a new style row needs: the next box number on the document and the item's
        /// style_id.
        /// </summary>
        public DbObject GetPlanStyle(DbBase db, string clothing_id, string id)
        {
         
            // boxid is the count of u_planstyle rows on document @id plus one, and style_id comes
            // from the item's b_clothing row. Example: 3 existing style rows give boxid 4; with
            // none, COUNT gives 0 and boxid is 1. If clothing_id matches no b_clothing row, no row
            // is returned at all.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_planstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // The count and the later insert are separate statements, so the box number reflects
            // the rows present when this query runs.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddPlanStyle(DbBase db, object data_sub)
        {
            // Inserts the new style row; its id becomes the style_code that later u_plansub lines
            // must carry.
            db.Insert("u_planstyle",data_sub);
        }

        //u_makesub

        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckMakeSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id already has a u_makestyle row for the style of the given
            // clothing item, found through b_clothing.style_id.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_makestyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Returns the existing u_makestyle row's id and price fields for an item's style on a
        /// document.
        /// </summary>
        public DbObject GetMakeSub(DbBase db, string clothing_id, string id)
        {
            // Builds the fixed lookup text; no values are concatenated into it, all are bound as
            // parameters.
            StringBuilder strSql = new StringBuilder();
            // Any clothing item sharing the style resolves to the same u_makestyle row.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment FROM dbo.u_makestyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Both document code and clothing id are bound by name.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddMakeSub(DbBase db, object data_sub)
        {
            // Adds one u_makesub line; set its style_code to the u_makestyle id so the style
            // recompute includes it.
            db.Insert("u_makesub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateMakeStyle(DbBase db, int nums, string style_id, string id)
        {
            // Adds the signed @nums delta to the style row matched by document code and style_id;
            // with nums 7 and a delta of -2 it becomes 5.
            db.Execute(@"UPDATE dbo.u_makestyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_makestyle row.
        /// </summary>
        public DbObject GetMakeStyle(DbBase db, string clothing_id, string id)
        {

            // boxid = existing u_makestyle rows on document @id + 1; no row comes back for an
            // unknown clothing id.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_makestyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // Parameters are bound by name.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddMakeStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_makestyle row whose id later lines use as style_code.
            db.Insert("u_makestyle",data_sub);
        }

        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckPlanSkedSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_planskedstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_planskedstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the existing u_planskedstyle row for an item's style.
        /// </summary>
        public DbObject GetPlanSkedSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text; values are passed as parameters.
            StringBuilder strSql = new StringBuilder();
            // The NOLOCK hint reads b_clothing without taking shared locks, so rows from
            // uncommitted transactions on that table can be seen.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment 
FROM dbo.u_planskedstyle a 
INNER JOIN dbo.b_clothing b(nolock) ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds the document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddPlanSkedSub(DbBase db, object data_sub)
        {
            // Adds one u_planskedsub line for the document.
            db.Insert("u_planskedsub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdatePlanSkedStyle(DbBase db, int nums, string style_id, string id)
        {
            // Applies a signed quantity delta to the u_planskedstyle row for that document and
            // style_id.
            db.Execute(@"UPDATE dbo.u_planskedstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_planskedstyle row.
        /// </summary>
        public DbObject GetPlanSkedStyle(DbBase db, string clothing_id, string id)
        {

            // Example: a document with 2 style rows gives boxid 3.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_planskedstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // Returns nothing when clothing_id is not in b_clothing.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddPlanSkedStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_planskedstyle row.
            db.Insert("u_planskedstyle",data_sub);
        }



        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckIndepotPlanSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_indepotplanstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_indepotplanstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_indepotplanstyle row for an item's style on a document.
        /// </summary>
        public DbObject GetIndepotPlanSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // The style row id returned here is the value u_indepotplansub lines carry as
            // style_code.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment FROM dbo.u_IndepotPlanstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddIndepotPlanSub(DbBase db, object data_sub)
        {
            // Adds one u_indepotplansub line.
            db.Insert("u_indepotplansub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateIndepotPlanStyle(DbBase db, int nums, string style_id, string id)
        {
            // Adds the signed delta to u_indepotplanstyle.nums for the matching document and
            // style_id; a style_id with no row updates nothing.
            db.Execute(@"UPDATE dbo.u_indepotplanstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_indepotplanstyle row.
        /// </summary>
        public DbObject GetIndepotPlanStyle(DbBase db, string clothing_id, string id)
        {

            // boxid counts the document's existing style rows and adds one.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_indepotplanstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // No row when the clothing id is unknown.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddIndepotPlanStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_indepotplanstyle row.
            db.Insert("u_indepotplanstyle",data_sub);
        }



        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckIndepotSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_indepotstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_indepotstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_indepotstyle row for an item's style.
        /// </summary>
        public DbObject GetIndepotSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // The join on style_id lets every size or colour of a style resolve to one style row.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment 
FROM dbo.u_indepotstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddIndepotSub(DbBase db, object data_sub)
        {
            // Adds one u_indepotsub line.
            db.Insert("u_indepotsub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateIndepotStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_indepotstyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_indepotstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_indepotstyle row.
        /// </summary>
        public DbObject GetIndepotStyle(DbBase db, string clothing_id, string id)
        {

            // Example: 5 existing style rows on the document give boxid 6.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_indepotstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // Parameters bound by name.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddIndepotStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_indepotstyle row.
            db.Insert("u_indepotstyle", data_sub);
        }



        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckOutdepotPlanSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_outdepotplanstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_outdepotplanstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_outdepotplanstyle row for an item's style.
        /// </summary>
        public DbObject GetOutdepotPlanSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // Returns the style row id plus j_cost, j_price, x_price, s_price, discount and
            // comment for copying onto a detail line.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment  FROM dbo.u_outdepotplanstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutdepotPlanSub(DbBase db, object data_sub)
        {
            // Adds one u_outdepotplansub line.
            db.Insert("u_outdepotplansub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateOutdepotPlanStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_outdepotplanstyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_outdepotplanstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_outdepotplanstyle row.
        /// </summary>
        public DbObject GetOutdepotPlanStyle(DbBase db, string clothing_id, string id)
        {

            // boxid is one more than the document's current style row count.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_outdepotplanstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // No row for an unknown clothing id.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutdepotPlanStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_outdepotplanstyle row.
            db.Insert("u_outdepotplanstyle",data_sub);
        }



        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckOutdepotSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_outdepotstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_outdepotstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_outdepotstyle row for an item's style.
        /// </summary>
        public DbObject GetOutdepotSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // Matches on document code and the item's style through b_clothing.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment FROM dbo.u_outdepotstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutdepotSub(DbBase db, object data_sub)
        {
            // Adds one u_outdepotsub line.
            db.Insert("u_outdepotsub", data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateOutdepotStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_outdepotstyle.nums; a delta of 0 leaves the row unchanged.
            db.Execute(@"UPDATE dbo.u_outdepotstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_outdepotstyle row.
        /// </summary>
        public DbObject GetOutdepotStyle(DbBase db, string clothing_id, string id)
        {

            // Example: an empty document gives boxid 1.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_outdepotstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // Parameters bound by name.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutdepotStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_outdepotstyle row.
            db.Insert("u_outdepotstyle", data_sub);
        }



        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckIndentSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_indentstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_indentstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_indentstyle row for an item's style.
        /// </summary>
        public DbObject GetIndentSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // The returned id is the style_code for new u_indentsub lines.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment FROM dbo.u_indentstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddIndentSub(DbBase db, object data_sub)
        {
            // Adds one u_indentsub line.
            db.Insert("u_indentsub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateIndentStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_indentstyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_indentstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_indentstyle row.
        /// </summary>
        public DbObject GetIndentStyle(DbBase db, string clothing_id, string id)
        {

            // boxid counts the document's u_indentstyle rows and adds one.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_indentstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // No row for an unknown clothing id.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddIndentStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_indentstyle row.
            db.Insert("u_indentstyle", data_sub);
        }



        /// <summary>
        /// 检验输入的款号是否订货计划存在 定额单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckQuotaSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_quotastyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_quotastyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_quotastyle row for an item's style.
        /// </summary>
        public DbObject GetQuotaSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // Matches on document code and style through b_clothing.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment FROM dbo.u_quotastyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddQuotaSub(DbBase db, object data_sub)
        {
            // Adds one u_quotasub line.
            db.Insert("u_quotasub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateQuotaStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_quotastyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_quotastyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_quotastyle row.
        /// </summary>
        public DbObject GetQuotaStyle(DbBase db, string clothing_id, string id)
        {

            // Example: 1 existing style row gives boxid 2.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_quotastyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // Parameters bound by name.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddQuotaStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_quotastyle row.
            db.Insert("u_quotastyle",data_sub);
        }




        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckSellSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_sellstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_sellstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_sellstyle row for an item's style.
        /// </summary>
        public DbObject GetSellSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // The discount and price columns returned here are the ones a new u_sellsub line would
            // copy.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment 
FROM dbo.u_sellstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddSellSub(DbBase db, object data_sub)
        {
            // Adds one u_sellsub line.
            db.Insert("u_sellsub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateSellStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_sellstyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_sellstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_sellstyle row.
        /// </summary>
        public DbObject GetSellStyle(DbBase db, string clothing_id, string id)
        {

            // boxid is the document's u_sellstyle row count plus one.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_sellstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // No row for an unknown clothing id.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddSellStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_sellstyle row.
            db.Insert("u_sellstyle", data_sub);
        }




        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckMovePlanSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_moveplanstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_moveplanstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_moveplanstyle row for an item's style.
        /// </summary>
        public DbObject GetMovePlanSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // Matches on document code and style through b_clothing.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment 
FROM dbo.u_moveplanstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddMovePlanSub(DbBase db, object data_sub)
        {
            // Adds one u_moveplansub line.
            db.Insert("u_moveplansub", data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateMovePlanStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_moveplanstyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_moveplanstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_moveplanstyle row.
        /// </summary>
        public DbObject GetMovePlanStyle(DbBase db, string clothing_id, string id)
        {

            // Example: 4 existing style rows give boxid 5.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_moveplanstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // Parameters bound by name.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddMovePlanStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_moveplanstyle row.
            db.Insert("u_moveplanstyle", data_sub);
        }






        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckMoveSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_movestyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_movestyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_movestyle row for an item's style.
        /// </summary>
        public DbObject GetMoveSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // The style row id returned is the style_code for u_movesub lines.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment 
FROM dbo.u_movestyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddMoveSub(DbBase db, object data_sub)
        {
            // Adds one u_movesub line.
            db.Insert("u_movesub", data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateMoveStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_movestyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_movestyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_movestyle row.
        /// </summary>
        public DbObject GetMoveStyle(DbBase db, string clothing_id, string id)
        {

            // boxid is the count of the document's u_movestyle rows plus one.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_movestyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // No row for an unknown clothing id.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddMoveStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_movestyle row.
            db.Insert("u_movestyle", data_sub);
        }




        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckMSellSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_msellstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_msellstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_msellstyle row for an item's style.
        /// </summary>
        public DbObject GetMSellSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // Matches on document code and style through b_clothing.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment 
FROM dbo.u_msellstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddMSellSub(DbBase db, object data_sub)
        {
            // Adds one u_msellsub line.
            db.Insert("u_msellsub", data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateMSellStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_msellstyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_msellstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_msellstyle row.
        /// </summary>
        public DbObject GetMSellStyle(DbBase db, string clothing_id, string id)
        {

            // Example: an empty document gives boxid 1.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_msellstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // Parameters bound by name.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddMSellStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_msellstyle row.
            db.Insert("u_msellstyle", data_sub);
        }


        //订货单
        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckOutIndentsqSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_outIndentsqstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_outIndentsqstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_outIndentsqstyle row for an item's style.
        /// </summary>
        public DbObject GetOutIndentsqSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // These are the same columns UpdateOutindentsqsub copies from the style row in its
            // MERGE.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment 
FROM dbo.u_outIndentsqstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutIndentsqSub(DbBase db, object data_sub)
        {
            // Adds one u_outIndentsqsub line.
            db.Insert("u_outIndentsqsub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateOutIndentsqStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_outIndentsqstyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_outIndentsqstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_outIndentsqstyle row.
        /// </summary>
        public DbObject GetOutIndentsqStyle(DbBase db, string clothing_id, string id)
        {
            // boxid is the document's style row count plus one.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_outIndentsqstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // No row for an unknown clothing id.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutIndentsqStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_outIndentsqstyle row.
            db.Insert("u_outIndentsqstyle", data_sub);
        }



        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckOutIndentchkSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_outindentchkstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_outindentchkstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_outindentchkstyle row for an item's style.
        /// </summary>
        public DbObject GetOutIndentchkSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // Matches on document code and style through b_clothing.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment 
FROM dbo.u_outindentchkstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutIndentchkSub(DbBase db, object data_sub)
        {
            // Adds one u_outindentchksub line.
            db.Insert("u_outindentchksub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateOutIndentchkStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_outindentchkstyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_outindentchkstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_outindentchkstyle row.
        /// </summary>
        public DbObject GetOutIndentchkStyle(DbBase db, string clothing_id, string id)
        {

            // Example: 2 existing style rows give boxid 3.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_outindentchkstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // Parameters bound by name.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutIndentchkStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_outindentchkstyle row.
            db.Insert("u_outindentchkstyle", data_sub);
        }



        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckOutIndentsetSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_outindentsetstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_outindentsetstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_outindentsetstyle row for an item's style.
        /// </summary>
        public DbObject GetOutIndentsetSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // The returned id is the style_code for u_outindentsetsub lines.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment 
FROM dbo.u_outindentsetstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutIndentsetSub(DbBase db, object data_sub)
        {
            // Adds one u_outindentsetsub line.
            db.Insert("u_outindentsetsub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateOutIndentsetStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_outindentsetstyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_outindentsetstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_outindentsetstyle row.
        /// </summary>
        public DbObject GetOutIndentsetStyle(DbBase db, string clothing_id, string id)
        {

            // boxid is the document's u_outindentsetstyle row count plus one.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_outindentsetstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // No row for an unknown clothing id.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutIndentsetStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_outindentsetstyle row.
            db.Insert("u_outindentsetstyle", data_sub);
        }



        /// <summary>
        /// 检验输入的款号是否订货计划存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool CheckOutIndentSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // True when document @id has a u_outindentstyle row for the clothing item's style.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_outindentstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_outindentstyle row for an item's style.
        /// </summary>
        public DbObject GetOutIndentSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // Matches on document code and style through b_clothing.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment
FROM dbo.u_outindentstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }

        /// <summary>
        /// 往商品明细表里面插入一条数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutIndentSub(DbBase db, object data_sub)
        {
            // Adds one u_outindentsub line.
            db.Insert("u_outindentsub",data_sub);
        }

        /// <summary>
        /// 更新明细列表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="nums"></param>
        /// <param name="style_id"></param>
        /// <param name="id"></param>
        public void UpdateOutIndentStyle(DbBase db, int nums, string style_id, string id)
        {
            // Signed delta on u_outindentstyle.nums for the given document and style_id.
            db.Execute(@"UPDATE dbo.u_outindentstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_outindentstyle row.
        /// </summary>
        public DbObject GetOutIndentStyle(DbBase db, string clothing_id, string id)
        {

            // Example: 6 existing style rows give boxid 7.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_outindentstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // Parameters bound by name.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }

        /// <summary>
        /// 往汇总表新增一条数据  
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub"></param>
        public void AddOutIndentStyle(DbBase db, object data_sub)
        {
            // Inserts the new u_outindentstyle row.
            db.Insert("u_outindentstyle", data_sub);
        }




        //盘点才用
        public void EditStockCheckSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update on u_inventorysub with the same match columns as EditInventorySub and
            // EditInventoryStockSub.
            db.Update("u_inventorysub",data, new { clothing_id = clothing_id, code = id });
        }

        /// <summary>
        /// Style-level check against u_inventorystyle: true when the document has a row for the
        /// item's style.
        /// </summary>
        public bool CheckStockCheckSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // An unknown clothing id makes the EXISTS subquery empty, so the result is false.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_inventorystyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        public bool CheckInventoryCheckSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // The subquery ties the detail line to b_clothing by clothing_id, so the item must
            // also exist in b_clothing for a match.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_inventorysub a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE a.clothing_id=b.id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_inventorystyle row for an item's style.
        /// </summary>
        public DbObject GetStockCheckSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // Same columns as the other style lookups, listed with discount before s_price; NOLOCK
            // reads b_clothing without shared locks.
            strSql.AppendLine(@"SELECT a.id,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,a.comment 
FROM dbo.u_inventorystyle a 
INNER JOIN dbo.b_clothing b(nolock) ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }
        /// <summary>
        /// Adds one u_inventorysub line.
        /// </summary>
        public void AddStockCheckSub(DbBase db, object data_sub)
        {
            // The line counts toward its style only if its style_code equals the u_inventorystyle
            // row id.
            db.Insert("u_inventorysub",data_sub);
        }

        /// <summary>
        /// Signed delta on u_inventorystyle.nums for the given document and style_id.
        /// </summary>
        public void UpdateStockCheckStyle(DbBase db, int nums, string style_id, string id)
        {
            // A count correction of -3 on a style row holding 10 leaves it at 7.
            db.Execute(@"UPDATE dbo.u_inventorystyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_inventorystyle row.
        /// </summary>
        public DbObject GetStockCheckStyle(DbBase db, string clothing_id, string id)
        {

            // boxid is the document's u_inventorystyle row count plus one; no row for an unknown
            // clothing id.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_inventorystyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // Parameters bound by name.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }
        /// <summary>
        /// Inserts the new u_inventorystyle row.
        /// </summary>
        public void AddStockCheckStyle(DbBase db, object data_sub)
        {
            // Its id becomes the style_code for later u_inventorysub lines.
            db.Insert("u_inventorystyle",data_sub);
        }
        
        /// <summary>
        /// Recomputes u_inventorystyle.nums from the u_inventorysub lines of a document, as
        /// EditInventoryStyle does.
        /// </summary>
        public void EditStockCheckStyle(DbBase db, string id)
        {
            // Per-style_code sums of the detail quantities are copied onto the style rows whose id
            // matches; styles without lines keep their nums.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_inventorystyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_inventorysub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Only the document code is bound.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// Five totals over u_inventorysub for the document, NULL when it has no lines.
        /// </summary>
        public DbObject GetStockCheckSummany(DbBase db, string id)
        {
            // Example: one line of nums 4 at s_price 25 gives znums 4 and spsums 100.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_inventorysub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// Writes onto the u_inventory header whose id equals code.
        /// </summary>
        public void UpdateStockCheckSummany(DbBase db, object data, string code)
        {
            // Should follow the style recompute and summary read so the header matches the detail
            // lines.
            db.Update("u_inventory",data, new { id = code });
        }

        /// <summary>
        /// 修改商品明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="clothing_id"></param>
        /// <param name="id"></param>
        public void EditRetailSub(DbBase db, object data, string clothing_id, string id)
        {
            // Detail update for u_retailsub, matched by clothing_id and document code.
            db.Update("u_retailsub",data, new { clothing_id = clothing_id, code = id });
        }
        public bool CheckRetailSub(DbBase db, string clothing_id, string id, CloudParamEntity p)
        {
            // Maps the item to its style through b_clothing; an unknown item gives false.
            return db.ExistsSql(@"SELECT 1 FROM dbo.u_retailstyle a
WHERE EXISTS(SELECT 1 FROM dbo.b_clothing b WHERE b.style_id=a.style_id AND b.id=@clothing_id) AND a.code=@id", new { clothing_id = clothing_id, id = id });

        }

        /// <summary>
        /// Reads id and prices of the u_retailstyle row for an item's style.
        /// </summary>
        public DbObject GetRetailSub(DbBase db, string clothing_id, string id)
        {
            // Fixed statement text with bound parameters.
            StringBuilder strSql = new StringBuilder();
            // The returned id is the style_code for u_retailsub lines.
            strSql.AppendLine(@"SELECT  a.id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment  
FROM dbo.u_retailstyle a 
INNER JOIN dbo.b_clothing b ON a.style_id=b.style_id
WHERE a.code=@id AND b.id=@clothing_id");
            // Binds document code and clothing id.
            return db.QueryItem(strSql.ToString(), new { id = id, clothing_id = clothing_id });
        }


        /// <summary>
        /// Adds one u_retailsub line for the document.
        /// </summary>
        public void AddRetailSub(DbBase db, object data_sub)
        {
            // Include style_code equal to the u_retailstyle id so EditRetailStyle counts it.
            db.Insert("u_retailsub",data_sub);
        }

        /// <summary>
        /// Signed delta on u_retailstyle.nums for the given document and style_id.
        /// </summary>
        public void UpdateRetailStyle(DbBase db, int nums, string style_id, string id)
        {
            // A style_id with no row on the document updates nothing.
            db.Execute(@"UPDATE dbo.u_retailstyle SET nums = nums + @nums WHERE code=@id AND style_id=@style_id", new { nums = nums, style_id = style_id, id = id });
        }


        /// <summary>
        /// Next box number and style_id for a new u_retailstyle row.
        /// </summary>
        public DbObject GetRetailStyle(DbBase db, string clothing_id, string id)
        {

            // boxid is the document's u_retailstyle row count plus one; 0 rows give 1.
            string strSql = @"SELECT isnull((SELECT COUNT(1) FROM dbo.u_retailstyle a
WHERE a.code=@id),0)+1 AS boxid,style_id
FROM dbo.b_clothing
WHERE id=@clothing_id";
            // No row for an unknown clothing id.
            return db.QueryItem(strSql, new { clothing_id = clothing_id, id = id });
        }
        /// <summary>
        /// Inserts the new u_retailstyle row.
        /// </summary>
        public void AddRetailStyle(DbBase db, object data_sub)
        {
            // Its id becomes the style_code for later u_retailsub lines.
            db.Insert("u_retailstyle", data_sub);
        }
        /// <summary>
        /// Recomputes u_retailstyle.nums from the u_retailsub lines of a document.
        /// </summary>
        public void EditRetailStyle(DbBase db, string id)
        {
            // Per-style_code sums of u_retailsub.nums replace nums on the matching style rows;
            // lines of 2 and 2 give 4.
            string strSql = @"UPDATE a SET a.nums=b.nums FROM u_retailstyle a 
INNER JOIN (
SELECT a.style_code,SUM(nums) AS nums FROM dbo.u_retailsub a
WHERE a.code = @id
GROUP BY a.style_code
) b ON b.style_code = a.id";
            // Only the document code is bound; call after the detail edits.
            db.Execute(strSql, new { id = id });
        }

        /// <summary>
        /// Quantity and price-weighted totals over u_retailsub for the document.
        /// </summary>
        public DbObject GetRetailSummany(DbBase db, string id)
        {
            // An empty document gives NULL in every column rather than 0.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_retailsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// Writes onto the u_retail header whose id equals code.
        /// </summary>
        public void UpdateRetailSummany(DbBase db, object data, string code)
        {
            // The code parameter is matched against the header's id column.
            db.Update("u_retail",data, new { id = code });
        }

        /// <summary>
        /// Inserts or overwrites the u_outindentsqsub line for one clothing item in a single
        /// statement, copying prices from the item's style row.
        /// </summary>
        public void UpdateOutindentsqsub(DbBase db, object p)
        {
            // The USING source joins the document's u_outindentsqstyle rows to b_clothing to find
            // the style row for @clothing_id; its id becomes style_code. A line already matching
            // code, style_code and clothing_id gets nums set to @nums, replacing rather than
            // adding, plus fresh prices; otherwise a new line gets an id from dbo.func_newid(). If
            // the document has no style row for the item, the source is empty and nothing is
            // written. The trailing semicolon is required, since SQL Server rejects a MERGE
            // without one.
            string strSql = @"MERGE INTO dbo.u_outindentsqsub AS aa
USING
(
	SELECT a.id AS style_code,b.id AS clothing_id,a.j_cost,a.j_price,a.x_price,a.s_price,a.discount,a.comment
	FROM dbo.u_outindentsqstyle a,dbo.b_clothing b
	WHERE a.code=@code AND a.style_id=b.style_id AND b.id= @clothing_id
	) AS bb ON aa.code=@code AND aa.style_code=bb.style_code AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN UPDATE SET aa.nums=@nums,aa.j_cost=bb.j_cost,aa.j_price=bb.j_price,aa.x_price=bb.x_price,aa.s_price=bb.s_price,aa.discount=bb.discount,
	aa.comment=bb.comment
WHEN NOT MATCHED THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,@nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);";
            // p must carry code, clothing_id and nums, bound by name to @code, @clothing_id and
            // @nums. Style and header totals still need their separate recompute calls afterwards.
            db.Execute(strSql, p);
        }
    }
}
