/*
 * Reads merchant data. The account query picks its SQL from two system parameters: the rounding
 * mode and the number of decimals. The other two methods each fetch merchant rows by id.
 */
using System;
using System.Linq;
using System.Text;
using Cloud.Public;
using Cloud.Public.Domain;

namespace CALDATIX.System.DataAccess.query
{
    public class DAMerchantQuery
    {
        /// <summary>
        /// 获取客户账户信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject getMerchantAccount(DbBase db, string id, CloudParamEntity p)
        {
            StringBuilder sb = new StringBuilder();

            // When the parameters are absent, the defaults are truncation to 2 decimals.
            string p1010010 = p.SystemParams.ContainsKey("P1010010") ? p.SystemParams.GetString("P1010010") : "只舍不入";
            int p1010009 = p.SystemParams.ContainsKey("P1010009") ? p.SystemParams.GetInt32("P1010009") : 2 ;

            // "不变" returns the stored amounts unchanged. Otherwise the mode picks ROUND(x,n) or
            // the truncating ROUND(x,n,1). For example, 12.345 with 2 decimals gives 12.35 under
            // 四舍五入 and 12.34 under 只舍不入. xy_sums is never rounded.
            if(p1010010 != "不变"){

                switch (p1010010)
                {
                    case "四舍五入":
                        // p1010009 is an int, so string.Format inserts only digits into both
                        // decimal(18,n) and ROUND.
                        sb.AppendLine(string.Format(@"
SELECT merchant_id AS id,
       Convert(decimal(18,{0}),ROUND(ky_sums,{0})) AS ky_sums,
       Convert(decimal(18,{0}),ROUND(acc_sums,{0})) AS mq_sums,
       xy_sums AS p_xysums
FROM dbo.func_get_merchant_account(@id)",p1010009));
                    break;
                    case "只舍不入":
                        sb.AppendLine(string.Format(@"
SELECT merchant_id AS id,
       Convert(decimal(18,{0}),ROUND(ky_sums,{0},1)) AS ky_sums,
       Convert(decimal(18,{0}),ROUND(acc_sums,{0},1)) AS mq_sums,
       xy_sums AS p_xysums
FROM dbo.func_get_merchant_account(@id)", p1010009));
                    break;
                }

            }
            else
            {
                sb.AppendLine(@"
SELECT merchant_id AS id,
       ky_sums,
       acc_sums AS mq_sums,
       xy_sums AS p_xysums
FROM dbo.func_get_merchant_account(@id)");
            }

            return db.QueryItem(sb.ToString(), new { id });
        }
        /// <summary>
        /// 查询客户上级
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public string getParentId(DbBase db, string id)
        {
            string sql = "select parentid from b_merchant where id=@id";

            return db.QueryItem(sql, new { id }).GetString("parentid");
        }

        public DbObject getMerchantItem(DbBase db, string id)
        {
            // Returns every column of the merchant row, or whatever QueryItem gives when the id is
            // not found.
            string sql = " select * from b_merchant t1 where t1.id = @id";
            return db.QueryItem(sql, new { id });
        }
    }
}
