using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Plat.DataAccess;
using Cloud.Public.Domain;
using Cloud.Public.DataAccess;
using Cloud.Public.BusinessLogic;
using Cloud.Public.BusinessLogic.domain;
using Cloud.Public.BusinessLogic.domain.scm;
using Cloud.Domain.BusinessLogic;
using Cloud.DataService.BusinessLogic;
using CALDATIX.System.DataAccess;
using CALDATIX.System.DataAccess.formcheckupdate;

namespace CALDATIX.System.BusinessLogic.formcheckupdate
{
    /// <summary>
    /// 按照门店库存检查并修改单据明细
    /// </summary>
    public class BLCheckUpdateMBStock:BaseBusiness
    {
        /// <summary>
        /// 构造函数
        ///</summary>
        public BLCheckUpdateMBStock(CloudParamEntity p)
        {
            self.Params = p;
        }

        #region 零售订货单
        /// <summary>
        /// 零售订货单
        /// </summary>
        public void UpdateQuotaSub(DbFactory db, string id)
        {
            #region 更新明细数量使库存不为负
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // Quantity plus k_num may not exceed the store's m_nums from the stock database; if it
            // does, nums is set to m_nums minus k_num. Example: m_nums 10, k_num 4, ordered 8, so
            // nums becomes 6. Clothing with no m_nums above 0 is not checked. The result is floored
            // at 0, and the delete below removes the lines that are exactly 0.
            sb.AppendLine(@"MERGE INTO u_quotasub AS a
USING
(
	SELECT b.id,b.nums,c.m_nums,d.k_num
	FROM dbo.u_quota a
	INNER JOIN u_quotasub b ON a.id = b.code 
	INNER JOIN @@dbstock.dbo.stock_depot_data c ON a.depot_id = c.depot_id AND b.clothing_id = c.clothing_id AND ISNULL(c.m_nums,0) > 0
	LEFT JOIN b_stock d(nolock) ON a.depot_id = d.depot_id AND b.clothing_id = d.clothing_id
	WHERE a.id = @id
		AND ISNULL(b.nums,0)+ISNULL(d.k_num,0) > c.m_nums
	) AS b ON a.id = b.id
WHEN MATCHED THEN UPDATE SET a.nums=CASE WHEN b.m_nums - ISNULL(b.k_num,0) < 0 THEN 0 ELSE b.m_nums - ISNULL(b.k_num,0) END;

--删除数量为0的明细
DELETE a FROM u_quotasub a WHERE a.code = @id AND a.nums=0

--删除数量为0的款式明细
DELETE a FROM dbo.u_quotastyle a 
WHERE NOT EXISTS (SELECT TOP 1 1 FROM u_quotasub t1 WHERE t1.code=@id and t1.style_code=a.id)
AND a.code = @id");
            // The cap, the zero-line delete and the style delete run as one batch in this order,
            // so style rows emptied by the cap are removed too.
            sb.Execute(new { id });
            #endregion
        }
        #endregion
    }
}
