/*
 * Applies a new discount or unit price to one document chosen by menu ID, then runs a follow-up
 * call on that same document, all inside one database transaction. UpdateDiscount reads the
 * request values, opens a connection and walks a series of independent if blocks keyed on fixed
 * menu IDs. The ID lists never overlap, so at most one block does any work. Every block pairs an
 * Update*Discount or Update*Price call with a Back* call from DACheckUpdateDiscount or a Refresh*
 * call from BLRefreshSummary, all given the same db and id. A menu ID outside every list still
 * begins and commits a transaction with no writes.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.BusinessLogic.domain;
using CALDATIX.System.DataAccess;
using CALDATIX.System.DataAccess.formcheckupdate;

namespace CALDATIX.System.BusinessLogic.formcheckupdate
{
    /// <summary>
    /// The class has no fields, so all input comes from the request parameters read through self
    /// inside UpdateDiscount.
    /// </summary>
    [ApiAttr("系统管理-单据折扣编辑-业务处理")]
    public class BLCheckUpdateDiscount:BaseBusiness
    {
        /// <summary>
        /// The menu ID picks the document family and filter_stype picks discount or price. For two
        /// families, edit_d_type also picks between the plain and the Get-suffixed method pair.
        /// Commit is reached only when every call before it returns without throwing.
        /// </summary>
        [ApiAttr("business.system.discount.batch.edit", "折扣批量更新")]
        public void UpdateDiscount()
        {
            int menuid = self.Get("menuid").ToInt32();//菜单ID
            // id is passed unchanged as a string to both the update and the follow-up call, so one
            // value selects the document for the whole pair.
            string id = self.Get("id").Value;
            // Both discount and s_price are read up front, but each branch passes only one of
            // them. discount goes to the *Discount method when filter_stype is false, and s_price
            // goes to the *Price method when it is true.
            string discount = self.Get("discount").Value;//折扣
            string s_price = self.Get("s_price").Value;//价格
            // When menuid reads as 0, system_menu_id supplies the ID instead. For example, menuid
            // 0 with system_menu_id 1021001 routes to the quota block.
            if (self.Get("menuid").ToInt32() == 0) {
                menuid = self.Get("system_menu_id").ToInt32();
            }
            bool filter_stype = self.Get("filter_stype").ToBool();//false折扣，true价格
            // Only the blocks for 1022001/1022002 and 1022005/1022006/2001008/2001009 consult this
            // value. There, 1 selects the Get pair, and any other value, not just 0, selects the
            // plain pair.
            int edit_d_type = self.Get("edit_d_type").AsInt32;//0主折扣，1备用折扣修改

            // Every DA and refresh call below receives this one db, so the update and its
            // follow-up share a connection and the transaction begun next.
            using (DbBase db = self.GetDbBase())
            {
                // The transaction spans the update and the follow-up call, so the follow-up reads
                // the rows the update just wrote, and Commit makes both permanent together.
                db.BeginTransaction();

                // Blocks are separate if statements, not an else-if chain, so each menu ID must
                // appear in only one list. An ID added to two lists would run two update pairs in
                // the same transaction.
                if (menuid == 1020101 || menuid == 1020102 || menuid == 1020103 || menuid == 1020104 || menuid == 1020105 || menuid == 2001005)
                {
                    if (!filter_stype)
                    {
                        // The update must come before BackIndent so the follow-up sees the new
                        // discount; both branches end with the same BackIndent call.
                        new DACheckUpdateDiscount().UpdateIndentDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackIndent(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateIndentPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackIndent(db, id);
                    }
                }

                //配货定金   销售定金
                if (menuid == 1021001)
                {


                    if (!filter_stype)
                    {
                        // This uses the same discount/price split as above, routed to the quota
                        // methods; 3001008 further down reuses this exact pair.
                        new DACheckUpdateDiscount().UpdateQuotaDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackQuota(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateQuotaPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackQuota(db, id);
                    }
                }

                //配货单    销售配货单
                if (menuid == 1021002 || menuid == 1021003)
                {


                    if (!filter_stype)
                    {
                        // Two menu IDs share the sell methods here, and 3001009 later reuses them
                        // as well.
                        new DACheckUpdateDiscount().UpdateSellDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackSell(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateSellPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackSell(db, id);
                    }
                }

                //配货调拨 、 销售调拨
                if (menuid == 1022001 || menuid == 1022002)
                {

                    // Only the value 1 takes the Get methods. For example, edit_d_type 0 or 2 with
                    // filter_stype false calls UpdateMovePlanDiscount and then BackMovePlan.
                    if (edit_d_type == 1)
                    {
                        if (!filter_stype)
                        {
                            // Within this block, a Get update is followed by BackMovePlanGet and a
                            // plain update by BackMovePlan; the pairs are not mixed.
                            new DACheckUpdateDiscount().UpdateMovePlanDiscountGet(db, id, discount);
                            new DACheckUpdateDiscount().BackMovePlanGet(db, id);
                        }
                        else
                        {
                            new DACheckUpdateDiscount().UpdateMovePlanPriceGet(db, id, s_price);
                            new DACheckUpdateDiscount().BackMovePlanGet(db, id);
                        }
                    }
                    else 
                    {
                        if (!filter_stype)
                        {
                            new DACheckUpdateDiscount().UpdateMovePlanDiscount(db, id, discount);
                            new DACheckUpdateDiscount().BackMovePlan(db, id);
                        }
                        else
                        {
                            new DACheckUpdateDiscount().UpdateMovePlanPrice(db, id, s_price);
                            new DACheckUpdateDiscount().BackMovePlan(db, id);
                        }
                    }
                
                }

                //调拨单     销售调拨单
                if (menuid == 1022003 || menuid == 1022004 || menuid == 2001006 || menuid == 2001007)
                {
                    // Four menu IDs, two from the 1022 range and two from the 2001 range, share
                    // the move methods; 3001018 and 3001019 later reuse the same pair.
                    if (!filter_stype)
                    {
                        new DACheckUpdateDiscount().UpdateMoveDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackMove(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateMovePrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackMove(db, id);
                    }
                }

                if (menuid == 1022005 || menuid == 1022006 || menuid == 2001008 || menuid == 2001009)
                {

                    if (edit_d_type == 1)
                    {
                        // Worked example: menuid 0, system_menu_id 1022005, filter_stype true and
                        // edit_d_type 1 reach here. The code calls UpdateMSellPriceGet with
                        // s_price, then BackMSellGet, both on the same id.
                        if (!filter_stype)
                        {
                            new DACheckUpdateDiscount().UpdateMSellDiscountGet(db, id, discount);
                            new DACheckUpdateDiscount().BackMSellGet(db, id);
                        }
                        else
                        {
                            new DACheckUpdateDiscount().UpdateMSellPriceGet(db, id, s_price);
                            new DACheckUpdateDiscount().BackMSellGet(db, id);
                        }
                    }
                    else 
                    {
                        if (!filter_stype)
                        {
                            new DACheckUpdateDiscount().UpdateMSellDiscount(db, id, discount);
                            new DACheckUpdateDiscount().BackMSell(db, id);
                        }
                        else
                        {
                            new DACheckUpdateDiscount().UpdateMSellPrice(db, id, s_price);
                            new DACheckUpdateDiscount().BackMSell(db, id);
                        }
                    }
                
                }

                //其它出库 销售其它出库 调出退件
                if (menuid == 1023001 || menuid == 1023002 || menuid == 2001011)
                {


                    if (!filter_stype)
                    {
                        // Three menu IDs route to the OutIndentSq methods; 3001003, 3001012 and
                        // 3001013 later reuse them.
                        new DACheckUpdateDiscount().UpdateOutIndentSqDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackOutIndentSq(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateOutIndentSqPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackOutIndentSq(db, id);
                    }
                }

                //退件单
                if (menuid == 1023003)
                {


                    if (!filter_stype)
                    {
                        // Only 1023003 in this range uses the OutIndentChk pair, and 3001014
                        // reuses it further down.
                        new DACheckUpdateDiscount().UpdateOutIndentChkDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackOutIndentChk(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateOutIndentChkPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackOutIndentChk(db, id);
                    }
                }

                //其它出库单  customer_set 配货出库 
                if (menuid == 1023004 || menuid == 2001012)
                {

                    if (!filter_stype)
                    {
                        // 1023004 and 2001012 use the OutIndentSet pair, which 3001015 and 3001004
                        // reuse further down.
                        new DACheckUpdateDiscount().UpdateOutIndentSetDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackOutIndentSet(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateOutIndentSetPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackOutIndentSet(db, id);
                    }
                }

                //出库单
                if (menuid == 1023005) {


                    if (!filter_stype)
                    {
                        // OutIndent, OutIndentSq, OutIndentChk and OutIndentSet each have their
                        // own update and follow-up pair. Keep the two names in a branch matched
                        // when editing it.
                        new DACheckUpdateDiscount().UpdateOutIndentDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackOutIndent(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateOutIndentPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackOutIndent(db, id);
                    }
                }



                //配货发货单
                if (menuid == 1020106)
                {


                    if (!filter_stype)
                    {
                        // 1020106 is the only menu ID routed to the Plan pair.
                        new DACheckUpdateDiscount().UpdatePlanDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackPlan(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdatePlanPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackPlan(db, id);
                    }
                }



                //加工单
                if (menuid == 1020115)
                {

                    if (!filter_stype)
                    {
                        // 1020115 alone reaches the Make pair, with the same order: update first,
                        // then BackMake on the same id.
                        new DACheckUpdateDiscount().UpdateMakeDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackMake(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateMakePrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackMake(db, id);
                    }
                }

                //生产计划单
                if (menuid == 1020107)
                {

                    if (!filter_stype)
                    {
                        // 1020107 alone reaches the PlanSked pair.
                        new DACheckUpdateDiscount().UpdatePlanSkedDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackPlanSked(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdatePlanSkedPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackPlanSked(db, id);
                    }
                }

                //采购计划单
                if (menuid == 1020108)
                {

                    if (!filter_stype)
                    {
                        // 1020108 uses IndepotPlan, while 1020109 below uses Indepot; each ID is
                        // bound to its own pair.
                        new DACheckUpdateDiscount().UpdateIndepotPlanDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackIndepotPlan(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateIndepotPlanPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackIndepotPlan(db, id);
                    }
                }



                //采购进货单
                if (menuid == 1020109)
                {

                    if (!filter_stype)
                    {
                        new DACheckUpdateDiscount().UpdateIndepotDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackIndepot(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateIndepotPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackIndepot(db, id);
                    }
                }

                //采购退货单
                if (menuid == 1020110) {


                    if (!filter_stype)
                    {
                        // 1020110 uses the OutdepotPlan pair, while 1020111 below uses Outdepot.
                        // The two blocks carry the same Chinese label but call different methods,
                        // so the menu ID alone decides which pair runs.
                        new DACheckUpdateDiscount().UpdateOutdepotPlanDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackOutdepotPlan(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateOutdepotPlanPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackOutdepotPlan(db, id);
                    }
                }

                //采购退货单
                if (menuid == 1020111)
                {

                    if (!filter_stype)
                    {
                        new DACheckUpdateDiscount().UpdateOutdepotDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackOutdepot(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateOutdepotPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackOutdepot(db, id);
                    }
                }

                //零售下单
                if (menuid == 1021008)
                {

                    if (!filter_stype)
                    {
                        // Retail updates are followed by BLRefreshSummary.RefreshRetail instead of
                        // a Back* call. It receives the same db, so it runs inside the open
                        // transaction.
                        new DACheckUpdateDiscount().UpdateRetailDiscount(db, id, discount);
                        new BLRefreshSummary().RefreshRetail(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateRetailPrice(db, id, s_price);
                        new BLRefreshSummary().RefreshRetail(db, id);
                    }
                }

             
                //销售入库单 销售拒收单  销售退货单 销售退货入库单 
                if (menuid == 1020114 || menuid == 1020117 || menuid == 1020113 || menuid == 2001013 || menuid == 2001014 || menuid == 2001017)
                {

                    if (!filter_stype)
                    {
                        // Six menu IDs from two ranges share the inventory update, followed by
                        // RefreshInventory on the same db and id.
                        new DACheckUpdateDiscount().UpdateInventoryDiscount(db, id, discount);
                        new BLRefreshSummary().RefreshInventory(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateInventoryPrice(db, id, s_price);
                        new BLRefreshSummary().RefreshInventory(db, id);
                    }
                }

                //商品下单
                if (menuid == 3001001 || menuid == 3001002 || menuid == 3001005 || menuid == 3001006 || menuid == 3001007)
                {

                    if (!filter_stype)
                    {
                        // This block calls exactly the indent pair used for 1020101–1020105 and
                        // 2001005, so a change to that pair affects both ranges.
                        new DACheckUpdateDiscount().UpdateIndentDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackIndent(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateIndentPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackIndent(db, id);
                    }
                }

                //商品定金
                if (menuid == 3001008)
                {
                    if (!filter_stype)
                    {
                        // 3001008 runs the same quota pair as 1021001.
                        new DACheckUpdateDiscount().UpdateQuotaDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackQuota(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateQuotaPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackQuota(db, id);
                    }
                }

                //商品配货
                if (menuid == 3001009)
                {
                    if (!filter_stype)
                    {
                        // 3001009 runs the same sell pair as 1021002 and 1021003.
                        new DACheckUpdateDiscount().UpdateSellDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackSell(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateSellPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackSell(db, id);
                    }
                }

                //商品发货 调拨
                if (menuid == 3001017 || menuid == 3001038)
                {
                    // Unlike the 1022001/1022002 block, which uses the same methods, this block
                    // does not read edit_d_type. These two IDs take UpdateMovePlan* and
                    // BackMovePlan whatever that parameter holds.
                    if (!filter_stype)
                    {
                        new DACheckUpdateDiscount().UpdateMovePlanDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackMovePlan(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateMovePlanPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackMovePlan(db, id);
                    }
                }

                //商品配货单    商品发货单
                if (menuid == 3001018 || menuid == 3001019)
                {

                    if (!filter_stype)
                    {
                        // 3001018 and 3001019 run the same move pair as the 1022003 block.
                        new DACheckUpdateDiscount().UpdateMoveDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackMove(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateMovePrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackMove(db, id);
                    }
                }

                //商品配货调拨单  商品发货调拨单
                if (menuid == 3001036 || menuid == 3001037 || menuid == 3001039 || menuid == 3001040)
                {

                    if (!filter_stype)
                    {
                        // These four IDs also skip edit_d_type and use the non-Get MSell pair.
                        new DACheckUpdateDiscount().UpdateMSellDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackMSell(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateMSellPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackMSell(db, id);
                    }
                }

                //商品出库单  商品销售其它出库
                if (menuid == 3001003 || menuid == 3001012 || menuid == 3001013)
                {

                    if (!filter_stype)
                    {
                        // 3001003, 3001012 and 3001013 run the same OutIndentSq pair as 1023001,
                        // 1023002 and 2001011.
                        new DACheckUpdateDiscount().UpdateOutIndentSqDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackOutIndentSq(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateOutIndentSqPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackOutIndentSq(db, id);
                    }
                }

                //商品退件单
                if (menuid == 3001014)
                {

                    if (!filter_stype)
                    {
                        // 3001014 runs the same OutIndentChk pair as 1023003.
                        new DACheckUpdateDiscount().UpdateOutIndentChkDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackOutIndentChk(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateOutIndentChkPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackOutIndentChk(db, id);
                    }
                }

                if (menuid == 3001015 || menuid == 3001004)
                {//配货出库 差异退件
                    if (!filter_stype)
                    {
                        // 3001015 and 3001004 run the same OutIndentSet pair as 1023004 and
                        // 2001012.
                        new DACheckUpdateDiscount().UpdateOutIndentSetDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackOutIndentSet(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateOutIndentSetPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackOutIndentSet(db, id);
                    }
                }

                //商品出库单
                if (menuid == 3001016) {


                    if (!filter_stype)
                    {
                        // 3001016 runs the same OutIndent pair as 1023005.
                        new DACheckUpdateDiscount().UpdateOutIndentDiscount(db, id, discount);
                        new DACheckUpdateDiscount().BackOutIndent(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateOutIndentPrice(db, id, s_price);
                        new DACheckUpdateDiscount().BackOutIndent(db, id);
                    }
                }

                //商品零售单
                if (menuid == 3001021) {

                    if (!filter_stype)
                    {
                        // 3001021 repeats the retail handling of 1021008, with RefreshRetail run
                        // after either update.
                        new DACheckUpdateDiscount().UpdateRetailDiscount(db, id, discount);
                        new BLRefreshSummary().RefreshRetail(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateRetailPrice(db, id, s_price);
                        new BLRefreshSummary().RefreshRetail(db, id);
                    }
                }

                //销售入库单  商品销售拒收单 商品退件入库单
                if (menuid == 3001022 || menuid == 3001023 || menuid == 3001024)
                {


                    if (!filter_stype)
                    {
                        // This is the last block: inventory handling for three 3001 IDs, using the
                        // same pair as the 1020113/1020114/1020117 block.
                        new DACheckUpdateDiscount().UpdateInventoryDiscount(db, id, discount);
                        new BLRefreshSummary().RefreshInventory(db, id);
                    }
                    else
                    {
                        new DACheckUpdateDiscount().UpdateInventoryPrice(db, id, s_price);
                        new BLRefreshSummary().RefreshInventory(db, id);
                    }
                }



                // Commit is the final step. It runs after the matched block finishes, and also
                // when no block matched, committing an empty transaction.
                db.Commit();
            }

        }
    }
}
