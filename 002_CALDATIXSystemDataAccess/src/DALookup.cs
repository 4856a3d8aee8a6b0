/*
 * Returns the active fund methods from view_skfs as a DbArray, with flags for editing, cash
 * pricing and calculation. Both methods choose between a general query and a depot-restricted one.
 * When P1137 is true and b_depotskfs has at least one selected row for the depot, the list is
 * narrowed to that depot's selected methods; otherwise the full list is returned.
 */
using System.Linq;
using Cloud.Public;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// 查询使用数据访问层
    /// </summary>
    public class DALookup
    {
        /// <summary>
        /// 取资金方式
        /// </summary>
        public DbArray getSkfs(DbBase db, bool P1137, string depot_id)
        {
            // A method is locked (editing = 1) when its view_skfs_sys row sets bynotedit or the
            // method itself is bysys, and a locked method gets a NULL by_shortcut. The row named
            // '现金' is flagged xjprice and sorted first, then rows sort by showorder, code and
            // name.
            string sql = @"SELECT a.id,a.lookid,a.name,
	CASE ISNULL(b.bynotedit,0) WHEN 1 THEN 1 ELSE a.bysys END AS editing,
	CAST(CASE a.name WHEN '现金' THEN 1 ELSE 0 END AS BIT)AS xjprice,
	a.bysys,
	ISNULL(a.value_bit,0) AS byfcalc,
	ISNULL(a.by_set3,0) AS byfacc,
    CASE (CASE ISNULL(b.bynotedit,0) WHEN 1 THEN 1 ELSE a.bysys END) WHEN 1 THEN NULL ELSE a.by_shortcut END AS by_shortcut
FROM view_skfs a
LEFT JOIN dbo.view_skfs_sys b ON a.lookid = b.code
WHERE a.states > 0 AND a.id != 9001  --排除预售
    and a.by_not_vsb = 0
ORDER BY CASE a.name WHEN '现金' THEN 0 ELSE 1 END,a.showorder,a.code,a.name;
";
            if (P1137)
            {
                // The depot filter applies only when the depot has at least one selected method; a
                // depot with none gets the unrestricted list, not an empty one.
                if(db.ExistsSql("select 1 from b_depotskfs where selection = 1 and depot_id = @depot_id",new { depot_id = depot_id }))
                {
                    sql = @"SELECT a.id,a.lookid,a.name,
	CASE ISNULL(b.bynotedit,0) WHEN 1 THEN 1 ELSE a.bysys END AS editing,
	CAST(CASE a.name WHEN '现金' THEN 1 ELSE 0 END AS BIT)AS xjprice,
	a.bysys,
	ISNULL(a.value_bit,0) AS byfcalc,
	ISNULL(a.by_set3,0) AS byfacc,
    CASE (CASE ISNULL(b.bynotedit,0) WHEN 1 THEN 1 ELSE a.bysys END) WHEN 1 THEN NULL ELSE a.by_shortcut END AS by_shortcut
FROM view_skfs a
LEFT JOIN dbo.view_skfs_sys b ON a.lookid = b.code
WHERE a.states > 0 AND a.id != 9001  --排除预售
    and a.by_not_vsb = 0
    and a.id in(select skfs_id from b_depotskfs where depot_id = @depot_id and selection=1)
ORDER BY CASE a.name WHEN '现金' THEN 0 ELSE 1 END,a.showorder,a.code,a.name;";
                }
                
            }
            // depot_id is always bound, even when the chosen SQL has no @depot_id in it.
            return db.Query(sql, new { depot_id = depot_id });
        }

        /// <summary>
        /// 取资金方式
        /// </summary>
        public DbArray getSkfsByAdvance(DbBase db, bool P1137, string depot_id)
        {
            // Unlike getSkfs, this version takes editing straight from bysys without joining
            // view_skfs_sys, keeps only states 1 or 2 rather than any positive state, and does not
            // exclude id 9001.
            string sql = @"SELECT id,lookid,name,ISNULL(bysys,0) AS editing,
	CAST(CASE name WHEN '现金' THEN 1 ELSE 0 END AS BIT)AS xjprice,
	bysys,
	ISNULL(value_bit,0) AS byfcalc,
	ISNULL(by_set3,0) AS byfacc,
    by_shortcut
FROM view_skfs 
WHERE (states = 1 OR states = 2)
    And by_not_vsb = 0
ORDER BY CASE name WHEN '现金' THEN 0 ELSE 1 END,showorder,code,name;";
            if (P1137)
            {
                if (db.ExistsSql("select 1 from b_depotskfs where selection = 1 and depot_id = @depot_id", new { depot_id = depot_id }))
                {
                    sql = @"SELECT id,lookid,name,ISNULL(bysys,0) AS editing,
	CAST(CASE name WHEN '现金' THEN 1 ELSE 0 END AS BIT)AS xjprice,
	bysys,
	ISNULL(value_bit,0) AS byfcalc,
	ISNULL(by_set3,0) AS byfacc,
    by_shortcut
FROM view_skfs 
WHERE (states = 1 OR states = 2)
    And by_not_vsb = 0
    and id in(select skfs_id from b_depotskfs t1 where t1.depot_id = @depot_id and t1.selection = 1)
ORDER BY CASE name WHEN '现金' THEN 0 ELSE 1 END,showorder,code,name;";
                }
            }
            return db.Query(sql, new { depot_id = depot_id });
        }
    }
}
