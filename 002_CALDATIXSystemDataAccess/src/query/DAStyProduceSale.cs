/*
 * Sums a style's quantities on confirmed inbound and retail bills in one query, then adds the sold
 * share of the received quantity as sale_rate.
 */
using System;
using Cloud.Public;

namespace CALDATIX.System.DataAccess.query
{
    /// <summary>
    /// 款式产销率
    /// </summary>
    public class DAStyProduceSale
    {
        /// <summary>
        /// 获取款式产销率：入库数（已审入库单）、销售数（已审零售单）及销售数占入库数的百分比
        /// </summary>
        /// <param name="db"></param>
        /// <param name="style_id">款式ID或编号</param>
        /// <returns>(style_id,styleid,style_name,produce_nums,sell_nums,sale_rate)，款式不存在时为空</returns>
        public DbObject getStyProduceSale(DbBase db, string style_id)
        {
            // The style matches by its id as text or by its styleid code; sums with no confirmed
            // lines become 0.
            string sql = @"SELECT a.id AS style_id,a.styleid,a.s_name AS style_name,
    ISNULL((SELECT SUM(c.nums) FROM u_indepot b,u_indepotsub c,b_clothing d
        WHERE b.id = c.code AND b.sure > 0 AND c.clothing_id = d.id AND d.style_id = a.id),0) AS produce_nums,
    ISNULL((SELECT SUM(c.nums) FROM u_retail b,u_retailsub c,b_clothing d
        WHERE b.id = c.code AND b.sure > 0 AND c.clothing_id = d.id AND d.style_id = a.id),0) AS sell_nums
FROM b_style a
WHERE CONVERT(VARCHAR(36),a.id) = @style_id OR a.styleid = @style_id";
            DbObject row = db.QueryItem(sql, new { style_id });
            // With no matching style, the empty row goes back without sale_rate.
            if (row.IsEmpty()) return row;
            decimal produce = row.GetDecimal("produce_nums");
            // Example: 37 sold of 120 received gives 37*100/120 = 30.83 after rounding; nothing
            // received gives 0 rather than a division by zero.
            row.Set("sale_rate", produce == 0 ? 0m : Math.Round(row.GetDecimal("sell_nums") * 100m / produce, 2));
            return row;
        }
    }
}
