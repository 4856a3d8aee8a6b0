/*
 * Corrects the lines of an existing business document, chosen by the request's "id" and "menuid"
 * values, through several ApiAttr entry points and a set of difference helpers. Most entry points
 * open one DbBase in a using block, read the document's header row to stop on an approved (and, in
 * StockUpdate, a deleted) document, and then pass the id to a worker class built from
 * this.self.Params. Many branches then ask domain.BLRefreshSummary to refresh the header and
 * lines, and StockUpdate and two helpers then delete zero-balance lines. The helpers that use
 * DAFormCheckUpdate rebuild a document inside one transaction: they read replacement style and
 * detail rows, delete the old lines, reinsert them under new ids and "L"-numbered line codes, and
 * write summed totals to the header before Commit.
 */
using System;


using System.Linq;

using System.Text;

using Cloud.Public;

using Cloud.Public.Entity;

using System.Data;

using Cloud.Public.DataAccess;

using Cloud.Public.BusinessLogic.domain;

using Cloud.DataService.BusinessLogic;

using CALDATIX.System.BusinessLogic.formcheckupdate;

using CALDATIX.System.DataAccess;

using domain = Cloud.Public.BusinessLogic.domain;



namespace CALDATIX.System.BusinessLogic

{
    /// <summary>

    /// 系统管理-业务单据修正-业务

    /// </summary>

    [ApiAttr("系统管理-业务单据修正-业务")]

    public class BLFormCheckUpdate : BaseBusiness

    {

        #region 公共业务模块

        /// <summary>

        /// 公共业务模块-修正原料明细

        /// </summary>

        /// <returns></returns>

        [ApiAttr("system.form.check.ref.update", "业务单据参照修正")]

        public CloudDataEntity RefUpdate()

        {

            #region action

            // Returned unchanged to the caller, so the Tag=0 responses built by the difference
            // helpers below are dropped and the client gets an empty entity.
            CloudDataEntity response = new CloudDataEntity();

            // The using block disposes the connection on every exit path, including the early
            // return for 1020109 and the ResultException throws below.
            using (DbBase pDb = this.self.GetDbBase())

            {

                // The integer menu id alone picks the branch; an id that no branch lists falls
                // through to the final return with no database work beyond opening the connection.
                var menuId = this.self.Get("menuid").ToInt32();

                // Raw value of the "id" parameter, passed unchanged to the helper methods as the
                // document key.
                var bill_id = this.self.Get("id").Value;

                // Validated before any branch runs, so an unusable id is reported before a helper
                // is reached.
                this.self.CheckStringParams("单据编号", bill_id);

                #region 独立业务单据

                #region 仓库管理

                // Purchase receipt: the difference helper may also create a new receipt, and the
                // method returns at once without evaluating the later menu checks.
                if (menuId == 1020109)//采购入库
                {

                    // Rewrites the receipt's lines against its reference, optionally builds a new
                    // difference receipt, then refreshes and prunes zero lines (see
                    // EditIndepotRefIndepotplanDif).
                    this.EditIndepotRefIndepotplanDif(pDb, bill_id);

                    return response;

                }

                #endregion



                #region 配额管理

                // Purchase order ids 1021001 and 3001008; this branch has no return, but the
                // store-management ifs below test other ids, so nothing else runs after it.
                if (menuId.Equals(1021001) || menuId.Equals(3001008))//采购订货
                {

                    // Updates the quota lines from their reference, refreshes the quota, then
                    // deletes zero-balance lines.
                    this.EditQuotaRefIndentDif(pDb, bill_id);

                }

                else if (menuId.Equals(1021002) || menuId.Equals(3001009))//销售订货
                {
                    // Sales order ids are rejected with a ResultException before any write, so the
                    // client receives the message instead of an empty response.
                    throw new ResultException("业务暂不支持！");

                }

                #endregion



                #region 客户管理

                else if (menuId.Equals(1023003) || menuId.Equals(3001014))//客户订货
                {
                    // Customer order ids (1023003, 3001014) are refused in the same way, before
                    // any database change.
                    throw new ResultException("业务暂不支持！");

                }

                else if (menuId.Equals(1023004) || menuId.Equals(3001015))//客户调货
                {
                    // Customer transfer ids (1023004, 3001015) are refused as well; note that
                    // 1023004 is accepted by StockUpdate, KStockUpdate and BoxUpdate.
                    throw new ResultException("业务暂不支持！");

                }

                #endregion



                #region 门店管理

                // A separate if rather than part of the else-if chain above; the tested ids do not
                // overlap the earlier ones, so the two chains never both match.
                if (menuId.Equals(1022003) || menuId.Equals(3001018))//门店调货
                {
                    throw new ResultException("业务暂不支持！");

                }

                // Only 1022005 is listed here, whereas StockUpdate also routes 3001036 and 3001039
                // to the same document table.
                if (menuId.Equals(1022005))//加盟商销售
                {
                    throw new ResultException("业务暂不支持！");

                }

                #endregion

                #endregion

            }
            // Reached after the quota branch or when no listed menu id matched; the response is
            // the empty entity created at the start.
            return response;
            #endregion



        }



        /// <summary>

        /// 公共业务模块-修正可配库存明细

        /// </summary>

        /// <returns></returns>

        [ApiAttr("system.form.check.stock.update", "业务单据可配库存修正")]

        public CloudDataEntity StockUpdate()

