/*
 * Provides the SQL Server data access behind a style picker and behind removing styles from bills.
 * getStyle and queryStyleInfo read b_style: the first matches the search text one of four ways,
 * and the second also narrows a paged list by brand, user, depot, menu and a permission table.
 * Each bill type keeps a pair of tables: a detail table (…sub) keyed by code and clothing_id, and
 * a style table (…style) keyed by code and style_id. The del…Style methods clear both tables for
 * the styles in #sty, after AddPowerStyle has been added to the same builder. The …ByBill methods
 * do the same for style codes that InsertStyle has first loaded into a caller-named table on the
 * same DbBase. GetSummany and updatesummany total an inventory bill's lines back onto its header
 * row.
 */
using System.Text;
using System.Data;
using Cloud.Public;
using Cloud.Public.Entity;
using System.Linq;
using Cloud.Public.Domain;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// 款式输入框
    /// </summary>
    public class DAFormInputStyle
    {
        /// <summary>
        /// 获取款式信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="style">查询条件</param>
        /// <param name="dtype">0款号，1品名，2货号，3模糊</param>
        /// <returns></returns>
        public DbObject getStyle(DbBase db, string style, int dtype)
        {
            // The builder is created without request parameters; the only bound value is the
            // anonymous object passed to QueryItem at the end.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // The base query ends in "where 1=1", so each mode can add its condition as a fragment
            // starting with " and".
            sb.AppendLine(@"SELECT a.id,a.styleid,a.helpid,a.s_name,a.x_price,a.image_url
    
FROM dbo.b_style a 
where 1=1 ");
            // dtype 0 needs an exact match on styleid. If dtype is none of 0–3, no condition is
            // added and the query covers every row of b_style.
            if (dtype == 0)
            {
                sb.AddWhere(" and styleid=@filter_style");
            }
            // dtype 1 needs an exact match on the style name column s_name.
            if (dtype == 1)
            {
                sb.AddWhere(" and s_name = @filter_style");
            }
            // dtype 2 needs an exact match on helpid.
            if (dtype == 2)
            {
                sb.AddWhere(" and helpid = @filter_style");
            }
            // dtype 3 is a contains-match on any of the three columns. For example, style "A1"
            // matches a styleid of "XA12" or a name such as "A1 coat". Any % or _ typed by the
            // user also acts as a LIKE wildcard.
            if (dtype == 3)
            {
                sb.AddWhere(@" and 
(
    styleid like '%'+@filter_style+'%'
or s_name like '%'+@filter_style+'%'
or helpid like '%'+@filter_style+'%'
)");
            }
            // The same @filter_style value is used by whichever mode was chosen, and the result
            // comes back through QueryItem.
            return db.QueryItem(sb.ToSql(), new { filter_style = style });
        }

        /// <summary>
        /// 分页查询款式信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="pg">分页参数</param>
        /// <param name="p">查询条件</param>
        /// <param name="filter_inputstyle_type">筛选条件</param>
        /// <returns></returns>
        public DbPageTable queryStyleInfo(DbBase db, DbPageTable pg, CloudParamEntity p, int filter_inputstyle_type)
        {
            // The first builder reads the depot's presale setting row from s_preselldpt. Below,
            // only whether that row exists is used, and only for menu 2001002.
            SqlBuilderEntity sb = new SqlBuilderEntity(db, p);
            sb.AppendLine(@"
SELECT TOP 1 ISNULL(a.s_style_type, 1) AS s_style_type
FROM dbo.s_preselldpt AS a
WHERE a.depot_id = @depot_id");
            // The request key "filter_style" is read here as a flag. The text bound to the SQL
            // parameter @filter_style comes from the key "style" at the PageQuery call instead.
            bool style_flag = p.Get("filter_style").AsBoolean; //是否是款号风格属性查询
            // The depot id is bound explicitly from p.Depot_Id. dd is later checked only by its
            // Count.
            var dd = sb.QueryItem(new { depot_id = p.Depot_Id });
            // The second builder holds the actual page query. It lists only active styles (states
            // = 1) whose brand row in b_looksub has code '1000' and whose brand is linked to the
            // current user in plat_user_brand. As a result, a user with no brand links gets an
            // empty page.
            SqlBuilderEntity sb1 = new SqlBuilderEntity(db, p);
            sb1.AppendLine(@"
SELECT a.id,a.styleid,a.helpid,a.s_name,a.x_price,a.image_url,
	   b.name AS st_brand,a.st_year,a.st_month,a.st_dl,a.st_xl,
	   a.comment
FROM dbo.b_style a(nolock) ,dbo.b_looksub b(nolock),plat_user_brand c(nolock)
WHERE a.brand_id = b.id 
AND b.code = '1000'
AND a.states = 1 
AND a.brand_id = c.brand_id 
AND c.user_id = @user_id");
            // The match mode comes from the request. It uses the same 0–3 meanings as getStyle and
            // can be overridden just below.
            int dtype = p.Get("dtype").ToInt32();
            // When the flag is set, the list is limited to ids marked selection = 1 in
            // ##power@sty, and that table must exist when the page query runs. Setting dtype to -1
            // turns off all four text filters, so in this case the "style" text is ignored.
            if (style_flag)
            {
                sb1.AppendLine("AND exists(select 1 from ##power@sty p1 where p1.id = a.id and p1.selection = 1)");
                dtype = -1;
            }
            // Only customer users get the extra restriction, and only when the caller passes 2. In
            // that case only styles with st_wl = 1 are kept, and a NULL st_wl counts as 0. Other
            // user types, or other filter values, add nothing here.
            if (p.UserType == EnumUserType.客户)
            {
                if (filter_inputstyle_type == 2)
                {
                    sb1.AppendLine("and isnull(a.st_wl,0) = 1");
                }
            }
            // Menu 2001002 ties the list to the depot's presale setup. For any other menu id, the
            // depot has no effect on the result.
            if (p.MenuId == 2001002)//不同款式风格对应不同款式范围  货品列表选择款式
            {
                // A settings row for the depot means the list is limited to styles reachable
                // through the depot's cz_id.
                if (dd.Count > 0)
                {
                    // The path from the depot's cz_id goes through u_presellsub.code and then
                    // b_clothing.style_id. GROUP BY removes duplicate style ids, and EXISTS keeps
                    // a style when at least one of its clothing rows is in the depot's presale
                    // lines.
                    sb1.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1 FROM (
        SELECT k3.style_id
        FROM dbo.s_preselldpt AS k1
        INNER JOIN dbo.u_presellsub AS k2 ON k1.cz_id = k2.code
        INNER JOIN dbo.b_clothing AS k3 ON k2.clothing_id = k3.id
        WHERE k1.depot_id = @depot_id
        GROUP BY k3.style_id
    ) AS t2 WHERE t2.style_id = a.id
)");
                }
                else
                {
                    // When the depot has no settings row, "1 = 2" is always false, so the page
                    // comes back empty rather than unfiltered.
                    sb1.AppendLine("AND 1 = 2");
                }
            }
            // The four text modes repeat getStyle's conditions. They are skipped when dtype is -1
            // (the permission case above) or any value outside 0–3.
            if (dtype == 0)
            {
                sb1.AddWhere(" and styleid=@filter_style");
            }
            if (dtype == 1)
            {
                sb1.AddWhere(" and s_name = @filter_style");
            }
            if (dtype == 2)
            {
                sb1.AddWhere(" and helpid = @filter_style");
            }
            if (dtype == 3)
            {
                // This is the contains-match across styleid, s_name and helpid. For example, a
                // style of "T" becomes LIKE '%T%' on each column.
                sb1.AddWhere(@" and 
(
    styleid like '%'+@filter_style+'%'
or s_name like '%'+@filter_style+'%'
or helpid like '%'+@filter_style+'%'
)");
            }
            // Only the SQL text is handed to the page object, and the parameter values are
            // supplied in the PageQuery call below.
            pg.Sql = sb1.SqlValue;
            // styleid is named as the page's primary key column.
            pg.PrimaryKey = "styleid";
            // Three values are bound for the page query. @filter_style comes from the request key
            // "style", @user_id comes from the logged-in user's "id", and @depot_id comes from the
            // depot on the request. All three are passed even when the SQL built above does not
            // use them.
            var data = db.PageQuery(pg, new { filter_style = p.Get("style").Value, user_id = p.UserInfo.GetString("id"), depot_id = p.Depot_Id });
            return data;
        }

        #region 9.2删除录入款式
        /// <summary>
        /// 删除库存年初款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delInventoryStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This builder has no request parameters; p is used only by AddPowerStyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            // AddPowerStyle is added before the deletes because both statements read #sty. Keep
            // this call first if statements are added or reordered.
            sb.AddPowerStyle(p);
            // Detail rows are removed by the clothing ids of each style in #sty. A style with no
            // clothing joins to a NULL id, and since a NULL never equals a clothing_id, it removes
            // no detail rows.
            sb.AppendLine("delete from u_inventorysub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            // "IN (select * from #sty)" only works while #sty has exactly one column holding style
            // ids.
            sb.AppendLine("delete from u_inventorystyle where code=@id and (style_id in (select * from #sty))");
            // Both deletes run in one Execute with @id, and they touch only rows whose code is
            // that bill id.
            sb.Execute(new { id = id });
        }
        /// <summary>
        /// 计算单据金额数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public DataTable GetSummany(DbBase db, string code)
        {
            // Without GROUP BY, these SUMs always return exactly one row. For a bill with no
            // lines, every total is NULL. Example: lines (nums 2, s_price 10) and (nums 3, s_price
            // 20) give znums 5 and spsums 80. The other sums work the same way with j_cost,
            // x_price and j_price.
            DataTable dt = db.QueryTable(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_inventorysub where code=@code", new { code = code });
            return dt;
        }
        /// <summary>
        /// 计算合计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        public void updatesummany(DbBase db, string code)
        {
            // Rows[0] always exists because of the single aggregate row, so no row check is
            // needed. A bill without lines passes DBNull values through.
            DataTable dtSum = GetSummany(db, code);
            // The property names must match the column names in u_inventory, since the anonymous
            // object supplies the columns to update.
            var aa = new
            {
                znums = dtSum.Rows[0]["znums"],
                spsums = dtSum.Rows[0]["spsums"],
                jcsums = dtSum.Rows[0]["jcsums"],
                xpsums = dtSum.Rows[0]["xpsums"],
                jpsums = dtSum.Rows[0]["jpsums"]
            };
            // The bill code is used as the id of the u_inventory header row. The totals overwrite
            // whatever that row held before, so call this after any change to u_inventorysub
            // lines.
            db.Update("u_inventory", aa, new { id = code });
        }
        /// <summary>
        /// 删除经营计划款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delPlanStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method follows the same pattern as delInventoryStyle, but for the business-plan
            // tables u_plansub and u_planstyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            // Detail rows are matched through b_clothing.style_id. Styles with no clothing leave
            // u_plansub unchanged.
            sb.AppendLine("delete from u_plansub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_planstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }
        /// <summary>
        /// 11.6删除期初生产录入款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delMakeStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method clears the styles in #sty from the opening production tables u_makesub
            // and u_makestyle of bill @id.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_makesub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_makestyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 10.6删除生产计划款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delPlanskedStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method applies the same two-step removal to the production schedule pair
            // u_planskedsub and u_planskedstyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_planskedsub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_planskedstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 删除成本入库款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delIndepotplanStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method applies the same pattern to u_indepotplansub and u_indepotplanstyle, the
            // cost inbound bill.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_indepotplansub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_indepotplanstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 4.1删除入库款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delIndepotStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the inbound bill pair u_indepotsub and u_indepotstyle. Detail
            // lines are removed before the style rows, all in one batch.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_indepotsub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_indepotstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 删除送货通知款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delOutdepotplanStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the delivery notice pair u_outdepotplansub and
            // u_outdepotplanstyle, limited to rows whose code is @id.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_outdepotplansub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_outdepotplanstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 删除出库款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delOutdepotStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the outbound bill pair u_outdepotsub and u_outdepotstyle. It
            // uses the same #sty dependency, so AddPowerStyle stays first.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_outdepotsub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_outdepotstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 删除发货款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delIndentStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the shipment pair u_indentsub and u_indentstyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_indentsub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_indentstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 删除进销调款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delQuotaStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles u_quotasub and u_quotastyle, the purchase-sales-transfer bill.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_quotasub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_quotastyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 11.8经营销售预订单删除款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delSellStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the sales pre-order pair u_sellsub and u_sellstyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_sellsub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_sellstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 11.9经营调拨计划
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delMoveplanStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the transfer plan pair u_moveplansub and u_moveplanstyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_moveplansub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_moveplanstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 11.10经营调拨单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delMoveStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the transfer bill pair u_movesub and u_movestyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_movesub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_movestyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 11.11经营销售实销单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delMsellStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the actual sales pair u_msellsub and u_msellstyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_msellsub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_msellstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }


        /// <summary>
        /// 11.15经营库外发需求申请单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delOutindentsqStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the outsourcing request pair u_outindentsqsub and
            // u_outindentsqstyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_outindentsqsub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_outindentsqstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 11.16经营库外发需求审核单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delOutindentchkStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the outsourcing review pair u_outindentchksub and
            // u_outindentchkstyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_outindentchksub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_outindentchkstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 11.17经营库外发需求排产通知单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delOutindentsetStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the outsourcing scheduling notice pair u_outindentsetsub and
            // u_outindentsetstyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_outindentsetsub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_outindentsetstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 11.18经营库外发通知单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delOutindentStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the outsourcing notice pair u_outindentsub and u_outindentstyle.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_outindentsub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_outindentstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }

        /// <summary>
        /// 删除零售款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="p"></param>
        public void delRetailStyle(DbBase db, string id, CloudParamEntity p)
        {
            // This method handles the retail pair u_retailsub and u_retailstyle, with the same
            // #sty dependency as the other del methods.
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AddPowerStyle(p);
            sb.AppendLine("delete from u_retailsub where code=@id and clothing_id in (select b.id from #sty s left join b_clothing b on b.style_id = s.id)");
            sb.AppendLine("delete from u_retailstyle where code=@id and (style_id in (select * from #sty))");
            sb.Execute(new { id = id });
        }
        #endregion

        #region 9.2新增录入款式
        /// <summary>
        /// 新增临时表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="temp_style"></param>
        /// <param name="arr_style"></param>
        public void InsertStyle(DbBase db, string temp_style, DbArray arr_style)
        {
            // The table name comes from the caller and is put straight into the statement text.
            // The …ByBill methods must later receive the same name and the same DbBase.
            StringBuilder sbSql = new StringBuilder();
            // The only column is styleid VARCHAR(100), which holds style codes rather than b_style
            // ids. The …ByBill methods join on it to b_style.styleid. If a table with this name
            // already exists, the CREATE TABLE fails.
            sbSql.AppendLine(@"
CREATE TABLE " + temp_style + @"
(
   styleid VARCHAR(100)
);");
            // The table is created in its own Execute before InsertDbArry, because the insert
            // needs the table to exist.
            db.Execute(sbSql.ToString(), new { });
            // Each entry of arr_style becomes a row. Its values should be style codes, since later
            // joins match on b_style.styleid.
            db.InsertDbArry(temp_style, arr_style);
        }
        /// <summary>
        /// 保存删除8.1库存年初录入临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelInventoryStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method removes from inventory bill @id the styles whose codes are in
            // temp_style. The table must already exist on this DbBase, so InsertStyle has to run
            // first.
            StringBuilder sbSql = new StringBuilder();
            // INNER JOIN b_style drops any code with no style row, and LEFT JOIN b_clothing gives
            // every clothing id of the style. Example: code "S1" is style id 7 with clothing 70
            // and 71, so rows for 70 and 71 under @id are deleted.
            sbSql.AppendLine(@"
DELETE FROM dbo.u_inventorysub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            // The style-level rows are matched by b_style.id. In the example above, this removes
            // the row with style_id 7.
            sbSql.AppendLine(@"
DELETE FROM dbo.u_inventorystyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
)");
            // Both statements run in one batch, with only @id bound.
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除9.2经营计划-ZF临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelPlanStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method follows the same pattern as DelInventoryStyleByBill, for the
            // business-plan pair u_plansub and u_planstyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_plansub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_planstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除11.6期初生产录入临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelMakeStyleByBill(DbBase db, string id, string temp_style)
        {
            // Codes in temp_style are resolved to style ids, and then the opening production
            // tables u_makesub and u_makestyle are cleared for bill @id.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_makesub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_makestyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除10.1生产计划临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelPlanskedStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method applies the same code-to-id resolution to the production schedule pair
            // u_planskedsub and u_planskedstyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_planskedsub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_planskedstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除成本入库临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelIndepotplanStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the cost inbound pair u_indepotplansub and u_indepotplanstyle.
            // Codes with no b_style match are skipped.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_indepotplansub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_indepotplanstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除4.1入库临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelIndepotStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the inbound pair u_indepotsub and u_indepotstyle. It removes
            // detail lines by clothing id and style rows by style id.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_indepotsub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_indepotstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除送货通知临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelOutdepotplanStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the delivery notice pair u_outdepotplansub and
            // u_outdepotplanstyle, using temp_style codes.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outdepotplansub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outdepotplanstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除6.1出库临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelOutdepotStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the outbound pair u_outdepotsub and u_outdepotstyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outdepotsub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outdepotstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除发货临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelIndentStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the shipment pair u_indentsub and u_indentstyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_indentsub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_indentstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除进销调临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelQuotaStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the purchase-sales-transfer pair u_quotasub and u_quotastyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_quotasub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_quotastyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除经营销售预订单临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelSellStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the sales pre-order pair u_sellsub and u_sellstyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_sellsub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_sellstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除经营调拨计划临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelMoveplanStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the transfer plan pair u_moveplansub and u_moveplanstyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_moveplansub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_moveplanstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除经营调拨单临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelMoveStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the transfer bill pair u_movesub and u_movestyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_movesub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_movestyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除经营销售实销单临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelMsellStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the actual sales pair u_msellsub and u_msellstyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_msellsub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_msellstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除经营库外发需求申请临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelOutindentsqStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the outsourcing request pair u_outindentsqsub and
            // u_outindentsqstyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outindentsqsub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outindentsqstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除经营库外发需求审核临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelOutindentchkStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the outsourcing review pair u_outindentchksub and
            // u_outindentchkstyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outindentchksub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outindentchkstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除经营库外发需求排产通知单临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelOutindentsetStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the outsourcing scheduling notice pair u_outindentsetsub and
            // u_outindentsetstyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outindentsetsub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outindentsetstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        /// 保存删除经营库外发通知单临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelOutindentStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the outsourcing notice pair u_outindentsub and u_outindentstyle.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outindentsub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_outindentstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid)");
            db.Execute(sbSql.ToString(), new { id = id });
        }

        /// <summary>
        ///  保存删除零售临时表款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="temp_style"></param>
        public void DelRetailStyleByBill(DbBase db, string id, string temp_style)
        {
            // This method handles the retail pair u_retailsub and u_retailstyle. As with every
            // …ByBill method, the table that InsertStyle filled is read but not dropped here.
            StringBuilder sbSql = new StringBuilder();
            sbSql.AppendLine(@"
DELETE FROM dbo.u_retailsub WHERE code = @id AND clothing_id IN (
    SELECT k3.id
    FROM " + temp_style + @" k1
    INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid
    LEFT JOIN b_clothing k3 ON k3.style_id = k2.id
)");
            sbSql.AppendLine(@"
DELETE FROM dbo.u_retailstyle 
WHERE code = @id AND style_id IN (
	SELECT k2.id 
	FROM " + temp_style + @" AS k1
	INNER JOIN dbo.b_style AS k2 ON k1.styleid = k2.styleid)");
            db.Execute(sbSql.ToString(), new { id = id });
        }
        #endregion
    }
}
