/*
 * Runs the SQL checks used to validate business documents such as allocation, shipping, transfer,
 * out-indent and retail bills. Each method builds one SQL batch, binds the bill id as a named
 * parameter and passes it to the caller's DbBase through Query, QueryItem, ExistsSql or Execute.
 * The difference checks compare a document's per-SKU quantities with the document it references
 * and count what sibling documents have already confirmed. The stock checks compare line
 * quantities with a stock column of the sending depot. Both kinds return the same nine columns, so
 * the results can be displayed alike. Some methods pass data through tables rather than return
 * values: InsertBusinessSku fills the table that GetKpStockOccupy and GetKpStockOccupyNew later
 * join, selljh_share_equally writes its shares into a caller-named table, and CheckQuotaStocknot
 * returns the name of the table it filled.
 */
using System.Linq;
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.Domain.business;
using Cloud.Public.Domain;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// Holds no fields; every method receives the DbBase to use, so the connection, any transaction
    /// and the lifetime of the # temporary tables created along the way belong to the caller.
    /// </summary>
    public class DAFormCheck
    {
        /// <summary>
        /// 调入通知单差异数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray GetQuotaRefIndentDif(DbBase db, string bill_id)
        {
            // breft holds the lines of the indent this quota references. reft sums this quota's
            // lines per SKU (wsh_nums, only when its byref > 0) and the lines of every quota on
            // the same indent with chk_sure > 0 (ysh_nums), which includes this quota once it is
            // confirmed. The RIGHT JOIN keeps each reft row, so a quota with byref <= 0 returns
            // nothing. Example: indent 10, confirmed 6 and this quota 5 give 11 > 10, box_nums 10
            // - 6 = 4 and cy_nums 5 - 4 = 1.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    si.sizeid ,
                                    ISNULL(reft.wsh_nums,0) nums ,
                                    ( ISNULL(breft.nums, 0) - ISNULL(reft.ysh_nums,0) ) box_nums ,
                                    ISNULL(reft.wsh_nums,0) - ( ISNULL(breft.nums, 0) - ISNULL(reft.ysh_nums,0) ) cy_nums
                            FROM    ( SELECT    i.id ,
                                                isub.clothing_id ,
                                                isub.nums
                                      FROM      dbo.u_indent i
                                                INNER JOIN dbo.u_indentsub isub ON i.id = isub.code
                                                INNER JOIN dbo.u_quota q ON q.cz_id = i.id
                                      WHERE     q.id = @bill_id
                                    ) breft
                                    RIGHT JOIN ( SELECT  qwsh.cz_id ,
                                                        qwsh.clothing_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums
                                                FROM    ( SELECT    q.cz_id ,
                                                                    qsub.clothing_id ,
                                                                    SUM(ISNULL(qsub.nums, 0)) nums
                                                          FROM      dbo.u_quota q
                                                                    INNER JOIN dbo.u_quotasub qsub ON q.id = qsub.code
                                                          WHERE     q.id = @bill_id
                                                                    AND q.byref > 0
                                                          GROUP BY  q.cz_id ,
                                                                    qsub.clothing_id
                                                        ) qwsh
                                                        LEFT OUTER JOIN ( SELECT    q.cz_id ,
                                                                                    qsub.clothing_id ,
                                                                                    SUM(ISNULL(qsub.nums,
                                                                                          0)) nums
                                                                          FROM      dbo.u_quota q
                                                                                    INNER JOIN dbo.u_quotasub qsub ON q.id = qsub.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_quota q
                                                                                          WHERE
                                                                                          q.id = @bill_id
                                                                                          ) qr ON q.cz_id = qr.cz_id
                                                                          WHERE     q.chk_sure > 0
                                                                          GROUP BY  q.cz_id ,
                                                                                    qsub.clothing_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.clothing_id = qwsh.clothing_id
                                              ) reft ON reft.cz_id = breft.id
                                                        AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON ISNULL(reft.clothing_id,
                                                                                breft.clothing_id) = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size si ON ci.size_id = si.id
                            WHERE   ISNULL(reft.wsh_nums, 0) + ISNULL(reft.ysh_nums, 0) > ISNULL(breft.nums,
                                                                                          0)
                            ORDER BY s.styleid ,
                                    c.colorid ,
                                    si.showorder ,
                                    si.sizeid";
            // Indent lines are not summed, so an SKU listed on several indent lines joins each of
            // them and can be returned once per line. SKUs missing from b_clothing have NULL sort
            // keys and come first in the style, colour, size-order, size-code ordering.
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 获取配货单信息
        /// </summary>
        /// <param name="bill_id">配货单ID</param>
        /// <returns></returns>
        public DbObject getQuotaItem(DbBase db, string bill_id)
        {
            // Left joins through the header's depot to its merchant, so the header row still comes
            // back when the depot or merchant is missing, with m_type and p_htenddate then NULL.
            return db.QueryItem("select a.*,b.m_type,b.p_htenddate from u_quota a left join b_depot c on a.depot_id=c.id left join b_merchant b on c.merchant_id=b.id where a.id = @bill_id", new { bill_id = bill_id });
        }
        /// <summary>
        /// Same shape as getQuotaItem, read from u_msell: the header's own columns plus the
        /// merchant's m_type and p_htenddate, found through the header's depot_id.
        /// </summary>
        public DbObject getmsellItem(DbBase db, string bill_id)
        {
            return db.QueryItem("select a.*,b.m_type,b.p_htenddate from u_msell a left join b_depot c on a.depot_id=c.id left join b_merchant b on c.merchant_id=b.id where a.id = @bill_id", new { bill_id = bill_id });
        }
        /// <summary>
        /// Moveplan counterpart of getQuotaItem and getmsellItem, with the same depot-to-merchant
        /// left joins and the same two extra merchant columns.
        /// </summary>
        public DbObject getmoveplanItem(DbBase db, string bill_id)
        {
            return db.QueryItem("select a.*,b.m_type,b.p_htenddate from u_moveplan a left join b_depot c on a.depot_id=c.id left join b_merchant b on c.merchant_id=b.id where a.id = @bill_id", new { bill_id = bill_id });
        }
        /// <summary>
        /// 判断发货通知有无发货
        /// </summary>
        /// <param name="bill_id">发货通知ID</param>
        /// <returns></returns>
        public bool existsSellTmbox(DbBase db, string bill_id)
        {
            // Joins each box header whose cz_id is the bill to its lines and stops at the first
            // line with a non-zero quantity. Boxes whose lines are all zero or NULL count as no
            // shipment, while a negative quantity counts.
            string sql = @"SELECT TOP 1 1
FROM u_tmbox a,dbo.u_tmboxsub b
WHERE a.id = b.code AND a.cz_id = @bill_id
	AND ISNULL(b.nums,0) <>0";
            // The single-row query only signals presence; with no qualifying box line the answer
            // is false.
            return db.ExistsSql(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 计算集货区平均分摊值
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public void selljh_share_equally(DbBase db, string bill_id, string share_temp)
        {
            // First, the requested nums and the available stock k_num are summed per source depot
            // and SKU of the bill into #temp_setdpt. Next, each depot gets rate = nums / the SKU's
            // total nums, cast to one decimal, and kf_nums = the smaller of stock and nums. The
            // HAVING drops SKUs whose total is 0, which also keeps the division off zero. ids
            // ranks depots by ascending nums and desc_ids by descending nums, with ties broken by
            // setdepot_id. The UPDATE adds the rounding residue to the ids = 1 row so each SKU's
            // rates sum to 1.
            string sql = @"
IF OBJECT_ID('tempdb..#temp_setdpt') <> 0 DROP TABLE #temp_setdpt
SELECT a.setdepot_id,a.clothing_id,SUM(ISNULL(b.k_num, 0)) AS stock_nums,SUM(nums) AS nums,0 AS fh_nums
INTO #temp_setdpt
FROM dbo.u_selljhcodesub AS a
LEFT JOIN dbo.b_stock AS b ON a.setdepot_id = b.depot_id AND a.clothing_id = b.clothing_id
WHERE a.code = @bill_id
GROUP BY a.setdepot_id,a.clothing_id

IF OBJECT_ID('tempdb..#temp_return_rate') <> 0 DROP TABLE #temp_return_rate
SELECT ROW_NUMBER() OVER(PARTITION BY a.clothing_id ORDER BY a.clothing_id,a.nums,a.setdepot_id) AS ids,
	   ROW_NUMBER() OVER(PARTITION BY a.clothing_id ORDER BY a.clothing_id,a.nums DESC,a.setdepot_id) AS desc_ids,
       a.setdepot_id,
	   a.clothing_id,
	   CAST(((a.nums * 1.00) / (b.znums * 1.00)) AS DECIMAL(18, 1)) AS rate,
	   a.stock_nums,
	   a.nums,
	   CASE WHEN ISNULL(a.stock_nums, 0) < ISNULL(a.nums,0) THEN a.stock_nums ELSE a.nums END AS kf_nums
INTO #temp_return_rate
FROM #temp_setdpt AS a
INNER JOIN (
	SELECT a.clothing_id,SUM(a.nums) AS znums
	FROM #temp_setdpt AS a
	GROUP BY a.clothing_id
    HAVING SUM(a.nums) != 0
) AS b ON a.clothing_id = b.clothing_id

UPDATE a SET a.rate = a.rate + b.cy_rate
FROM #temp_return_rate AS a
INNER JOIN (
	SELECT a.clothing_id,1 - SUM(a.rate) AS cy_rate
	FROM #temp_return_rate AS a
    GROUP BY a.clothing_id
) AS b ON b.clothing_id = a.clothing_id
WHERE a.ids = 1

SELECT a.ids,a.desc_ids,a.setdepot_id,a.clothing_id,a.rate,a.kf_nums,0 AS fh_nums
INTO " + share_temp + @"
FROM #temp_return_rate AS a";
            // Nothing is returned; the result is the table named by share_temp, created by SELECT
            // INTO, so that name must not already exist, and its fh_nums starts at 0. Example:
            // three depots asking 1 each get 0.333 cast to 0.3; the residue 1 - 0.9 = 0.1 goes to
            // the ids = 1 row, giving 0.4, 0.3 and 0.3.
            db.Execute(sql, new { bill_id = bill_id });
        }
        /// <summary>
        ///     配货单检查库存不足
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public string CheckQuotaStocknot(DbBase db, string bill_id, FormCheckCommon item)
        {
            // Collects the quota lines with nums > 0, their available stock k_num (NULL read as 0,
            // negative rows dropped) and m_nums from stock_depot_data. Requiring a positive m_nums
            // turns that LEFT JOIN into a filter, so lines without one are left out. @@temptable
            // and @@dbstock are tokens, not bound parameters, and the target table is known
            // afterwards as tmp.TableName.
            string sql = @"SELECT b.clothing_id,isnull(b.nums,0) AS nums,isnull(c.k_num,0) AS k_num,d.m_nums
INTO @@temptable
FROM dbo.u_quota  a
LEFT JOIN dbo.u_quotasub b ON a.id = b.code
LEFT JOIN dbo.b_stock c(nolock) ON a.depot_id = c.depot_id AND b.clothing_id = c.clothing_id
LEFT JOIN @@dbstock.dbo.stock_depot_data d ON a.depot_id = d.depot_id AND b.clothing_id = d.clothing_id
WHERE ISNULL(d.m_nums,0) > 0 AND isnull(b.nums,0) > 0 AND isnull(c.k_num,0) >= 0 AND a.id = @id";

            // The builder is created over the same DbBase that runs the follow-up existence check.
            var tmp = new SqlBuilderEntity(db);
            tmp.AppendLine(sql);
            // The anonymous object binds @id to the bill; it is the only bound value in the batch.
            tmp.Execute(new { id = bill_id });

            // Flags the bill when any line's quantity plus available stock exceeds m_nums: nums 5
            // with k_num 8 against m_nums 10 gives 13 > 10.
            if (db.ExistsSql("select 1 from " + tmp.TableName + " where nums+k_num > m_nums"))
            {
                // tag is the only field written on item and only on this branch; when no line
                // qualifies, item keeps whatever tag it already had.
                item.tag = 8;
            }
            // The table name is returned whether or not the flag was set, so the caller can read
            // the collected lines from it.
            return tmp.TableName;
        }
        /// <summary>
        ///     配货单按配置出现库存不足
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckQuotaKPStock(DbBase db, string bill_id)
        {
            // Lists quota lines whose quantity exceeds p_num of the same SKU at the quota's
            // setdepot_id, reading stock under NOLOCK; a missing stock row counts as 0. Example:
            // nums 7 against p_num 4 gives box_nums 4 and cy_nums 3. A zero-quantity line only
            // appears when p_num is negative.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    sz.sizeid ,
                                    ISNULL(qsub.nums, 0) nums ,
                                    ISNULL(sk.p_num, 0) box_nums ,
                                    ISNULL(qsub.nums, 0) - ISNULL(sk.p_num, 0) cy_nums
                            FROM    dbo.u_quota q
                                    INNER JOIN dbo.u_quotasub qsub ON q.id = qsub.code
                                    LEFT OUTER JOIN dbo.b_stock sk(nolock) ON q.setdepot_id = sk.depot_id
                                                                      AND qsub.clothing_id = sk.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON qsub.clothing_id = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size sz ON ci.size_id = sz.id
                            WHERE   q.id = @bill_id
                                    AND ISNULL(qsub.nums, 0) > ISNULL(sk.p_num, 0) 
                                    ORDER BY s.styleid,c.colorid,sz.showorder,sz.sizeid";
            // Only the stock of setdepot_id is consulted, not that of depot_id.
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 调入通知单暂控数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray GetQuotaMerchantBalanceControl(DbBase db, string bill_id)
        {
            // Looks up the merchant through the quota's merchant_id. An unknown bill id makes the
            // subquery NULL, so no merchant matches and the result is empty.
            string sql = @"SELECT  *
                            FROM    dbo.b_merchant
                            WHERE   id = ( SELECT   merchant_id
                                           FROM     dbo.u_quota
                                           WHERE    id = @bill_id
                                         )";
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 调入通知单检查金额差异
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray GetQuotaDif(DbBase db, string bill_id)
        {
            // mqye is yfsums - yssums. mqkyye is yssums - yfsums + credit p_xysums - (tzsums -
            // fcsums), and cyje subtracts the quota's spsums from it. Example: yssums 1000, yfsums
            // 300, credit 500, tzsums 200 and fcsums 50 give 1050 available, so spsums 1100 leaves
            // cyje -50. The frozen amount p_djsums is returned but not subtracted. Every amount is
            // wrapped in ISNULL, so a merchant without an account row reads as zero balances
            // rather than NULL.
            string sql = @"SELECT   ISNULL(ma.yfsums, 0) - ISNULL(ma.yssums, 0) mqye ,		--目前余额
                                    ISNULL(ma.yssums, 0) - ISNULL(ma.yfsums, 0) + ISNULL(m.p_xysums, 0)
                                    - ( ISNULL(ma.tzsums, 0) - ISNULL(ma.fcsums, 0) ) mqkyye ,		--目前可用余额
                                    ISNULL(m.p_djsums, 0) djje ,		--冻结金额
                                    ISNULL(m.p_xysums, 0) xyed ,		--信誉额度
                                    ( ISNULL(ma.tzsums, 0) - ISNULL(ma.fcsums, 0) ) ysqwpje ,		--已申请未批金额
                                    ISNULL(q.spsums, 0) mqxqje ,		--目前需求金额
                                    ISNULL(ma.yssums, 0) - ISNULL(ma.yfsums, 0) + ISNULL(m.p_xysums, 0)
                                    - ( ISNULL(ma.tzsums, 0) - ISNULL(ma.fcsums, 0) ) - ISNULL(q.spsums, 0) cyje		--差异金额
                            FROM    dbo.u_quota q
                                    LEFT OUTER JOIN dbo.s_merchant_account ma ON q.merchant_id = ma.merchant_id
                                    LEFT OUTER JOIN dbo.b_merchant m ON q.merchant_id = m.id
                            WHERE   q.id = @bill_id ";
            // Gives one row per account row of the quota's merchant, or none for an unknown bill
            // id.
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        ///    检查发货数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckSellRefQuotaDif(DbBase db, string bill_id)
        {
            // Same comparison as GetQuotaRefIndentDif, one level down. The baseline is the quota
            // this sell references, wsh_nums is this sell's quantity when byref > 0, and ysh_nums
            // sums every sell on that quota with chk_sure > 0. The selected wsh_nums and ysh_nums
            // need no ISNULL, because reft drives the RIGHT JOIN and ysh_nums is already defaulted
            // inside it. Example: quota 20, confirmed sells 15 and this sell 8 give 23 > 20,
            // box_nums 5 and cy_nums 3.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    si.sizeid ,
                                    reft.wsh_nums nums ,
                                    ( ISNULL(breft.nums, 0) - reft.ysh_nums ) box_nums ,
                                    reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) cy_nums
                            FROM    ( SELECT    q.id ,
                                                qsub.clothing_id ,
                                                qsub.nums
                                      FROM      dbo.u_quota q
                                                INNER JOIN dbo.u_quotasub qsub ON q.id = qsub.code
                                                INNER JOIN dbo.u_sell s ON s.cz_id = q.id
                                      WHERE     s.id = @bill_id
                                    ) breft
                                    RIGHT JOIN ( SELECT  swsh.cz_id ,
                                                        swsh.clothing_id ,
                                                        swsh.nums wsh_nums ,
                                                        ISNULL(sysh.nums, 0) ysh_nums
                                                FROM    ( SELECT    s.cz_id ,
                                                                    ssub.clothing_id ,
                                                                    SUM(ISNULL(ssub.nums, 0)) nums
                                                          FROM      dbo.u_sell s
                                                                    INNER JOIN dbo.u_sellsub ssub ON s.id = ssub.code
                                                          WHERE     s.id = @bill_id
                                                                AND s.byref > 0
                                                          GROUP BY  s.cz_id ,
                                                                    ssub.clothing_id
                                                        ) swsh
                                                        LEFT OUTER JOIN ( SELECT    s.cz_id ,
                                                                                    ssub.clothing_id ,
                                                                                    SUM(ISNULL(ssub.nums,
                                                                                          0)) nums
                                                                          FROM      dbo.u_sell s
                                                                                    INNER JOIN dbo.u_sellsub ssub ON s.id = ssub.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_sell s
                                                                                          WHERE
                                                                                          s.id = @bill_id
                                                                                          ) sr ON s.cz_id = sr.cz_id
                                                                          WHERE     s.chk_sure > 0
                                                                          GROUP BY  s.cz_id ,
                                                                                    ssub.clothing_id
                                                                        ) sysh ON swsh.cz_id = sysh.cz_id
                                                                                  AND sysh.clothing_id = swsh.clothing_id
                                              ) reft ON reft.cz_id = breft.id
                                                        AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON ISNULL(reft.clothing_id,
                                                                                breft.clothing_id) = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size si ON ci.size_id = si.id
                            WHERE   ISNULL(reft.wsh_nums, 0) + ISNULL(reft.ysh_nums, 0) > ISNULL(breft.nums,
                                                                                          0)
                            ORDER BY s.styleid ,
                                    c.colorid ,
                                    si.showorder ,
                                    si.sizeid";
            // An SKU on the sell but not on the quota has a baseline of 0 and is listed whenever
            // its quantity is positive.
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 发货通知单检查按配检查库存不足
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckSellKPStock(DbBase db, string bill_id)
        {
            // The stock column depends on the sell: byref > 0 compares with k_num, otherwise with
            // p_num. The same CASE is repeated in box_nums, cy_nums and the filter so all three
            // agree. Example: byref 1, nums 6 and k_num 2 give cy_nums 4.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    sz.sizeid ,
                                    ISNULL(slsub.nums, 0) nums ,
                                    ( CASE WHEN sl.byref > 0 THEN ISNULL(sk.k_num, 0)
                                           ELSE ISNULL(sk.p_num, 0)
                                      END ) box_nums ,
                                    ISNULL(slsub.nums, 0) - ( CASE WHEN sl.byref > 0
                                                                   THEN ISNULL(sk.k_num, 0)
                                                                   ELSE ISNULL(sk.p_num, 0)
                                                              END ) cy_nums
                            FROM    dbo.u_sell sl
                                    INNER JOIN dbo.u_sellsub slsub ON sl.id = slsub.code
                                    LEFT OUTER JOIN dbo.b_stock sk(nolock) ON sl.setdepot_id = sk.depot_id
                                                                      AND slsub.clothing_id = sk.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON slsub.clothing_id = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size sz ON ci.size_id = sz.id
                            WHERE   sl.id = @bill_id
                                    AND ISNULL(slsub.nums, 0) > ( CASE WHEN sl.byref > 0
                                                                       THEN ISNULL(sk.k_num, 0)
                                                                       ELSE ISNULL(sk.p_num, 0)
                                                                  END )";
            // There is no ORDER BY here, so rows come back in whatever order the server produces.
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 发货通知单(唯品会)出库清单中是否存在未审核的装箱单
        /// </summary>
        /// <param name="bill_id">发货通知ID</param>
        /// <returns>存在未审核返回true</returns>
        public bool existsTmboxSure(DbBase db, string bill_id)
        {
            // True when any box whose cz_id is the bill has sure NULL or 0; with no boxes at all
            // there is no row and the answer is false.
            string sql = "select top 1 id from u_tmbox where cz_id = @id and isnull(sure,0)= 0;";
            return db.ExistsSql(sql, new { id = bill_id });
        }
        /// <summary>
        /// 发货通知单(唯品会)上传库差异数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckSellJHBoxDif(DbBase db, string bill_id)
        {
            // Totals the boxed quantity per SKU from u_tmbox lines whose cz_id is the bill, and
            // the sell quantity per SKU. A FULL JOIN keeps SKUs found on only one side, and ISNULL
            // on both keys lets those rows still reach their catalog data. Any unequal pair is
            // listed: sell 10 and boxed 8 give cy_nums 2, and an SKU boxed 3 but absent from the
            // sell gives nums 0, box_nums 3 and cy_nums -3.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    si.sizeid ,
                                    ISNULL(st.nums, 0) nums ,
                                    ISNULL(box.nums, 0) box_nums ,
                                    ISNULL(st.nums, 0) - ISNULL(box.nums, 0) cy_nums
                            FROM    ( SELECT    tb.cz_id ,
                                                tbs.clothing_id ,
                                                SUM(ISNULL(tbs.nums, 0)) nums
                                      FROM      u_tmbox tb
                                                INNER JOIN dbo.u_tmboxsub tbs ON tbs.code = tb.id
                                      WHERE     tb.cz_id = @bill_id
                                      GROUP BY  tb.cz_id ,
                                                tbs.clothing_id
                                    ) box
                                    FULL JOIN ( SELECT  s.id ,
                                                        ss.clothing_id ,
                                                        SUM(ISNULL(ss.nums, 0)) nums
                                                FROM    dbo.u_sell s
                                                        INNER JOIN dbo.u_sellsub ss ON s.id = ss.code
                                                WHERE   s.id = @bill_id
                                                GROUP BY s.id ,
                                                        ss.clothing_id
                                              ) st ON box.cz_id = st.id
                                                      AND box.clothing_id = st.clothing_id
                                    LEFT OUTER JOIN dbo.u_indent idt ON ISNULL(box.cz_id, st.id) = idt.id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON ISNULL(box.clothing_id,
                                                                                st.clothing_id) = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size si ON ci.size_id = si.id
                                    WHERE ISNULL(st.nums, 0) <> ISNULL(box.nums, 0) 
                            ORDER BY s.styleid ,
                                    c.colorid ,
                                    si.showorder ,
                                    si.sizeid";
                // The columns match the other difference checks, with box_nums holding the boxed
                // total.
                return db.Query(sql, new { bill_id = bill_id });
        }

        /// <summary>
        ///     发货通知完成发货差异数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckOutIndentSPRefSQDif(DbBase db, string bill_id)
        {
            // Applies the referenced-document comparison to u_outindentchk against the
            // u_outindentsq its cz_id points to. wsh_nums is this check bill's quantity when its
            // byref > 0, and ysh_nums sums every check bill on the same sq with chk_sure > 0. A
            // row is listed when the two together exceed the sq line. Example: sq 12, confirmed 10
            // and this bill 4 give box_nums 2 and cy_nums 2.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    si.sizeid ,
                                    ISNULL(reft.wsh_nums,0) nums ,
                                    ( ISNULL(breft.nums, 0) - ISNULL(reft.ysh_nums,0) ) box_nums ,
                                    ISNULL(reft.wsh_nums,0) - ( ISNULL(breft.nums, 0) - ISNULL(reft.ysh_nums,0) ) cy_nums
                            FROM    ( SELECT    oisq.id ,
                                                oisqsub.clothing_id ,
                                                oisqsub.nums
                                      FROM      dbo.u_outindentsq oisq
                                                INNER JOIN dbo.u_outindentsqsub oisqsub ON oisq.id = oisqsub.code
                                                INNER JOIN dbo.u_outindentchk oisp ON oisp.cz_id = oisq.id
                                      WHERE     oisp.id = @bill_id
                                    ) breft
                                    RIGHT JOIN ( SELECT  qwsh.cz_id ,
                                                        qwsh.clothing_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums
                                                FROM    ( SELECT    oichk.cz_id ,
                                                                    oichksub.clothing_id ,
                                                                    SUM(ISNULL(oichksub.nums, 0)) nums
                                                          FROM      dbo.u_outindentchk oichk
                                                                    INNER JOIN dbo.u_outindentchksub oichksub ON oichk.id = oichksub.code
                                                          WHERE     oichk.id = @bill_id
                                                                AND oichk.byref > 0
                                                          GROUP BY  oichk.cz_id ,
                                                                    oichksub.clothing_id
                                                        ) qwsh
                                                        LEFT OUTER JOIN ( SELECT    oichk.cz_id ,
                                                                                    oichksub.clothing_id ,
                                                                                    SUM(ISNULL(oichksub.nums,
                                                                                          0)) nums
                                                                          FROM      dbo.u_outindentchk oichk
                                                                                    INNER JOIN dbo.u_outindentchksub oichksub ON oichk.id = oichksub.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_outindentchk oichk
                                                                                          WHERE
                                                                                          oichk.id = @bill_id
                                                                                          ) qr ON oichk.cz_id = qr.cz_id
                                                                          WHERE     oichk.chk_sure > 0
                                                                          GROUP BY  oichk.cz_id ,
                                                                                    oichksub.clothing_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.clothing_id = qwsh.clothing_id
                                              ) reft ON reft.cz_id = breft.id
                                                        AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON ISNULL(reft.clothing_id,
                                                                                breft.clothing_id) = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size si ON ci.size_id = si.id
                            WHERE   ISNULL(reft.wsh_nums, 0) + ISNULL(reft.ysh_nums, 0) > ISNULL(breft.nums,
                                                                                          0)
                            ORDER BY s.styleid ,
                                    c.colorid ,
                                    si.showorder ,
                                    si.sizeid";
            // Empty when byref <= 0, since the RIGHT JOIN is driven by this bill's own totals.
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 发货通知完成发货按配差异数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckOutIndentFHRefSPDif(DbBase db, string bill_id)
        {
            // Same comparison one step further on: u_outindentset lines against the u_outindentchk
            // that the set bill's cz_id points to, with ysh_nums summed over every set bill on
            // that check with chk_sure > 0.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    si.sizeid ,
                                    ISNULL(reft.wsh_nums,0) nums ,
                                    ( ISNULL(breft.nums, 0) - ISNULL(reft.ysh_nums,0) ) box_nums ,
                                    ISNULL(reft.wsh_nums,0) - ( ISNULL(breft.nums, 0) - ISNULL(reft.ysh_nums,0) ) cy_nums
                            FROM    ( SELECT    oichk.id ,
                                                oichksub.clothing_id ,
                                                oichksub.nums
                                      FROM      dbo.u_outindentchk oichk
                                                INNER JOIN dbo.u_outindentchksub oichksub ON oichk.id = oichksub.code
                                                INNER JOIN dbo.u_outindentset ois ON ois.cz_id = oichk.id
                                      WHERE     ois.id = @bill_id
                                    ) breft
                                    RIGHT JOIN ( SELECT  qwsh.cz_id ,
                                                        qwsh.clothing_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums
                                                FROM    ( SELECT    ois.cz_id ,
                                                                    oissub.clothing_id ,
                                                                    SUM(ISNULL(oissub.nums, 0)) nums
                                                          FROM      dbo.u_outindentset ois
                                                                    INNER JOIN dbo.u_outindentsetsub oissub ON ois.id = oissub.code
                                                          WHERE     ois.id = @bill_id
                                                                AND ois.byref > 0
                                                          GROUP BY  ois.cz_id ,
                                                                    oissub.clothing_id
                                                        ) qwsh
                                                        LEFT OUTER JOIN ( SELECT    ois.cz_id ,
                                                                                    oissub.clothing_id ,
                                                                                    SUM(ISNULL(oissub.nums,
                                                                                          0)) nums
                                                                          FROM      dbo.u_outindentset ois
                                                                                    INNER JOIN dbo.u_outindentsetsub oissub ON ois.id = oissub.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_outindentset ois
                                                                                          WHERE
                                                                                          ois.id = @bill_id
                                                                                          ) qr ON ois.cz_id = qr.cz_id
                                                                          WHERE     ois.chk_sure > 0
                                                                          GROUP BY  ois.cz_id ,
                                                                                    oissub.clothing_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.clothing_id = qwsh.clothing_id
                                              ) reft ON reft.cz_id = breft.id
                                                        AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON ISNULL(reft.clothing_id,
                                                                                breft.clothing_id) = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size si ON ci.size_id = si.id
                            WHERE   ISNULL(reft.wsh_nums, 0) + ISNULL(reft.ysh_nums, 0) > ISNULL(breft.nums,
                                                                                          0)
                            ORDER BY s.styleid ,
                                    c.colorid ,
                                    si.showorder ,
                                    si.sizeid";
            // nums is this set bill's quantity, box_nums what the check bill still leaves open,
            // and cy_nums the excess. Example: check 5, confirmed 5 and this bill 1 give box_nums
            // 0 and cy_nums 1.
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 发货通知完成发货检查库存不足数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckOutIndentMQStock(DbBase db, string bill_id)
        {
            // Compares set bill lines with k_num at the bill's setdepot_id, where the quota and
            // moveplan checks use p_num. Example: nums 3 with no stock row gives box_nums 0 and
            // cy_nums 3.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    sz.sizeid ,
                                    ISNULL(oissub.nums, 0) nums ,
                                    ISNULL(sk.k_num, 0) box_nums ,
                                    ISNULL(oissub.nums, 0) - ISNULL(sk.k_num, 0) cy_nums
                            FROM    dbo.u_outindentset ois
                                    INNER JOIN dbo.u_outindentsetsub oissub ON ois.id = oissub.code
                                    LEFT OUTER JOIN dbo.b_stock sk(nolock) ON ois.setdepot_id = sk.depot_id
                                                                      AND oissub.clothing_id = sk.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON oissub.clothing_id = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size sz ON ci.size_id = sz.id
                            WHERE   ois.id = @bill_id
                                    AND ISNULL(oissub.nums, 0) > ISNULL(sk.k_num, 0) 
                                    ORDER BY s.styleid,c.colorid,sz.showorder,sz.sizeid";
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 仓店调拨通知单检查实配出库数库存不足数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckMovePlanKPStock(DbBase db, string bill_id)
        {
            // Compares moveplan lines with p_num at the plan's setdepot_id, the rule
            // CheckQuotaKPStock applies to quotas. d_type is not consulted, so every plan is
            // checked the same way.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    sz.sizeid ,
                                    ISNULL(mpsub.nums, 0) nums ,
                                    ISNULL(sk.p_num, 0) box_nums ,
                                    ISNULL(mpsub.nums, 0) - ISNULL(sk.p_num, 0) cy_nums
                            FROM    dbo.u_moveplan mp
                                    INNER JOIN dbo.u_moveplansub mpsub ON mp.id = mpsub.code
                                    LEFT OUTER JOIN dbo.b_stock sk(nolock) ON mp.setdepot_id = sk.depot_id
                                                                      AND mpsub.clothing_id = sk.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON mpsub.clothing_id = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size sz ON ci.size_id = sz.id
                            WHERE   mp.id = @bill_id
                                    AND ISNULL(mpsub.nums, 0) > ISNULL(sk.p_num, 0) 
                                    ORDER BY s.styleid,c.colorid,sz.showorder,sz.sizeid";
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 调拨发货通知单检查差异数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckMoveRefMovePlanDif(DbBase db, string bill_id)
        {
            // Compares u_move against the moveplan its cz_id references. ysh_nums sums every move
            // on that plan with chk_sure > 0, and a row appears when this move plus those exceeds
            // the plan line. Example: plan 8, confirmed 8 and this move 2 give box_nums 0 and
            // cy_nums 2.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    si.sizeid ,
                                    ISNULL(reft.wsh_nums,0) nums ,
                                    ( ISNULL(breft.nums, 0) - ISNULL(reft.ysh_nums,0) ) box_nums ,
                                    ISNULL(reft.wsh_nums,0) - ( ISNULL(breft.nums, 0) - ISNULL(reft.ysh_nums,0) ) cy_nums
                            FROM    ( SELECT    mp.id ,
                                                mpsub.clothing_id ,
                                                mpsub.nums
                                      FROM      dbo.u_moveplan mp
                                                INNER JOIN dbo.u_moveplansub mpsub ON mp.id = mpsub.code
                                                INNER JOIN dbo.u_move m ON m.cz_id = mp.id
                                      WHERE     m.id = @bill_id
                                    ) breft
                                    RIGHT JOIN ( SELECT  qwsh.cz_id ,
                                                        qwsh.clothing_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums
                                                FROM    ( SELECT    m.cz_id ,
                                                                    msub.clothing_id ,
                                                                    SUM(ISNULL(msub.nums, 0)) nums
                                                          FROM      dbo.u_move m
                                                                    INNER JOIN dbo.u_movesub msub ON m.id = msub.code
                                                          WHERE     m.id = @bill_id
                                                                AND m.byref > 0
                                                          GROUP BY  m.cz_id ,
                                                                    msub.clothing_id
                                                        ) qwsh
                                                        LEFT OUTER JOIN ( SELECT    m.cz_id ,
                                                                                    msub.clothing_id ,
                                                                                    SUM(ISNULL(msub.nums,
                                                                                          0)) nums
                                                                          FROM      dbo.u_move m
                                                                                    INNER JOIN dbo.u_movesub msub ON m.id = msub.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_move m
                                                                                          WHERE
                                                                                          m.id = @bill_id
                                                                                          ) qr ON m.cz_id = qr.cz_id
                                                                          WHERE     m.chk_sure > 0
                                                                          GROUP BY  m.cz_id ,
                                                                                    msub.clothing_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.clothing_id = qwsh.clothing_id
                                              ) reft ON reft.cz_id = breft.id
                                                        AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON ISNULL(reft.clothing_id,
                                                                                breft.clothing_id) = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size si ON ci.size_id = si.id
                            WHERE   ISNULL(reft.wsh_nums, 0) + ISNULL(reft.ysh_nums, 0) > ISNULL(breft.nums,
                                                                                          0)
                            ORDER BY s.styleid ,
                                    c.colorid ,
                                    si.showorder ,
                                    si.sizeid";
            // A move whose plan lacks the SKU has a baseline of 0, so every positive quantity of
            // that SKU is listed.
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 检查调拨出库单库存不足检查库存不足数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckMoveMQStock(DbBase db, string bill_id)
        {
            // Compares move lines with k_num at the move's setdepot_id. A line equal to stock
            // passes, and a line one unit over is listed with cy_nums 1.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    sz.sizeid ,
                                    ISNULL(msub.nums, 0) nums ,
                                    ISNULL(sk.k_num, 0) box_nums ,
                                    ISNULL(msub.nums, 0) - ISNULL(sk.k_num, 0) cy_nums
                            FROM    dbo.u_move m
                                    INNER JOIN dbo.u_movesub msub ON m.id = msub.code
                                    LEFT OUTER JOIN dbo.b_stock sk(nolock) ON m.setdepot_id = sk.depot_id
                                                                      AND msub.clothing_id = sk.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON msub.clothing_id = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size sz ON ci.size_id = sz.id
                            WHERE   m.id = @bill_id
                                    AND ISNULL(msub.nums, 0) > ISNULL(sk.k_num, 0) 
                                    ORDER BY s.styleid,c.colorid,sz.showorder,sz.sizeid";
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 调拨发货通知单检查差异数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckMsellRefMovePlanDif(DbBase db, string bill_id)
        {
            // u_msell counterpart of CheckMoveRefMovePlanDif: the same moveplan baseline, with
            // wsh_nums and ysh_nums taken from u_msell bills on that plan.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    si.sizeid ,
                                    ISNULL(reft.wsh_nums,0) nums ,
                                    ( ISNULL(breft.nums, 0) - ISNULL(reft.ysh_nums,0) ) box_nums ,
                                    ISNULL(reft.wsh_nums,0) - ( ISNULL(breft.nums, 0) - ISNULL(reft.ysh_nums,0) ) cy_nums
                            FROM    ( SELECT    mp.id ,
                                                mpsub.clothing_id ,
                                                mpsub.nums
                                      FROM      dbo.u_moveplan mp
                                                INNER JOIN dbo.u_moveplansub mpsub ON mp.id = mpsub.code
                                                INNER JOIN dbo.u_msell ms ON ms.cz_id = mp.id
                                      WHERE     ms.id = @bill_id
                                    ) breft
                                    RIGHT JOIN ( SELECT  qwsh.cz_id ,
                                                        qwsh.clothing_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums
                                                FROM    ( SELECT    ms.cz_id ,
                                                                    mssub.clothing_id ,
                                                                    SUM(ISNULL(mssub.nums, 0)) nums
                                                          FROM      dbo.u_msell ms
                                                                    INNER JOIN dbo.u_msellsub mssub ON ms.id = mssub.code
                                                          WHERE     ms.id = @bill_id
                                                                AND ms.byref > 0
                                                          GROUP BY  ms.cz_id ,
                                                                    mssub.clothing_id
                                                        ) qwsh
                                                        LEFT OUTER JOIN ( SELECT    ms.cz_id ,
                                                                                    mssub.clothing_id ,
                                                                                    SUM(ISNULL(mssub.nums,
                                                                                          0)) nums
                                                                          FROM      dbo.u_msell ms
                                                                                    INNER JOIN dbo.u_msellsub mssub ON ms.id = mssub.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_msell ms
                                                                                          WHERE
                                                                                          ms.id = @bill_id
                                                                                          ) qr ON ms.cz_id = qr.cz_id
                                                                          WHERE     ms.chk_sure > 0
                                                                          GROUP BY  ms.cz_id ,
                                                                                    mssub.clothing_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.clothing_id = qwsh.clothing_id
                                              ) reft ON reft.cz_id = breft.id
                                                        AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON ISNULL(reft.clothing_id,
                                                                                breft.clothing_id) = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size si ON ci.size_id = si.id
                            WHERE   ISNULL(reft.wsh_nums, 0) + ISNULL(reft.ysh_nums, 0) > ISNULL(breft.nums,
                                                                                          0)
                            ORDER BY s.styleid ,
                                    c.colorid ,
                                    si.showorder ,
                                    si.sizeid";
            // Empty when this msell's byref is 0 or less, because no wsh row exists to drive the
            // RIGHT JOIN.
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 检查调拨出库单检查库存不足数据
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbArray CheckMsellMQStock(DbBase db, string bill_id)
        {
            // Compares msell lines with k_num at the msell's setdepot_id, mirroring
            // CheckMoveMQStock.
            string sql = @"SELECT  ci.clothingid ,
                                    s.styleid ,
                                    s.s_name style_name ,
                                    c.colorid ,
                                    c.colorname ,
                                    sz.sizeid ,
                                    ISNULL(mssub.nums, 0) nums ,
                                    ISNULL(sk.k_num, 0) box_nums ,
                                    ISNULL(mssub.nums, 0) - ISNULL(sk.k_num, 0) cy_nums
                            FROM    dbo.u_msell ms
                                    INNER JOIN dbo.u_msellsub mssub ON ms.id = mssub.code
                                    LEFT OUTER JOIN dbo.b_stock sk(nolock) ON ms.setdepot_id = sk.depot_id
                                                                      AND mssub.clothing_id = sk.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON mssub.clothing_id = ci.id
                                    LEFT OUTER JOIN dbo.b_style s ON ci.style_id = s.id
                                    LEFT OUTER JOIN dbo.b_color c ON ci.color_id = c.id
                                    LEFT OUTER JOIN dbo.b_size sz ON ci.size_id = sz.id
                            WHERE   ms.id = @bill_id
                                    AND ISNULL(mssub.nums, 0) > ISNULL(sk.k_num, 0) 
                                    ORDER BY s.styleid,c.colorid,sz.showorder,sz.sizeid";
            return db.Query(sql, new { bill_id = bill_id });
        }
        /// <summary>
        /// 通过单据id获取仓店码
        /// </summary>
        /// <param name="table"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject GetBusinessSetDepotId(DbBase db, string table, string id)
        {
            StringBuilder sb = new StringBuilder();
            // table is concatenated into the statement as the source name, so it must be a
            // document table with id and setdepot_id columns; only id is bound.
            sb.AppendLine("SELECT a.setdepot_id FROM " + table + " AS a WHERE a.id = @id");
            // Returns the header row, from which the caller reads setdepot_id.
            return db.QueryItem(sb.ToString(),new { id = id});
        }
        /// <summary>
        /// 生成业务单表基本资料有SKU
        /// </summary>
        /// <param name="db"></param>
        /// <param name="table"></param>
        /// <param name="tablesub"></param>
        /// <param name="id"></param>
        /// <param name="temp_sub"></param>
        /// <returns></returns>
        public DbArray InsertBusinessSku(DbBase db, string table, string tablesub, string id, string temp_sub)
        {
            // Collects into temp_sub the SKUs of the bill whose line quantity is non-zero and
            // above p_num at the bill's setdepot_id, the same shortage rule the KP stock checks
            // use. temp_sub, table and tablesub are spliced in as names. temp_sub is created by
            // SELECT INTO, so it must not already exist.
            StringBuilder sb = new StringBuilder();
            // An SKU listed on several short lines is inserted once per line, and the occupancy
            // queries join this table without removing duplicates.
            sb.AppendLine(@"
SELECT b.clothing_id 
INTO " + temp_sub + @" 
FROM " + table + @" AS a
INNER JOIN " + tablesub + @" AS b ON a.id = b.code
LEFT JOIN dbo.b_stock AS c(nolock) ON b.clothing_id = c.clothing_id AND a.setdepot_id = c.depot_id
WHERE ISNULL(c.p_num,0) < ISNULL(b.nums,0) AND ISNULL(b.nums,0) <> 0
AND a.id = @id");
            // SELECT INTO sends no rows to the client, so the useful output is the table itself.
            // It must exist before GetKpStockOccupy or GetKpStockOccupyNew joins it.
            return db.Query(sb.ToString(), new { id = id });
        }
        /// <summary>
        /// 实配出库数库存占用情况(调出方仓店码)
        /// </summary>
        /// <param name="setdepot_id">调出方仓店码</param>
        /// <param name="temp_sub">基本资料有效的款号临时表</param>
        /// <returns></returns>
        public DbArray GetKpStockOccupy(DbBase db, string setdepot_id, string temp_sub)
        {
            // Lists the open documents that hold stock at one source depot, limited to the SKUs in
            // temp_sub. Six inserts fill #temp_kczy, which is then joined to depot and catalog
            // names.
            StringBuilder sb = new StringBuilder();
            // Approved, unclosed plans and quotas with no approved move, msell or sell contribute
            // their full line quantity; plans are split by d_type 0 for u_move and 1 for u_msell.
            // Approved shipments contribute what is still open on their source line: plan 10 and
            // move 6 give 4. The LEFT JOINs to shipments are not aggregated, so a plan with two
            // unapproved moves appears twice. Inner joins in the final select drop rows whose
            // depot or SKU is missing, and zero remainders stay in the list.
            sb.AppendLine(@"
IF OBJECT_ID('tempdb..#temp_kczy') <> 0 DROP TABLE #temp_kczy;
CREATE TABLE #temp_kczy
(
   id varchar(50) ,
   code varchar(50) ,  
   d_type varchar(50) ,
   setdepot_id varchar(50) ,
   depot_id varchar(50) ,
   sure_name varchar(50) ,
   sure_date date ,
   clothing_id varchar(50) ,
   nums int
);

--同区调拨通知  已审已登未发货(发货单未审核登账)
INSERT INTO #temp_kczy(id,code,d_type,setdepot_id,depot_id,sure_name,sure_date,clothing_id,nums)
SELECT a.id,a.code,'仓店调拨通知' AS d_type,a.setdepot_id,a.depot_id,a.sure_name,CAST(a.sure_date AS date) AS sure_date,
       b.clothing_id,b.nums
FROM dbo.u_moveplan AS a (nolock)
INNER JOIN dbo.u_moveplansub AS b (nolock) ON a.id = b.code
LEFT JOIN dbo.u_move AS c (nolock) ON a.id = c.cz_id
WHERE a.sure >= 1 
AND a.d_type = 0 
AND ISNULL(c.sure,0)<1
AND a.setdepot_id = @setdepot_id
AND ISNULL(a.ov_sure, 0) = 0;

INSERT INTO #temp_kczy(id,code,d_type,setdepot_id,depot_id,sure_name,sure_date,clothing_id,nums)
SELECT a.id,a.code,'仓店调拨发货' d_type,a.setdepot_id,a.depot_id,a.sure_name,CAST(a.sure_date AS date) AS sure_date,
       b.clothing_id,(ISNULL(d.nums,0) - ISNULL(b.nums,0)) AS nums
FROM dbo.u_move AS a (nolock)
INNER JOIN dbo.u_movesub AS b (nolock) ON a.id = b.code
INNER JOIN dbo.u_moveplan AS c (nolock) ON a.cz_id = c.id
INNER JOIN dbo.u_moveplansub AS d (nolock) ON c.id = d.code AND b.clothing_id = d.clothing_id
WHERE a.sure >= 1 AND ISNULL(c.ov_sure, 0) = 0 AND a.setdepot_id = @setdepot_id

--跨区调拨通知  已审已登未发货(发货单未审核登账)
INSERT INTO #temp_kczy(id,code,d_type,setdepot_id,depot_id,sure_name,sure_date,clothing_id,nums)
SELECT a.id,a.code,'跨区调拨通知' AS d_type,a.setdepot_id,a.depot_id,a.sure_name,CAST(a.sure_date AS date) AS sure_date,
       b.clothing_id,b.nums
FROM dbo.u_moveplan AS a (nolock)
INNER JOIN dbo.u_moveplansub AS b (nolock) ON a.id = b.code
LEFT JOIN dbo.u_msell AS c (nolock) ON a.id = c.cz_id
WHERE a.sure >= 1 AND a.d_type = 1 AND ISNULL(c.sure,0) < 1 AND a.setdepot_id = @setdepot_id
AND ISNULL(a.ov_sure, 0) = 0;  

INSERT INTO #temp_kczy(id,code,d_type,setdepot_id,depot_id,sure_name,sure_date,clothing_id,nums)
SELECT a.id,a.code,'跨区调拨发货' d_type,a.setdepot_id,a.depot_id,a.sure_name,CAST(a.sure_date AS date) AS sure_date,
       b.clothing_id,(ISNULL(d.nums,0) - ISNULL(b.nums,0)) AS nums
FROM dbo.u_msell AS a (nolock)
INNER JOIN dbo.u_msellsub AS b (nolock) ON a.id = b.code
INNER JOIN dbo.u_moveplan AS c (nolock) ON a.cz_id = c.id
INNER JOIN dbo.u_moveplansub AS d (nolock) ON c.id = d.code AND b.clothing_id = d.clothing_id
WHERE a.sure >= 1 AND ISNULL(c.ov_sure, 0) = 0 AND a.setdepot_id = @setdepot_id

--1、配货单已审、已登、未结案、未发货
--2、发货单未生成、已生成未审核登账
INSERT INTO #temp_kczy(id,code,d_type,setdepot_id,depot_id,sure_name,sure_date,clothing_id,nums)
SELECT a.id,a.code,'配货单' d_type,a.setdepot_id,a.depot_id,a.sure_name,CAST(a.sure_date AS date) AS sure_date,
       b.clothing_id,b.nums
FROM dbo.u_quota AS a (nolock)
INNER JOIN dbo.u_quotasub AS b (nolock) ON a.id = b.code
LEFT JOIN dbo.u_sell AS c (nolock) ON a.id = c.cz_id
WHERE a.sure >= 1 AND ISNULL(c.sure,0) < 1 AND a.setdepot_id = @setdepot_id
AND ISNULL(a.ov_sure, 0) = 0

--1、发货单已审核登账,
--2、配货单未结案,显示差异数量
INSERT INTO #temp_kczy(id,code,d_type,setdepot_id,depot_id,sure_name,sure_date,clothing_id,nums)
SELECT a.id,a.code,'发货单' d_type,a.setdepot_id,a.depot_id,a.sure_name,CAST(a.sure_date AS date) AS sure_date,
       b.clothing_id,(ISNULL(d.nums,0) - ISNULL(b.nums,0)) AS nums
FROM dbo.u_sell AS a (nolock)
INNER JOIN dbo.u_sellsub AS b (nolock) ON a.id = b.code
INNER JOIN dbo.u_quota AS c (nolock) ON a.cz_id = c.id
INNER JOIN dbo.u_quotasub AS d (nolock) ON c.id = d.code AND b.clothing_id = d.clothing_id
WHERE a.sure >= 1 AND ISNULL(c.ov_sure, 0) = 0 AND a.setdepot_id = @setdepot_id

SELECT ROW_NUMBER() OVER(ORDER BY a.sure_date,b.depotid,c.depotid,a.d_type,e.styleid,f.colorid,g.showorder,g.sizeid) AS xuhao,
       a.id,a.code,b.depotid AS setdepotid,b.s_name AS setdepot_name,c.depotid,c.s_name AS depot_name,
	   a.d_type,a.sure_name,a.sure_date,d.clothingid,e.styleid,e.s_name AS style_name,		
	   f.colorid,f.colorname AS color_name,g.sizeid,a.nums
FROM #temp_kczy AS a
INNER JOIN dbo.b_depot AS b (nolock) ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot AS c (nolock) ON a.depot_id = c.id
INNER JOIN dbo.b_clothing AS d (nolock) ON a.clothing_id = d.id
INNER JOIN dbo.b_style AS e (nolock) ON d.style_id = e.id
INNER JOIN dbo.b_color AS f (nolock) ON d.color_id = f.id
INNER JOIN dbo.b_size AS g (nolock) ON d.size_id = g.id
INNER JOIN " + temp_sub + @" AS h ON a.clothing_id = h.clothing_id
ORDER BY a.sure_date,b.depotid,c.depotid,a.d_type,e.styleid,f.colorid,g.showorder,g.sizeid;");
            // Only @setdepot_id is bound; every block filters on it, and the shipment blocks
            // filter on the shipment's own setdepot_id.
            return db.Query(sb.ToString(), new { setdepot_id = setdepot_id });
        }        
        /// <summary>
        /// 实配出库数库存占用情况(调出方仓店码)
        /// </summary>
        /// <param name="setdepot_id">调出方仓店码</param>
        /// <param name="temp_sub">基本资料有效的款号临时表</param>
        /// <returns></returns>
        public DbArray GetKpStockOccupyNew(DbBase db, string setdepot_id, string temp_sub)
        {
            // Each approved, unclosed quota or plan contributes its line quantity minus what
            // approved shipments already covered. External orders from ec_orderset contribute
            // their full lines, and zero remainders are dropped.
            StringBuilder sb = new StringBuilder();
            // #clothing narrows b_clothing to the temp_sub SKUs once, so every block can inner
            // join it. Shipments are summed per source document and SKU before joining: quota 10
            // with approved sells of 4 and 2 leaves 4. tz_states reports whether any sell, move or
            // msell references the document, approved or not. The ec_orderset block compares
            // ov_sure = 0 without ISNULL, so a NULL closing flag keeps that order out, and it
            // leaves bill empty.
            sb.AppendLine(@"
IF OBJECT_ID('tempdb..#temp_kczy') <> 0 DROP TABLE #temp_kczy;
CREATE TABLE #temp_kczy
(
  id BIGINT,
  code VARCHAR(50) ,
  bill VARCHAR(50) ,
  tz_states VARCHAR(50),
  d_type VARCHAR(50) ,
  setdepot_id BIGINT,
  depot_id BIGINT,
  sure_name VARCHAR(100) ,
  sure_date DATETIME ,
  clothing_id BIGINT,
  nums INT
);

IF OBJECT_ID('tempdb..#clothing') <> 0 DROP TABLE #clothing;
SELECT a.id,a.style_id,a.color_id,a.size_id
      --,a.clothingid,b.styleid,b.s_name AS stylename,b.st_type,b.st_pitch,b.st_sex,b.st_xl,b.rptsizegrp_id
INTO #clothing
FROM b_clothing AS a
INNER JOIN " + temp_sub + @" AS h ON a.id = h.clothing_id

--配货单未结案
INSERT INTO #temp_kczy(id,code,bill,d_type,setdepot_id,depot_id,sure_name,sure_date,clothing_id,nums,tz_states)
SELECT q.id,q.code,q.bill,'配货单' d_type,q.setdepot_id,q.depot_id,q.sure_name,q.sure_date,
       cloth.id,qsub.nums - ISNULL(sell.nums,0),
       (CASE WHEN EXISTS(SELECT 1 FROM dbo.u_sell (NOLOCK) t1 WHERE t1.cz_id > 0 AND t1.cz_id = q.id) 
             THEN '已通知发货' ELSE '未通知发货'END) AS tz_states
FROM dbo.u_quota q (NOLOCK)
INNER JOIN dbo.u_quotasub qsub (NOLOCK) ON q.id = qsub.code
INNER JOIN #clothing AS cloth ON qsub.clothing_id = cloth.id
LEFT JOIN (
    SELECT a.cz_id,b.clothing_id,sum(b.nums) AS nums
    FROM u_sell AS a (NOLOCK)
    INNER JOIN u_sellsub AS b (NOLOCK) ON a.id = b.code
    INNER JOIN #clothing AS cloth ON b.clothing_id = cloth.id
    WHERE a.sure >= 1
    AND a.setdepot_id = @setdepot_id
    GROUP BY a.cz_id,b.clothing_id
) AS sell ON q.id = sell.cz_id AND qsub.clothing_id = sell.clothing_id
WHERE q.sure >= 1 
AND ISNULL(q.ov_sure, 0) = 0
AND q.setdepot_id = @setdepot_id

--同区调拨通知单未结案
INSERT INTO #temp_kczy(id,code,bill,d_type,setdepot_id,depot_id,sure_name,sure_date,clothing_id,nums,tz_states)
SELECT q.id,q.code,q.bill,'仓店调拨通知单' d_type,q.setdepot_id,q.depot_id,q.sure_name,q.sure_date,
       cloth.id,qsub.nums - ISNULL(sell.nums,0),
       (CASE WHEN EXISTS(SELECT 1 FROM dbo.u_move (NOLOCK) t1 WHERE t1.cz_id > 0 AND t1.cz_id = q.id) 
             THEN '已通知发货' ELSE '未通知发货'END) AS tz_states
FROM dbo.u_moveplan AS q (NOLOCK)
INNER JOIN dbo.u_moveplansub AS qsub (NOLOCK) ON q.id = qsub.code
INNER JOIN #clothing AS cloth ON qsub.clothing_id = cloth.id
LEFT JOIN (
    SELECT a.cz_id,b.clothing_id,sum(b.nums) AS nums
    FROM u_move AS a (NOLOCK)
    INNER JOIN u_movesub AS b (NOLOCK) ON a.id = b.code
    INNER JOIN #clothing AS cloth ON b.clothing_id = cloth.id
    WHERE a.sure >= 1
    AND a.setdepot_id = @setdepot_id
    GROUP BY a.cz_id,b.clothing_id
) AS sell ON q.id = sell.cz_id AND qsub.clothing_id = sell.clothing_id
WHERE q.sure >= 1 AND q.d_type = 0
AND ISNULL(q.ov_sure, 0) = 0
AND q.setdepot_id = @setdepot_id

--跨区调拨通知单未结案
INSERT INTO #temp_kczy(id,code,bill,d_type,setdepot_id,depot_id,sure_name,sure_date,clothing_id,nums,tz_states)
SELECT q.id,q.code,q.bill,'跨区调拨通知单' d_type,q.setdepot_id,q.depot_id,q.sure_name,q.sure_date,
       cloth.id,qsub.nums - ISNULL(sell.nums,0),
       (CASE WHEN EXISTS(SELECT 1 FROM dbo.u_msell (NOLOCK) t1 WHERE t1.cz_id > 0 AND t1.cz_id = q.id) 
             THEN '已通知发货' ELSE '未通知发货'END) AS tz_states
FROM dbo.u_moveplan AS q (NOLOCK)
INNER JOIN dbo.u_moveplansub AS qsub (NOLOCK) ON q.id = qsub.code
INNER JOIN #clothing AS cloth ON qsub.clothing_id = cloth.id
LEFT JOIN (
    SELECT a.cz_id,b.clothing_id,sum(b.nums) AS nums
    FROM u_msell AS a (NOLOCK)
    INNER JOIN u_msellsub AS b (NOLOCK) ON a.id = b.code
    INNER JOIN #clothing AS cloth ON b.clothing_id = cloth.id
    WHERE a.sure >= 1
    AND a.setdepot_id = @setdepot_id
    GROUP BY a.cz_id,b.clothing_id
) AS sell ON q.id = sell.cz_id AND qsub.clothing_id = sell.clothing_id
WHERE q.sure >= 1 AND q.d_type = 1
AND ISNULL(q.ov_sure, 0) = 0
AND q.setdepot_id = @setdepot_id

--管易发货单未结案
INSERT INTO #temp_kczy(id,code,bill,d_type,setdepot_id,depot_id,sure_name,sure_date,clothing_id,nums,tz_states)
SELECT a.id,a.code,'','管易发货单' AS d_type,a.setdepot_id,depot_id,a.sure_name,a.sure_date,cloth.id,b.nums,'已通知发货' AS tz_states
FROM dbo.ec_orderset AS a (NOLOCK)
INNER JOIN dbo.ec_ordersetsub AS b (NOLOCK) ON a.id = b.code
INNER JOIN #clothing AS cloth ON b.clothing_id = cloth.id
WHERE a.sure > 0 AND a.ov_sure = 0
AND a.setdepot_id = @setdepot_id

SELECT ROW_NUMBER() OVER(ORDER BY a.sure_date,b.depotid,c.depotid,a.d_type,e.styleid,f.colorid,g.showorder,g.sizeid) AS xuhao,
       a.code,a.bill,b.depotid AS setdepotid,b.s_name AS setdepot_name,c.depotid,c.s_name AS depot_name,a.d_type,
	   a.sure_name,CAST(a.sure_date AS DATE) AS sure_date,e.rptsizegrp_id,e.styleid,e.s_name AS style_name,e.st_type,
       e.st_pitch,e.st_sex,e.st_xl,f.colorid,f.colorname AS color_name,g.sizeid,a.nums,g.showorder,a.tz_states,d.clothingid
FROM #temp_kczy AS a
INNER JOIN dbo.b_depot AS b (NOLOCK) ON a.setdepot_id = b.id
INNER JOIN dbo.b_depot AS c (NOLOCK) ON a.depot_id = c.id
INNER JOIN dbo.b_clothing AS d (NOLOCK) ON a.clothing_id = d.id
INNER JOIN dbo.b_style AS e (NOLOCK) ON d.style_id = e.id
INNER JOIN dbo.b_color AS f (NOLOCK) ON d.color_id = f.id
INNER JOIN dbo.b_size AS g (NOLOCK) ON d.size_id = g.id
WHERE a.nums != 0
ORDER BY a.sure_date,b.depotid,c.depotid,a.d_type,e.styleid,f.colorid,g.showorder,g.sizeid;");
            // Rows carry more style attributes than GetKpStockOccupy, plus showorder and
            // tz_states. An over-shipped line gives a negative nums and is still listed, because
            // only zero is filtered.
            return db.Query(sb.ToString(), new { setdepot_id = setdepot_id });
        }
        /// <summary>
        /// 获取跨区调拨发货通知单信息（仓店派车单）
        /// </summary>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbObject GetOutIndentSqInfo(DbBase db,string bill_id)
        {
            // Returns the sq header joined to its setdepot's b_depot row, but only when the bill's
            // d_type is 0 or NULL and the depot's d_type is above 79; otherwise there is no row.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"
SELECT * 
FROM dbo.u_outindentsq AS a
INNER JOIN dbo.b_depot AS b ON a.setdepot_id = b.id
WHERE ISNULL(a.d_type,0) = 0 
AND ISNULL(b.d_type,0) > 79 
AND a.id = @id");
            // SELECT * over both tables repeats column names such as id and d_type, once from each
            // table.
            return db.QueryItem(sb.ToString(), new {id = bill_id});
        }
        /// <summary>
        /// 获取外部发货通知单信息(外部派车单)
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbObject GetOutIndentSetInfo(DbBase db, string bill_id)
        {
            // Applies the filters of GetOutIndentSqInfo to u_outindentset and its setdepot.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"
SELECT * 
FROM dbo.u_outindentset AS a
INNER JOIN dbo.b_depot AS b ON a.setdepot_id = b.id
WHERE ISNULL(a.d_type,0) = 0 
AND ISNULL(b.d_type,0) > 79 
AND a.id = @id");
            return db.QueryItem(sb.ToString(), new { id = bill_id });
        }
        /// <summary>
        /// 跨区调拨发货通知单检查是否可以关联发货单(管易接口)
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="setmerchant_id"></param>
        /// <returns></returns>
        public bool CheckOutIndentSQLinkIndentSellDiff(DbBase db, string id,string setmerchant_id)
        {
            // Returns true when, for some SKU on the sq bill, the sq quantity exceeds everything
            // approved sells have delivered to depots of merchant setmerchant_id.
            StringBuilder sb = new StringBuilder();
            // The sq lines go in negated and the approved sell totals go in positive; the final
            // HAVING looks for a negative net. Example: sq 10 against 7 sold nets -3 and the check
            // is true, while 12 sold nets +2 and it is false. Sells count only if they trace
            // through a quota to an indent, which the inner joins enforce, and they are not
            // limited to this sq bill. The EXISTS filter keeps SKUs absent from the sq out.
            sb.AppendLine(@"
IF OBJECT_ID('tempdb..#temp') <> 0 DROP TABLE #temp
CREATE TABLE #temp(clothing_id BIGINT,nums INT)
INSERT INTO #temp(clothing_id,nums)
SELECT b.clothing_id,SUM(-1 * b.nums) AS nums
FROM dbo.u_outindentsq AS a
INNER JOIN dbo.u_outindentsqsub AS b ON a.id = b.code
WHERE a.id = @id
GROUP BY b.clothing_id

INSERT INTO #temp(clothing_id,nums)
SELECT b.clothing_id,SUM(b.nums) AS nums
FROM dbo.u_sell AS a
INNER JOIN dbo.u_sellsub AS b ON a.id = b.code
INNER JOIN dbo.u_quota AS t1 ON a.cz_id = t1.id
INNER JOIN dbo.u_indent AS t2 ON t1.cz_id = t2.id
INNER JOIN dbo.b_depot AS c ON a.depot_id = c.id
WHERE c.merchant_id = @setmerchant_id AND a.sure > 0
AND EXISTS(SELECT TOP 1 1 FROM #temp AS t1 WHERE t1.clothing_id = b.clothing_id)
GROUP BY b.clothing_id

SELECT top 1 1
FROM #temp AS a
GROUP BY clothing_id 
HAVING SUM(nums) < 0");
            // Both values are bound; @setmerchant_id is compared with b_depot.merchant_id of each
            // sell's receiving depot.
            return db.ExistsSql(sb.ToString(), new { id = id, setmerchant_id = setmerchant_id });
        }

        /// <summary>
        /// 检查配货单、发货单、外部订单单据是否存在建议调货历史表里面
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="depot_id"></param>
        /// <param name="tablename"></param>
        /// <param name="subtablename"></param>
        /// <returns></returns>
        public DbArray CheckSQTFSellAndMoveHsitory(DbBase db, string id, string depot_id, string tablename, string subtablename)
        {
            // Lists the SKUs on a document that the given depot has never received through an
            // approved sell, move or msell. tablename and subtablename are interpolated as names,
            // while the two ids are bound.
            StringBuilder sb = new StringBuilder();
            // #tmp_data sums the document's quantity per SKU into bc_nums and starts the three
            // shipped counters at 0. Each shipment table is summed per SKU for depot_id, narrowed
            // by EXISTS to those SKUs, and copied back by UPDATE only where a total exists. An SKU
            // is returned only while all three counters stay 0, so approved sells that net to zero
            // also count as nothing received. The catalog joins are LEFT, so an SKU without
            // catalog rows still appears, with NULL names.
            sb.AppendLine($@"
IF OBJECT_ID('tempdb..#tmp_data') <> 0 DROP TABLE #tmp_data
select b.clothing_id,SUM(b.nums) AS bc_nums,cast(0 as int) as sell_nums,cast(0 as int) as move_nums,cast(0 as int) as msell_nums
into #tmp_data
from {tablename} a
inner join {subtablename} b ON a.id = b.code
where a.id = @id
group by b.clothing_id

--发货数量
IF OBJECT_ID('tempdb..#tmp_sell') <> 0 DROP TABLE #tmp_sell
SELECT b.clothing_id,SUM(b.nums) AS nums
into #tmp_sell
FROM u_sell a(nolock)
INNER JOIN u_sellsub b(nolock) ON a.id = b.code
WHERE a.depot_id = @depot_id AND a.sure > 0
AND EXISTS(SELECT 1 FROM #tmp_data AS aa WHERE aa.clothing_id = b.clothing_id)
GROUP BY b.clothing_id

--同区发货数量
IF OBJECT_ID('tempdb..#tmp_move') <> 0 DROP TABLE #tmp_move
SELECT b.clothing_id,SUM(b.nums) AS nums
into #tmp_move
FROM u_move a(nolock)
INNER JOIN u_movesub b(nolock) ON a.id = b.code
WHERE a.depot_id = @depot_id AND a.sure > 0
AND EXISTS(SELECT 1 FROM #tmp_data AS aa WHERE aa.clothing_id = b.clothing_id)
GROUP BY b.clothing_id

--同区发货数量
IF OBJECT_ID('tempdb..#tmp_msell') <> 0 DROP TABLE #tmp_msell
SELECT b.clothing_id,SUM(b.nums) AS nums
into #tmp_msell
FROM u_msell a(nolock)
INNER JOIN u_msellsub b(nolock) ON a.id = b.code
WHERE a.depot_id = @depot_id AND a.sure > 0
AND EXISTS(SELECT 1 FROM #tmp_data AS aa WHERE aa.clothing_id = b.clothing_id)
GROUP BY b.clothing_id

--更新数据
update a set a.sell_nums=isnull(b.nums,0) from #tmp_data a inner join #tmp_sell b on a.clothing_id=b.clothing_id;
update a set a.move_nums=isnull(b.nums,0) from #tmp_data a inner join #tmp_move b on a.clothing_id=b.clothing_id;
update a set a.msell_nums=isnull(b.nums,0) from #tmp_data a inner join #tmp_msell b on a.clothing_id=b.clothing_id;

SELECT b.id as clothing_id,b.clothingid,c.styleid,c.s_name as stylename,d.colorid,d.colorname,e.sizeid,e.sizename,a.bc_nums
FROM #tmp_data a 
left join b_clothing b on a.clothing_id=b.id
left join b_style c on b.style_id=c.id
left join b_color d on b.color_id=d.id
left join b_size e on b.size_id=e.id
where isnull(a.sell_nums,0)=0 and isnull(a.move_nums,0)=0 and isnull(a.msell_nums,0)=0
");
            // The final select has no ORDER BY, so the rows come back in no set order.
            return db.Query(sb.ToString(), new {id = id,depot_id= depot_id });
        }
        /// <summary>
        /// 获取预订单组合码询价单信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <param name="menuid"></param>
        /// <param name="tabelname"></param>
        /// <returns></returns>
        public DbArray Getindent(DbBase db, string code, int menuid, string tabelname)
        {
            // tabelname is formatted into the FROM clause while code is bound, returning every
            // column of every row with that code.
            string sql = string.Format(@"SELECT * FROM {0}  WHERE code=@code;",tabelname);
            return db.Query(sql, new { code = code });
        }
        /// <summary>
        /// 获取预订单组合码询价单详情信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <param name="menuid"></param>
        /// <param name="tabelnamesub"></param>
        /// <returns></returns>
        public DbArray Getindentsub(DbBase db, string code, int menuid, string tabelnamesub)
        {
            // Same pattern for the detail table named by tabelnamesub.
            string sql = string.Format(@"SELECT * FROM {0}  WHERE code=@code;",tabelnamesub);
            return db.Query(sql, new { code = code });
        }
        /// <summary>
        /// 获取询价单最大BOXID
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <param name="menuid"></param>
        /// <param name="tabelname"></param>
        /// <returns></returns>
        public DbObject GetindentBoxid(DbBase db, string code, int menuid, string tabelname)
        {
            // MAX over no rows still yields one row with boxid NULL, so the caller gets an item
            // even for an unknown code.
            string sql = string.Format(@"SELECT MAX(boxid) as boxid FROM {0} WHERE code=@code;",tabelname);
            return db.QueryItem(sql, new { code = code });
        }
        /// <summary>
        /// 查询是否存在电批折扣配
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public DbArray Getquotadpzk(DbBase db)
        {
            // Returns distinct (style, sure) pairs over b_quotadp rows with sure > 0, reached
            // through each row's clothing. The LEFT JOINs put rows whose SKU or style is missing
            // into a NULL style_id group.
            string sql = @"SELECT c.id AS style_id,a.sure FROM b_quotadp a
 LEFT JOIN dbo.b_clothing b ON a.clothing_id=b.id
 LEFT JOIN dbo.b_style c ON b.style_id=c.id
 WHERE a.sure > 0
 GROUP BY c.id,a.sure;";
            return db.Query(sql);
        }
        /// <summary>
        /// 查询填充的款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <param name="tabelname"></param>
        /// <returns></returns>
        public DbArray Getquotadpdp(DbBase db, string code,string tabelname)
        {
            // Sums dp_nums per filler style for b_quotadpsub rows with sure > 0 and non-zero
            // dp_nums. Only rows whose base clothing_id belongs to a style listed under @code in
            // the table tabelname are kept. Prices default to 0 when NULL. sure is also grouped,
            // so one style can give one row per sure value.
            string sql = string.Format(@"SELECT c.styleid,c.s_name AS style_name,c.id AS style_id,SUM(a.dp_nums) AS nums,isnull(c.j_cost,0) as j_cost,isnull(c.j_price,0) as j_price,isnull(c.x_price,0) as x_price,c.comment,a.sure
            FROM b_quotadpsub a
            LEFT JOIN dbo.b_clothing b ON a.dp_clothing_id=b.id
            LEFT JOIN dbo.b_style c ON b.style_id=c.id
            WHERE ISNULL(a.sure,0)>0 AND a.dp_nums <> 0 AND EXISTS(
            	SELECT * FROM
            	(SELECT a.clothing_id FROM b_quotadp a
            	LEFT JOIN dbo.b_clothing b ON a.clothing_id=b.id
            	LEFT JOIN dbo.b_style c ON b.style_id=c.id
            	WHERE EXISTS(SELECT style_id FROM {0} e WHERE e.code=@code AND e.style_id=c.id))AS clo 
            	WHERE clo.clothing_id=a.clothing_id
            )
            GROUP BY c.styleid,c.s_name,c.x_price,c.id,c.j_cost,c.j_price,c.x_price,c.comment,a.sure;", tabelname);
            return db.Query(sql, new {code= code });
        }
        /// <summary>
        /// 查询电批折配款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="style_id"></param>
        /// <param name="style_idzk"></param>
        /// <returns></returns>
        public DbArray Getquotadpsub(DbBase db, string style_id, string style_idzk)
        {
            // Lists the filler rows for filler style @style_id whose base SKU's style is in
            // style_idzk, which ToIdList turns into a number list before it is placed in IN(...).
            // Each row keeps both the filler SKU and the base SKU.
            string sql = string.Format(@"SELECT c.styleid,c.s_name AS style_name,c.id AS style_id,a.dp_nums AS nums,a.dp_clothing_id,a.clothing_id
            FROM b_quotadpsub a
            LEFT JOIN dbo.b_clothing b ON a.dp_clothing_id=b.id
            LEFT JOIN dbo.b_style c ON b.style_id=c.id
            LEFT JOIN dbo.b_clothing e ON a.clothing_id=e.id
            LEFT JOIN dbo.b_style f ON e.style_id=f.id
            WHERE ISNULL(a.sure,0)>0 AND ISNULL(a.sure,0)>0 AND c.id=@style_id AND a.dp_nums <> 0 AND f.id IN({0})
            GROUP BY c.styleid,c.s_name,c.id,a.dp_nums,a.dp_clothing_id,a.clothing_id;", ToIdList(style_idzk));
            return db.Query(sql, new {style_id= style_id });
        }
        /// <summary>
        /// Rewrites a comma-separated id list as plain integers so it can be placed into an IN(...)
        /// clause.
        /// </summary>
        private static string ToIdList(string ids)
        {
            // Each item is trimmed of spaces and single quotes, then parsed as a long: "'012', 34"
            // becomes "12,34". Null becomes an empty string, which splits into one empty item. So
            // null input, empty input or an empty item such as "1,,2" throws FormatException, and
            // values beyond the long range throw OverflowException.
            return string.Join(",", (ids ?? string.Empty).Split(',')
                .Select(s => long.Parse(s.Trim().Trim('\'').Trim()).ToString())
                .ToArray());
        }
        /// <summary>
        /// 传统零售检查库存不足(仓库在配置中不做库存检查的除外)
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbObject GetRetailStockExtraInfo(DbBase db,string bill_id)
        {
            // Checks the retail bill for a stock shortfall. Lines with a non-zero by_stock_out are
            // skipped and the rest are summed per depot and SKU. A row returns when a positive
            // total exceeds k_num in view_b_stock, such as 5 against 3. Only the constant 1 is
            // selected, so the name joins serve the ORDER BY alone.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"
WITH sub AS
(
	SELECT a.depot_id,b.clothing_id,SUM(b.nums) AS nums 
	FROM dbo.u_retail AS a
	INNER JOIN dbo.u_retailsub AS b ON a.id = b.code
	WHERE a.id = @id AND ISNULL(b.by_stock_out, 0) = 0
	GROUP BY a.depot_id,b.clothing_id
)
SELECT TOP 1 1
FROM sub AS aa
LEFT JOIN dbo.view_b_stock AS bb ON aa.depot_id = bb.depot_id AND aa.clothing_id = bb.clothing_id
LEFT JOIN dbo.view_b_clothing AS cc ON aa.clothing_id = cc.id
LEFT JOIN dbo.view_b_style AS t1 ON cc.style_id = t1.id
LEFT JOIN dbo.view_b_color AS t2 ON cc.color_id = t2.id
LEFT JOIN view_b_size AS t3 ON cc.size_id = t3.id
LEFT JOIN dbo.view_b_depot AS t4 ON aa.depot_id = t4.id
WHERE ISNULL(aa.nums,0) > 0 AND (ISNULL(aa.nums, 0) - ISNULL(bb.k_num, 0) > 0)
ORDER BY t1.styleid,t2.colorid,t3.showorder,t3.sizeid;");
            // The caller learns the answer from whether a row comes back; with no shortfall the
            // query yields no row.
            return db.QueryItem(sb.ToString(), new { id = bill_id });
        }
        /// <summary>
        /// 获取会员日当天享受的折扣
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public DbObject GetVipDayDiscount(DbBase db,string bill_id)
        {
            // Finds the discount that a VIP order's member type gets today, if today is one of the
            // configured days.
            StringBuilder sb = new StringBuilder();
            // SET DATEFIRST 1 makes Monday weekday 1 and Sunday 7. #temp keeps enabled rows with a
            // non-zero discount for the member type of the order's vip_user. The variables then
            // take json_param and dtype from #temp, and which row they hold is not defined when
            // several match. Entries named Value from fn_parsejsonarray become candidate days.
            // dtype 0 matches them against the weekday and anything else against the day of the
            // month, so on a Wednesday with dtype 0 a value of 3 matches. With no parameter row,
            // '[]' gives no result.
            sb.AppendLine(@"
SET DATEFIRST 1

IF OBJECT_ID('tempdb..#temp')<>0 DROP TABLE #temp
SELECT *
INTO #temp
FROM vip_type_param AS a
WHERE ISNULL(a.by_enable, '') = 1 AND ISNULL(discount,0)!=0
AND EXISTS (
	SELECT TOP 1 1
	FROM dbo.u_orderpc AS t1
	INNER JOIN dbo.vip_user AS t2 ON t1.vipuser_id = t2.id
	WHERE t1.id = @id AND a.viptype_id = t2.viptype_id
)

DECLARE @json_param VARCHAR(4000),@viptype_id BIGINT,@dtype INT
SELECT @json_param = a.json_param,@viptype_id = a.viptype_id,@dtype = dtype 
FROM #temp AS a

IF OBJECT_ID('tempdb..#temp_data')<>0 DROP TABLE #temp_data
SELECT @viptype_id AS viptype_id,json.StringValue AS value
INTO #temp_data
FROM fn_parsejsonarray(ISNULL(@json_param,'[]')) AS json
WHERE json.NAME = 'Value'

SELECT a.viptype_id,a.discount,b.value
FROM #temp AS a
INNER JOIN #temp_data AS b ON a.viptype_id = b.viptype_id
WHERE b.value = (CASE WHEN @dtype = 0 THEN DATEPART(WEEKDAY,GETDATE()) ELSE DAY(GETDATE()) END)");
            return db.QueryItem(sb.ToString(), new { id = bill_id });
        }
        //返回仓库类型
        public int getSHdepotType(DbBase db, string depot_id) {
            // Reads the d_type of one depot, looked up by id.
            string sql = "SELECT d_type FROM dbo.b_depot a\r\n" +
                "	WHERE a.id=@depot_id\r\n";
            // GetInt32 takes d_type from the row QueryItem returns for that depot.
            return db.QueryItem(sql, new { depot_id = depot_id }).GetInt32("d_type");
        }
        /// <summary>
        /// 仓店调入通知单-检查盒码标签与SKU数量差异数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        public bool CheckSmMoveTmLabelDiff(DbBase db, string bill_id)
        {
            // True when, for any SKU, the box-code labels recorded for the move disagree with the
            // move's SKU lines.
            StringBuilder sb = new StringBuilder();
            // Label counts come from tm_formlist in the separate label database named in the
            // statement, and line counts come from u_movesub; both are summed per SKU into
            // #temp_label. INSERT is positional, so the first block's SUM lands in tm_nums despite
            // its alias nums. Grouping again merges the two sources, and an SKU found on only one
            // side still differs from 0. So 12 labels against 10 lines, or labels for an SKU not
            // on the move, both make the check true.
            sb.AppendLine(@"
IF OBJECT_ID('tempdb..#temp_label') <> 0 DROP TABLE #temp_label
CREATE TABLE #temp_label
(
	code BIGINT,
	clothing_id BIGINT,
	tm_nums INT,
	nums INT
)

INSERT INTO #temp_label(code,clothing_id,tm_nums,nums)
SELECT a.code,a.clothing_id,SUM(a.nums) AS nums,0
FROM F100_Label.dbo.tm_formlist AS a
WHERE a.code = @id
GROUP BY a.code,a.clothing_id

INSERT INTO #temp_label(code,clothing_id,tm_nums,nums)
SELECT a.code,a.clothing_id,0,SUM(a.nums) AS nums
FROM dbo.u_movesub AS a
WHERE a.code = @id
GROUP BY a.code,a.clothing_id

SELECT code,clothing_id,SUM(a.tm_nums) AS tm_nums,SUM(nums) AS nums
FROM #temp_label AS a
GROUP BY code,clothing_id
HAVING SUM(a.tm_nums) != SUM(nums)");
            // Only @id is bound, and both sides filter code on it, so the move id and the label
            // code must be the same value.
            return db.ExistsSql(sb.ToString(), new { id = bill_id });
        }

    }
}