        {

            #region action

            // Stays empty; this entry point reports problems only through ShowRaiseMessage and
            // returns nothing computed.
            CloudDataEntity response = new CloudDataEntity();

            // Both parameters are read before the connection opens, unlike RefUpdate, which reads
            // them inside the using block.
            var bill_id = this.self.Get("id").Value;

            var menuId = this.self.Get("menuid").ToInt32();

            // Checks bill_id with VarIsEmpty, where RefUpdate and BoxUpdate use CheckStringParams
            // for the same value.
            this.self.VarIsEmpty("单据编号", bill_id);

            // One connection serves the lookup, the line update, the refresh and the zero-line
            // delete of whichever branch runs.
            using (DbBase pDb = this.self.GetDbBase())

            {

                // The whole correction is gated on filter_index being 1; any other value, or a
                // missing one, leaves the document untouched and returns the empty response.
                if (this.self.Get("filter_index").AsInt32 == 1)

                {

                    #region 仓库管理

                    // Retail sale (1020111), stored in u_outdepot; the menu id sets of the
                    // branches below do not overlap, so at most one branch runs per request.
                    if (menuId == 1020111)//零售单
                    {

                        // A fresh worker is built per branch from the request parameters, so it
                        // sees the same id and menu values as this method.
                        BLCheckUpdateKpStock bLCheckUpdateKpStock = new BLCheckUpdateKpStock(this.self.Params);//卡片库存

                        // Reads the whole header row by id; the parameter object is wrapped in an
                        // object array, the form most queries in this file use.
                        DbObject items = pDb.QueryItem(@"SELECT * FROM dbo.u_outdepot WHERE id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });

                        // An empty result means no row with this id exists, which the message
                        // treats as a deleted document.
                        if (items.IsEmpty())

                        {

                            this.self.ShowRaiseMessage("单据已删除，不允许此操作！");

                        }
                        // A positive chk_sure marks the document as approved; a zero value lets
                        // the correction proceed.
                        if (items.GetInt32("chk_sure") > 0)

                        {
                            this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                        }
                        // Recomputes the retail lines; the checks above are placed before it so a
                        // deleted or approved document is reported before its lines are touched.
                        bLCheckUpdateKpStock.UpdateOutdepotSub(pDb, bill_id);

                        //刷新主体，明细

                        domain.BLRefreshSummary blRefresh1020109 = new domain.BLRefreshSummary();

                        // The refresh runs before the zero-line delete, so the header and lines
                        // are recomputed from the rewritten lines first and the pruning acts on
                        // the refreshed state.
                        blRefresh1020109.RefreshOutdepot(pDb, bill_id);

                        //删除状态为0过单据结余数量为0的明细
                        bLCheckUpdateKpStock.DeleteOutdepotSubByNumsInZero(pDb, bill_id);

                    }

                    #endregion

                    #region 配额管理

                    // Purchase order (1021001, 3001008) in u_quota; the same check, update,
                    // refresh and prune sequence as the retail branch, with quota-specific
                    // methods.
                    if (menuId == 1021001 || menuId == 3001008)//采购订货
                    {



                        BLCheckUpdateKpStock bLCheckUpdateKpStock = new BLCheckUpdateKpStock(this.self.Params);//卡片库存

                        // Lower-case SQL against u_quota, again selecting every column although
                        // only chk_sure and emptiness are inspected.
                        DbObject items = pDb.QueryItem(@"select * from u_quota where id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });

                        if (items.IsEmpty())

                        {

                            this.self.ShowRaiseMessage("单据已删除，不允许此操作！");

                        }
                        // Approval is read from the same chk_sure column name across these
                        // document tables.
                        if (items.GetInt32("chk_sure") > 0)

                        {
                            this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                        }
                        // Rewrites the quota lines; the reference-based variant,
                        // UpdateQuotaSubRef, is used instead by RefUpdate.
                        bLCheckUpdateKpStock.UpdateQuotaSub(pDb, bill_id);

                        //刷新主体，明细

                        domain.BLRefreshSummary blRefreshApi1021001 = new domain.BLRefreshSummary();

                        // Refreshes the quota header and lines before DeleteQuotaSubByNumsInZero
                        // prunes lines left at zero.
                        blRefreshApi1021001.RefreshQuota(pDb, bill_id);

                        //删除状态为0过单据结余数量为0的明细
                        bLCheckUpdateKpStock.DeleteQuotaSubByNumsInZero(pDb, bill_id);

                    }

                    #endregion



                    #region 销售模块

                    // Sales order (1021002, 3001009) in u_sell; RefUpdate refuses these ids, but
                    // this entry point corrects them.
                    if (menuId == 1021002 || menuId == 3001009)//销售订货
                    {

                        BLCheckUpdateKpStock bLCheckUpdateKpStock = new BLCheckUpdateKpStock(this.self.Params);//卡片库存

                        // The same u_sell table is checked by BoxUpdate for both the allocation
                        // and the sales order menus.
                        DbObject items = pDb.QueryItem(@"select * from u_sell where id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });

                        if (items.IsEmpty())

                        {

                            this.self.ShowRaiseMessage("单据已删除，不允许此操作！");

                        }
                        if (items.GetInt32("chk_sure") > 0)

                        {
                            this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                        }
                        // Rewrites the sales order lines before RefreshSell recomputes the
                        // summaries.
                        bLCheckUpdateKpStock.UpdateSellSub(pDb, bill_id);

                        //刷新主体，明细

                        domain.BLRefreshSummary blRefreshApi1021002 = new domain.BLRefreshSummary();

                        // Refresh first, then DeleteSellSubByNumsInZero, matching the order used
                        // in every branch of this method.
                        blRefreshApi1021002.RefreshSell(pDb, bill_id);

                        //删除状态为0过单据结余数量为0的明细
                        bLCheckUpdateKpStock.DeleteSellSubByNumsInZero(pDb, bill_id);

                    }



                    #endregion



                    #region 门店管理

                    // Replenishment request (1022001, 3001017) stored in u_moveplan.
                    if (menuId == 1022001 || menuId == 3001017)//补货申请
                    {



                        BLCheckUpdateKpStock bLCheckUpdateKpStock = new BLCheckUpdateKpStock(this.self.Params);//卡片库存

                        // Both replenishment branches read the same u_moveplan table.
                        DbObject items = pDb.QueryItem(@"select * from u_moveplan where id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });

                        if (items.IsEmpty())

                        {

                            this.self.ShowRaiseMessage("单据已删除，不允许此操作！");

                        }
                        if (items.GetInt32("chk_sure") > 0)

                        {
                            this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                        }
                        // Shared with the batch replenishment branch below: both menus call
                        // UpdateMovePlanSub, RefreshMoveplan and DeleteMovePlanSubByNumsInZero.
                        bLCheckUpdateKpStock.UpdateMovePlanSub(pDb, bill_id);

                        //刷新主体，明细

                        domain.BLRefreshSummary blRefreshApi1022001 = new domain.BLRefreshSummary();

                        blRefreshApi1022001.RefreshMoveplan(pDb, bill_id);

                        //删除状态为0过单据结余数量为0的明细
                        bLCheckUpdateKpStock.DeleteMovePlanSubByNumsInZero(pDb, bill_id);

                    }



                    #endregion



                    #region 门店管理 (复制补货)

                    // Batch replenishment (1022002, 3001038) performs exactly the same steps as
                    // the replenishment request branch; only the menu ids differ.
                    if (menuId == 1022002 || menuId == 3001038)//批量补货
                    {



                        BLCheckUpdateKpStock bLCheckUpdateKpStock = new BLCheckUpdateKpStock(this.self.Params);//卡片库存

                        DbObject items = pDb.QueryItem(@"select * from u_moveplan where id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });

                        if (items.IsEmpty())

                        {

                            this.self.ShowRaiseMessage("单据已删除，不允许此操作！");

                        }
                        if (items.GetInt32("chk_sure") > 0)

                        {
                            this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                        }
                        // Same plan-line update as the replenishment request branch, applied to
                        // the same table.
                        bLCheckUpdateKpStock.UpdateMovePlanSub(pDb, bill_id);

                        //刷新主体，明细

                        domain.BLRefreshSummary blRefreshApi1022002 = new domain.BLRefreshSummary();

                        blRefreshApi1022002.RefreshMoveplan(pDb, bill_id);

                        //删除状态为0过单据结余数量为0的明细
                        bLCheckUpdateKpStock.DeleteMovePlanSubByNumsInZero(pDb, bill_id);

                    }

                    // Store transfer (1022003, 3001018) stored in u_move; the worker method is
                    // spelled UpdateMovesub with a lower-case s.
                    if (menuId == 1022003 || menuId == 3001018)//门店调货
                    {

                        BLCheckUpdateKpStock bLCheckUpdateKpStock = new BLCheckUpdateKpStock(this.self.Params); //卡片库存

                        DbObject items = pDb.QueryItem(@"select * from u_move where id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });

                        if (items.IsEmpty())

                        {

                            this.self.ShowRaiseMessage("单据已删除，不允许此操作！");

                        }
                        if (items.GetInt32("chk_sure") > 0)

                        {
                            this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                        }
                        // Rewrites the transfer lines; RefreshMove and DeleteMoveSubByNumsInZero
                        // follow in that order.
                        bLCheckUpdateKpStock.UpdateMovesub(pDb, bill_id);

                        //刷新主体，明细

                        domain.BLRefreshSummary blRefresh1022002 = new domain.BLRefreshSummary();

                        blRefresh1022002.RefreshMove(pDb, bill_id);

                        //删除状态为0过单据结余数量为0的明细
                        bLCheckUpdateKpStock.DeleteMoveSubByNumsInZero(pDb, bill_id);

                    }



                    // Franchisee sale is reached through three menu ids (1022005, 3001036,
                    // 3001039), all reading u_msell.
                    if (menuId == 1022005 || menuId == 3001036 || menuId == 3001039)//加盟商销售
                    {

                        BLCheckUpdateKpStock bLCheckUpdateKpStock = new BLCheckUpdateKpStock(this.self.Params);//卡片库存

                        DbObject items = pDb.QueryItem(@"select * from u_msell where id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });

                        if (items.IsEmpty())

                        {

                            this.self.ShowRaiseMessage("单据已删除，不允许此操作！");

                        }
                        if (items.GetInt32("chk_sure") > 0)

                        {
                            this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                        }
                        // Rewrites the u_msell lines before RefreshMsell recomputes the totals.
                        bLCheckUpdateKpStock.UpdateMSellsub(pDb, bill_id);

                        //刷新主体，明细

                        domain.BLRefreshSummary blRefresh1022005 = new domain.BLRefreshSummary();

                        blRefresh1022005.RefreshMsell(pDb, bill_id);

                        //删除状态为0过单据结余数量为0的明细
                        bLCheckUpdateKpStock.DeleteMSellSubByNumsInZero(pDb, bill_id);

                    }

                    #endregion



                    #region 客户管理



                    // Customer price change is reached through four ids (1023004, 2001012,
                    // 3001004, 3001015), all stored in u_outindentset.
                    if (menuId == 1023004 || menuId == 2001012 || menuId == 3001004 || menuId == 3001015)//客户变价单
                    {

                        BLCheckUpdateKpStock bLCheckUpdateKpStock = new BLCheckUpdateKpStock(this.self.Params);//卡片库存

                        DbObject items = pDb.QueryItem(@"select * from u_outindentset where id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });

                        if (items.IsEmpty())

                        {

                            this.self.ShowRaiseMessage("单据已删除，不允许此操作！");

                        }
                        if (items.GetInt32("chk_sure") > 0)

                        {
                            this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                        }
                        // Rewrites the price-change lines, then the document is refreshed and zero
                        // lines removed.
                        bLCheckUpdateKpStock.UpdateOutIndentSetSub(pDb, bill_id);

                        //刷新主体，明细

                        domain.BLRefreshSummary blRefresh1022002 = new domain.BLRefreshSummary();

                        blRefresh1022002.RefreshOutindentset(pDb, bill_id);

                        //删除状态为0过单据结余数量为0的明细
                        bLCheckUpdateKpStock.DeleteOutIndentSetSubByNumsInZero(pDb, bill_id);

                    }



                    #endregion

                }

            }

            // Returned whether or not a branch ran; the caller cannot tell from the response which
            // menu id matched.
            return response;

            #endregion



        }





        /// <summary>

        /// 公共业务模块-修正按目前库存明细

        /// </summary>

        /// <returns></returns>

        [ApiAttr("system.form.check.kstock.update", "业务单据按目前库存修正")]

        public CloudDataEntity KStockUpdate()

        {

            #region action

            // Left empty; callers learn of refusals only through ShowRaiseMessage.
            CloudDataEntity response = new CloudDataEntity();

            var bill_id = this.self.Get("id").Value;

            // Selects which of the four branches below runs; their id sets are disjoint.
            var menuId = this.self.Get("menuid").ToInt32();

            // The same VarIsEmpty check as StockUpdate, done before the connection opens.
            this.self.VarIsEmpty("单据编号", bill_id);

            // Unlike StockUpdate, there is no filter_index gate here; a matching menu id is enough
            // to run the update.
            using (DbBase pDb = this.self.GetDbBase())

            {

                #region 仓库管理

                // This branch recomputes the lines from the current stock and refreshes the
                // document, after refusing an approved document.
                if (menuId == 1021012)//配货调整
                {
                    // Only id and chk_sure are fetched, which is all the approval check needs;
                    // there is no emptiness check before GetInt32.
                    var items_jh = pDb.QueryItem("select id,chk_sure from u_selljh where id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items_jh.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    // This entry point uses BLCheckUpdateKmStock rather than the
                    // BLCheckUpdateKpStock worker of StockUpdate, although the trailing comment
                    // reads the same.
                    BLCheckUpdateKmStock bLCheckUpdateKmStock = new BLCheckUpdateKmStock(this.self.Params);//卡片库存



                    // Rewrites the allocation adjustment lines from current stock.
                    bLCheckUpdateKmStock.UpdateSellJhsub(pDb, bill_id);

                    //刷新主体，明细

                    domain.BLRefreshSummary blRefreshApi1020113 = new domain.BLRefreshSummary();

                    // Refreshes the u_selljh document; this method has no zero-line delete step
                    // after the refresh.
                    blRefreshApi1020113.RefreshSellJh(pDb, bill_id);

                }

                #endregion

                // Customer price change, listed under four ids, the same set StockUpdate uses for
                // u_outindentset.
                if (menuId == 1023004 || menuId == 2001012 || menuId == 3001015 || menuId == 3001004)//客户变价
                {


                    // Reads only the approval flag of the price-change header.
                    var items = pDb.QueryItem("select id,chk_sure from u_outindentset where id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });
                    // A positive chk_sure stops the correction with the approved-document message.
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }


                    BLCheckUpdateKmStock bLCheckUpdateKmStock = new BLCheckUpdateKmStock(this.self.Params);//卡片库存

                    // Recomputes the price-change lines with the current-stock worker; the method
                    // name uses lower-case casing, unlike the StockUpdate variant.
                    bLCheckUpdateKmStock.UpdateOutindentsetsub(pDb, bill_id);

                    //刷新主体，明细

                    domain.BLRefreshSummary blRefreshApi1023004 = new domain.BLRefreshSummary();

                    // Same refresh call as StockUpdate's price-change branch, so both corrections
                    // leave the header recomputed the same way.
                    blRefreshApi1023004.RefreshOutindentset(pDb, bill_id);

                }

                // Store transfer here also accepts 2001006, which StockUpdate does not route to
                // u_move.
                if (menuId == 1022003 || menuId == 2001006 || menuId == 3001018)//门店调货
                {


                    var items_move = pDb.QueryItem("select id,chk_sure from u_move where id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });
                    // Approval check on the u_move header before its lines change.
                    if (items_move.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }


                    BLCheckUpdateKmStock bLCheckUpdateKmStock = new BLCheckUpdateKmStock(this.self.Params);//卡片库存

                    // Current-stock rewrite of the transfer lines, then RefreshMove.
                    bLCheckUpdateKmStock.UpdateMovesub(pDb, bill_id);

                    //刷新主体，明细

                    domain.BLRefreshSummary blRefreshApi1022003 = new domain.BLRefreshSummary();

                    blRefreshApi1022003.RefreshMove(pDb, bill_id);

                }



                // Market sale accepts 1022005 and 2001008 here, a different id set from
                // StockUpdate's franchisee branch on the same table.
                if (menuId == 1022005 || menuId == 2001008)//市场销售
                {

                    var items_msell = pDb.QueryItem("select id,chk_sure from u_msell where id = @id",

                            new object[]

                            {

                                new { id = bill_id }

                            });
                    // Stops on an approved u_msell document before the lines are rewritten.
                    if (items_msell.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }


                    BLCheckUpdateKmStock bLCheckUpdateKmStock = new BLCheckUpdateKmStock(this.self.Params);//卡片库存

                    // Rewrites the u_msell lines from current stock before the refresh.
                    bLCheckUpdateKmStock.UpdateMsellsub(pDb, bill_id);

                    //刷新主体，明细

                    domain.BLRefreshSummary blRefreshApi1022005 = new domain.BLRefreshSummary();

                    blRefreshApi1022005.RefreshMsell(pDb, bill_id);

                }

            }

            // Empty response, as in the other entry points.
            return response;

            #endregion



        }

        #endregion



        #region 独立模块

        /// <summary>

        /// 独立模块-修正目标库存明细

        /// </summary>

        /// <returns></returns>

        [ApiAttr("system.form.check.mbstock.update", "业务单据目标库存修正")]

        public CloudDataEntity MStockUpdate()

        {

            #region action

            // Returned empty; this entry point reports nothing back.
            CloudDataEntity response = new CloudDataEntity();

            var bill_id = this.self.Get("id").Value;

            var menuId = this.self.Get("menuid").ToInt32();

            // Checked before the connection opens, as in StockUpdate and KStockUpdate.
            this.self.VarIsEmpty("单据编号", bill_id);

            // One connection for both the target-stock update and the refresh.
            using (DbBase pDb = this.self.GetDbBase())

            {



                #region 配额管理

                // Only the purchase order ids are handled; any other menu id returns without work.
                if (menuId == 1021001 || menuId == 3001008)//采购订货
                {

                    // Uses the target-stock worker, a third BLCheckUpdate class alongside the
                    // card-stock and current-stock ones.
                    BLCheckUpdateMBStock bLCheckUpdateMBStock = new BLCheckUpdateMBStock(this.self.Params);//目标库存

                    // The branch goes straight to the update without reading the quota header
                    // first.
                    bLCheckUpdateMBStock.UpdateQuotaSub(pDb, bill_id);

                    //刷新主体，明细

                    domain.BLRefreshSummary blRefreshApi1021001 = new domain.BLRefreshSummary();

                    // Recomputes the quota header and lines after the target-stock rewrite; no
                    // zero-line pruning follows here.
                    blRefreshApi1021001.RefreshQuota(pDb, bill_id);

                }

                #endregion

            }

            // Same empty response as the other entry points.
            return response;

            #endregion



        }

        #endregion



        #region 装箱



        /// <summary>

        /// 配额管理-修正装箱明细、装箱行号

        /// </summary>

        /// <returns></returns>

        [ApiAttr("system.form.check.box.update", "业务单据装箱修正")]

        public CloudDataEntity BoxUpdate()

        {

            #region action

            // Returned unchanged on every path, including the two early returns.
            CloudDataEntity response = new CloudDataEntity();

            // The id and menu are read inside the using block, so the connection is open before
            // validation runs.
            using (DbBase pDb = this.self.GetDbBase())

            {

                var bill_id = this.self.Get("id").Value;

                // Validation happens after the connection is obtained but before any query.
                this.self.CheckStringParams("单据编号", bill_id);

                // Routes to one of the packing branches; the ids tested are disjoint, so at most
                // one branch runs.
                var menuId = this.self.Get("menuid").ToInt32();
                #region 装箱
                // Allocation business (1021003, 3001010) packs through BLCheckUpdateSellpick and
                // returns immediately after.
                if (menuId == 1021003 || menuId == 3001010)//配货业务
                {
                    // Fully qualified type name; the worker is created before the approval check
                    // is read.
                    CALDATIX.System.BusinessLogic.formcheckupdate.BLCheckUpdateSellpick pick = new CALDATIX.System.BusinessLogic.formcheckupdate.BLCheckUpdateSellpick(this.self.Params);
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_sell where id = @id",

                           new object[]

                            {

                                new { id = bill_id }

                            });
                    // Reads approval from u_sell even though the branch concerns allocation menus.
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    // Rebuilds packing details and line numbers for the u_sell document.
                    pick.UpdateBox(pDb, bill_id);
                    // Early return, so the later menu checks are skipped for this id set.
                    return response;
                }



                // Sales order (1021002, 3001009) also reads u_sell but packs through
                // BLFormCheckUpdateTmBox instead of the pick worker.
                if (menuId == 1021002 || menuId == 3001009)//销售订货
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_sell where id = @id",

                          new object[]

                            {

                                new { id = bill_id }

                            });
                    // Stops on an approved sales order before UpdateSell runs.
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    // Packing rebuild for the sales order lines.
                    botm.UpdateSell(pDb, bill_id);
                    // Early return, as in the allocation branch.
                    return response;

                }

                // Purchase order menu 1020108 reads u_indepotplan; from here on the branches do
                // not return early and rely on disjoint ids instead.
                if (menuId == 1020108)//采购订货
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_indepotplan where id = @id",

                             new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    // Packing rebuild on the purchase plan.
                    botm.UpdateIndepotplan(pDb, bill_id);
                }



                // Purchase receipt (1020109) reads u_indepot, the table that RefUpdate's
                // difference helper also works on.
                if (menuId == 1020109)//采购入库
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_indepot where id = @id",

                           new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    // Packing rebuild on the receipt lines.
                    botm.UpdateIndepot(pDb, bill_id);
                }



                // Retail sale (1020111) reads u_outdepot.
                if (menuId == 1020111)//零售单
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_outdepot where id = @id",

                           new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    // Packing rebuild on the retail sale lines.
                    botm.UpdateOutdepot(pDb, bill_id);
                }
                // Customer order under three ids, stored in u_outindentsq.
                if (menuId == 1023001 || menuId == 3001012 || menuId == 3001003)//客户定单
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_outindentsq where id = @id",

                          new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    // UpdateOutindentsq is also called by the 1023002 and 2001011 branches below,
                    // so all five ids share one packing routine.
                    botm.UpdateOutindentsq(pDb, bill_id);
                }
                // A second customer order branch with its own id but identical steps and table.
                if (menuId == 1023002)//客户定单
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_outindentsq where id = @id",

                          new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    // Same packing routine as the branch above.
                    botm.UpdateOutindentsq(pDb, bill_id);
                }

                // Customer price change here takes only 1023004 and 3001004; 2001012 has its own
                // branch further down.
                if (menuId == 1023004 || menuId == 3001004)//客户变价单
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_outindentset where id = @id",

                           new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    // Packing rebuild for u_outindentset; the 2001012 branch calls the same
                    // method.
                    botm.UpdateOutindentset(pDb, bill_id);
                }

                // Store transfer (1022003, 3001018) in u_move; 2001006 below calls the same
                // UpdateMoveset.
                if (menuId == 1022003 || menuId == 3001018)//门店调货
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_move where id = @id",

                         new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    // Packing rebuild for the transfer lines.
                    botm.UpdateMoveset(pDb, bill_id);
                }

                // Market sale 1022005 in u_msell; 2001008 below reaches the same UpdateMsellset.
                if (menuId == 1022005)//市场销售
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_msell where id = @id",

                        new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    // Packing rebuild for the market sale lines.
                    botm.UpdateMsellset(pDb, bill_id);
                }

                // Allocation adjustment (1021012) in u_selljh uses the pick worker's UpdateJhBox,
                // not the TmBox worker.
                if (menuId == 1021012)//配货调整
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_selljh where id = @id",

                                new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }
                    // Created after the approval check here, the reverse order of the allocation
                    // branch above.
                    CALDATIX.System.BusinessLogic.formcheckupdate.BLCheckUpdateSellpick pick = new CALDATIX.System.BusinessLogic.formcheckupdate.BLCheckUpdateSellpick(this.self.Params);
                    // Rebuilds packing for the u_selljh document.
                    pick.UpdateJhBox(pDb, bill_id);



                }

