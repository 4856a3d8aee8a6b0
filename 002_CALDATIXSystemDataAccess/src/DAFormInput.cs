/*
 * Looks up one depot or supplier record by matching the input exactly against its code, name or
 * help id. Each query is limited by a permission subquery or table taken from the caller's
 * parameters. The depot queries also join the owning merchant and that merchant's parent. For
 * organisation users, most depot queries further require the merchant's parent to equal
 * p.Parent_Id. Every method returns the row as a DbObject through QueryItem.
 */
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// inputform相关方法
    /// </summary>
    public class DAFormInput
    {
        /// <summary>
        /// 精确查询资料 仓库
        /// </summary>
        public DbObject querySetdepot(DbBase db, string depot, CloudParamEntity p)
        {
            // The single @depot value is compared with depotid, s_name and helpid, so the user may
            // type any of the three; states = 1 keeps disabled depots out. The INNER JOIN drops
            // depots whose merchant_id has no b_merchant row. The LEFT JOIN keeps depots whose
            // merchant has no parent, and their parent columns come back null.
            StringBuilder sql = new StringBuilder(@"SELECT top 1 a.id,a.merchant_id,a.depotid,a.s_name,a.helpid,a.st_area,
	b.merchantid,b.s_name AS merchant_name,
	c.merchantid AS parent_id,c.s_name AS parent_name
FROM dbo.b_depot a
INNER JOIN dbo.b_merchant b ON a.merchant_id=b.id
LEFT JOIN dbo.b_merchant c ON b.parentid=c.id
WHERE 1=1 and a.states = 1 and (a.depotid = @depot or a.s_name = @depot or a.helpid=@depot)");
            // Organisation users only see depots under merchants whose parentid equals
            // p.Parent_Id; other user types skip this clause.
            if (p.UserType == EnumUserType.Org)
            {
                sql.AppendLine(" and b.parentid = @parent_id");
            }
            // The permission subquery text comes from p.GetSetdpt, correlated on a.id, and is
            // spliced in as SQL text rather than bound as a parameter.
            sql.AppendFormat(" and exists({0})", p.GetSetdpt(0, "a.id"));

            // parent_id is always passed, but it only takes effect when the Org clause was
            // appended.
            return db.QueryItem(sql.ToString(), new { depot = depot, parent_id = p.Parent_Id });

        }

        /// <summary>
        /// 精确查询资料 仓库 使用在设置界面
        /// </summary>
        public DbObject queryDepot(DbBase db, string depot, CloudParamEntity p)
        {
            // Same lookup as querySetdepot, but the SQL is assembled and run through
            // SqlBuilderEntity instead of a StringBuilder and db.QueryItem.
            var builder = new SqlBuilderEntity(db, p);
            builder.AppendLine(@"SELECT top 1 a.id,a.merchant_id,a.depotid,a.s_name,a.helpid,a.st_area,
	b.merchantid,b.s_name AS merchant_name,
	c.merchantid AS parent_id,c.s_name AS parent_name
FROM dbo.b_depot a
INNER JOIN dbo.b_merchant b ON a.merchant_id=b.id
LEFT JOIN dbo.b_merchant c ON b.parentid=c.id
WHERE 1=1 and a.states = 1 and (a.depotid = @depot or a.s_name = @depot or a.helpid=@depot)");
            if (p.UserType == EnumUserType.Org)
            {
                builder.AppendLine(" and b.parentid = @parent_id");
            }
            // Permission here is checked against the ##power@dpt global temporary table: the depot
            // must have a row there with access = 1, and SQL Server rejects the statement if that
            // table does not exist.
            builder.AppendLine("and exists(select 1 from ##power@dpt t1 where a.id = t1.id and t1.access = 1);");

            return builder.QueryItem(new { depot = depot, parent_id = p.Parent_Id });

        }

        /// <summary>
        /// 精确查询资料 仓库
        /// </summary>
        public DbObject queryGetdepot(DbBase db, string depot, CloudParamEntity p)
        {
            
            StringBuilder builder = new StringBuilder();
            // Besides the depot and merchant fields, this adds the merchant's account totals and
            // rate settings. ky_sums = yssums − yfsums − (tzsums − fcsums) + p_xysums, with each
            // null read as 0; for example 1000 − 300 − (200 − 50) + 500 = 1050. mq_sums = yfsums −
            // yssums, so 300 − 1000 = −700. With no s_merchant_account row, ky_sums is just
            // p_xysums.
            builder.AppendLine(@"SELECT top 1 a.id,a.merchant_id,a.depotid,a.s_name,a.helpid,a.st_area,
	b.merchantid,b.s_name AS merchant_name,
	c.merchantid AS parent_id,c.s_name AS parent_name,
	ISNULL(d.yssums,0)-ISNULL(d.yfsums,0)-(ISNULL(d.tzsums,0)-ISNULL(d.fcsums,0))+ISNULL(b.p_xysums,0) AS ky_sums,
	ISNULL(d.yfsums,0)-ISNULL(d.yssums,0) AS mq_sums,
	b.p_xysums,
	b.p_dh_backrate,b.p_bh_backrate,b.p_ph_backrate,b.p_dx_backrate,b.p_md_backrate,
	b.p_th_day
FROM dbo.b_depot a
INNER JOIN dbo.b_merchant b ON a.merchant_id=b.id
LEFT JOIN dbo.b_merchant c ON b.parentid=c.id
LEFT JOIN dbo.s_merchant_account d ON b.id=d.merchant_id
WHERE a.states = 1 and (a.depotid = @depot or a.s_name = @depot or a.helpid=@depot)");
            if (p.UserType == EnumUserType.Org)
            {
                builder.AppendLine(" and b.parentid = @parent_id");
            }
            // The permission subquery comes from p.GetGetdpt here, whereas querySetdepot uses
            // GetSetdpt.
            builder.AppendFormat(" and exists({0})", p.GetGetdpt(0, "a.id"));

            return db.QueryItem(builder.ToString(), new { depot = depot, parent_id = p.Parent_Id });
        }

        /// <summary>
        /// 精确查询资料 仓库 使用在设置界面
        /// </summary>
        public DbObject queryDepotHouse(DbBase db, string depot, CloudParamEntity p)
        {
            //没有组织条件
            string sql = string.Format(@"SELECT a.id,a.merchant_id,a.depotid,a.s_name,a.helpid,a.st_area,
	b.merchantid,b.s_name AS merchant_name,
	c.merchantid AS parent_id,c.s_name AS parent_name
FROM dbo.b_depot a
INNER JOIN dbo.b_merchant b ON a.merchant_id=b.id
LEFT JOIN dbo.b_merchant c ON b.parentid=c.id
WHERE a.d_type IN (0,1)
    and (a.depotid = @depot or a.s_name = @depot or a.helpid=@depot)
    AND exists({0})
ORDER BY a.depotid;", p.GetGetdpt(0, "a.id"));

            // There is no TOP 1 and no states filter. Depots of d_type 0 or 1 match whatever their
            // status, sorted by depotid, and only @depot is bound.
            return db.QueryItem(sql, new { depot = depot });
        }


        /// <summary>
        /// 精确查询资料 往来单位
        /// </summary>
        public DbObject querySupplier(DbBase db, string depot, CloudParamEntity p)
        {
            // Supplier version of the exact match: the parameter named depot carries the supplier
            // key and is checked against supplierid, s_name and helpid. ORDER BY supplierid makes
            // TOP 1 take the lowest supplierid when several rows match.
            string sql = string.Format(@"SELECT top 1 a.id,a.states,a.supplierid,a.s_name,
	a.helpid,a.st_area,a.st_lx_name,a.st_phone,a.comment
FROM dbo.b_supplier a
WHERE a.states = 1 and (a.supplierid=@depot or a.s_name = @depot or a.helpid=@depot) and  exists({0})
ORDER BY A.supplierid", p.GetSupplier(0, "a.id"));

            // Only @depot is bound; the GetSupplier permission filter is already part of the text.
            return db.QueryItem(sql, new { depot = depot });
        }
    }
}
