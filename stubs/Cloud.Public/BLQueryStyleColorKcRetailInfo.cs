// Stand-in for the maker's platform (Cloud.Public.BusinessLogic.system): the reference figures of
// one style and colour at a depot, size by size (stock, allocatable, in transit, allocated but not
// sent, total, retail sold all time / last 15 / last 7 days), as the bill screens show them.
using System;
using System.Collections.Generic;
using Cloud.Public;

namespace Cloud.Public.BusinessLogic.system
{
    /// <summary>
    /// A style and colour's stock and retail figures at a depot: each figure is one row with a
    /// column s{size_order} a size (sizes in showorder, sizeid order) and their sum sall.
    /// </summary>
    public class BLQueryStyleColorKcRetailInfo
    {
        private readonly string style_id, color_id;
        private readonly DbArray sizes;
        private readonly Dictionary<string, int> order = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Reads the sizes of the style and colour (its clothing rows).</summary>
        public BLQueryStyleColorKcRetailInfo(DbFactory db, string style_id, string color_id)
        {
            this.style_id = style_id;
            this.color_id = color_id;
            sizes = db.Query(@"SELECT a.id AS clothing_id,b.sizeid,b.sizename AS size_name
FROM b_clothing a,b_size b
WHERE a.size_id = b.id AND a.style_id = @style_id AND a.color_id = @color_id
ORDER BY b.showorder,b.sizeid", new { style_id, color_id });
            for (int i = 0; i < sizes.Count; i++)
            {
                sizes[i].Set("size_order", i + 1);
                order[sizes[i].GetString("clothing_id")] = i + 1;
            }
        }

        /// <summary>The grid's size columns: size_order (column s{size_order}), sizeid, size_name.</summary>
        public DbArray getGridinit() { return sizes; }

        /// <summary>发货地销售（全部已审零售）</summary>
        public DbObject GetSetdptx_num(DbFactory db, string depot_id) { return Retail(db, depot_id, null); }
        /// <summary>发货地最近15天零售销售</summary>
        public DbObject GetSetdpls15_num(DbFactory db, string depot_id) { return Retail(db, depot_id, 15); }
        /// <summary>发货地最近7天零售销售</summary>
        public DbObject GetSetdpls7_num(DbFactory db, string depot_id) { return Retail(db, depot_id, 7); }
        /// <summary>发货地目前库存 (k_num)</summary>
        public DbObject GetSetdptk_num(DbFactory db, string depot_id) { return Stock(db, depot_id, "ISNULL(a.k_num,0)"); }
        /// <summary>发货地可配库存 (p_num)</summary>
        public DbObject GetSetdptp_num(DbFactory db, string depot_id) { return Stock(db, depot_id, "ISNULL(a.p_num,0)"); }
        /// <summary>发货地在途库存 (zt_num)</summary>
        public DbObject GetSetdptz_num(DbFactory db, string depot_id) { return Stock(db, depot_id, "ISNULL(a.zt_num,0)"); }
        /// <summary>发货地总库存：库存加在途</summary>
        public DbObject GetSetdptStockTotal(DbFactory db, string depot_id) { return Stock(db, depot_id, "ISNULL(a.k_num,0)+ISNULL(a.zt_num,0)"); }
        /// <summary>收货地销售（全部已审零售）</summary>
        public DbObject GetGetdptx_num(DbFactory db, string depot_id) { return Retail(db, depot_id, null); }
        /// <summary>收货地最近15天零售销售</summary>
        public DbObject GetGetdpls15_num(DbFactory db, string depot_id) { return Retail(db, depot_id, 15); }
        /// <summary>收货地最近7天零售销售</summary>
        public DbObject GetGetdpls7_num(DbFactory db, string depot_id) { return Retail(db, depot_id, 7); }
        /// <summary>收货地目前库存 (k_num)</summary>
        public DbObject GetGetdptk_num(DbFactory db, string depot_id) { return Stock(db, depot_id, "ISNULL(a.k_num,0)"); }
        /// <summary>收货地在途库存 (zt_num)</summary>
        public DbObject GetGetdptz_num(DbFactory db, string depot_id) { return Stock(db, depot_id, "ISNULL(a.zt_num,0)"); }
        /// <summary>收货地总库存：库存加在途</summary>
        public DbObject GetGetdptStockTotal(DbFactory db, string depot_id) { return Stock(db, depot_id, "ISNULL(a.k_num,0)+ISNULL(a.zt_num,0)"); }
        /// <summary>已配未发：库存中已配出、未发走的数量（库存减可配）</summary>
        public DbObject GetYPWF_num(DbFactory db, string depot_id) { return Stock(db, depot_id, "ISNULL(a.k_num,0)-ISNULL(a.p_num,0)"); }

        /// <summary>A figure from the depot's b_stock rows; figure is one of the fixed expressions above.</summary>
        private DbObject Stock(DbFactory db, string depot_id, string figure)
        {
            return Row(depot_id, db.Query(@"SELECT a.clothing_id,SUM(" + figure + @") AS nums
FROM b_stock a,b_clothing b
WHERE a.clothing_id = b.id AND a.depot_id = @depot_id AND b.style_id = @style_id AND b.color_id = @color_id
GROUP BY a.clothing_id", new { depot_id, style_id, color_id }));
        }

        /// <summary>Retail sold at the depot on confirmed bills, in the last days given (all when null).</summary>
        private DbObject Retail(DbFactory db, string depot_id, int? days)
        {
            string from = days == null ? "1900-01-01" : DateTime.Today.AddDays(1 - days.Value).ToString("yyyy-MM-dd");
            return Row(depot_id, db.Query(@"SELECT b.clothing_id,SUM(b.nums) AS nums
FROM u_retail a,u_retailsub b,b_clothing c
WHERE a.id = b.code AND a.sure > 0 AND b.clothing_id = c.id AND a.depot_id = @depot_id
    AND c.style_id = @style_id AND c.color_id = @color_id AND a.sure_date >= @from
GROUP BY b.clothing_id", new { depot_id, style_id, color_id, from }));
        }

        /// <summary>One row: the nums of each clothing row under its size's column, and the sum.</summary>
        private DbObject Row(string depot_id, DbArray nums)
        {
            var row = new DbObject();
            row.Set("style_id", style_id).Set("color_id", color_id).Set("depot_id", depot_id);
            decimal all = 0;
            foreach (DbObject s in sizes) row.Set("s" + s.GetInt32("size_order"), 0m);
            foreach (DbObject n in nums)
            {
                int i;
                if (!order.TryGetValue(n.GetString("clothing_id"), out i)) continue;
                row.Set("s" + i, n.GetDecimal("nums"));
                all += n.GetDecimal("nums");
            }
            return row.Set("sall", all);
        }
    }
}