                // Distribution adjustment (1020113) reads u_inventory, whose approval column is
                // chksure_flag instead of chk_sure.
                if (menuId == 1020113)//配送调整
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chksure_flag from u_inventory where id = @id", new { id = bill_id });
                    // The flag is compared with zero in the same way as chk_sure elsewhere; the
                    // query above passes a bare anonymous object rather than an object array.
                    if (items.GetInt32("chksure_flag") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }
                    // Inventory packing is handled by UpdateInventoryBox.
                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    botm.UpdateInventoryBox(pDb, bill_id);
                }


                // Customer order under menu 2001011 repeats the u_outindentsq check and routine.
                if (menuId == 2001011)//客户定单
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_outindentsq where id = @id",

                        new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    botm.UpdateOutindentsq(pDb, bill_id);
                }

                // Price change under 2001012 repeats the u_outindentset steps of the 1023004
                // branch.
                if (menuId == 2001012)//客户变价单
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_outindentset where id = @id",

                        new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    botm.UpdateOutindentset(pDb, bill_id);
                }



                // Store price change (2001006) is handled on u_move with the transfer packing
                // routine.
                if (menuId == 2001006)//门店调价
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_move where id = @id",

                        new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    botm.UpdateMoveset(pDb, bill_id);
                }

                // Market price change (2001008) is handled on u_msell with the market sale packing
                // routine.
                if (menuId == 2001008)//市场调价
                {
                    //查单据是否审核
                    DbObject items = pDb.QueryItem("select id,chk_sure from u_msell where id = @id",

                        new object[]

                            {

                                new { id = bill_id }

                            });
                    if (items.GetInt32("chk_sure") > 0)
                    {
                        this.self.ShowRaiseMessage("单据已审核，不允许此操作！");
                    }

                    BLFormCheckUpdateTmBox botm = new BLFormCheckUpdateTmBox(this.self.Params);
                    botm.UpdateMsellset(pDb, bill_id);
                }

                #endregion
            }


            // Reached by every branch except the two that return early, and by unmatched menu ids.
            return response;



            #endregion

        }


        #endregion

        #region 采购订货差异单

        /// <summary>
        /// 采购订货差异单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        private CloudDataEntity EditQuotaRefIndentDif(DbBase db, string bill_id)
        {
            #region action

            // Built with Tag set to 0, but RefUpdate ignores the returned entity.
            var response = new CloudDataEntity();

            // The card-stock worker is created from the request parameters, so filters carried in
            // Params reach it.
            BLCheckUpdateKpStock bLCheckUpdateKpStock = new BLCheckUpdateKpStock(this.self.Params);//卡片库存

            // Reference-based rewrite of the quota lines, distinct from the plain UpdateQuotaSub
            // used by StockUpdate.
            bLCheckUpdateKpStock.UpdateQuotaSubRef(db, bill_id);

            //刷新主体，明细

            domain.BLRefreshSummary blRefresh = new domain.BLRefreshSummary();

            // The refresh comes before the zero-line delete so totals are recomputed from the
            // rewritten lines first.
            blRefresh.RefreshQuota(db, bill_id);

            //删除状态为0过单据结余数量为0的明细
            bLCheckUpdateKpStock.DeleteQuotaSubByNumsInZero(db, bill_id);

            // Tag 0 is set on success; no other Tag value is produced in this method.
            response.Tag = 0;

            return response;

            #endregion

        }
        #endregion

        #region 采购入库差异单


        /// <summary>
        /// 采购入库差异单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        private CloudDataEntity EditIndepotRefIndepotplanDif(DbBase db, string bill_id)
        {
            #region action

            // Result entity with Tag 0; the caller returns its own response instead.
            var response = new CloudDataEntity();

            BLCheckUpdateKpStock bLCheckUpdateKpStock = new BLCheckUpdateKpStock(this.self.Params);//卡片库存

            // Rewrites the receipt lines against the plan and returns the lines that form the
            // difference; the list drives the optional new receipt below.
            var l_ref_items = bLCheckUpdateKpStock.UpdateIndepotSubRef(db, bill_id);//更新入库单
            // The new difference receipt is made only when filter_new converts to true; otherwise
            // only the original receipt is rewritten, refreshed and pruned.
            if (this.self.Get("filter_new").ToBool())
            {
                #region 计算新入库单
                // An empty difference list creates no new receipt even when filter_new is set.
                if (l_ref_items.Count > 0)
                {
                    DSIndepot dSIndepot = new DSIndepot(this.self.Params);

                    // The original header is read before AddForIndepot so its code can go into the
                    // new receipt's remark.
                    var itm = dSIndepot.GetIndepotItem(db, bill_id);
                    // Creates the new receipt from the original one and returns its id, used for
                    // the lines, the header update and the refresh that follow.
                    var ref_id_new = dSIndepot.AddForIndepot(db, bill_id);

                    // Each returned difference line is copied under the new receipt id.
                    foreach (var sub_itm in l_ref_items)
                    {
                        dSIndepot.AddSubForCloth(db, sub_itm, ref_id_new);
                    }
                    // Marks the new receipt's source as 差异入库 and its remark with the original
                    // code; for an original code RK001 the remark reads 入库单[RK001]差异入库.
                    bLCheckUpdateKpStock.UpdateIndepot(db, new { source = "差异入库", remark = string.Format("入库单[{0}]差异入库", itm.GetString("code")) }, ref_id_new);

                    domain.BLRefreshSummary blRefreshNew = new domain.BLRefreshSummary();

                    // Recomputes the new receipt's summaries after its lines exist; doing it
                    // before the loop would total an empty receipt.
                    blRefreshNew.RefreshIndepot(db, ref_id_new);

                }
                #endregion
            }
            //刷新主体，明细

            domain.BLRefreshSummary blRefresh = new domain.BLRefreshSummary();


            // The original receipt is refreshed whether or not a new receipt was created.
            blRefresh.RefreshIndepot(db, bill_id);

            //删除状态为0过单据结余数量为0的明细
            bLCheckUpdateKpStock.DeleteIndepotSubByNumsInZero(db, bill_id);

            // Set only after both receipts are refreshed and the zero lines pruned.
            response.Tag = 0;

            return response;

            #endregion

        }

        #endregion



        #region 销售单差异单

        /// <summary>

        /// 销售单差异单

        /// </summary>

        /// <param name="db"></param>

        /// <param name="bill_id"></param>

        /// <returns></returns>

        private CloudDataEntity EditSellRefQuotaDif(DbBase db, string bill_id)

        {

            #region action

            var response = new CloudDataEntity();

            // The data-access object supplies both the source queries and the delete, insert and
            // header-update statements for the sales order.
            DAFormCheckUpdate dAFormCheckUpdate = new DAFormCheckUpdate();



            // Every read, delete, insert and the header update below run between BeginTransaction
            // and Commit on this connection.
            db.BeginTransaction();



            // One row per style, carrying the style-level prices and the summed amount columns
            // added into the header totals.
            var items_js = dAFormCheckUpdate.GetInsertSellRefQuotaStyle(db, bill_id);

            // The detail rows are read before the delete, so anything they draw from the current
            // lines is captured before those lines are removed.
            var items_jb = dAFormCheckUpdate.GetInsertSellRefQuotaSub(db, bill_id);

            //删除明细

            int resStyleDelete = dAFormCheckUpdate.DeleteSellSub(db, bill_id);

            //删除颜色表

            int upStyleDelete = dAFormCheckUpdate.DeleteSellStyle(db, bill_id);



            // Totals start at zero, so a source with no style rows writes zeros to the header.
            int j_nums = 0;//款数量

            decimal j_spsums = 0;//适派金额

            decimal j_jcsums = 0;//进货金额

            decimal j_xpsums = 0;//线牌价金额

            decimal j_jpsums = 0;//经营价金额



            // One-based counter that numbers the new style rows in read order.
            int iStyle = 0;

            foreach (var item in items_js)

            {
                // Incremented before use, so the first style gets number 1.
                iStyle++;

                #region 计算新增颜色代码

                // Five-digit zero template for the line code.
                var lineId = "00000";

                // Numbers longer than five digits are used as they stand: 123456 gives L123456.
                if (iStyle.ToString().Length > lineId.Length)

                {

                    lineId = iStyle.ToString();

                }

                else

                {

                    // Left-pads with zeros to five digits: iStyle 7 keeps "0000" and appends "7",
                    // giving line_id L00007; iStyle 42 gives L00042.
                    lineId = lineId.Substring(0, lineId.Length - iStyle.ToString().Length) + iStyle.ToString();

                }

                #endregion



                // A new id per style row; the detail rows inserted below point to it through their
                // style_id column.
                var styleId = this.self.NewId;



                #region 插入颜色表

                // The inserted style row keeps the source style_id and prices, while its own id is
                // the new styleId.
                var response_sellStyleInsert = dAFormCheckUpdate.InsertSellStyle(db,

                        new

                        {

                            id = styleId,

                            code = bill_id,

                            line_id = "L" + lineId,

                            style_id = item.GetString("style_id"),

                            nums = item.GetInt32("nums"),

                            j_cost = item.GetDecimal("j_cost"),

                            j_price = item.GetDecimal("j_price"),

                            x_price = item.GetDecimal("x_price"),

                            discount = item.GetDecimal("discount"),

                            s_price = item.GetDecimal("s_price")

                        });

                #endregion



                #region 插入型体代码表

                // The full detail list is scanned for each style, so the work grows with styles
                // times detail rows.
                foreach (var item_b in items_jb)

                {

                    // Detail rows are matched to the current style by the source style_id; a
                    // detail row whose style_id matches no style row is not reinserted.
                    if (item.GetString("style_id") == item_b.GetString("style_id"))

                    {

                        // Each matched detail row gets a new id and is linked to the new style row
                        // through styleId rather than to the source style.
                        var response_upStyleDelete = dAFormCheckUpdate.InsertSellSub(db,

                           new

                           {

                               id = this.self.NewId,

                               code = bill_id,

                               style_id = styleId,

                               clothing_id = item_b.GetString("clothing_id"),

                               nums = item_b.GetInt32("nums"),

                               j_cost = item_b.GetDecimal("j_cost"),

                               j_price = item_b.GetDecimal("j_price"),

                               x_price = item_b.GetDecimal("x_price"),

                               discount = item_b.GetDecimal("discount"),

                               s_price = item_b.GetDecimal("s_price")

                           });

                    }

                }

                #endregion



                // Quantities and amounts are summed from the style rows, not from the detail rows.
                j_nums += item.GetInt32("nums");//款数量

                j_spsums += item.GetDecimal("spsums");//适派金额

                j_jcsums += item.GetDecimal("jcsums");//进货金额

                j_xpsums += item.GetDecimal("xpsums");//线牌价金额

                j_jpsums += item.GetDecimal("jpsums");//经营价金额

            }

            // Writes the summed totals to the sales order header identified by bill_id.
            var res = dAFormCheckUpdate.EditSellMain(db, new

            {

                nums = j_nums,

                spsums = j_spsums,

                jcsums = j_jcsums,

                xpsums = j_xpsums,

                jpsums = j_jpsums

            }, new

            {

                bill_id = bill_id

            });

            // Commits the deletes, inserts and header update together.
            db.Commit();



            // Tag 0 is set after the commit.
            response.Tag = 0;

            return response;

            #endregion

        }

        #endregion



        #region 客户订货差异单



        /// <summary>

        /// 客户订货差异单

        /// </summary>

        /// <param name="db"></param>

        /// <param name="bill_id"></param>

        /// <returns></returns>

        public CloudDataEntity EditOutIndentChkRefSqDif(DbBase db, string bill_id)

        {

            #region action

            var response = new CloudDataEntity();

            // Same rebuild pattern as the sales order helper, applied to the customer order check
            // tables.
            DAFormCheckUpdate dAFormCheckUpdate = new DAFormCheckUpdate();



            // The reads, deletes, inserts and header update share one transaction, committed at
            // the end.
            db.BeginTransaction();



            // Style and detail sources are fetched before the existing customer order lines are
            // deleted.
            var items_js = dAFormCheckUpdate.GetInsertOutIndentChkRefSqStyle(db, bill_id);

            var items_jb = dAFormCheckUpdate.GetInsertOutIndentChkRefSqSub(db, bill_id);

            //删除明细

            int resStyleDelete = dAFormCheckUpdate.DeleteOutIndentChkSub(db, bill_id);

            //删除颜色表

            int upStyleDelete = dAFormCheckUpdate.DeleteOutIndentChkStyle(db, bill_id);



            int j_nums = 0;//款数量

            decimal j_spsums = 0;//适派金额

            decimal j_jcsums = 0;//进货金额

            decimal j_xpsums = 0;//线牌价金额

            decimal j_jpsums = 0;//经营价金额



            int iStyle = 0;

            // One new style row per source style row, numbered from 1.
            foreach (var item in items_js)

            {
                iStyle++;

                #region 计算新增颜色代码

                var lineId = "00000";

                if (iStyle.ToString().Length > lineId.Length)

                {

                    lineId = iStyle.ToString();

                }

                else

                {

                    // Five-digit zero padding: the third style becomes L00003.
                    lineId = lineId.Substring(0, lineId.Length - iStyle.ToString().Length) + iStyle.ToString();

                }

                #endregion



                // New style id, used as the parent key of the matching detail rows.
                var styleId = this.self.NewId;



                #region 插入颜色表

                var response_sellStyleInsert = dAFormCheckUpdate.InsertOutIndentChkStyle(db,

                        new

                        {

                            id = styleId,

                            code = bill_id,

                            line_id = "L" + lineId,

                            style_id = item.GetString("style_id"),

                            nums = item.GetInt32("nums"),

                            j_cost = item.GetDecimal("j_cost"),

                            j_price = item.GetDecimal("j_price"),

                            x_price = item.GetDecimal("x_price"),

                            discount = item.GetDecimal("discount"),

                            s_price = item.GetDecimal("s_price")

                        });

                #endregion



                #region 插入型体代码表

                foreach (var item_b in items_jb)

                {

                    // Detail rows attach to this style when their source style_id matches.
                    if (item.GetString("style_id") == item_b.GetString("style_id"))

                    {

                        var response_upStyleDelete = dAFormCheckUpdate.InsertOutIndentChkSub(db,

                           new

                           {

                               id = this.self.NewId,

                               code = bill_id,

                               style_id = styleId,

                               clothing_id = item_b.GetString("clothing_id"),

                               nums = item_b.GetInt32("nums"),

                               j_cost = item_b.GetDecimal("j_cost"),

                               j_price = item_b.GetDecimal("j_price"),

                               x_price = item_b.GetDecimal("x_price"),

                               discount = item_b.GetDecimal("discount"),

                               s_price = item_b.GetDecimal("s_price")

                           });

                    }

                }

                #endregion



                // Header totals accumulate from the style rows.
                j_nums += item.GetInt32("nums");//款数量

                j_spsums += item.GetDecimal("spsums");//适派金额

                j_jcsums += item.GetDecimal("jcsums");//进货金额

                j_xpsums += item.GetDecimal("xpsums");//线牌价金额

                j_jpsums += item.GetDecimal("jpsums");//经营价金额

            }

            // Writes the totals to the customer order header keyed by bill_id.
            var res = dAFormCheckUpdate.EditOutIndentChkMain(db, new

            {

                nums = j_nums,

                spsums = j_spsums,

                jcsums = j_jcsums,

                xpsums = j_xpsums,

                jpsums = j_jpsums

            }, new

            {

                bill_id = bill_id

            });

            // Commits the whole rebuild.
            db.Commit();



            response.Tag = 0;

            return response;

            #endregion

        }



        #endregion



        #region 客户调货差异单



        /// <summary>

        /// 客户调货差异单

        /// </summary>

        /// <param name="db"></param>

        /// <param name="bill_id"></param>

        /// <returns></returns>

        public CloudDataEntity EditOutIndentSetRefChkDif(DbBase db, string bill_id)

        {

            #region action

            var response = new CloudDataEntity();

            DAFormCheckUpdate dAFormCheckUpdate = new DAFormCheckUpdate();



            db.BeginTransaction();



            // Sources for the customer transfer rebuild, read before the old lines are deleted.
            var items_js = dAFormCheckUpdate.GetInsertOutIndentSetRefChkStyle(db, bill_id);

            var items_jb = dAFormCheckUpdate.GetInsertOutIndentSetRefChkSub(db, bill_id);

            //删除明细

            int resStyleDelete = dAFormCheckUpdate.DeleteOutIndentSetSub(db, bill_id);

            //删除颜色表

            int upStyleDelete = dAFormCheckUpdate.DeleteOutIndentSetStyle(db, bill_id);



            int j_nums = 0;//款数量

            decimal j_spsums = 0;//适派金额

            decimal j_jcsums = 0;//进货金额

            decimal j_xpsums = 0;//线牌价金额

            decimal j_jpsums = 0;//经营价金额



            int iStyle = 0;

            // Same numbering and insert loop as the other rebuild helpers, against the
            // outindentset tables.
            foreach (var item in items_js)

            {
                iStyle++;

                #region 计算新增颜色代码

                var lineId = "00000";

                if (iStyle.ToString().Length > lineId.Length)

                {

                    lineId = iStyle.ToString();

                }

                else

                {

                    // Zero-padded line code: style 12 becomes L00012.
                    lineId = lineId.Substring(0, lineId.Length - iStyle.ToString().Length) + iStyle.ToString();

                }

                #endregion



                var styleId = this.self.NewId;



                #region 插入颜色表

                var response_sellStyleInsert = dAFormCheckUpdate.InsertOutIndentSetStyle(db,

                        new

                        {

                            id = styleId,

                            code = bill_id,

                            line_id = "L" + lineId,

                            style_id = item.GetString("style_id"),

                            nums = item.GetInt32("nums"),

                            j_cost = item.GetDecimal("j_cost"),

                            j_price = item.GetDecimal("j_price"),

                            x_price = item.GetDecimal("x_price"),

                            discount = item.GetDecimal("discount"),

                            s_price = item.GetDecimal("s_price")

                        });

                #endregion



                #region 插入型体代码表

                foreach (var item_b in items_jb)

                {

                    // Detail rows for this style are selected by matching style_id and relinked to
                    // the new style row.
                    if (item.GetString("style_id") == item_b.GetString("style_id"))

                    {

                        var response_upStyleDelete = dAFormCheckUpdate.InsertOutIndentSetSub(db,

                           new

                           {

                               id = this.self.NewId,

                               code = bill_id,

                               style_id = styleId,

                               clothing_id = item_b.GetString("clothing_id"),

                               nums = item_b.GetInt32("nums"),

                               j_cost = item_b.GetDecimal("j_cost"),

                               j_price = item_b.GetDecimal("j_price"),

                               x_price = item_b.GetDecimal("x_price"),

                               discount = item_b.GetDecimal("discount"),

                               s_price = item_b.GetDecimal("s_price")

                           });

                    }

                }

                #endregion



                j_nums += item.GetInt32("nums");//款数量

                j_spsums += item.GetDecimal("spsums");//适派金额

                j_jcsums += item.GetDecimal("jcsums");//进货金额

                j_xpsums += item.GetDecimal("xpsums");//线牌价金额

                j_jpsums += item.GetDecimal("jpsums");//经营价金额

            }

            // Transfer header totals are replaced with the sums from the style rows.
            var res = dAFormCheckUpdate.EditOutIndentSetMain(db, new

            {

                nums = j_nums,

                spsums = j_spsums,

                jcsums = j_jcsums,

                xpsums = j_xpsums,

                jpsums = j_jpsums

            }, new

            {

                bill_id = bill_id

            });

            // Commits the transfer rebuild.
            db.Commit();



            response.Tag = 0;

            return response;

            #endregion

        }

        #endregion



        #region 门店调出差异单



        /// <summary>

        /// 门店调出差异单

        /// </summary>

        /// <param name="db"></param>

        /// <param name="bill_id"></param>

        /// <returns></returns>

        public CloudDataEntity EditMoveRefMovePlanDif(DbBase db, string bill_id)

        {

            #region action

            var response = new CloudDataEntity();

            DAFormCheckUpdate dAFormCheckUpdate = new DAFormCheckUpdate();



            db.BeginTransaction();



            // Sources for the store transfer rebuild, taken from the move plan side and read
            // before the u_move lines are deleted.
            var items_js = dAFormCheckUpdate.GetInsertMoveRefMovePlanStyle(db, bill_id);

            var items_jb = dAFormCheckUpdate.GetInsertMoveRefMovePlanSub(db, bill_id);

            //删除明细

            int resStyleDelete = dAFormCheckUpdate.DeleteMoveSub(db, bill_id);

            //删除颜色表

            int upStyleDelete = dAFormCheckUpdate.DeleteMoveStyle(db, bill_id);



            int j_nums = 0;//款数量

            decimal j_spsums = 0;//适派金额

            decimal j_jcsums = 0;//进货金额

            decimal j_xpsums = 0;//线牌价金额

            decimal j_jpsums = 0;//经营价金额



            int iStyle = 0;

            foreach (var item in items_js)

            {
                iStyle++;

                #region 计算新增颜色代码

                var lineId = "00000";

                if (iStyle.ToString().Length > lineId.Length)

                {

                    lineId = iStyle.ToString();

                }

                else

                {

                    // Five-digit padding; numbers of six digits or more are used unpadded.
                    lineId = lineId.Substring(0, lineId.Length - iStyle.ToString().Length) + iStyle.ToString();

                }

                #endregion



                var styleId = this.self.NewId;



                #region 插入颜色表

                var response_sellStyleInsert = dAFormCheckUpdate.InsertMoveStyle(db,

                        new

                        {

                            id = styleId,

                            code = bill_id,

                            line_id = "L" + lineId,

                            style_id = item.GetString("style_id"),

                            nums = item.GetInt32("nums"),

                            j_cost = item.GetDecimal("j_cost"),

                            j_price = item.GetDecimal("j_price"),

                            x_price = item.GetDecimal("x_price"),

                            discount = item.GetDecimal("discount"),

                            s_price = item.GetDecimal("s_price")

                        });

                #endregion



                #region 插入型体代码表

                foreach (var item_b in items_jb)

                {

                    // Matching by source style_id links detail rows to the freshly inserted style
                    // row.
                    if (item.GetString("style_id") == item_b.GetString("style_id"))

                    {

                        var response_upStyleDelete = dAFormCheckUpdate.InsertMoveSub(db,

                           new

                           {

                               id = this.self.NewId,

                               code = bill_id,

                               style_id = styleId,

                               clothing_id = item_b.GetString("clothing_id"),

                               nums = item_b.GetInt32("nums"),

                               j_cost = item_b.GetDecimal("j_cost"),

                               j_price = item_b.GetDecimal("j_price"),

                               x_price = item_b.GetDecimal("x_price"),

                               discount = item_b.GetDecimal("discount"),

                               s_price = item_b.GetDecimal("s_price")

                           });

                    }

                }

                #endregion



                j_nums += item.GetInt32("nums");//款数量

                j_spsums += item.GetDecimal("spsums");//适派金额

                j_jcsums += item.GetDecimal("jcsums");//进货金额

                j_xpsums += item.GetDecimal("xpsums");//线牌价金额

                j_jpsums += item.GetDecimal("jpsums");//经营价金额

            }

            // Store transfer header totals are replaced from the summed style rows.
            var res = dAFormCheckUpdate.EditMoveMain(db, new

            {

                nums = j_nums,

                spsums = j_spsums,

                jcsums = j_jcsums,

                xpsums = j_xpsums,

                jpsums = j_jpsums

            }, new

            {

                bill_id = bill_id

            });

            // Commits the store transfer rebuild.
            db.Commit();



            response.Tag = 0;

            return response;

            #endregion

        }

        #endregion



        #region 市场销售差异单



        /// <summary>

        /// 市场销售差异单

        /// </summary>

        /// <param name="db"></param>

        /// <param name="bill_id"></param>

        /// <returns></returns>

        public CloudDataEntity EditMSellRefMovePlanDif(DbBase db, string bill_id)

        {

            #region action

            var response = new CloudDataEntity();

            DAFormCheckUpdate dAFormCheckUpdate = new DAFormCheckUpdate();



            db.BeginTransaction();



            // Sources for the market sale rebuild, read before its lines are deleted.
            var items_js = dAFormCheckUpdate.GetInsertMSellRefMovePlanStyle(db, bill_id);

            var items_jb = dAFormCheckUpdate.GetInsertMSellRefMovePlanSub(db, bill_id);

            //删除明细

            int resStyleDelete = dAFormCheckUpdate.DeleteMSellSub(db, bill_id);

            //删除颜色表

            int upStyleDelete = dAFormCheckUpdate.DeleteMSellStyle(db, bill_id);



            int j_nums = 0;//款数量

            decimal j_spsums = 0;//适派金额

            decimal j_jcsums = 0;//进货金额

            decimal j_xpsums = 0;//线牌价金额

            decimal j_jpsums = 0;//经营价金额



            int iStyle = 0;

            foreach (var item in items_js)

            {
                iStyle++;

                #region 计算新增颜色代码

                var lineId = "00000";

                if (iStyle.ToString().Length > lineId.Length)

                {

                    lineId = iStyle.ToString();

                }

                else

                {

                    // Line codes run L00001, L00002 and so on in read order.
                    lineId = lineId.Substring(0, lineId.Length - iStyle.ToString().Length) + iStyle.ToString();

                }

                #endregion



                var styleId = this.self.NewId;



                #region 插入颜色表

                var response_mSellStyleInsert = dAFormCheckUpdate.InsertMSellStyle(db,

                        new

                        {

                            id = styleId,

                            code = bill_id,

                            line_id = "L" + lineId,

                            style_id = item.GetString("style_id"),

                            nums = item.GetInt32("nums"),

                            j_cost = item.GetDecimal("j_cost"),

                            j_price = item.GetDecimal("j_price"),

                            x_price = item.GetDecimal("x_price"),

                            discount = item.GetDecimal("discount"),

                            s_price = item.GetDecimal("s_price")

                        });

                #endregion



                #region 插入型体代码表

                foreach (var item_b in items_jb)

                {

                    // Detail rows are attached per style by matching style_id.
                    if (item.GetString("style_id") == item_b.GetString("style_id"))

                    {

                        var response_upStyleDelete = dAFormCheckUpdate.InsertMSellSub(db,

                           new

                           {

                               id = this.self.NewId,

                               code = bill_id,

                               style_id = styleId,

                               clothing_id = item_b.GetString("clothing_id"),

                               nums = item_b.GetInt32("nums"),

                               j_cost = item_b.GetDecimal("j_cost"),

                               j_price = item_b.GetDecimal("j_price"),

                               x_price = item_b.GetDecimal("x_price"),

                               discount = item_b.GetDecimal("discount"),

                               s_price = item_b.GetDecimal("s_price")

                           });

                    }

                }

                #endregion



                j_nums += item.GetInt32("nums");//款数量

                j_spsums += item.GetDecimal("spsums");//适派金额

                j_jcsums += item.GetDecimal("jcsums");//进货金额

                j_xpsums += item.GetDecimal("xpsums");//线牌价金额

                j_jpsums += item.GetDecimal("jpsums");//经营价金额

            }

            // Market sale header totals are replaced from the style sums.
            var res = dAFormCheckUpdate.EditMSellMain(db, new

            {

                nums = j_nums,

                spsums = j_spsums,

                jcsums = j_jcsums,

                xpsums = j_xpsums,

                jpsums = j_jpsums

            }, new

            {

                bill_id = bill_id

            });

            // Commits the market sale rebuild.
            db.Commit();



            response.Tag = 0;

            return response;

            #endregion

        }

        #endregion



        #region 销售装箱差异单



        /// <summary>

        /// 销售装箱差异单

        /// </summary>

        /// <param name="db"></param>

        /// <param name="bill_id"></param>

        /// <returns></returns>

        private CloudDataEntity EditSellBoxDif(DbBase db, string bill_id)

        {

            #region action

            // Tag 0 is returned once the packing rebuild commits.
            var response = new CloudDataEntity();



            DAFormCheckUpdate dAFormCheckUpdate = new DAFormCheckUpdate();

            // Unlike the other rebuild helpers, the old lines are deleted before the box rows are
            // read, inside the same transaction.
            db.BeginTransaction();

            //删除明细

            int resStyleDelete = dAFormCheckUpdate.DeleteSellSub(db, bill_id);

            //删除颜色表

            int upStyleDelete2 = dAFormCheckUpdate.DeleteSellStyle(db, bill_id);





            // Box style rows are fetched after the delete, so they must not depend on the sales
            // lines just removed.
            var ditms_box = dAFormCheckUpdate.GetInsertSellBoxStyle(db, bill_id);



            int j_nums = 0;//款数量

            decimal j_spsums = 0;//适派金额

            decimal j_jcsums = 0;//进货金额

            decimal j_xpsums = 0;//线牌价金额

            decimal j_jpsums = 0;//经营价金额



            // A null or empty result skips the loop, and the header is then written with zero
            // totals.
            if (ditms_box != null && ditms_box.Count > 0)

            {

                // Counter for the five-digit line code, starting at 1.
                int iStyle = 0;

                foreach (var box_item in ditms_box)

                {

                    iStyle++;

                    #region 计算新增颜色代码

                    var lineId = "00000";

                    if (iStyle.ToString().Length > lineId.Length)

                    {

                        lineId = iStyle.ToString();

                    }

                    else

                    {

                        // Zero padding as elsewhere: the ninth style becomes L00009.
                        lineId = lineId.Substring(0, lineId.Length - iStyle.ToString().Length) + iStyle.ToString();

                    }

                    #endregion



                    var styleId = this.self.NewId;



                    #region 插入颜色表

                    // The style row takes its code from the box row rather than from bill_id.
                    var response_sellStyleInsert = dAFormCheckUpdate.InsertSellStyle(db,

                        new

                        {

                            id = styleId,

                            code = box_item.GetString("code"),

                            line_id = "L" + lineId,

                            style_id = box_item.GetString("style_id"),

                            nums = box_item.GetInt32("nums"),

                            j_cost = box_item.GetDecimal("j_cost"),

                            j_price = box_item.GetDecimal("j_price"),

                            x_price = box_item.GetDecimal("x_price"),

                            discount = box_item.GetDecimal("discount"),

                            s_price = box_item.GetDecimal("s_price")

                        });

                    #endregion



                    // Totals are added before the detail rows are inserted; the order does not
                    // change the sums.
                    j_nums += box_item.GetInt32("nums");//款数量

                    j_spsums += box_item.GetDecimal("spsums");//适派金额

                    j_jcsums += box_item.GetDecimal("jcsums");//进货金额

                    j_xpsums += box_item.GetDecimal("xpsums");//线牌价金额

                    j_jpsums += box_item.GetDecimal("jpsums");//经营价金额



                    #region 插入型体代码表



                    // Detail rows are queried per style by bill_id and style_id, one query per box
                    // style instead of one scan of a shared list.
                    var ditms_box_sub = dAFormCheckUpdate.GetInsertSellBoxSub(db, bill_id, box_item.GetString("style_id"));

                    // A style with no box detail rows keeps its inserted style row but gets no
                    // detail lines.
                    if (ditms_box_sub != null && ditms_box_sub.Count > 0)

                    {

                        foreach (var boxsub_item in ditms_box_sub)

                        {

                            // Each box detail row gets a new id, its own code column, and the new
                            // styleId as parent.
                            var response_upStyleDelete = dAFormCheckUpdate.InsertSellSub(db,

                           new

                           {

                               id = this.self.NewId,

                               code = boxsub_item.GetString("code"),

                               style_id = styleId,

                               clothing_id = boxsub_item.GetString("clothing_id"),

                               nums = boxsub_item.GetInt32("nums"),

                               j_cost = boxsub_item.GetDecimal("j_cost"),

                               j_price = boxsub_item.GetDecimal("j_price"),

                               x_price = boxsub_item.GetDecimal("x_price"),

                               discount = boxsub_item.GetDecimal("discount"),

                               s_price = boxsub_item.GetDecimal("s_price")

                           });



                        }

                    }

                    #endregion

                }

            }



            // Writes the summed totals to the sales header keyed by bill_id.
            var res = dAFormCheckUpdate.EditSellMain(db, new

            {

                nums = j_nums,

                spsums = j_spsums,

                jcsums = j_jcsums,

                xpsums = j_xpsums,

                jpsums = j_jpsums

            }, new

            {

                bill_id = bill_id

            });

            // Commits the deletes, box inserts and header update together.
            db.Commit();



            response.Tag = 0;

            // Returns the Tag 0 entity after the commit.
            return response;

            #endregion

        }

        #endregion

    }

}
