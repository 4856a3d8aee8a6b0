/*
 * Reads and rewrites the style and sub lines of six kinds of bill: u_sell, u_quota,
 * u_outindentchk, u_outindentset, u_move and u_msell. Each kind is kept as a main table plus a
 * per-style table and a per-clothing sub table, linked by code. For each kind, plain methods
 * delete a bill's style or sub rows, insert one row at a time and update the main row, all through
 * the caller's DbBase. The GetInsert... queries compute what to insert: the two box queries total
 * u_tmbox contents, and the rest cap each line against the source bill named by the current bill's
 * cz_id. The capping queries read the current bill's own lines, so they must run before the
 * matching deletes.
 */
using System;
using System.Linq;
using Cloud.Public;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// Holds no fields and no state. Every method acts only on the DbBase and ids handed to it.
    /// Calls can come in any order, except that a query must run before a delete that would remove
    /// rows it joins on.
    /// </summary>
    public class DAFormCheckUpdate
    {
        #region 销售单
        /// <summary>
        /// Removes every u_sellsub row whose code equals bill_id and passes db.Execute's result
        /// back unchanged. GetInsertSellRefQuotaStyle and GetInsertSellRefQuotaSub both join on
        /// these rows, so running this first leaves them nothing to match and they come back empty.
        /// The two box queries never read u_sellsub and are not affected.
        /// </summary>
        public int DeleteSellSub(DbBase db, string bill_id)
        {
            // The id goes in as the @bill_id parameter and is never pasted into the SQL text. Its
            // value comes from the anonymous object's bill_id property, matched by name, so
            // renaming only one side breaks the binding.
            string strSql = "delete from dbo.u_sellsub where code=@bill_id";
           return db.Execute(strSql, new { bill_id });
        }

        /// <summary>
        /// Removes every u_sellstyle row of bill_id. GetInsertSellRefQuotaStyle takes wsh_nums,
        /// prices and comment from this table, so deleting first empties that query's INNER JOIN. A
        /// bill with no style rows simply matches nothing; this method does not check the count.
        /// </summary>
        public int DeleteSellStyle(DbBase db, string bill_id)
        {
            string strSql = "delete from dbo.u_sellstyle where code=@bill_id";
            return db.Execute(strSql, new { bill_id });
        }

        /// <summary>
        /// Inserts one u_sellstyle row built from data and does no checks of its own. Rows from
        /// GetInsertSellBoxStyle already carry code, set to the box cz_id. Rows from
        /// GetInsertSellRefQuotaStyle have no code column, so code has to be added to data first.
        /// Without it, DeleteSellStyle and the code joins in the queries cannot find the new line.
        /// </summary>
        public int InsertSellStyle(DbBase db, Object data)
        {
            return db.Insert("dbo.u_sellstyle", data);
        }
        /// <summary>
        /// Inserts one u_sellsub row from data. GetInsertSellBoxSub rows include code and name
        /// their style column style_code. GetInsertSellRefQuotaSub rows have style_id and no code.
        /// The two result shapes therefore do not line up column for column.
        /// </summary>
        public int InsertSellSub(DbBase db, Object data)
        {
            return db.Insert("dbo.u_sellsub", data);
        }

        /// <summary>
        /// Updates the u_sell rows chosen by where with the values in data. DbBase.Update decides
        /// how the two objects become SET and WHERE clauses, so both must use u_sell column names.
        /// Changing cz_id or states here changes which quota GetInsertSellRefQuota... use as the
        /// source, and whether this sell's lines count into other sells' ysh_nums.
        /// </summary>
        public int EditSellMain(DbBase db, Object data, Object where)
        {
            return db.Update("dbo.u_sell", data, where);
        }

        /// <summary>
        /// Builds per-style totals for the boxes whose u_tmbox.cz_id equals bill_id, in the layout
        /// of a style row plus four sum columns. The inner query sums u_tmboxsub.nums per (cz_id,
        /// style_id). It takes the MAX of each price over the u_tmboxref rows matched on code =
        /// cz_id and clothing_id. The outer query multiplies nums by each price to form spsums,
        /// jcsums, xpsums and jpsums.
        /// </summary>
        public DbArray GetInsertSellBoxStyle(DbBase db, string bill_id)
        {
            // Example: style S has two box lines, clothing A with nums 3 and C with nums 2, whose
            // ref rows have s_price 10 and 12. The result is nums 5, s_price = MAX = 12 and spsums
            // 5 * 12 = 60, so the sums use the highest price among the style's clothing. Clothing
            // absent from b_clothing gets a NULL style_id, and all such lines fold into one
            // NULL-style row. A price is NULL only when every matched ref row lacks it.
            string strSql = @"SELECT  box.cz_id code ,
                                    '' boxid ,
                                    box.style_id ,
                                    box.nums ,
                                    box.j_cost ,
                                    box.j_price ,
                                    box.x_price ,
                                    box.discount ,
                                    box.s_price ,
                                    ( nums * s_price ) spsums ,
                                    ( nums * j_cost ) jcsums ,
                                    ( nums * x_price ) xpsums ,
                                    ( nums * j_price ) jpsums
                            FROM    ( SELECT    tb.cz_id ,
                                                ci.style_id style_id ,
                                                SUM(tbs.nums) nums ,
                                                MAX(tbref.j_cost) j_cost ,
                                                MAX(tbref.j_price) j_price ,
                                                MAX(tbref.x_price) x_price ,
                                                MAX(tbref.discount) discount ,
                                                MAX(tbref.s_price) s_price
                                      FROM      dbo.u_tmbox tb
                                                INNER JOIN dbo.u_tmboxsub tbs ON tb.id = tbs.code
                                                LEFT OUTER JOIN dbo.b_clothing ci ON tbs.clothing_id = ci.id
                                                LEFT OUTER JOIN dbo.u_tmboxref tbref ON tb.cz_id = tbref.code AND tbs.clothing_id = tbref.clothing_id
                                      WHERE     tb.cz_id = @bill_id
                                      GROUP BY  tb.cz_id ,
                                                ci.style_id
                                    ) box";
            // Returns one row per style found in those boxes, with code set to the cz_id. An id
            // with no u_tmbox row, or boxes with no u_tmboxsub rows, gives an empty result because
            // of the WHERE and the INNER JOIN.
            return db.Query(strSql, new { bill_id });
        }

        /// <summary>
        /// Lists per-clothing totals for the same boxes as GetInsertSellBoxStyle, limited to one
        /// style_id and without sum columns. Grouping is by (cz_id, clothing_id) before b_clothing
        /// is joined. Each clothing therefore gets its own nums and its own MAX prices, not the
        /// style-wide values.
        /// </summary>
        public DbArray GetInsertSellBoxSub(DbBase db, string bill_id,string style_id)
        { 
            // Example, with the data from GetInsertSellBoxStyle and style_id S: two rows come
            // back, A with nums 3 and s_price 10, and C with nums 2 and s_price 12. The final
            // WHERE on ci.style_id turns the outer join into a filter. Clothing missing from
            // b_clothing has a NULL style_id, which never equals @style_id, so it never appears
            // here, although the style query reports it under a NULL style.
            string strSql = @"SELECT  box.cz_id code ,
                                    ci.style_id style_code ,
                                    box.clothing_id ,
                                    box.nums ,
                                    box.j_cost ,
                                    box.j_price ,
                                    box.x_price ,
                                    box.discount ,
                                    box.s_price
                            FROM    ( SELECT    tb.cz_id ,
                                                tbs.clothing_id ,
                                                SUM(tbs.nums) nums ,
                                                MAX(tbref.j_cost) j_cost ,
                                                MAX(tbref.j_price) j_price ,
                                                MAX(tbref.x_price) x_price ,
                                                MAX(tbref.discount) discount ,
                                                MAX(tbref.s_price) s_price
                                      FROM      dbo.u_tmbox tb
                                                INNER JOIN dbo.u_tmboxsub tbs ON tb.id = tbs.code
                                                LEFT OUTER JOIN dbo.u_tmboxref tbref ON tb.cz_id = tbref.code AND tbs.clothing_id = tbref.clothing_id
                                      WHERE     tb.cz_id = @bill_id
                                      GROUP BY  tb.cz_id ,
                                                tbs.clothing_id
                                    ) box
                                    LEFT OUTER JOIN dbo.b_clothing ci ON box.clothing_id = ci.id
                            WHERE   ci.style_id = @style_id ";
            // Both placeholders are bound from the anonymous object by name. The box id comes back
            // as code and the style as style_code, so code reading these rows has to use those
            // names.
            return db.Query(strSql, new { bill_id, style_id });
        }
        #endregion

        #region 报价单
        /// <summary>
        /// Removes every u_quotasub row of quota bill_id. GetInsertQuotaRefIndentStyle joins these
        /// rows to decide which indent clothing counts. GetInsertQuotaRefIndentSub reads them for
        /// wsh_nums, prices and comment. Both must run before this delete if their results are
        /// wanted.
        /// </summary>
        public int DeleteQuotaSub(DbBase db, string bill_id)
        {
            string strSql = "delete from dbo.u_quotasub where code=@bill_id";
            // db.Execute's result is returned as is; a quota with no sub lines is not treated
            // differently here.
            return db.Execute(strSql, new { bill_id });
        }

        /// <summary>
        /// Removes every u_quotastyle row of quota bill_id. GetInsertQuotaRefIndentStyle takes
        /// wsh_nums, prices and comment from these rows, so deleting first leaves that query empty.
        /// </summary>
        public int DeleteQuotaStyle(DbBase db, string bill_id)
        {
            string strSql = "delete from dbo.u_quotastyle where code=@bill_id";
            return db.Execute(strSql, new { bill_id });
        }

        /// <summary>
        /// Adds one u_quotastyle row from data. Rows from GetInsertQuotaRefIndentStyle carry
        /// style_id, prices, comment, nums and the four sums, but no code. Code must be set in data
        /// before the row is inserted, or the line belongs to no quota.
        /// </summary>
        public int InsertQuotaStyle(DbBase db, Object data)
        {
            return db.Insert("dbo.u_quotastyle", data);
        }
        /// <summary>
        /// Adds one u_quotasub row from data. GetInsertQuotaRefIndentSub rows supply style_id,
        /// clothing_id, prices, comment and nums, with no code and no sum columns. Anything else
        /// the table holds has to be filled into data.
        /// </summary>
        public int InsertQuotaSub(DbBase db, Object data)
        {
            return db.Insert("dbo.u_quotasub", data);
        }

        /// <summary>
        /// Updates the u_quota rows chosen by where. The query methods read q.cz_id and q.states
        /// from this table. Editing cz_id changes which indent later queries treat as the source.
        /// Editing states decides whether this quota's lines count into ysh_nums.
        /// </summary>
        public int EditQuotaMain(DbBase db, Object data, Object where)
        {
            return db.Update("dbo.u_quota", data, where);
        }

        /// <summary>
        /// Recomputes the style lines of quota bill_id against its source indent, where u_indent.id
        /// equals the quota's cz_id. breft sums the indent's sub nums per style, counting only
        /// clothing that also appears in this quota's u_quotasub. reft pairs each u_quotastyle row
        /// of this quota with ysh_nums, the style's total over every u_quota with states = 1 and
        /// the same cz_id. Styles missing from either side are dropped by the INNER JOIN.
        /// </summary>
        public DbArray GetInsertQuotaRefIndentStyle(DbBase db, string bill_id)
        {
            // Each nums CASE picks the smaller of wsh_nums and breft.nums - ysh_nums, and the same
            // CASE is repeated inside every sum. Example: the indent has 15 of style S in shared
            // clothing, ysh_nums is 6 and wsh_nums is 12. Remaining is 9 and 12 - 9 = 3 > 0, so
            // nums is 9 and spsums is 9 * s_price. With wsh_nums 7, 7 - 9 < 0 and nums stays 7. At
            // 9 the difference is 0, not > 0, so the ELSE also gives 9.
            string strSql = @"SELECT  reft.style_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                           ELSE reft.wsh_nums
                                      END ) nums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * s_price ) spsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_cost ) jcsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * x_price ) xpsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_price ) jpsums
                            FROM    ( 
                                        SELECT    i.id ,
                                                    clt.style_id ,
                                                    SUM(ISNULL(isub.nums,0)) nums
                                          FROM      dbo.u_indent i
                                                    INNER JOIN dbo.u_indentsub isub ON i.id = isub.code
                                                    INNER JOIN dbo.u_quota q ON q.cz_id = i.id
                                                    INNER JOIN dbo.u_quotasub qsub ON q.id = qsub.code
                                                                                      AND isub.clothing_id = qsub.clothing_id
                                                    INNER JOIN dbo.b_clothing clt ON isub.clothing_id = clt.id
                                          WHERE     q.id = @bill_id
                                          GROUP BY  i.id ,
                                                    clt.style_id
                                    ) breft
                                    INNER JOIN ( SELECT qwsh.cz_id ,
                                                        qwsh.style_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums ,
                                                        qwsh.j_cost ,
                                                        qwsh.j_price ,
                                                        qwsh.x_price ,
                                                        qwsh.discount ,
                                                        qwsh.s_price ,
                                                        qwsh.comment
                                                 FROM   ( SELECT    q.cz_id ,
                                                                    qsl.style_id ,
                                                                    ISNULL(qsl.nums, 0) nums ,
                                                                    qsl.j_cost ,
                                                                    qsl.j_price ,
                                                                    qsl.x_price ,
                                                                    qsl.discount ,
                                                                    qsl.s_price ,
                                                                    qsl.comment
                                                          FROM      dbo.u_quota q
                                                                    INNER JOIN dbo.u_quotastyle qsl ON q.id = qsl.code
                                                          WHERE     q.id = @bill_id
                                                        ) qwsh
                                                        LEFT OUTER JOIN ( SELECT    q.cz_id ,
                                                                                    qsl.style_id ,
                                                                                    SUM(ISNULL(qsl.nums, 0)) nums
                                                                          FROM      dbo.u_quota q
                                                                                    INNER JOIN dbo.u_quotastyle qsl ON q.id = qsl.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_quota q
                                                                                          WHERE
                                                                                          q.id = @bill_id
                                                                                          ) qr ON q.cz_id = qr.cz_id
                                                                          WHERE     q.states = 1
                                                                          GROUP BY  q.cz_id ,
                                                                                    qsl.style_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.style_id = qwsh.style_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.style_id = breft.style_id";
            // ysh_nums includes this quota's own style nums when its states is 1. Example:
            // wsh_nums 12, no other quota on the indent and 15 in breft gives ysh_nums 12,
            // remaining 3 and nums 3. Prices and comment always come from this quota's rows, never
            // from the indent.
            return db.Query(strSql, new { bill_id });
        }

        /// <summary>
        /// Per-clothing version for quota bill_id. breft lists each u_indentsub row of the source
        /// indent, ungrouped. reft pairs each u_quotasub row with ysh_nums, that clothing's total
        /// over all quotas with states = 1 on the same indent. Unlike the style query, breft is not
        /// pre-filtered by this quota's lines; the INNER JOIN on clothing_id does the filtering.
        /// style_id is looked up last through a LEFT JOIN, so clothing missing from b_clothing
        /// stays, with a NULL style_id.
        /// </summary>
        public DbArray GetInsertQuotaRefIndentSub(DbBase db, string bill_id)
        {
            // Same CASE as the style query, choosing the smaller of wsh_nums and breft.nums -
            // ysh_nums, with ISNULL around every term. Example: indent line A has nums 10, quotas
            // with states = 1 on that indent hold 4 of A, and this quota's A has nums 8. Remaining
            // is 6 and 8 - 6 = 2 > 0, so nums is 6. breft is per indent row, so an indent listing
            // A on two rows yields two output rows for A, each capped against its own row's nums.
            string strSql = @"SELECT  ci.style_id ,
                                    reft.clothing_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN ISNULL(reft.wsh_nums, 0) - ( ISNULL(breft.nums, 0)
                                                 - ISNULL(reft.ysh_nums, 0) ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - ISNULL(reft.ysh_nums, 0) )
                                           ELSE ISNULL(reft.wsh_nums, 0)
                                      END ) nums
                            FROM    ( SELECT    i.id ,
                                                isub.clothing_id ,
                                                isub.nums
                                      FROM      dbo.u_indent i
                                                INNER JOIN dbo.u_indentsub isub ON i.id = isub.code
                                                INNER JOIN dbo.u_quota q ON q.cz_id = i.id
                                      WHERE     q.id = @bill_id
                                    ) breft
                                    INNER JOIN ( SELECT qwsh.cz_id ,
                                                        qwsh.clothing_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums ,
                                                        qwsh.j_cost ,
                                                        qwsh.j_price ,
                                                        qwsh.x_price ,
                                                        qwsh.discount ,
                                                        qwsh.s_price ,
                                                        qwsh.comment
                                                 FROM   ( SELECT    q.cz_id ,
                                                                    qsub.clothing_id ,
                                                                    ISNULL(qsub.nums, 0) nums ,
                                                                    qsub.j_cost ,
                                                                    qsub.j_price ,
                                                                    qsub.x_price ,
                                                                    qsub.discount ,
                                                                    qsub.s_price ,
                                                                    qsub.comment
                                                          FROM      dbo.u_quota q
                                                                    INNER JOIN dbo.u_quotasub qsub ON q.id = qsub.code
                                                          WHERE     q.id = @bill_id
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
                                                                          WHERE     q.states = 1
                                                                          GROUP BY  q.cz_id ,
                                                                                    qsub.clothing_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.clothing_id = qwsh.clothing_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON reft.clothing_id = ci.id";
            // Only nums, the quota's own prices and comment, clothing_id and style_id come back.
            // An id with no quota, or whose cz_id matches no indent, yields no rows.
            return db.Query(strSql, new { bill_id });
        }

        /// <summary>
        /// Same style computation, moved one step along the chain. bill_id is a u_sell id, and its
        /// cz_id names the source u_quota. breft sums that quota's u_quotasub nums per style for
        /// clothing this sell also lists in u_sellsub. ysh_nums totals u_sellstyle nums over every
        /// u_sell with states = 1 and the same cz_id.
        /// </summary>
        public DbArray GetInsertSellRefQuotaStyle(DbBase db, string bill_id)
        {
            // Example: the quota holds 20 of style S in clothing this sell also lists, sells with
            // states = 1 on that quota already hold 5 of S, and this sell's style row has wsh_nums
            // 18. Then 20 - 5 = 15 and 18 - 15 = 3 > 0, so nums is 15 and jcsums is 15 * j_cost. A
            // style row of the sell whose style has no shared clothing in the quota is dropped by
            // the INNER JOIN.
            string strSql = @"SELECT  reft.style_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                           ELSE reft.wsh_nums
                                      END ) nums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * s_price ) spsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_cost ) jcsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * x_price ) xpsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_price ) jpsums
                            FROM    ( SELECT  q.id ,
                                                clt.style_id ,
                                                SUM(ISNULL(qsub.nums,0)) nums
                                        FROM    dbo.u_quota q
                                                INNER JOIN dbo.u_quotasub qsub ON q.id = qsub.code
                                                INNER JOIN dbo.u_sell s ON s.cz_id = q.id
                                                INNER JOIN dbo.u_sellsub ssub ON s.id = ssub.code
                                                                                    AND qsub.clothing_id = ssub.clothing_id
                                                INNER JOIN dbo.b_clothing clt ON qsub.clothing_id = clt.id
                                        WHERE   s.id = @bill_id
                                        GROUP BY q.id ,
                                                clt.style_id
                                    ) breft
                                    INNER JOIN ( SELECT swsh.cz_id ,
                                                        swsh.style_id ,
                                                        swsh.nums wsh_nums ,
                                                        ISNULL(sysh.nums, 0) ysh_nums ,
                                                        swsh.j_cost ,
                                                        swsh.j_price ,
                                                        swsh.x_price ,
                                                        swsh.discount ,
                                                        swsh.s_price ,
                                                        swsh.comment
                                                 FROM   ( SELECT    s.cz_id ,
                                                                    slsl.style_id ,
                                                                    ISNULL(slsl.nums, 0) nums ,
                                                                    slsl.j_cost ,
                                                                    slsl.j_price ,
                                                                    slsl.x_price ,
                                                                    slsl.discount ,
                                                                    slsl.s_price ,
                                                                    slsl.comment
                                                          FROM      dbo.u_sell s
                                                                    INNER JOIN dbo.u_sellstyle slsl ON s.id = slsl.code
                                                          WHERE     s.id = @bill_id
                                                        ) swsh
                                                        LEFT OUTER JOIN ( SELECT    s.cz_id ,
                                                                                    slsl.style_id ,
                                                                                    SUM(ISNULL(slsl.nums,
                                                                                          0)) nums
                                                                          FROM      dbo.u_sell s
                                                                                    INNER JOIN dbo.u_sellstyle slsl ON s.id = slsl.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_sell q
                                                                                          WHERE
                                                                                          q.id = @bill_id
                                                                                          ) sr ON s.cz_id = sr.cz_id
                                                                          WHERE     s.states = 1
                                                                          GROUP BY  s.cz_id ,
                                                                                    slsl.style_id
                                                                        ) sysh ON swsh.cz_id = sysh.cz_id
                                                                                  AND sysh.style_id = swsh.style_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.style_id = breft.style_id";
            // Each sum repeats the CASE and multiplies by this sell's own price column. Under SQL
            // rules, a NULL price on the u_sellstyle row gives a NULL sum even when nums is set.
            return db.Query(strSql, new { bill_id });
        }

        /// <summary>
        /// Per-clothing counterpart for a u_sell id. Each u_quotasub row of the source quota is
        /// paired by clothing_id with this sell's u_sellsub row. ysh_nums is that clothing's nums
        /// summed over all sells with states = 1 on the same quota. The result carries the sell's
        /// prices and comment, style_id from b_clothing via LEFT JOIN, and no code or sum columns.
        /// </summary>
        public DbArray GetInsertSellRefQuotaSub(DbBase db, string bill_id)
        {
            // Example: quota line A has nums 12, sells with states = 1 on that quota hold 12 of A,
            // and this sell's A has nums 3. Remaining is 0 and 3 - 0 = 3 > 0, so nums is 0. Once
            // the source is fully covered, the line comes back with zero instead of disappearing.
            string strSql = @"SELECT  ci.style_id ,
                                    reft.clothing_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                           ELSE reft.wsh_nums
                                      END ) nums
                            FROM    ( SELECT    q.id ,
                                                qsub.clothing_id ,
                                                qsub.nums
                                      FROM      dbo.u_quota q
                                                INNER JOIN dbo.u_quotasub qsub ON q.id = qsub.code
                                                INNER JOIN dbo.u_sell s ON s.cz_id = q.id
                                      WHERE     s.id = @bill_id
                                    ) breft
                                    INNER JOIN ( SELECT swsh.cz_id ,
                                                        swsh.clothing_id ,
                                                        swsh.nums wsh_nums ,
                                                        ISNULL(sysh.nums, 0) ysh_nums ,
                                                        swsh.j_cost ,
                                                        swsh.j_price ,
                                                        swsh.x_price ,
                                                        swsh.discount ,
                                                        swsh.s_price ,
                                                        swsh.comment
                                                 FROM   ( SELECT    s.cz_id ,
                                                                    ssub.clothing_id ,
                                                                    ISNULL(ssub.nums, 0) nums ,
                                                                    ssub.j_cost ,
                                                                    ssub.j_price ,
                                                                    ssub.x_price ,
                                                                    ssub.discount ,
                                                                    ssub.s_price ,
                                                                    ssub.comment
                                                          FROM      dbo.u_sell s
                                                                    INNER JOIN dbo.u_sellsub ssub ON s.id = ssub.code
                                                          WHERE     s.id = @bill_id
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
                                                                          WHERE     s.states = 1
                                                                          GROUP BY  s.cz_id ,
                                                                                    ssub.clothing_id
                                                                        ) sysh ON swsh.cz_id = sysh.cz_id
                                                                                  AND sysh.clothing_id = swsh.clothing_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON reft.clothing_id = ci.id";
            // Reads the sell's current u_sellsub rows, so it has to run before DeleteSellSub.
            // Afterwards the swsh side is empty, and so is the result.
            return db.Query(strSql, new { bill_id });
        }
        #endregion

        #region  送货单
        /// <summary>
        /// Removes the u_outindentchksub rows of bill_id. Both GetInsertOutIndentChkRefSq queries
        /// read these rows: the style one to pick shared clothing, the sub one for wsh_nums and
        /// prices. They must run before this.
        /// </summary>
        public int DeleteOutIndentChkSub(DbBase db, string bill_id)
        {
            string strSql = "delete from dbo.u_outindentchksub where code=@bill_id";
            // Returns db.Execute's result directly; a bill with no sub lines matches nothing.
            return db.Execute(strSql, new { bill_id });

        }

        /// <summary>
        /// Removes the u_outindentchkstyle rows of bill_id. GetInsertOutIndentChkRefSqStyle needs
        /// these rows for wsh_nums, prices and comment.
        /// </summary>
        public int DeleteOutIndentChkStyle(DbBase db, string bill_id)
        {
            string strSql = "delete from dbo.u_outindentchkstyle where code=@bill_id";
            return db.Execute(strSql, new { bill_id });
        }

        /// <summary>
        /// Inserts one u_outindentchkstyle row from data. Rows from GetInsertOutIndentChkRefSqStyle
        /// lack code, so code has to be in data for the line to belong to a bill.
        /// </summary>
        public int InsertOutIndentChkStyle(DbBase db, Object data)
        {
            return db.Insert("dbo.u_outindentchkstyle", data);
        }
        /// <summary>
        /// Inserts one u_outindentchksub row from data. Nothing here checks that its code matches
        /// an existing u_outindentchk row.
        /// </summary>
        public int InsertOutIndentChkSub(DbBase db, Object data)
        {
            return db.Insert("dbo.u_outindentchksub", data);
        }

        /// <summary>
        /// Updates the u_outindentchk rows chosen by where. Its cz_id and states drive the queries
        /// in this region. This table is also the source for the breft side of the
        /// GetInsertOutIndentSetRefChk queries, so edits here move those results too.
        /// </summary>
        public int EditOutIndentChkMain(DbBase db, Object data, Object where)
        {
            return db.Update("dbo.u_outindentchk", data, where);
        }

        /// <summary>
        /// Style lines for u_outindentchk bill_id, measured against the u_outindentsq row named by
        /// its cz_id. breft sums u_outindentsqsub nums per style for clothing this bill also has in
        /// u_outindentchksub. ysh_nums sums u_outindentchkstyle nums over every u_outindentchk with
        /// states = 1 on the same cz_id. The result has style_id, the bill's prices and comment,
        /// the capped nums and four sums.
        /// </summary>
        public DbArray GetInsertOutIndentChkRefSqStyle(DbBase db, string bill_id)
        {
            // Example: the source holds 30 of style S, ysh_nums is 0 and wsh_nums is 25. Then 30 -
            // 0 = 30 and 25 - 30 < 0, so nums is 25 and xpsums is 25 * x_price. If another bill on
            // the same source with states = 1 holds 10, remaining becomes 20 and nums becomes 20.
            string strSql = @"SELECT  reft.style_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                           ELSE reft.wsh_nums
                                      END ) nums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * s_price ) spsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_cost ) jcsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * x_price ) xpsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_price ) jpsums
                            FROM    ( SELECT  oisq.id ,
                                                clt.style_id ,
                                                SUM(ISNULL(oisqsub.nums, 0)) nums
                                        FROM    dbo.u_outindentsq oisq
                                                INNER JOIN dbo.u_outindentsqsub oisqsub ON oisq.id = oisqsub.code
                                                INNER JOIN dbo.u_outindentchk oichk ON oichk.cz_id = oisq.id
                                                INNER JOIN dbo.u_outindentchksub oichksub ON oichk.id = oichksub.code
                                                                                             AND oisqsub.clothing_id = oichksub.clothing_id
                                                INNER JOIN dbo.b_clothing clt ON oisqsub.clothing_id = clt.id
                                        WHERE   oichk.id = @bill_id
                                        GROUP BY oisq.id ,
                                                clt.style_id
                                    ) breft
                                    INNER JOIN ( SELECT qwsh.cz_id ,
                                                        qwsh.style_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums ,
                                                        qwsh.j_cost ,
                                                        qwsh.j_price ,
                                                        qwsh.x_price ,
                                                        qwsh.discount ,
                                                        qwsh.s_price ,
                                                        qwsh.comment
                                                 FROM   ( SELECT    oichk.cz_id ,
                                                                    oichksl.style_id ,
                                                                    ISNULL(oichksl.nums, 0) nums ,
                                                                    oichksl.j_cost ,
                                                                    oichksl.j_price ,
                                                                    oichksl.x_price ,
                                                                    oichksl.discount ,
                                                                    oichksl.s_price ,
                                                                    oichksl.comment
                                                          FROM      dbo.u_outindentchk oichk
                                                                    INNER JOIN dbo.u_outindentchkstyle oichksl ON oichk.id = oichksl.code
                                                          WHERE     oichk.id = @bill_id
                                                        ) qwsh
                                                        LEFT OUTER JOIN ( SELECT    oichk.cz_id ,
                                                                                    oichksl.style_id ,
                                                                                    SUM(ISNULL(oichksl.nums, 0)) nums
                                                                          FROM      dbo.u_outindentchk oichk
                                                                                    INNER JOIN dbo.u_outindentchkstyle oichksl ON oichk.id = oichksl.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_outindentchk oichk
                                                                                          WHERE
                                                                                          oichk.id = @bill_id
                                                                                          ) qr ON oichk.cz_id = qr.cz_id
                                                                          WHERE     oichk.states = 1
                                                                          GROUP BY  oichk.cz_id ,
                                                                                    oichksl.style_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.style_id = qwsh.style_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.style_id = breft.style_id";
            // breft joins b_clothing with INNER JOIN, so source clothing missing there is left out
            // of every style total. The result is empty if bill_id has no cz_id match in
            // u_outindentsq.
            return db.Query(strSql, new { bill_id });
        }

        /// <summary>
        /// Per-clothing version. Every u_outindentsqsub row of the source, ungrouped, is joined by
        /// clothing_id to this bill's u_outindentchksub rows. ysh_nums is summed per clothing over
        /// u_outindentchk rows with states = 1 on the same source. Clothing found on only one side
        /// is dropped. style_id is attached last and may be NULL.
        /// </summary>
        public DbArray GetInsertOutIndentChkRefSqSub(DbBase db, string bill_id)
        {
            // Example: source line B has nums 4, ysh_nums is 1, and this bill's B has wsh_nums 4.
            // Remaining is 3 and 4 - 3 = 1 > 0, so nums is 3. breft.nums is not wrapped in ISNULL
            // in its subquery, but the CASE wraps it, so a NULL source quantity counts as 0.
            string strSql = @"SELECT  ci.style_id ,
                                    reft.clothing_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                           ELSE reft.wsh_nums
                                      END ) nums
                            FROM    ( SELECT    oisq.id ,
                                                oisqsub.clothing_id ,
                                                oisqsub.nums
                                      FROM      dbo.u_outindentsq oisq
                                                INNER JOIN dbo.u_outindentsqsub oisqsub ON oisq.id = oisqsub.code
                                                INNER JOIN dbo.u_outindentchk oichk ON oichk.cz_id = oisq.id
                                      WHERE     oichk.id = @bill_id
                                    ) breft
                                    INNER JOIN ( SELECT qwsh.cz_id ,
                                                        qwsh.clothing_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums ,
                                                        qwsh.j_cost ,
                                                        qwsh.j_price ,
                                                        qwsh.x_price ,
                                                        qwsh.discount ,
                                                        qwsh.s_price ,
                                                        qwsh.comment
                                                 FROM   ( SELECT    oichk.cz_id ,
                                                                    oichksub.clothing_id ,
                                                                    ISNULL(oichksub.nums, 0) nums ,
                                                                    oichksub.j_cost ,
                                                                    oichksub.j_price ,
                                                                    oichksub.x_price ,
                                                                    oichksub.discount ,
                                                                    oichksub.s_price ,
                                                                    oichksub.comment
                                                          FROM      dbo.u_outindentchk oichk
                                                                    INNER JOIN dbo.u_outindentchksub oichksub ON oichk.id = oichksub.code
                                                          WHERE     oichk.id = @bill_id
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
                                                                          WHERE     oichk.states = 1
                                                                          GROUP BY  oichk.cz_id ,
                                                                                    oichksub.clothing_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.clothing_id = qwsh.clothing_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON reft.clothing_id = ci.id";

            // Returns nums with the bill's own prices and comment, with no code column and no
            // sums.
            return db.Query(strSql, new { bill_id });
        }
        #endregion

        #region  发货单
        /// <summary>
        /// Removes the u_outindentsetsub rows of bill_id. Both GetInsertOutIndentSetRefChk queries
        /// depend on these rows, so they have to run first.
        /// </summary>
        public int DeleteOutIndentSetSub(DbBase db, string bill_id)
        {
            string strSql = "delete from dbo.u_outindentsetsub where code=@bill_id";
            return db.Execute(strSql, new { bill_id });
        }

        /// <summary>
        /// Removes the u_outindentsetstyle rows of bill_id. These rows are where
        /// GetInsertOutIndentSetRefChkStyle gets wsh_nums, prices and comment.
        /// </summary>
        public int DeleteOutIndentSetStyle(DbBase db, string bill_id)
        {
            string strSql = "delete from dbo.u_outindentsetstyle where code=@bill_id";
            return db.Execute(strSql, new { bill_id });
        }

        /// <summary>
        /// Inserts one u_outindentsetstyle row from data. Code must be part of data, because
        /// GetInsertOutIndentSetRefChkStyle does not return it.
        /// </summary>
        public int InsertOutIndentSetStyle(DbBase db, Object data)
        {
            return db.Insert("dbo.u_outindentsetstyle", data);
        }
        /// <summary>
        /// Inserts one u_outindentsetsub row from data, without validation.
        /// </summary>
        public int InsertOutIndentSetSub(DbBase db, Object data)
        {
            return db.Insert("dbo.u_outindentsetsub", data);
        }

        /// <summary>
        /// Updates the u_outindentset rows chosen by where. Its cz_id names the u_outindentchk used
        /// as source. Its states decides whether its lines count toward ysh_nums of other set bills
        /// on that same source.
        /// </summary>
        public int EditOutIndentSetMain(DbBase db, Object data, Object where)
        {
            return db.Update("dbo.u_outindentset", data, where);
        }

        /// <summary>
        /// Style lines for u_outindentset bill_id, measured against the u_outindentchk named by its
        /// cz_id. A chk bill is the current bill in the previous region and the source in this one.
        /// Here its u_outindentchksub lines supply breft, limited to clothing this set bill also
        /// lists.
        /// </summary>
        public DbArray GetInsertOutIndentSetRefChkStyle(DbBase db, string bill_id)
        {
            // Example: the chk bill holds 8 of style S in clothing shared with this set bill, set
            // bills with states = 1 on that chk hold 8, and wsh_nums is 2. Remaining is 0 and 2 -
            // 0 > 0, so nums is 0, and every sum is 0 as well.
            string strSql = @"SELECT  reft.style_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                           ELSE reft.wsh_nums
                                      END ) nums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * s_price ) spsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_cost ) jcsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * x_price ) xpsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_price ) jpsums
                            FROM    ( SELECT  oichk.id ,
                                                clt.style_id ,
                                                SUM(ISNULL(oichksub.nums, 0)) nums
                                        FROM    dbo.u_outindentchk oichk
                                                INNER JOIN dbo.u_outindentchksub oichksub ON oichk.id = oichksub.code
                                                INNER JOIN dbo.u_outindentset ois ON ois.cz_id = oichk.id
                                                INNER JOIN dbo.u_outindentsetsub oissub ON ois.id = oissub.code
                                                                                           AND oichksub.clothing_id = oissub.clothing_id
                                                INNER JOIN dbo.b_clothing clt ON oichksub.clothing_id = clt.id
                                        WHERE   ois.id = @bill_id
                                        GROUP BY oichk.id ,
                                                clt.style_id
                                    ) breft
                                    INNER JOIN ( SELECT qwsh.cz_id ,
                                                        qwsh.style_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums ,
                                                        qwsh.j_cost ,
                                                        qwsh.j_price ,
                                                        qwsh.x_price ,
                                                        qwsh.discount ,
                                                        qwsh.s_price ,
                                                        qwsh.comment
                                                 FROM   ( SELECT    ois.cz_id ,
                                                                    oissl.style_id ,
                                                                    ISNULL(oissl.nums, 0) nums ,
                                                                    oissl.j_cost ,
                                                                    oissl.j_price ,
                                                                    oissl.x_price ,
                                                                    oissl.discount ,
                                                                    oissl.s_price ,
                                                                    oissl.comment
                                                          FROM      dbo.u_outindentset ois
                                                                    INNER JOIN dbo.u_outindentsetstyle oissl ON ois.id = oissl.code
                                                          WHERE     ois.id = @bill_id
                                                        ) qwsh
                                                        LEFT OUTER JOIN ( SELECT    ois.cz_id ,
                                                                                    oissl.style_id ,
                                                                                    SUM(ISNULL(oissl.nums, 0)) nums
                                                                          FROM      dbo.u_outindentset ois
                                                                                    INNER JOIN dbo.u_outindentsetstyle oissl ON ois.id = oissl.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_outindentset ois
                                                                                          WHERE
                                                                                          ois.id = @bill_id
                                                                                          ) qr ON ois.cz_id = qr.cz_id
                                                                          WHERE     ois.states = 1
                                                                          GROUP BY  ois.cz_id ,
                                                                                    oissl.style_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.style_id = qwsh.style_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.style_id = breft.style_id";
            // ysh_nums counts only u_outindentset rows. Lines in other tables that point at the
            // same chk bill do not reduce the remaining quantity here.
            return db.Query(strSql, new { bill_id });
        }

        /// <summary>
        /// Per-clothing version for a u_outindentset id. Each u_outindentchksub row of the source
        /// chk bill is matched by clothing_id with this bill's u_outindentsetsub row. ysh_nums is
        /// summed per clothing over set bills with states = 1 on the same chk. style_id comes from
        /// b_clothing through a LEFT JOIN.
        /// </summary>
        public DbArray GetInsertOutIndentSetRefChkSub(DbBase db, string bill_id)
        {
            // Example: chk line C has nums 6, ysh_nums is 2, and this bill's C has wsh_nums 3.
            // Remaining is 4 and 3 - 4 < 0, so nums stays 3. If the chk lists C on two rows, each
            // row produces its own output line.
            string strSql = @"SELECT  ci.style_id ,
                                    reft.clothing_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                           ELSE reft.wsh_nums
                                      END ) nums
                            FROM    ( SELECT    oichk.id ,
                                                oichksub.clothing_id ,
                                                oichksub.nums
                                      FROM      dbo.u_outindentchk oichk
                                                INNER JOIN dbo.u_outindentchksub oichksub ON oichk.id = oichksub.code
                                                INNER JOIN dbo.u_outindentset ois ON ois.cz_id = oichk.id
                                      WHERE     ois.id = @bill_id
                                    ) breft
                                    INNER JOIN ( SELECT qwsh.cz_id ,
                                                        qwsh.clothing_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums ,
                                                        qwsh.j_cost ,
                                                        qwsh.j_price ,
                                                        qwsh.x_price ,
                                                        qwsh.discount ,
                                                        qwsh.s_price ,
                                                        qwsh.comment
                                                 FROM   ( SELECT    ois.cz_id ,
                                                                    oissub.clothing_id ,
                                                                    ISNULL(oissub.nums, 0) nums ,
                                                                    oissub.j_cost ,
                                                                    oissub.j_price ,
                                                                    oissub.x_price ,
                                                                    oissub.discount ,
                                                                    oissub.s_price ,
                                                                    oissub.comment
                                                          FROM      dbo.u_outindentset ois
                                                                    INNER JOIN dbo.u_outindentsetsub oissub ON ois.id = oissub.code
                                                          WHERE     ois.id = @bill_id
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
                                                                          WHERE     ois.states = 1
                                                                          GROUP BY  ois.cz_id ,
                                                                                    oissub.clothing_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.clothing_id = qwsh.clothing_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON reft.clothing_id = ci.id";

            // Must run while this bill's u_outindentsetsub rows still exist, that is, before
            // DeleteOutIndentSetSub.
            return db.Query(strSql, new { bill_id });
        }
        #endregion

        #region 调拨单
        /// <summary>
        /// Removes the u_movesub rows of bill_id. Both GetInsertMoveRefMovePlan queries read them,
        /// so they must run first.
        /// </summary>
        public int DeleteMoveSub(DbBase db, string bill_id)
        {
            string strSql = "delete from dbo.u_movesub where code=@bill_id";
            return db.Execute(strSql, new { bill_id });
        }

        /// <summary>
        /// Removes the u_movestyle rows of bill_id. GetInsertMoveRefMovePlanStyle reads wsh_nums,
        /// prices and comment from them.
        /// </summary>
        public int DeleteMoveStyle(DbBase db, string bill_id)
        {
            string strSql = "delete from dbo.u_movestyle where code=@bill_id";
            return db.Execute(strSql, new { bill_id });
        }

        /// <summary>
        /// Inserts one u_movestyle row from data. Rows from GetInsertMoveRefMovePlanStyle need code
        /// added first.
        /// </summary>
        public int InsertMoveStyle(DbBase db, Object data)
        {
            return db.Insert("dbo.u_movestyle", data);
        }
        /// <summary>
        /// Inserts one u_movesub row from data. GetInsertMoveRefMovePlanSub rows carry style_id and
        /// clothing_id but not code.
        /// </summary>
        public int InsertMoveSub(DbBase db, Object data)
        {
            return db.Insert("dbo.u_movesub", data);
        }

        /// <summary>
        /// Updates the u_move rows chosen by where. m.cz_id picks the u_moveplan source and
        /// m.states controls inclusion in ysh_nums for the queries below.
        /// </summary>
        public int EditMoveMain(DbBase db, Object data, Object where)
        {
            return db.Update("dbo.u_move", data, where);
        }

        /// <summary>
        /// Style lines for u_move bill_id against the u_moveplan named by its cz_id. breft sums
        /// u_moveplansub nums per style for clothing this move also lists in u_movesub. ysh_nums
        /// sums u_movestyle nums over every u_move with states = 1 on the same plan.
        /// </summary>
        public DbArray GetInsertMoveRefMovePlanStyle(DbBase db, string bill_id)
        {
            // Example: the plan holds 40 of style S in shared clothing, moves with states = 1 hold
            // 25, and wsh_nums is 20. Remaining is 15 and 20 - 15 = 5 > 0, so nums is 15 and
            // jpsums is 15 * j_price. With wsh_nums 10, nums stays 10.
            string strSql = @"SELECT  reft.style_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                           ELSE reft.wsh_nums
                                      END ) nums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * s_price ) spsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_cost ) jcsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * x_price ) xpsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_price ) jpsums
                            FROM    ( SELECT  mp.id ,
                                                clt.style_id ,
                                                SUM(ISNULL(mpsub.nums, 0)) nums
                                        FROM    dbo.u_moveplan mp
                                                INNER JOIN dbo.u_moveplansub mpsub ON mp.id = mpsub.code
                                                INNER JOIN dbo.u_move m ON m.cz_id = mp.id
                                                INNER JOIN dbo.u_movesub msub ON m.id = msub.code
                                                                                 AND mpsub.clothing_id = msub.clothing_id
                                                INNER JOIN dbo.b_clothing clt ON mpsub.clothing_id = clt.id
                                        WHERE   m.id = @bill_id
                                        GROUP BY mp.id ,
                                                clt.style_id
                                    ) breft
                                    INNER JOIN ( SELECT qwsh.cz_id ,
                                                        qwsh.style_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums ,
                                                        qwsh.j_cost ,
                                                        qwsh.j_price ,
                                                        qwsh.x_price ,
                                                        qwsh.discount ,
                                                        qwsh.s_price ,
                                                        qwsh.comment
                                                 FROM   ( SELECT    m.cz_id ,
                                                                    msl.style_id ,
                                                                    ISNULL(msl.nums, 0) nums ,
                                                                    msl.j_cost ,
                                                                    msl.j_price ,
                                                                    msl.x_price ,
                                                                    msl.discount ,
                                                                    msl.s_price ,
                                                                    msl.comment
                                                          FROM      dbo.u_move m
                                                                    INNER JOIN dbo.u_movestyle msl ON m.id = msl.code
                                                          WHERE     m.id = @bill_id
                                                        ) qwsh
                                                        LEFT OUTER JOIN ( SELECT    m.cz_id ,
                                                                                    msl.style_id ,
                                                                                    SUM(ISNULL(msl.nums, 0)) nums
                                                                          FROM      dbo.u_move m
                                                                                    INNER JOIN dbo.u_movestyle msl ON m.id = msl.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_move m
                                                                                          WHERE
                                                                                          m.id = @bill_id
                                                                                          ) qr ON m.cz_id = qr.cz_id
                                                                          WHERE     m.states = 1
                                                                          GROUP BY  m.cz_id ,
                                                                                    msl.style_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.style_id = qwsh.style_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.style_id = breft.style_id";
            // The plan also feeds GetInsertMSellRefMovePlanStyle. ysh_nums here counts only u_move
            // rows, so u_msell rows on the same plan never lower a move's remaining quantity.
            return db.Query(strSql, new { bill_id });

        }

        /// <summary>
        /// Per-clothing version for a u_move id. Each u_moveplansub row of the plan pairs by
        /// clothing_id with this move's u_movesub row. ysh_nums is summed over moves with states =
        /// 1 on the same plan. style_id is attached through a LEFT JOIN to b_clothing.
        /// </summary>
        public DbArray GetInsertMoveRefMovePlanSub(DbBase db, string bill_id)
        {
            // Example: plan line D has nums 5, ysh_nums is 5, and this move's D has nums 2.
            // Remaining is 0 and 2 - 0 > 0, so nums is 0. Clothing the move lists but the plan
            // does not is dropped by the INNER JOIN.
            string strSql = @"SELECT  ci.style_id ,
                                    reft.clothing_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                           ELSE reft.wsh_nums
                                      END ) nums
                            FROM    ( SELECT    mp.id ,
                                                mpsub.clothing_id ,
                                                mpsub.nums
                                      FROM      dbo.u_moveplan mp
                                                INNER JOIN dbo.u_moveplansub mpsub ON mp.id = mpsub.code
                                                INNER JOIN dbo.u_move m ON m.cz_id = mp.id
                                      WHERE     m.id = @bill_id
                                    ) breft
                                    INNER JOIN ( SELECT qwsh.cz_id ,
                                                        qwsh.clothing_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums ,
                                                        qwsh.j_cost ,
                                                        qwsh.j_price ,
                                                        qwsh.x_price ,
                                                        qwsh.discount ,
                                                        qwsh.s_price ,
                                                        qwsh.comment
                                                 FROM   ( SELECT    m.cz_id ,
                                                                    msub.clothing_id ,
                                                                    ISNULL(msub.nums, 0) nums ,
                                                                    msub.j_cost ,
                                                                    msub.j_price ,
                                                                    msub.x_price ,
                                                                    msub.discount ,
                                                                    msub.s_price ,
                                                                    msub.comment
                                                          FROM      dbo.u_move m
                                                                    INNER JOIN dbo.u_movesub msub ON m.id = msub.code
                                                          WHERE     m.id = @bill_id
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
                                                                          WHERE     m.states = 1
                                                                          GROUP BY  m.cz_id ,
                                                                                    msub.clothing_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.clothing_id = qwsh.clothing_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON reft.clothing_id = ci.id";
            // Returns no code and no sums. An id that matches no u_move, or whose cz_id matches no
            // plan, yields an empty result.
            return db.Query(strSql, new { bill_id });
        }
        #endregion

        #region  卖场销售单
        /// <summary>
        /// Removes the u_msellsub rows of bill_id. Both GetInsertMSellRefMovePlan queries join on
        /// these rows and must run before.
        /// </summary>
        public int DeleteMSellSub(DbBase db, string bill_id)
        {
            string strSql = "delete from dbo.u_msellsub where code=@bill_id";
            return db.Execute(strSql, new { bill_id });
        }

        /// <summary>
        /// Removes the u_msellstyle rows of bill_id. These rows are the wsh_nums, prices and
        /// comment side of GetInsertMSellRefMovePlanStyle.
        /// </summary>
        public int DeleteMSellStyle(DbBase db, string bill_id)
        {
            string strSql = "delete from dbo.u_msellstyle where code=@bill_id";
            return db.Execute(strSql, new { bill_id });
        }

        /// <summary>
        /// Inserts one u_msellstyle row from data. Rows from GetInsertMSellRefMovePlanStyle have no
        /// code column, so data must supply it.
        /// </summary>
        public int InsertMSellStyle(DbBase db, Object data)
        {
            return db.Insert("dbo.u_msellstyle", data);
        }
        /// <summary>
        /// Inserts one u_msellsub row from data, with no checks of its own.
        /// </summary>
        public int InsertMSellSub(DbBase db, Object data)
        {
            return db.Insert("dbo.u_msellsub", data);
        }

        /// <summary>
        /// Updates the u_msell rows chosen by where. ms.cz_id names the u_moveplan source and
        /// ms.states = 1 adds this bill's lines to ysh_nums for the queries below.
        /// </summary>
        public int EditMSellMain(DbBase db, Object data, Object where)
        {
            return db.Update("dbo.u_msell", data, where);
        }

        /// <summary>
        /// Style lines for u_msell bill_id against the same kind of source as the move queries, the
        /// u_moveplan named by cz_id. breft sums plan sub nums per style for clothing this bill
        /// also has in u_msellsub. ysh_nums sums u_msellstyle nums over u_msell rows with states =
        /// 1 on that plan.
        /// </summary>
        public DbArray GetInsertMSellRefMovePlanStyle(DbBase db, string bill_id)
        {
            // Example: the plan holds 12 of style S, u_msell bills with states = 1 on it hold 4,
            // and wsh_nums is 10. Remaining is 8 and 10 - 8 = 2 > 0, so nums is 8 and spsums is 8
            // * s_price. A u_move on the same plan with states = 1 does not change these numbers.
            string strSql = @"SELECT  reft.style_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                           ELSE reft.wsh_nums
                                      END ) nums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * s_price ) spsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_cost ) jcsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * x_price ) xpsums ,
                                    ( ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                             THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                             ELSE reft.wsh_nums
                                        END ) * j_price ) jpsums
                            FROM    ( SELECT  mp.id ,
                                                clt.style_id ,
                                                SUM(ISNULL(mpsub.nums, 0)) nums
                                        FROM    dbo.u_moveplan mp
                                                INNER JOIN dbo.u_moveplansub mpsub ON mp.id = mpsub.code
                                                INNER JOIN dbo.u_msell ms ON ms.cz_id = mp.id
                                                INNER JOIN dbo.u_msellsub mssub ON ms.id = mssub.code
                                                                                   AND mpsub.clothing_id = mssub.clothing_id
                                                INNER JOIN dbo.b_clothing clt ON mpsub.clothing_id = clt.id
                                        WHERE   ms.id = @bill_id
                                        GROUP BY mp.id ,
                                                clt.style_id
                                    ) breft
                                    INNER JOIN ( SELECT qwsh.cz_id ,
                                                        qwsh.style_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums ,
                                                        qwsh.j_cost ,
                                                        qwsh.j_price ,
                                                        qwsh.x_price ,
                                                        qwsh.discount ,
                                                        qwsh.s_price ,
                                                        qwsh.comment
                                                 FROM   ( SELECT    ms.cz_id ,
                                                                    mssl.style_id ,
                                                                    ISNULL(mssl.nums, 0) nums ,
                                                                    mssl.j_cost ,
                                                                    mssl.j_price ,
                                                                    mssl.x_price ,
                                                                    mssl.discount ,
                                                                    mssl.s_price ,
                                                                    mssl.comment
                                                          FROM      dbo.u_msell ms
                                                                    INNER JOIN dbo.u_msellstyle mssl ON ms.id = mssl.code
                                                          WHERE     ms.id = @bill_id
                                                        ) qwsh
                                                        LEFT OUTER JOIN ( SELECT    ms.cz_id ,
                                                                                    mssl.style_id ,
                                                                                    SUM(ISNULL(mssl.nums, 0)) nums
                                                                          FROM      dbo.u_msell ms
                                                                                    INNER JOIN dbo.u_msellstyle mssl ON ms.id = mssl.code
                                                                                    INNER JOIN ( SELECT
                                                                                          *
                                                                                          FROM
                                                                                          dbo.u_msell ms
                                                                                          WHERE
                                                                                          ms.id = @bill_id
                                                                                          ) qr ON ms.cz_id = qr.cz_id
                                                                          WHERE     ms.states = 1
                                                                          GROUP BY  ms.cz_id ,
                                                                                    mssl.style_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.style_id = qwsh.style_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.style_id = breft.style_id";
            // Prices and comment come from this bill's u_msellstyle rows, so a NULL price there
            // makes the matching sum NULL.
            return db.Query(strSql, new { bill_id });
        }

        /// <summary>
        /// Per-clothing version for a u_msell id. Each u_moveplansub row of the plan is matched by
        /// clothing_id with this bill's u_msellsub row. ysh_nums is summed over u_msell rows with
        /// states = 1 on the same plan. style_id is looked up last, so it is NULL for clothing
        /// missing from b_clothing.
        /// </summary>
        public DbArray GetInsertMSellRefMovePlanSub(DbBase db, string bill_id)
        {
            // Example: plan line E has nums 7, ysh_nums is 3, and this bill's E has nums 4.
            // Remaining is 4 and 4 - 4 = 0, which is not > 0, so the ELSE gives nums 4.
            string strSql = @"SELECT  ci.style_id ,
                                    reft.clothing_id ,
                                    reft.j_cost ,
                                    reft.j_price ,
                                    reft.x_price ,
                                    reft.discount ,
                                    reft.s_price ,
                                    reft.comment ,
                                    ( CASE WHEN reft.wsh_nums - ( ISNULL(breft.nums, 0) - reft.ysh_nums ) > 0
                                           THEN ( ISNULL(breft.nums, 0) - reft.ysh_nums )
                                           ELSE reft.wsh_nums
                                      END ) nums
                            FROM    ( SELECT    mp.id ,
                                                mpsub.clothing_id ,
                                                mpsub.nums
                                      FROM      dbo.u_moveplan mp
                                                INNER JOIN dbo.u_moveplansub mpsub ON mp.id = mpsub.code
                                                INNER JOIN dbo.u_msell ms ON ms.cz_id = mp.id
                                      WHERE     ms.id = @bill_id
                                    ) breft
                                    INNER JOIN ( SELECT qwsh.cz_id ,
                                                        qwsh.clothing_id ,
                                                        qwsh.nums wsh_nums ,
                                                        ISNULL(qysh.nums, 0) ysh_nums ,
                                                        qwsh.j_cost ,
                                                        qwsh.j_price ,
                                                        qwsh.x_price ,
                                                        qwsh.discount ,
                                                        qwsh.s_price ,
                                                        qwsh.comment
                                                 FROM   ( SELECT    ms.cz_id ,
                                                                    mssub.clothing_id ,
                                                                    ISNULL(mssub.nums, 0) nums ,
                                                                    mssub.j_cost ,
                                                                    mssub.j_price ,
                                                                    mssub.x_price ,
                                                                    mssub.discount ,
                                                                    mssub.s_price ,
                                                                    mssub.comment
                                                          FROM      dbo.u_msell ms
                                                                    INNER JOIN dbo.u_msellsub mssub ON ms.id = mssub.code
                                                          WHERE     ms.id = @bill_id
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
                                                                          WHERE     ms.states = 1
                                                                          GROUP BY  ms.cz_id ,
                                                                                    mssub.clothing_id
                                                                        ) qysh ON qwsh.cz_id = qysh.cz_id
                                                                                  AND qysh.clothing_id = qwsh.clothing_id
                                               ) reft ON reft.cz_id = breft.id
                                                         AND reft.clothing_id = breft.clothing_id
                                    LEFT OUTER JOIN dbo.b_clothing ci ON reft.clothing_id = ci.id";
            // Reads this bill's u_msellsub rows, so it belongs before DeleteMSellSub. It returns
            // no code column and no sums.
            return db.Query(strSql, new { bill_id });
        }



        #endregion

    }
}
