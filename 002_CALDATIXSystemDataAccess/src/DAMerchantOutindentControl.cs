/*
 * Reads merchant totals used to control outbound shipment notices. One query sums a merchant's
 * control amounts, and the other totals the goods value on a shipment check notice alongside that
 * notice's merchant. Each returns a single DbObject.
 */
using System.Linq;
using Cloud.Public;
namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// 经销商出货通知计控制
    /// </summary>
    public class DAMerchantOutindentControl
    {
        public DbObject getMerchantOutindentsums(DbBase db, string merchant_id)
        {
            // Filtering and grouping on one merchant_id gives one row of summed totals, or no row
            // when the control view has nothing for that merchant. shutname joins merchantid and
            // s_name with a space, wrapped in MAX because it is the same on every row of the
            // group.
            string sql = @"SELECT a.merchant_id,SUM(fc_sums) AS fc_sums,SUM(kt_sums) AS kt_sums,
	SUM(thtz_sums) AS thtz_sums,SUM(a.spzy_sums) AS spzy_sums,
	SUM(thws_sums) AS thws_sums,SUM(th_sums) AS th_sums,
	SUM(thzy_sums) AS thzy_sums,SUM(yxkt_sums1) AS yxkt_sums1,
	SUM(yxkt_sums2) AS yxkt_sums2,
	MAX(b.merchantid+' '+b.s_name) AS shutname
FROM dbo.view_merchant_outindent_control_sums  a
LEFT JOIN dbo.b_merchant b ON a.merchant_id = b.id
LEFT JOIN 
(
	SELECT a2.merchant_id,SUM(ISNULL(a2.phwf_sums,0)+ISNULL(a2.phfc_sums,0)) AS spzy_sums
	FROM view_merchant_account_records_ovsure a2
	WHERE a2.merchant_id=@merchant_id
	GROUP BY a2.merchant_id
	) c ON a.merchant_id = c.merchant_id
WHERE a.merchant_id = @merchant_id
GROUP BY a.merchant_id";
            return db.QueryItem(sql, new { merchant_id = merchant_id });
        }

        /// <summary>
        /// 经销商出货检验通知单控制
        /// </summary>
        public DbObject GetOutindentChk(DbBase db, string id)
        {
            // #data2 is dropped first so that a repeat run on the same connection does not hit an
            // existing table. spsums sums nums times s_price over the notice's detail rows, so
            // lines of 2 at 10 and 1 at 5 give 25. The left join keeps the merchant row, with a
            // null spsums, when the notice has no detail lines.
            string sql = @"

IF OBJECT_ID(N'tempdb.dbo.#data2') IS NOT NULL DROP TABLE #data2;
SELECT b.setmerchant_id,sum(a.nums*a.s_price) as spsums into #data2
from u_outindentchksub a inner join u_outindentchk b on a.code=b.id
where a.code=@id
group by b.setmerchant_id

SELECT a.setmerchant_id as merchant_id,b.merchantid,b.s_name as merchantname,c.spsums
from u_outindentchk a 
inner join b_merchant b on a.setmerchant_id=b.id
left join #data2 c on a.setmerchant_id=c.setmerchant_id
where a.id=@id

";
            return db.QueryItem(sql, new { id = id});

        }
    }
}
