/*
 * Returns the detail rows of one form together with the column list used to display them. Execute
 * validates the form id and reads the menu id. It opens a connection and records in the request
 * parameters whether a difference table exists (isbuildcy). Only then does it build the column
 * list through get_base_query_fields, which reads that flag, and serialise it into MessageInfo.
 * Two request flags adjust the query: filter_viewselform limits rows to posted ids, and
 * filter_viewref switches to a table of related-form getters. Otherwise a chain of menu id tests
 * picks one DAFormSubview getter, whose result goes into Data. A menu id that nothing matches
 * still returns the column list with Data unassigned.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess;

using System.Collections.Generic;
using System.Linq;

namespace CALDATIX.System.BusinessLogic
{
    /// <summary>
    /// 系统功能-查看单据明细-业务
    /// </summary>
    [ApiAttr("系统功能-查看单据明细-业务")]
    public class BLFormSubview : BaseBusiness
    {
        /// <summary>
        /// 查看单据明细数据
        /// </summary>

        [ApiAttr("system.formsub.view.get", "查看单据明细数据")]
        public CloudDataEntity Execute()
        {
            string id = this.self.Get("id").Value;
            // The form number is validated before the menu id is read or any connection is opened.
            this.self.CheckStringParams("单据编号", id, true, 301);
            int menuid = this.self.Get("menuid").ToInt32();
            // Created outside the using block so that the final return can hand back an entity
            // even when no branch matched.
            CloudDataEntity entity = new CloudDataEntity();
            //数据库连接
            using (DbBase db = this.self.GetDbBase())
            {
                DAFormSubview da = new DAFormSubview();
                // Defaults to off. Only the 1020109 branches and the 1021010 case turn it on again
                // from the request, so for other menus the getters see it as false.
                da.filter_input_order = false;

                // This must run before get_base_query_fields, because that method reads isbuildcy
                // from the same parameter set to decide whether to add the difference columns.
                this.self.Params.Set("isbuildcy", da.check_isbuildcy(db, id));
                // The column list is computed once, for every menu id, independently of which
                // getter fills Data below.
                entity.MessageInfo = JsonHelper.ModelToJson<List<CloudFieldEntity>>(get_base_query_fields(this.self.Params));

                #region 查看选择款式结果
                //添加后显示明细
                if (this.self.Params.CheckParameter("filter_viewselform"))
                {
                    // The posted array's id values become a key table on the data access object.
                    // Both settings are made before any getter runs, so whichever getter is chosen
                    // below can see them.
                    da.id_table = this.self.GetDbArray.AsTableForKey("id");
                    da.filter_view_selform = true;
                }
                #endregion

                #region 关联查看明细
                // The related view maps some menu ids to a different getter than the main chain.
                // For example, 1020107 reads GetMakeSub here but GetPlanSkedSub below, and 1020115
                // reads GetPlanSub here but GetMakeSub below. The tests are not chained with else,
                // but each id appears in only one of them, so at most one assignment happens.
                if (this.self.Params.CheckParameter("filter_viewref"))
                {
                    if (menuid == 1020115)
                    {
                        entity.Data = da.GetPlanSub(db, id);
                    }

                    if (menuid == 1020107)
                    {
                        entity.Data = da.GetMakeSub(db, id);
                    }

                    if (menuid == 1020108)
                    {
                        entity.Data = da.GetMakeSub(db, id);
                    }

                    if (menuid == 1020109)
                    {
                        // As in the main chain, only menu 1020109 honours filter_input_order in
                        // this related view.
                        da.filter_input_order = this.self.Params.CheckParameter("filter_input_order");
                        entity.Data = da.GetIndepotPlanSub(db, id);
                    }

                    if (menuid == 1020110)
                    {
                        entity.Data = da.GetMakeSub(db, id);
                    }

                    if (menuid == 1020111)
                    {
                        entity.Data = da.GetOutdepotPlanSub(db, id);
                    }

                    if (menuid == 1021001)
                    {
                        entity.Data = da.GetIndentSub(db, id);
                    }

                    if (menuid == 1021002)
                    {
                        entity.Data = da.GetQuotaSub(db, id);
                    }

                    // 3001036 is also listed in the main chain, but this related-view branch
                    // returns first whenever filter_viewref is set.
                    if (menuid == 1022003 || menuid == 1022005 || menuid == 3001036)
                    {
                        entity.Data = da.GetMovePlanSub(db, id);
                    }

                    if (menuid == 1023003)
                    {
                        entity.Data = da.GetOutIndentsqSub(db, id);
                    }

                    if (menuid == 1023004)
                    {
                        entity.Data = da.GetOutIndentchkSub(db, id);
                    }

                    // Returns even when no menu id above matched, leaving Data unassigned. The
                    // main chain below is therefore never reached in related-view mode.
                    return entity;
                }
                #endregion

                // From here each block assigns Data and returns, so the first matching test
                // decides the getter. No menu id is listed in more than one block of this chain.
                if (menuid == 1020106)
                {
                    //计划下单
                    entity.Data = da.GetPlanSub(db, id);
                    return entity;
                }

                if (menuid == 1020115)
                {
                    //下单计划
                    entity.Data = da.GetMakeSub(db, id);
                    return entity;
                }

                if (menuid == 1020107)
                {
                    //排产计划
                    entity.Data = da.GetPlanSkedSub(db, id);
                    return entity;
                }

                if (menuid == 1020108)
                {
                    //成品到仓计划
                    entity.Data = da.GetIndepotPlanSub(db, id);
                    return entity;
                }

                if (menuid == 1020109)
                {
                    //成品到仓
                    da.filter_input_order = this.self.Params.CheckParameter("filter_input_order");
                    entity.Data = da.GetIndepotSub(db, id);
                    return entity;
                }

                if (menuid == 1020110)
                {
                    //出仓计划
                    entity.Data = da.GetOutdepotPlanSub(db, id);
                    return entity;
                }

                if (menuid == 1020111)
                {
                    //成品出仓
                    entity.Data = da.GetOutdepotSub(db, id);
                    return entity;
                }

                // These twelve ids are the same set that the add service sends to AddIndent.
                if (menuid == 1020101 || menuid == 1020102
                    || menuid == 1020103 || menuid == 1020104
                    || menuid == 1020105 || menuid == 2001004
                    || menuid == 2001005 || menuid == 3001001
                    || menuid == 3001002 || menuid == 3001005
                    || menuid == 3001006 || menuid == 3001007)
                {
                    //采购订单,要货单,调拨单,排单,备货订单,备货订单拷贝,备货订单验货
                    entity.Data = da.GetIndentSub(db, id);
                    return entity;
                }

                if (menuid == 1021001 || menuid == 3001008)
                {
                    //间接调拨订单,直接调拨收货订单
                    entity.Data = da.GetQuotaSub(db, id);
                    return entity;
                }

                if (menuid == 1021002 || menuid == 1021003
                    || menuid == 1021010 || menuid == 2001010
                    || menuid == 3001009 || menuid == 3001010
                    || menuid == 3001011 || menuid == 3001031)
                {
                    //零售单,要货单,调拨单
                    if (menuid == 1021010)
                    {
                        // Within this group, only 1021010 reads filter_input_order; the other
                        // seven ids keep the false set earlier.
                        da.filter_input_order = this.self.Params.CheckParameter("filter_input_order");
                    }
                    entity.Data = da.GetSellSub(db, id);
                    return entity;
                }

                // 1021012 and 3001043 are tested separately but call the same getter.
                if (menuid == 1021012)
                {
                    entity.Data = da.GetSelljhSub(db, id);
                    return entity;
                }
                if (menuid == 3001043)
                {
                    entity.Data = da.GetSelljhSub(db, id);
                    return entity;
                }
                if (menuid == 1022001 || menuid == 1022002
                    || menuid == 3001017 || menuid == 3001038)
                {
                    //移仓计划
                    entity.Data = da.GetMovePlanSub(db, id);
                    return entity;
                }

                if (menuid == 1022003 || menuid == 1022004
                    || menuid == 2001006 || menuid == 2001007
                    || menuid == 3001018 || menuid == 3001019)
                {
                    //移仓,变仓,报损
                    entity.Data = da.GetMoveSub(db, id);

                    return entity;
                }

                // 1022005 uses the price-bearing getter. The 1022005 column list likewise adds
                // receiving discount and settlement columns when settlement prices may be viewed.
                if (menuid == 1022005)
                {
                    //移仓零售单
                    entity.Data = da.GetMSellSubPrice(db, id);
                    return entity;
                }

                if (menuid == 2001008 || menuid == 3001036 || menuid == 3001039)
                {
                    //移仓零售出库
                    entity.Data = da.GetMSellSub(db, id);
                    return entity;
                }

                if (menuid == 1022006 || menuid == 2001009 || menuid == 3001037 || menuid == 3001040)
                {
                    //移仓零售收货
                    entity.Data = da.GetMSellSubGet(db, id);
                    return entity;
                }

                if (menuid == 1023001 || menuid == 1023002
                    || menuid == 2001011 || menuid == 3001003
                    || menuid == 3001012 || menuid == 3001013)
                {
                    //委外申请单,委外申请审核单,委外再次申请,委外返修申请,委外验货申请
                    entity.Data = da.GetOutIndentsqSub(db, id);
                    return entity;
                }

                if (menuid == 1023003 || menuid == 3001014)
                {
                    //委外调度审核,委外验货调度审核
                    entity.Data = da.GetOutIndentchkSub(db, id);
                    return entity;
                }

                if (menuid == 1023004 || menuid == 2001012
                    || menuid == 3001004 || menuid == 3001015)
                {
                    //委外调度订单
                    entity.Data = da.GetOutIndentsetSub(db, id);
                    return entity;
                }

                if (menuid == 1023005 || menuid == 3001016)
                {
                    //委外入库单,委外验货入库
                    entity.Data = da.GetOutIndentSub(db, id);
                    return entity;
                }

                //成品盘点
                if (menuid == 1020113 || menuid == 2001013 || menuid == 3001024)
                {
                    // The value GetInventorySub returns is later formatted into SQL as a table
                    // name, so Data here holds the name of the table with the stock-take rows.
                    entity.Data = da.GetInventorySub(db, id);
                    bool filter_inventory_cyview = this.self.Get("filter_inventory_cyview").AsBoolean;
                    // When the request sets filter_inventory_cyview, rows whose cy_nums is null or
                    // 0 are deleted from that table, leaving only lines where counted and stock
                    // quantities differ.
                    if (filter_inventory_cyview)
                    {
                        db.Execute(string.Format("delete from {0} where isnull(cy_nums,0) = 0;", entity.Data));
                    }

                    return entity;
                }

                //盘点初步入仓
                if (menuid == 1020114 || menuid == 2001014 ||
                    menuid == 3001022)
                {
                    // Preliminary stock-in menus (1020114, 2001014, 3001022) and the 1020117 group
                    // below both use GetInventoryStockSub.
                    entity.Data = da.GetInventoryStockSub(db, id);
                    return entity;
                }

                if (menuid == 1020117 || menuid == 2001017 ||
                    menuid == 3001023)
                {
                    entity.Data = da.GetInventoryStockSub(db, id);
                    return entity;
                }

                // Retail menus 1021008, 1021009, 3001020 and 3001021 read the retail detail
                // through GetRetailSub.
                if (menuid == 1021008 || menuid == 1021009 || menuid == 3001020 || menuid == 3001021)
                {
                    //零售单,零售销售统计
                    entity.Data = da.GetRetailSub(db, id);
                    return entity;
                }
            }
            // Reached only when no menu id matched. The caller then gets MessageInfo with the
            // column list but no Data.
            return entity;
        }

        /// <summary>
        /// 单据明细显示字段
        /// </summary>
        public List<CloudFieldEntity> get_base_query_fields(CloudParamEntity p)
        {
            // Flags come from the parameter set passed in, but menuid is read from the current
            // request, so the result also depends on this.self and not only on p.
            bool filter_viewprice = p.CheckParameter("filter_viewprice");
            bool filter_styleattr_visible = p.CheckParameter("filter_styleattr_visible");
            int menuid = this.self.Get("menuid").ToInt32();
            List<CloudFieldEntity> fields = new List<CloudFieldEntity>();

            // With filter_input_order, a leading show_boxid column takes the "合计" label, and COUNT
            // moves to clothingid. Without it, "合计" sits under clothingid and COUNT under styleid.
            // This check applies to every menu, unlike the one in Execute.
            if (p.CheckParameter("filter_input_order"))
            {
                fields.Add(new CloudFieldEntity(1001, "show_boxid", "序号", 70, "合计", true, false, 0));
                fields.Add(new CloudFieldEntity(1001, "clothingid", "款号", 140, "COUNT", true, false, 0));
                fields.Add(new CloudFieldEntity(1002, "styleid", "款式编码", 100, "", true, false, 0));
            }
            else
            {
                fields.Add(new CloudFieldEntity(1001, "clothingid", "款号", 140, "合计", true, false, 0));
                fields.Add(new CloudFieldEntity(1002, "styleid", "款式编码", 100, "COUNT", true, false, 0));
            }
            fields.Add(new CloudFieldEntity(1003, "style_name", "款式名称", 140, string.Empty, true, false, 0));

            //成品盘点
            bool is_inventory = menuid == 1020113 || menuid == 2001013 || menuid == 3001024;
            if (is_inventory)
            {
                fields.Add(new CloudFieldEntity(1004, "st_wl", "是否物料", 65, string.Empty, true, false, 0));
            }
            fields.Add(new CloudFieldEntity(1005, "colorid", "颜色编号", 70, string.Empty, true, false, 0));
            fields.Add(new CloudFieldEntity(1006, "colorname", "颜色名称", 80, string.Empty, true, false, 0));
            fields.Add(new CloudFieldEntity(1007, "sizeid", "尺码", 60, string.Empty, true, false, 0));

            if (is_inventory)
            {
                fields.Add(new CloudFieldEntity(1008, "nums", "盘点数量", 65, "SUM", true, false, 0));
                fields.Add(new CloudFieldEntity(1009, "stock_nums", "库存数量", 65, "SUM", true, false, 0));
                // The difference columns appear only if the isbuildcy value stored by Execute
                // compares equal to the exact string "true". A parameter set without isbuildcy
                // never shows them.
                if (p.Get("isbuildcy").Value == "true")
                {
                    fields.Add(new CloudFieldEntity(1010, "cy_nums", "差异数量", 65, "SUM", true, false, 0));
                    fields.Add(new CloudFieldEntity(1011, "cyprice", "差异金额", 65, "SUM", true, false, 0));
                }
            }
            else
            {
                // Non-stock-take menus show a single quantity column with a SUM summary in place
                // of the counted, stock and difference quantities.
                fields.Add(new CloudFieldEntity(1012, "nums", "数量", 65, "SUM", true, false, 0));
            }
            fields.Add(new CloudFieldEntity(1013, "x_price", "现价", 65, "AVG", true, false, 0));

            //结算价权限
            if (this.self.GetMenuPower.byViewpirce)
            {
                fields.Add(new CloudFieldEntity(1014, "discount", "折扣", 65, "AVG", true, false, 0));
                fields.Add(new CloudFieldEntity(1015, "s_price", "结算价", 65, "AVG", true, false, 0));
                fields.Add(new CloudFieldEntity(1016, "spsums", "结算金额", 65, "SUM", true, false, 0));
                // For 1022005, three receiving-side columns follow; their first constructor
                // arguments repeat 1014, 1015 and 1016 from the columns just above.
                if (menuid == 1022005)
                {
                    fields.Add(new CloudFieldEntity(1014, "get_discount", "收货折扣", 65, "AVG", true, false, 0));
                    fields.Add(new CloudFieldEntity(1015, "get_s_price", "收货结算价", 85, "AVG", true, false, 0));
                    fields.Add(new CloudFieldEntity(1016, "getspsums", "收货结算金额", 85, "SUM", true, false, 0));
                }
            }

            //成本价权限
            if (this.self.GetMenuPower.byViewcost)
            {
                fields.Add(new CloudFieldEntity(1038, "j_cost", "成本价", 65, "AVG", true, false, 0));
                fields.Add(new CloudFieldEntity(1039, "jhsums", "成本金额", 65, "SUM", true, false, 0));
            }
            fields.Add(new CloudFieldEntity(1017, "comment", "备注", 200, string.Empty, true, false, 0));

            // Supplier users see the supplier column only when system parameter P1002023 is false.
            // All other user types always see it.
            if (this.self.UserType == EnumUserType.Supplier)
            {
                if (!this.self.SystemParams.GetBoolean("P1002023"))
                {
                    fields.Add(new CloudFieldEntity(1037, "supplier_name", "供应商", 100, string.Empty, true, false, 0));
                }
            }
            else
            {
                fields.Add(new CloudFieldEntity(1037, "supplier_name", "供应商", 100, string.Empty, true, false, 0));
            }

            // A storage seat column is added for the stock-in, dispatch order and outsourcing
            // stock-in menus listed here.
            if (menuid == 1020109 || menuid == 1023004 || menuid == 2001012 || menuid == 3001004
                || menuid == 3001015 || menuid == 1023005 || menuid == 3001016)
            {
                fields.Add(new CloudFieldEntity(1040, "seatid", "仓位", 100, string.Empty, true, false, 0));
            }

            // The style weight column needs both one of these four menus and system parameter
            // P1022005 set true.
            if (menuid == 1022003 || menuid == 1022005 || menuid == 2001006 || menuid == 2001008)
            {
                if (this.self.SystemParams.GetBoolean("P1022005"))
                {
                    fields.Add(new CloudFieldEntity(1041, "st_weight", "款式克重", 100, string.Empty, true, false, 0));
                }
            }

            // Only menu 1020115 gets the arrival date, supplier style code, rhinestone, plating
            // colour and packaging card columns.
            if (menuid == 1020115)
            {
                fields.Add(new CloudFieldEntity(1042, "get_date", "到货日期", 100, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1043, "st_sup_stycode", "供应商款式编号", 100, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1044, "st_diamond", "水钻", 100, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1045, "st_plating", "电镀色", 100, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1046, "st_sup_stycard", "款式包装卡片", 100, string.Empty, true, false, 0));
            }

            //款式属性
            if (filter_styleattr_visible)
            {
                fields.Add(new CloudFieldEntity(1018, "brand_name", "款式品牌", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1019, "st_year", "款式年份", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1020, "st_month", "款式季节", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1021, "st_dl", "款式大类", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1022, "st_xl", "款式小类", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1023, "st_cloth", "款式布种", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1024, "st_xz", "款式科目", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1025, "st_type", "款式种类", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1026, "st_sex", "款式性别", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1027, "st_pitch", "款式定位", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1028, "st_patern", "款式风格", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1029, "st_bd", "款式波段", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1030, "st_selltype", "款式销售类型", 80, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1031, "st_form", "打板师傅", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1032, "st_stylist", "设计师", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1033, "st_price", "价格带", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1034, "unit", "计量单位", 70, string.Empty, true, false, 0));
                fields.Add(new CloudFieldEntity(1035, "style_comment", "款式备注", 100, string.Empty, true, false, 0));
            }
            // The list order is the order of the Add calls above, so inserting a column earlier in
            // this method changes its position in the display.
            return fields;
        }
    }
}
