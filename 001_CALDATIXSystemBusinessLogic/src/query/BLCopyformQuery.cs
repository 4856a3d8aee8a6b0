/*
 * Backs a copy-bill feature: GetCopyType and GetCopyFields return fixed lists, GetCopyData loads
 * candidate source bills for one menu id, and CopyToData fills an existing target bill from the
 * selected source bills. GetCopyData and CopyToData both dispatch on integer menu ids, and many
 * ids share one DACopyformQuery read or one BLFormSubPublic loader. CopyToData works inside one
 * transaction: it loads every selected bill's detail rows, merges them per clothing_id, writes
 * them through the target type's data-access calls, rebuilds style rows and totals, copies boxes
 * for some types, may refresh prices, then commits. getDataTable feeds those calls all-string
 * DataTables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Cloud.Public;
using Cloud.Public.BusinessLogic.form;
using Cloud.Public.BusinessLogic.system;
using Cloud.Public.DataAccess.system;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess.query;

namespace CALDATIX.System.BusinessLogic.query
{
    /// <summary>
    /// 批量生成拷贝单据
    /// </summary>
    [ApiAttr("系统管理-业务查询-拷贝单据")]
    public class BLCopyformQuery : BaseBusiness
    {
        #region 拷贝单据
        /// <summary>
        /// 获取拷贝单据类别
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.copybill.type.get", "获取拷贝单据类别")]
        public CloudDataEntity GetCopyType()
        {
            // Returns a fixed list with a single entry for menu id 1020106 and its display name;
            // nothing is read from the request or the database.
            CloudDataEntity backData = new CloudDataEntity();//返回数据格式化实体
            #region 测试数据
            DbArray result = new DbArray();
            // The key menuid matches the parameter name GetCopyData reads, and 1020106 is one of
            // the ids GetCopyData dispatches on.
            DbObject dataObj = new DbObject();
            dataObj.Add("menuid", 1020106);
            dataObj.Add("name", "1020106 商品计划单");
            result.Add(dataObj);
            #endregion
            // Serialized with ModelTofastJSON, the same serializer GetCopyData uses for its rows,
            // whereas GetCopyFields below uses ModelToJson.
            backData.Data = JsonHelper.ModelTofastJSON(result);
            return backData;
        }

        /// <summary>
        /// 获取拷贝单据界面字段
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.copybill.fields.get", "获取拷贝单据界面字段列表")]
        public CloudDataEntity GetCopyFields()
        {
            // Two separate things go into one entity: Data holds the display-field definitions as
            // JSON and Fields holds the typed column layout; neither depends on the request or the
            // database.
            CloudDataEntity backData = new CloudDataEntity();//返回数据格式化实体
            #region 测试数据
            // Twelve display fields are defined; only code is in the 单据 category, the other eleven
            // are 明细, and only znums and xpsums carry the SUM aggregation.
            List<CloudFieldEntity> backPivotFieldCollection = new List<CloudFieldEntity>();
            //字段ID、字段标识码、字段名称、字段宽度、字段分类、聚合方式、基本属性、计算公式、是否只读、是否公共单据字段、单据事件
            backPivotFieldCollection.AddRange(new[]
                    {
                        new CloudFieldEntity(100100, "code", "单据编号", 165, "单据", string.Empty, true, false,
                            0),
                        new CloudFieldEntity(100200, "selltype", "单据类型", 75, "明细", string.Empty, true, false, 0),
                        new CloudFieldEntity(100300, "setdepotid", "发货地编号", 88, "明细", string.Empty, true, false,
                            0),
                        new CloudFieldEntity(100400, "setdepot_name", "发货地名称", 99, "明细", string.Empty, true,
                            false, 0),
                        new CloudFieldEntity(100500, "depotid", "收货地编号", 88, "明细", string.Empty, true, false,
                            0),
                        new CloudFieldEntity(100600, "depot_name", "收货地名称", 99, "明细", string.Empty, true, false,
                            0),
                        new CloudFieldEntity(100701, "znums", "数量", 77, "明细", "SUM",
                            true, false, 0),
                        new CloudFieldEntity(100800, "xpsums", "金额", 77, "明细", "SUM",
                            true, false, 0),
                        new CloudFieldEntity(100900, "cr_name", "制单人", 80, "明细", string.Empty, true, false, 0),
                        new CloudFieldEntity(101000, "cr_date", "制单时间", 140, "明细", string.Empty, true, false, 0),
                        new CloudFieldEntity(101100, "bill", "自编单号", 165, "明细", string.Empty, true, false, 0),
                        new CloudFieldEntity(101200, "comment", "单据备注", 277, "明细", string.Empty, true, false,
                            0),
                    });
            // The display list has no id entry, while the column layout below starts with id, so
            // the layout holds thirteen columns against twelve display fields.
            backData.Data = JsonHelper.ModelToJson(backPivotFieldCollection);

            //列名、列类型、宽度
            backData.Fields.AddRange(new[]
                    {
                        new MemTableFieldEntity("id", MemTableFieldType.MtString, 300),
                        new MemTableFieldEntity("code", MemTableFieldType.MtString, 300),
                        new MemTableFieldEntity("selltype", MemTableFieldType.MtString, 300),
                        new MemTableFieldEntity("setdepotid", MemTableFieldType.MtString, 300),
                        new MemTableFieldEntity("setdepot_name", MemTableFieldType.MtString, 300),
                        new MemTableFieldEntity("depotid", MemTableFieldType.MtString, 300),
                        new MemTableFieldEntity("depot_name", MemTableFieldType.MtString, 300),
                        new MemTableFieldEntity("znums", MemTableFieldType.MtInt32, 0),
                        new MemTableFieldEntity("xpsums", MemTableFieldType.MtDecimal, 0),
                        new MemTableFieldEntity("cr_name", MemTableFieldType.MtString, 300),
                        new MemTableFieldEntity("cr_date", MemTableFieldType.MtString, 300),
                        new MemTableFieldEntity("bill", MemTableFieldType.MtString, 300),
                        new MemTableFieldEntity("comment", MemTableFieldType.MtString, 300)
                    });
            #endregion
            // Data and Fields are filled independently but share keys such as znums and xpsums;
            // renaming a key in one list without the other leaves them out of step.
            return backData;
        }

        /// <summary>
        /// 获取待拷贝单据数据
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.copybill.data.get", "获取待拷贝单据数据")]
        public CloudDataEntity GetCopyData()
        {
            // Loads candidate source bills: menuid picks one DACopyformQuery read and the whole
            // request parameter set goes to it unchanged.
            CloudDataEntity backData = new CloudDataEntity();//返回数据格式化实体
            // menuid is the only parameter read directly here; any filters the read needs travel
            // inside self.Params.
            int menuid = self.Get("menuid").ToInt32();
            // The DbBase lives only for this read; no transaction is started here, unlike
            // CopyToData.
            using (DbBase dbBase = self.GetDbBase())
            {
                // One query object serves whichever branch matches below.
                DACopyformQuery daCopyformQuery = new DACopyformQuery();
                //1020106	商品计划单 拷贝为商品计划单
                if (menuid == 1020106)
                {
                    // Each if is tested in turn with no else; since every id is checked once, at
                    // most one read runs and sets Data, and an id with no branch leaves Data as
                    // the new entity holds it.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020106(dbBase, self.Params));
                }
                //1020115	内调账单 拷贝为内调账单
                if (menuid == 1020115)
                {
                    // 1020115 has its own read; no other id reaches get1020115.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020115(dbBase, self.Params));
                }
                //1020107	款色计划单 拷贝为款色计划单
                if (menuid == 1020107)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020107(dbBase, self.Params));
                }
                //1020108	仓库计划单 拷贝为仓库计划单
                if (menuid == 1020108)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020108(dbBase, self.Params));
                }
                //1020109	入库计划单 拷贝为入库计划单
                if (menuid == 1020109)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020109(dbBase, self.Params));
                }
                //1020110	出库计划单 拷贝为出库计划单
                if (menuid == 1020110)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020110(dbBase, self.Params));
                }
                //1020111	出库调拨单 拷贝为出库调拨单
                if (menuid == 1020111)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020111(dbBase, self.Params));
                }
                //1020101	商品订单 拷贝为商品订单
                if (menuid == 1020101)
                {
                    // get1020101 serves 1020101 here and 3001005 further down.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020101(dbBase, self.Params));
                }
                //1020102	批发单 拷贝为批发单
                if (menuid == 1020102)
                {
                    // get1020102 serves 1020102 here and is reused for 2001005 and 3001006 below.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020102(dbBase, self.Params));
                }
                //1020103	批发退货单 拷贝为批发退货单
                if (menuid == 1020103)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020103(dbBase, self.Params));
                }
                //1020104	零售单 拷贝为零售单
                if (menuid == 1020104)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020104(dbBase, self.Params));
                }
                //1020105	零售退货单 拷贝为零售退货单
                if (menuid == 1020105)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020105(dbBase, self.Params));
                }
                //1021001	配货单 拷贝为配货单
                if (menuid == 1021001)
                {
                    // get1021001 serves 1021001 and, further down, 3001008.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1021001(dbBase, self.Params));
                }
                //1021002	批发收款单 拷贝为批发收款单
                if (menuid == 1021002)
                {
                    // get1021002 serves 1021002 and, further down, 2001010 and 3001009.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1021002(dbBase, self.Params));
                }
                //1022001	调拨计划单 拷贝为调拨计划单
                if (menuid == 1022001)
                {
                    // get1022001 serves 1022001 here and 3001017 below.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1022001(dbBase, self.Params));
                }
                //1022002	要货申请单 拷贝为要货申请单
                if (menuid == 1022002)
                {
                    // get1022002 serves 1022002 here and 3001038 below, although the comment of
                    // 3001038 names the same target as 3001017.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1022002(dbBase, self.Params));
                }
                //1022003	调拨发货单 拷贝为调拨发货单
                //1022004	调拨订货单
                if (menuid == 1022003 || menuid == 1022004)
                {
                    // Two ids share get1022003 here; the same read is used further down for
                    // 2001006, 2001007 and 3001018.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1022003(dbBase, self.Params));
                }
                //1022005	数量销售单 拷贝为数量销售单
                //1022006	报价单
                if (menuid == 1022005 || menuid == 1022006)
                {
                    // get1022005 serves 1022005 and 1022006 here and 2001008, 2001009, 3001036 and
                    // 3001039 below.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1022005(dbBase, self.Params));
                }
                //1023001	出货计划单 拷贝为出货计划单
                if (menuid == 1023001)
                {
                    // get1023001 serves 1023001 here and 2001011 and 3001012 below.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1023001(dbBase, self.Params));
                }
                //1023002	出货申请单 拷贝为出货申请单
                if (menuid == 1023002)
                {
                    // get1023002 serves 1023002 here and 3001013 below.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1023002(dbBase, self.Params));
                }
                //1023003	出货调整单 拷贝为出货调整单
                if (menuid == 1023003)
                {
                    // get1023003 serves 1023003 here and 3001014 below.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1023003(dbBase, self.Params));
                }
                //1023004	出货执行单 拷贝为出货执行单
                if (menuid == 1023004)
                {
                    // get1023004 serves 1023004 here and 2001012 and 3001015 below.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1023004(dbBase, self.Params));
                }
                //1023005	出货通知单 拷贝为出货通知单
                if (menuid == 1023005)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1023005(dbBase, self.Params));
                }
                //1021008	零售销售单 拷贝为零售销售单
                if (menuid == 1021008)
                {
                    // get1021008 serves 1021008 here and 3001021 below.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1021008(dbBase, self.Params));
                }
                //1020113	盘点调整单
                if (menuid == 1020113)
                {
                    // get1020113 serves 1020113 here and 2001013 and 3001024 below.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020113(dbBase, self.Params));
                }
                //1020114	初始化单据
                if (menuid == 1020114)
                {
                    // get1020114 serves 1020114 here and 2001014 and 3001022 below.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020114(dbBase, self.Params));
                }
                #region 订做红单1级菜单
                //2001005	商品订货单 拷贝为商品订货单
                if (menuid == 2001005)
                {
                    // 2001005 reuses the get1020102 read rather than a query of its own.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020102(dbBase, self.Params));
                }
                //2001006	调拨发货单 拷贝为调拨发货单
                //2001007	调拨订货单
                if (menuid == 2001006 || menuid == 2001007)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1022003(dbBase, self.Params));
                }
                //2001008	数量销售单 拷贝为数量销售单
                //2001009	报价单
                if (menuid == 2001008 || menuid == 2001009)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1022005(dbBase, self.Params));
                }
                //2001010	批发单 拷贝为批发单
                if (menuid == 2001010)
                {
                    // 2001010 reads through get1021002, the same query as 1021002 and 3001009.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1021002(dbBase, self.Params));
                }
                //2001011	出货申请单 拷贝为出货申请单
                if (menuid == 2001011)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1023001(dbBase, self.Params));
                }
                //2001012	出货执行单 拷贝为出货执行单
                if (menuid == 2001012)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1023004(dbBase, self.Params));
                }
                //2001013 盘点调整单
                if (menuid == 2001013)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020113(dbBase, self.Params));
                }
                //2001014 盘点调整单
                if (menuid == 2001014)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020114(dbBase, self.Params));
                }
                //2001017 出货通知单 拷贝为出货通知单
                if (menuid == 2001017)
                {
                    // get1020116 is reached only through 2001017 here and 3001023 below.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020116(dbBase, self.Params));
                }
                #endregion
                #region 订做红单2级菜单
                //3001001 商品订货红单 拷贝为商品订货单
                if (menuid == 3001001)
                {
                    // 3001001 to 3001004 and 3001031 each have a get3001xxx read of their own;
                    // every other 3001 id below reuses a 102x read.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get3001001(dbBase, self.Params));
                }
                //3001002 商品订货红单 拷贝为商品订货单
                if (menuid == 3001002)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get3001002(dbBase, self.Params));
                }
                //3001003 出货申请红单 拷贝为出货申请单
                if (menuid == 3001003)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get3001003(dbBase, self.Params));
                }
                //3001004 出货执行红单 拷贝为出货执行单
                if (menuid == 3001004)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get3001004(dbBase, self.Params));
                }
                //3001031 批发单 拷贝为批发单
                if (menuid == 3001031)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get3001031(dbBase, self.Params));
                }
                //3001005 商品订单 拷贝为商品订单
                if (menuid == 3001005)
                {
                    // 3001005 reads through get1020101, the same query as 1020101.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020101(dbBase, self.Params));
                }
                //3001006 批发单 拷贝为批发单
                if (menuid == 3001006)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020102(dbBase, self.Params));
                }
                //3001007 批发退货单 拷贝为批发退货单
                if (menuid == 3001007)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020103(dbBase, self.Params));
                }
                //3001008 配货单 拷贝为配货单
                if (menuid == 3001008)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1021001(dbBase, self.Params));
                }
                //3001009 批发收款单 拷贝为批发收款单
                if (menuid == 3001009)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1021002(dbBase, self.Params));
                }
                //3001012 出货申请单 拷贝为出货申请单
                if (menuid == 3001012)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1023001(dbBase, self.Params));
                }
                //3001013 出货申请单 拷贝为出货申请单
                if (menuid == 3001013)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1023002(dbBase, self.Params));
                }
                //3001014 出货执行单 拷贝为出货执行单
                if (menuid == 3001014)
                {
                    // 3001014 reads through get1023003 and 3001015 through get1023004, so the two
                    // ids load different candidate sets despite similar comments.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1023003(dbBase, self.Params));
                }
                //3001015 出货执行单 拷贝为出货执行单
                if (menuid == 3001015)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1023004(dbBase, self.Params));
                }
                //3001017 调拨单 拷贝为调拨计划单
                if (menuid == 3001017)
                {
                    // 3001017 uses get1022001 while 3001038 below uses get1022002.
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1022001(dbBase, self.Params));
                }
                //3001018 调拨单 拷贝为调拨发货单
                if (menuid == 3001018)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1022003(dbBase, self.Params));
                }
                //3001021 零售角色拷贝为零售销售单
                if (menuid == 3001021)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1021008(dbBase, self.Params));
                }
                //3001024 盘点差异调整单
                if (menuid == 3001024)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020113(dbBase, self.Params));
                }
                //3001022 初始化单据
                if (menuid == 3001022)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020114(dbBase, self.Params));
                }
                //3001023 出货通知单 拷贝为出货通知单
                if (menuid == 3001023)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1020116(dbBase, self.Params));
                }
                //3001036 数量销售单 拷贝为数量销售单
                if (menuid == 3001036)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1022005(dbBase, self.Params));
                }
                //3001038 调拨单 拷贝为调拨计划单
                if (menuid == 3001038)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1022002(dbBase, self.Params));
                }
                //订做红单2级菜单-订做退货单-数量销售单
                //3001039 数量销售单
                if (menuid == 3001039)
                {
                    backData.Data = JsonHelper.ModelTofastJSON(daCopyformQuery.get1022005(dbBase, self.Params));
                }
                #endregion
            }
            // Data is whichever single read ran, or unset if none matched.
            return backData;
        }

        /// <summary>
        /// 拷贝单据生成明细
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.copybill.data.add", "拷贝单据生成明细")]
        public void CopyToData()
        {
            // menuid is the type of the bill being filled and picks the write branch and the box
            // table further down; filter_menuid is the type of the source bills and picks the
            // detail loader in the loop.
            int menuid = self.Get("menuid").ToInt32();
            int filter_menuid = self.Get("filter_menuid").ToInt32();
            // id is the target bill's key; it goes to CopyTmid, every write and read of the
            // target, the box records as cz_id, and the price refresh.
            string id = self.Get("id").Value;

            // Each object in this array is one selected source bill; only its id key is read,
            // first to load its details and later to find its boxes.
            DbArray results = self.GetDbArray;
            using (DbBase dbBase = self.GetDbBase())
            {
                // Every write below runs in this one transaction; Commit is the last statement of
                // the using block, so it runs only when every earlier step returns normally.
                dbBase.BeginTransaction();
                DACopyformQuery dacpform = new DACopyformQuery();
                // BLFormSubPublic supplies the per-type detail loaders; each one is handed this
                // same DbBase and a source bill id.
                BLFormSubPublic bLFormSub = new BLFormSubPublic();
                //获取并集列表
                DbArray unionall = new DbArray();
                // unionall gathers the detail rows of all selected bills in list order; a source
                // id listed twice is loaded twice, so its quantities count twice in the merge
                // below.
                foreach (DbObject r in results)
                {
                    #region 订货单
                    //1020106	商品计划单 拷贝为商品计划单
                    if (filter_menuid == 1020106)
                    {
                        // filter_menuid is the same for every bill in the loop, so all selected
                        // bills are loaded as one source type.
                        unionall.AddRange(bLFormSub.PlanSub(dbBase, r.GetString("id")));
                    }
                    //1020115	内调账单 拷贝为内调账单
                    if (filter_menuid == 1020115)
                    {
                        // 1020115 is the only filter id loaded through MakeSub.
                        unionall.AddRange(bLFormSub.MakeSub(dbBase, r.GetString("id")));
                    }
                    //1020107	款色计划单 拷贝为款色计划单
                    if (filter_menuid == 1020107)
                    {
                        unionall.AddRange(bLFormSub.PlanskedSub(dbBase, r.GetString("id")));
                    }
                    //1020108	仓库计划单 拷贝为仓库计划单
                    if (filter_menuid == 1020108)
                    {
                        unionall.AddRange(bLFormSub.IndepotplanSub(dbBase, r.GetString("id")));
                    }
                    //1020109	入库计划单 拷贝为入库计划单
                    if (filter_menuid == 1020109)
                    {
                        unionall.AddRange(bLFormSub.IndepotSub(dbBase, r.GetString("id")));
                    }
                    //1020110	出库计划单 拷贝为出库计划单
                    if (filter_menuid == 1020110)
                    {
                        unionall.AddRange(bLFormSub.OutdepotplanSub(dbBase, r.GetString("id")));
                    }
                    //1020111	出库调拨单 拷贝为出库调拨单
                    if (filter_menuid == 1020111)
                    {
                        unionall.AddRange(bLFormSub.OutdepotSub(dbBase, r.GetString("id")));
                    }
                    //1020101	商品订单 拷贝为商品订单
                    //1020102	批发单 拷贝为批发单
                    //1020103	批发退货单 拷贝为批发退货单
                    //1020104	零售单 拷贝为零售单
                    //1020105	零售退货单 拷贝为零售退货单
                    if (filter_menuid == 1020101 || filter_menuid == 1020102 || filter_menuid == 1020103 ||
                        filter_menuid == 1020104 || filter_menuid == 1020105)
                    {
                        // Five source ids share IndentSub, as do 2001005, 3001001, 3001002 and
                        // 3001005 to 3001007 further down.
                        unionall.AddRange(bLFormSub.IndentSub(dbBase, r.GetString("id")));
                    }
                    //1021001	配货单 拷贝为配货单
                    if (filter_menuid == 1021001)
                    {
                        // QuotaSub serves 1021001 here and 3001008 below.
                        unionall.AddRange(bLFormSub.QuotaSub(dbBase, r.GetString("id")));
                    }
                    //1021002	批发收款单 拷贝为批发收款单
                    if (filter_menuid == 1021002)
                    {
                        // SellSub serves 1021002 here and 2001010, 3001031 and 3001009 below.
                        unionall.AddRange(bLFormSub.SellSub(dbBase, r.GetString("id")));
                    }
                    //1022001	调拨计划单 拷贝为调拨计划单
                    //1022002	要货申请单 拷贝为要货申请单
                    if (filter_menuid == 1022001 || filter_menuid == 1022002)
                    {
                        // 1022001 and 1022002 both load through MoveplanSub, the loader also used
                        // for 3001017 and 3001038.
                        unionall.AddRange(bLFormSub.MoveplanSub(dbBase, r.GetString("id")));
                    }
                    //1022003	调拨发货单 拷贝为调拨发货单
                    //1022004	调拨订货单
                    if (filter_menuid == 1022003 || filter_menuid == 1022004)
                    {
                        // MoveSub serves 1022003 and 1022004 here and 2001006, 2001007 and 3001018
                        // below.
                        unionall.AddRange(bLFormSub.MoveSub(dbBase, r.GetString("id")));
                    }
                    //1022005	数量销售单 拷贝为数量销售单
                    //1022006	报价单
                    if (filter_menuid == 1022005 || filter_menuid == 1022006)
                    {
                        // MsellSub serves 1022005 and 1022006 here and 2001008, 2001009, 3001036
                        // and 3001039 below.
                        unionall.AddRange(bLFormSub.MsellSub(dbBase, r.GetString("id")));
                    }
                    //1023001	出货计划单 拷贝为出货计划单
                    //1023002	出货申请单 拷贝为出货申请单
                    if (filter_menuid == 1023001 || filter_menuid == 1023002)
                    {
                        // OutindentsqSub serves 1023001 and 1023002 here and 2001011, 3001003,
                        // 3001012 and 3001013 below.
                        unionall.AddRange(bLFormSub.OutindentsqSub(dbBase, r.GetString("id")));
                    }
                    //1023003	出货调整单 拷贝为出货调整单
                    if (filter_menuid == 1023003)
                    {
                        // OutindentchkSub serves 1023003 here and 3001014 below.
                        unionall.AddRange(bLFormSub.OutindentchkSub(dbBase, r.GetString("id")));
                    }
                    //1023004	出货执行单 拷贝为出货执行单
                    if (filter_menuid == 1023004)
                    {
                        // OutindentsetSub serves 1023004 here and 2001012, 3001004 and 3001015
                        // below.
                        unionall.AddRange(bLFormSub.OutindentsetSub(dbBase, r.GetString("id")));
                    }
                    //1023005	出货通知单 拷贝为出货通知单
                    if (filter_menuid == 1023005)
                    {
                        unionall.AddRange(bLFormSub.OutindentSub(dbBase, r.GetString("id")));
                    }
                    //1021008	零售销售单 拷贝为零售销售单
                    if (filter_menuid == 1021008)
                    {
                        unionall.AddRange(bLFormSub.RetailSub(dbBase, r.GetString("id")));
                    }
                    //1020113	盘点调整单
                    //1020114	初始化单据
                    if (filter_menuid == 1020113 || filter_menuid == 1020114 ||
                        filter_menuid == 1020117)
                    {
                        // 1020117 shares InventorySub with 1020113 and 1020114 although only those
                        // two are named in the comment above.
                        unionall.AddRange(bLFormSub.InventorySub(dbBase, r.GetString("id")));
                    }
                    #endregion
                    #region 订做红单1级菜单
                    //2001005	商品订货单 拷贝为商品订货单
                    if (filter_menuid == 2001005)
                    {
                        unionall.AddRange(bLFormSub.IndentSub(dbBase, r.GetString("id")));
                    }
                    //2001006	调拨发货单 拷贝为调拨发货单
                    //2001007	调拨订货单
                    if (filter_menuid == 2001006 || filter_menuid == 2001007)
                    {
                        unionall.AddRange(bLFormSub.MoveSub(dbBase, r.GetString("id")));
                    }
                    //2001008	数量销售单 拷贝为数量销售单
                    //2001009	报价单
                    if (filter_menuid == 2001008 || filter_menuid == 2001009)
                    {
                        unionall.AddRange(bLFormSub.MsellSub(dbBase, r.GetString("id")));
                    }
                    //2001010	批发单 拷贝为批发单
                    if (filter_menuid == 2001010)
                    {
                        unionall.AddRange(bLFormSub.SellSub(dbBase, r.GetString("id")));
                    }
                    //2001011	出货申请单 拷贝为出货申请单
                    if (filter_menuid == 2001011)
                    {
                        unionall.AddRange(bLFormSub.OutindentsqSub(dbBase, r.GetString("id")));
                    }
                    //2001012	出货执行单 拷贝为出货执行单
                    if (filter_menuid == 2001012)
                    {
                        unionall.AddRange(bLFormSub.OutindentsetSub(dbBase, r.GetString("id")));
                    }
                    //2001013,2001014 盘点调整单
                    if (filter_menuid == 2001013 || filter_menuid == 2001014 ||
                        filter_menuid == 2001017)
                    {
                        // 2001017 also loads through InventorySub alongside 2001013 and 2001014.
                        unionall.AddRange(bLFormSub.InventorySub(dbBase, r.GetString("id")));
                    }
                    #endregion
                    #region 订做红单2级菜单
                    //3001001 商品订货红单 拷贝为商品订货单
                    if (filter_menuid == 3001001)
                    {
                        unionall.AddRange(bLFormSub.IndentSub(dbBase, r.GetString("id")));
                    }
                    //3001002 商品订货红单 拷贝为商品订货单
                    if (filter_menuid == 3001002)
                    {
                        unionall.AddRange(bLFormSub.IndentSub(dbBase, r.GetString("id")));
                    }
                    //3001003 出货申请红单 拷贝为出货申请单
                    if (filter_menuid == 3001003)
                    {
                        unionall.AddRange(bLFormSub.OutindentsqSub(dbBase, r.GetString("id")));
                    }
                    //3001004 出货执行红单 拷贝为出货执行单
                    if (filter_menuid == 3001004)
                    {
                        unionall.AddRange(bLFormSub.OutindentsetSub(dbBase, r.GetString("id")));
                    }
                    //3001031 批发单 拷贝为批发单
                    if (filter_menuid == 3001031)
                    {
                        unionall.AddRange(bLFormSub.SellSub(dbBase, r.GetString("id")));
                    }
                    //3001005 商品订单 拷贝为商品订单
                    //3001006	批发单 拷贝为批发单
                    //3001007	批发退货单 拷贝为批发退货单
                    if (filter_menuid == 3001005 || filter_menuid == 3001006 || filter_menuid == 3001007)
                    {
                        unionall.AddRange(bLFormSub.IndentSub(dbBase, r.GetString("id")));
                    }
                    //3001008	配货单 拷贝为配货单
                    if (filter_menuid == 3001008)
                    {
                        unionall.AddRange(bLFormSub.QuotaSub(dbBase, r.GetString("id")));
                    }
                    //3001009	批发收款单 拷贝为批发收款单
                    if (filter_menuid == 3001009)
                    {
                        unionall.AddRange(bLFormSub.SellSub(dbBase, r.GetString("id")));
                    }
                    //3001012	出货申请单 拷贝为出货申请单
                    //3001013	出货申请单 拷贝为出货申请单
                    if (filter_menuid == 3001012 || filter_menuid == 3001013)
                    {
                        unionall.AddRange(bLFormSub.OutindentsqSub(dbBase, r.GetString("id")));
                    }
                    //3001014	出货执行单 拷贝为出货执行单
                    if (filter_menuid == 3001014)
                    {
                        unionall.AddRange(bLFormSub.OutindentchkSub(dbBase, r.GetString("id")));
                    }
                    //3001015	出货执行单 拷贝为出货执行单
                    if (filter_menuid == 3001015)
                    {
                        unionall.AddRange(bLFormSub.OutindentsetSub(dbBase, r.GetString("id")));
                    }
                    //3001017	调拨单 拷贝为调拨计划单
                    if (filter_menuid == 3001017)
                    {
                        unionall.AddRange(bLFormSub.MoveplanSub(dbBase, r.GetString("id")));
                    }
                    //3001018	调拨单 拷贝为调拨发货单
                    if (filter_menuid == 3001018)
                    {
                        unionall.AddRange(bLFormSub.MoveSub(dbBase, r.GetString("id")));
                    }
                    //3001021 零售角色拷贝为零售销售单
                    if (filter_menuid == 3001021)
                    {
                        unionall.AddRange(bLFormSub.RetailSub(dbBase, r.GetString("id")));
                    }
                    //3001024 盘点差异调整单
                    //3001022 初始化单据
                    if (filter_menuid == 3001024 || filter_menuid == 3001022 || filter_menuid == 3001023)
                    {
                        // 3001023 shares InventorySub with 3001024 and 3001022.
                        unionall.AddRange(bLFormSub.InventorySub(dbBase, r.GetString("id")));
                    }
                    //3001036 数量销售单 拷贝为数量销售单
                    if (filter_menuid == 3001036)
                    {
                        unionall.AddRange(bLFormSub.MsellSub(dbBase, r.GetString("id")));
                    }
                    //3001038 调拨单 拷贝为调拨计划单
                    if (filter_menuid == 3001038)
                    {
                        unionall.AddRange(bLFormSub.MoveplanSub(dbBase, r.GetString("id")));
                    }
                    //订做红单2级菜单-订做退货单-数量销售单
                    //3001039 数量销售单
                    if (filter_menuid == 3001039)
                    {
                        unionall.AddRange(bLFormSub.MsellSub(dbBase, r.GetString("id")));
                    }
                    #endregion
                    // cr_date is taken per source bill from the local clock in the current
                    // culture's default format, so bills processed across a second boundary carry
                    // different stamps.
                    string cr_date = DateTime.Now.ToString();

                    // When the request has no filter_refnums parameter, each source bill is
                    // recorded against the target through CopyTmid; with that parameter present
                    // the loop only gathers rows.
                    if (!self.Params.CheckParameter("filter_refnums"))
                    {
                        // Arguments go in this order: menuid, source bill id, user name, target
                        // id, time stamp, filter_menuid.
                        dacpform.CopyTmid(dbBase, menuid, r.GetString("id"), self.UserName, id, cr_date, filter_menuid);
                    }
                }

                //聚合数据
                DbArray data = new DbArray();
                // Every gathered detail row produces exactly one six-key row here, before any
                // grouping.
                foreach (DbObject t1 in unionall)
                {
                    // Only clothing_id, nums, x_price, s_price, get_s_price and comment go into the merge.
                    // Every other price the new details need comes from the target type's own
                    // query.
                    DbObject dataObj = new DbObject();
                    dataObj.Add("clothing_id", t1.GetString("clothing_id"));
                    dataObj.Add("nums", t1.GetInt32("nums"));
                    dataObj.Add("x_price", t1.GetDecimal("x_price"));
                    dataObj.Add("s_price", t1.GetDecimal("s_price"));
                    dataObj.Add("get_s_price", t1.GetDecimal("get_s_price"));
                    // An empty or missing comment becomes a single space, so every row carries a
                    // non-empty comment string into the grouping.
                    dataObj.Add("comment", t1.IsNullOrEmpty("comment") ? " " : t1.GetString("comment"));
                    data.Add(dataObj);
                }

                // Groups by clothing_id: nums add up, the three prices take the largest value and
                // comment takes the greatest string under the default comparer. Example: item C1
                // with rows (nums 3, x_price 100) and (nums 2, x_price 120) becomes one row with
                // nums 5 and x_price 120. The JSON round trip turns the anonymous results back
                // into a DbArray with the same six keys.
                data = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson((from t1 in data
                                                                       group t1 by new
                                                                       {
                                                                           // The key is the exact clothing_id string, so ids
                                                                           // that differ only in case or padding form separate
                                                                           // groups.
                                                                           clothing_id = t1.GetString("clothing_id")
                                                                       }
                                                                       into g
                                                                       select new
                                                                       {
                                                                           // Enumerable.Sum over int is checked, so a group
                                                                           // whose quantities total more than int.MaxValue
                                                                           // throws OverflowException and the copy stops before
                                                                           // Commit.
                                                                           g.Key.clothing_id,
                                                                           nums = g.Sum(j => j.GetInt32("nums")),
                                                                           x_price = g.Max(j => j.GetDecimal("x_price")),
                                                                           s_price = g.Max(j => j.GetDecimal("s_price")),
                                                                           get_s_price = g.Max(j => j.GetDecimal("get_s_price")),
                                                                           comment = g.Max(j => j.GetString("comment"))
                                                                       }).ToList()));

                //1020106	商品计划单 拷贝为商品计划单
                if (menuid == 1020106)
                {
                    // getDataTable turns the merged rows into a DataTable whose columns all have
                    // type string; when no detail rows were gathered it has neither columns nor
                    // rows, and that empty table still goes to the write below.
                    DataTable dt = getDataTable(data);
                    // A new temp-table name is drawn here; the write and the read that follow must
                    // receive this same name, in this order, for the read to see what was written.
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1020106sub_nums receives the target bill id, the merged table, the
                    // temp-table name and the full request parameters, so any filter the request
                    // carries reaches the quantity write as well.
                    dacpform.get1020106sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    // Rows are read back from the temp table and from here on drive the pricing,
                    // insert and style steps; the merged array is not used again in this branch.
                    DbArray result = dacpform.get1020106sub(dbBase, tmp_tmsubstable);
                    //获取样式集合
                    DbObject t7 = new DbObject();
                    //获取当前单据的颜色客户价格
                    DbArray styleCodetmp = dacpform.get1020106stylecode(dbBase, id);
                    // t7 maps each style_id to the style code its rows are saved with, and
                    // styleCodetmp holds the target bill's existing style rows, each read for
                    // style_id, style_code, x_price, discount and s_price.
                    string styleCode = null;
                    //先计算每个商品的价格
                    foreach (DbObject rd1 in result)
                    {
                        // The three get_ prices are blanked on every row in this branch; among all
                        // branches only those for 1022002 and 1022005 fill them instead.
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        rd1.Set("get_s_price", null);
                        //如果没有获取到代码那么就用GUID来替代
                        styleCode = self.NewId;
                        //如果上一单不给价格的话需要重新付价格
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            // The filter_price test above chooses where prices come from: with the
                            // parameter, from the target's existing style rows when there are any,
                            // otherwise from the row's own x_price at discount 1; without it, the
                            // row keeps its own three prices.
                            if (styleCodetmp.Count == 0)
                            {
                                // With no style rows on the target, a row keeps x_price, gets
                                // discount 1 and an s_price equal to x_price: x_price 150 yields
                                // discount 1 and s_price 150 whatever s_price the row had before.
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                // Every style row whose style_id equals this row's is applied in
                                // turn, so if two match, the later one's code and prices win; when
                                // none match, the row keeps its loaded prices and the fresh id
                                // drawn above.
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // style_id values are compared as strings with ==, an exact,
                                    // case-sensitive match.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }//如果上一单给了价格那么这边的价格也用上一单的
                        else
                        {
                            // Without filter_price each price is written back as the decimal
                            // GetDecimal reads, so the row keeps the values it was loaded with.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // The map is overwritten row by row, so rows of one style share the code
                        // set by the last of them: two unmatched rows of style S draw ids A and
                        // then B, and both rows are saved with B.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    //赋值颜色价格
                    DataTable dt3 = getDataTable(result);
                    //增加新列
                    dt3.Columns.Add("style_code", typeof(string));
                    // Codes are looked up by style_id, not by position, so the table's row order
                    // need not follow the pricing loop.
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        // A DBNull style_id cell reads as an empty-string key through ToString.
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    //删除不需要的列
                    dt3.Columns.Remove("style_id");
                    // Each row is rebuilt with typed values: every column is text, so nums goes
                    // through Convert.ToInt32 and prices through Convert.ToDecimal, where a cell
                    // read as null gives 0 and text that is not a whole number, such as "2.5",
                    // makes ToInt32 throw FormatException. Only these fourteen keys reach the
                    // insert, with style_code in place of style_id.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select
                                                                                          new
                                                                                          {
                                                                                              // id and code are carried over as text from the
                                                                                              // temp-table rows; the target bill id is handed to
                                                                                              // the insert as a separate argument.
                                                                                              id = t1.Field<string>("id"),
                                                                                              code = t1.Field<string>("code"),
                                                                                              clothing_id =
                                                                                                  t1.Field<string>(
                                                                                                      "clothing_id"),
                                                                                              nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                              j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                              j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                              x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                              discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                              s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                              get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                              get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                              get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                              style_code =
                                                                                                  t1.Field<string>(
                                                                                                      "style_code"),
                                                                                              comment =
                                                                                                  t1.Field<string>(
                                                                                                      "comment")
                                                                                          }));
                    // The typed rows pass through getDataTable again, so the insert receives text
                    // columns once more, now holding the values normalized by the conversions
                    // above.
                    DataTable dt1 = getDataTable(result1);
                    // add1020106sub takes the rows, the target id and the request parameters; it
                    // runs before the style rows are cleared and read back below.
                    dacpform.add1020106sub(dbBase, dt1, id, self.Params);

                    //清除颜色尺码矩阵表-1020106
                    dacpform.clear1020106style(dbBase, id);

                    // The style rows are read after clear1020106style and after the detail insert,
                    // so the read follows the details written by this copy.
                    DbArray dbstyles = dacpform.get1020106style(dbBase, id);

                    foreach (DbObject g2 in dbstyles)
                    {
                        // Each style row is written back with code set to the target id and boxid
                        // rebuilt as L plus the old value left-padded with zeros to five
                        // characters: 7 becomes L00007, while 123456 becomes L123456 because
                        // PadLeft never shortens.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1020106style(dbBase, ds);
                    }
                    //更新汇总数据
                    DbObject t3 = dacpform.getsummany1020106(dbBase, id);
                    // Totals are read only after details and style rows are written; the five
                    // values pass unchanged to the update.
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // update1020106stylecomment runs after the totals update and receives only the
                    // target id.
                    dacpform.updatesummany1020106(dbBase, t4, id);
                    //根据商品计划明细把备注修改了
                    dacpform.update1020106stylecomment(dbBase, id);
                }
                //1020115	内调账单 拷贝为内调账单
                if (menuid == 1020115)
                {
                    // Same sequence as the 1020106 branch, through the 1020115 data-access
                    // methods; only menu id 1020115 reaches it, and its menu id triggers no box
                    // step later.
                    DataTable dt = getDataTable(data);
                    // The temp-table name is drawn inside this branch, so each branch writes and
                    // reads its own table name.
                    string tmp_tmsubstable = self.GetTempTable;
                    // The quantity write gets the merged table, the target id and the request
                    // parameters, exactly as the other branches do for their own type.
                    dacpform.get1020115sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1020115sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // styleCodetmp is read once before the loop; if it is empty and filter_price
                    // is set, every row takes the discount-1 path.
                    DbArray styleCodetmp = dacpform.get1020115stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        rd1.Set("get_s_price", null);
                        // A fresh id is drawn for every row, even when a matching style row
                        // replaces it a few lines below.
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                // discount is set to the integer 1 here while the matched path
                                // stores a decimal; both become text in the all-string table built
                                // afterwards.
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // Matching compares style_id strings exactly; a row whose
                                    // style appears twice on the target takes the prices of the
                                    // later entry.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the prices read from the temp-table row are
                            // written back unchanged in decimal form.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // With several rows of the same style, the code of the last one processed
                        // is the one all of them receive below.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    // style_id is dropped once the codes are filled in, so the projection below
                    // reads style_code only.
                    dt3.Columns.Remove("style_id");
                    // Converts the text cells into int and decimal values; a cell read as null
                    // comes out as 0 after Convert.ToDecimal.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1020115sub runs before clear1020115style and get1020115style, which
                    // follow and read the target after it.
                    dacpform.add1020115sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1020115style(dbBase, id);
                    DbArray dbstyles = dacpform.get1020115style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // The style row's own boxid is rebuilt with the L prefix and five-digit
                        // padding; prices and comment pass through as read.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1020115style(dbBase, ds);
                    }
                    // Totals for the target are read back after all inserts of this branch.
                    DbObject t3 = dacpform.getsummany1020115(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // Only these five totals are updated for 1020115; no get_ totals are involved.
                    dacpform.updatesummany1020115(dbBase, t4, id);
                    dacpform.update1020115stylecomment(dbBase, id);
                }
                //1020107	款色计划单 拷贝为款色计划单
                if (menuid == 1020107)
                {
                    // Only menu id 1020107 reaches this branch; it repeats the 1020106 steps with
                    // the 1020107 methods and has no box step afterwards.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // All merged quantities go into the temp table through get1020107sub_nums; the
                    // per-row prices in them were already reduced to the largest value per
                    // clothing_id by the merge.
                    dacpform.get1020107sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    // get1020107sub reads the temp table by name only; the target id is not passed
                    // to it.
                    DbArray result = dacpform.get1020107sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // The target's style rows are fetched by target id before pricing, so rows
                    // already on the target decide prices when filter_price is set.
                    DbArray styleCodetmp = dacpform.get1020107stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        // The get_ prices are blanked before pricing, and the style rows re-added
                        // below for 1020107 carry no get_ keys at all.
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                // On this path a row with x_price 88.00 is saved with discount 1
                                // and s_price 88.00, whatever its own s_price was.
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                // All style rows of the target are scanned for every result row,
                                // so the work grows with rows times styles.
                                foreach (DbObject g in styleCodetmp)
                                {
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // t7 is keyed by style_id alone, so one style holds only one code however
                        // many clothing rows it has.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    // The added style_code column is text, like every column getDataTable creates.
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // Only the fourteen projected keys survive; any other key the temp-table read
                    // returned is dropped before the insert.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1020107sub is the single detail insert of this branch and receives the
                    // whole table at once.
                    dacpform.add1020107sub(dbBase, dt1, id, self.Params);

                    // Clearing comes after the detail insert and before the style read; the three
                    // calls keep that order.
                    dacpform.clear1020107style(dbBase, id);

                    DbArray dbstyles = dacpform.get1020107style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // code is set to the target id for every style row regardless of the code
                        // value read back.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1020107style(dbBase, ds);
                    }
                    // getsummany1020107 yields one object whose znums, spsums, jcsums, xpsums and
                    // jpsums are copied into t4.
                    DbObject t3 = dacpform.getsummany1020107(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    dacpform.updatesummany1020107(dbBase, t4, id);
                    // The comment update closes the branch; like the totals update it needs only
                    // the target id.
                    dacpform.update1020107stylecomment(dbBase, id);
                }
                //1020108	仓库计划单 拷贝为仓库计划单
                if (menuid == 1020108)
                {
                    // Only menu id 1020108 reaches this branch, which follows the same steps with
                    // the 1020108 methods and has no box step afterwards.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // The request parameters travel with the quantity write here as in every
                    // branch; they are the same parameters that carried menuid, filter_menuid and
                    // id.
                    dacpform.get1020108sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1020108sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // styleCodetmp is fetched once for the whole branch, before the temp-table
                    // rows are priced.
                    DbArray styleCodetmp = dacpform.get1020108stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        rd1.Set("get_s_price", null);
                        
                        // styleCode is reset to a fresh id on each row, so an unmatched row never
                        // inherits the previous row's code.
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            // The empty check is made on the whole style list, not per style: if
                            // the target has a style row for some other style, a row with no match
                            // keeps its loaded prices instead of taking discount 1.
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("discount", 1);
                                // s_price is taken from x_price, not from the row's own s_price:
                                // x_price 200 and s_price 180 leave s_price 200.
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // A match copies x_price, discount and s_price from the
                                    // target's style row over the row's own values.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // After pricing, each style_id points at the code its rows will be saved
                        // with.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // Convert.ToInt32 and Convert.ToDecimal parse the text cells under the current
                    // culture.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // The insert receives the target id and parameters next to the rows; the rows'
                    // own id and code values are separate from that id.
                    dacpform.add1020108sub(dbBase, dt1, id, self.Params);

                    dacpform.clear1020108style(dbBase, id);

                    // The style rows read here are those present after the clear and the detail
                    // insert.
                    DbArray dbstyles = dacpform.get1020108style(dbBase, id);

                    foreach (DbObject g2 in dbstyles)
                    {
                        // Padding example: a boxid of 42 is stored as L00042.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1020108style(dbBase, ds);
                    }
                    DbObject t3 = dacpform.getsummany1020108(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // The five totals go back to the target in one updatesummany1020108 call.
                    dacpform.updatesummany1020108(dbBase, t4, id);
                    dacpform.update1020108stylecomment(dbBase, id);
                }
                //1020109	入库计划单 拷贝为入库计划单
                if (menuid == 1020109)
                {
                    // Only menu id 1020109 reaches this branch; unlike 1020106 to 1020108, its
                    // menu id also triggers the box step after all branches, with boxTable
                    // u_indepot and boxType 1.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1020109sub_nums writes the merged quantities into the temp table named
                    // just above.
                    dacpform.get1020109sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1020109sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Style rows of the target are read by target id before any detail of this
                    // call is written.
                    DbArray styleCodetmp = dacpform.get1020109stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                // 1 here is an int while a matched discount is a decimal; both are
                                // stored as text later.
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // When the target lists several style rows with this style_id,
                                    // the loop continues and the last match sets both code and
                                    // prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // A row left unmatched records its own fresh id under its style_id here.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // nums cells must hold whole-number text: "12" becomes 12, an empty cell read
                    // as null becomes 0.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // The detail insert runs before the box step further down, and both stay
                    // inside the same transaction.
                    dacpform.add1020109sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1020109style(dbBase, id);
                    // get1020109style is read after clearing and after the detail insert, in that
                    // order.
                    DbArray dbstyles = dacpform.get1020109style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Every re-added style row takes the target id as its code and a padded L
                        // boxid.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1020109style(dbBase, ds);
                    }
                    // Totals are read once all 1020109 rows are in place.
                    DbObject t3 = dacpform.getsummany1020109(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // updatesummany1020109 receives the five totals unchanged from the read above.
                    dacpform.updatesummany1020109(dbBase, t4, id);
                    dacpform.update1020109stylecomment(dbBase, id);
                }
                //1020110	出库计划单 拷贝为出库计划单
                if (menuid == 1020110)
                {
                    // Only menu id 1020110 reaches this branch; it uses the 1020110 methods and
                    // triggers no box step afterwards.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // As in every branch, the full request parameters go to the quantity write,
                    // not only the ids read at the top.
                    dacpform.get1020110sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    // Rows come back from the temp-table name drawn two lines earlier.
                    DbArray result = dacpform.get1020110sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // An empty style list for the target means every row on the filter_price path
                    // is priced at discount 1.
                    DbArray styleCodetmp = dacpform.get1020110stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                // Example: x_price 59.90 leaves discount 1 and s_price 59.90.
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // The first match does not stop the loop; later matches
                                    // overwrite code and prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the loaded x_price, discount and s_price are
                            // kept.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // t7 ends with one entry per distinct style_id seen in the rows.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        // Each row receives the code stored for its style, which may come from a
                        // later row of the same style.
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // The typed projection keeps fourteen keys and drops style_id.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // The detail insert for 1020110 takes the projected rows, the target id and
                    // the parameters.
                    dacpform.add1020110sub(dbBase, dt1, id, self.Params);
                    // Style rows are cleared only after the detail insert has run.
                    dacpform.clear1020110style(dbBase, id);
                    DbArray dbstyles = dacpform.get1020110style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // boxid "5" becomes "L00005"; style_id, quantities and prices pass through
                        // unchanged.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1020110style(dbBase, ds);
                    }
                    // Totals are read after the style rows are re-added.
                    DbObject t3 = dacpform.getsummany1020110(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    dacpform.updatesummany1020110(dbBase, t4, id);
                    // The comment update runs last for 1020110.
                    dacpform.update1020110stylecomment(dbBase, id);
                }
                //1020111	出库调拨单 拷贝为出库调拨单
                if (menuid == 1020111)
                {
                    // Only menu id 1020111 reaches this branch; its menu id later triggers the box
                    // step with boxTable u_outdepot and boxType 2.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // The merged quantities for all selected source bills are written in one call.
                    dacpform.get1020111sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1020111sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Prices on the filter_price path come from this list when it is not empty.
                    DbArray styleCodetmp = dacpform.get1020111stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        rd1.Set("get_s_price", null);
                        // A fresh id is drawn per row before any match.
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("discount", 1);
                                // s_price copies x_price on this path, so a row priced 300 ends
                                // with s_price 300 and discount 1.
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // Exact string comparison of style_id; a style missing from
                                    // the target keeps the row's prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // When two rows share a style, the second row's code replaces the first in
                        // t7.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    // style_id is removed after the codes are filled in.
                    dt3.Columns.Remove("style_id");
                    // Text cells are converted to int and decimal; a cell read as null becomes 0.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1020111sub runs before the style rebuild and before the box step.
                    dacpform.add1020111sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1020111style(dbBase, id);
                    // The style rows read here are re-added one by one in the loop below.
                    DbArray dbstyles = dacpform.get1020111style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Each re-added row takes code = target id and an L-prefixed boxid padded
                        // to five characters.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1020111style(dbBase, ds);
                    }
                    // Totals are read after every insert of this branch.
                    DbObject t3 = dacpform.getsummany1020111(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // The five totals pass unchanged into updatesummany1020111.
                    dacpform.updatesummany1020111(dbBase, t4, id);
                    dacpform.update1020111stylecomment(dbBase, id);
                }
                //1020101	商品订单 拷贝为商品订单
                //1020102	批发单 拷贝为批发单
                //1020103	批发退货单 拷贝为批发退货单
                //1020104	零售单 拷贝为零售单
                //1020105	零售退货单 拷贝为零售退货单
                //2001004	商品订单 拷贝为商品订单
                //2001005	商品订货单 拷贝为商品订货单
                //3001001 商品订货红单 拷贝为商品订货单
                //3001002 商品订货红单 拷贝为商品订货单
                //3001005 商品订单 拷贝为商品订单
                //3001006 批发单 拷贝为批发单
                //3001007 批发退货单 拷贝为批发退货单
                if (menuid == 1020101 || menuid == 1020102 || menuid == 1020103 || menuid == 1020104 ||
                    menuid == 1020105 || menuid == 2001004 || menuid == 2001005 || menuid == 3001001 ||
                    menuid == 3001002 || menuid == 3001005 || menuid == 3001006 || menuid == 3001007)
                {
                    // Twelve menu ids share this branch and its 1020101 methods; their source rows
                    // come from IndentSub or whichever loader filter_menuid chose. None of these
                    // ids triggers the box step.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1020101sub_nums serves all twelve ids, so any change to it affects each
                    // of them.
                    dacpform.get1020101sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    // Rows are read back from the temp table named just above.
                    DbArray result = dacpform.get1020101sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // The target's style rows are read by target id, whichever of the twelve ids
                    // brought the call here.
                    DbArray styleCodetmp = dacpform.get1020101stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        rd1.Set("get_s_price", null);
                        // The fresh id stays as the style code when no style row on the target
                        // matches.
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                // Example: x_price 45 gives discount 1 and s_price 45.
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // A match replaces all three prices and the code; the last
                                    // matching style row wins.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the row's loaded prices stay as they are.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // t7 keeps one code per style; rows of one style share it.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        // Lookup by style_id string; a DBNull style_id reads as an empty key.
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // The typed projection keeps the same fourteen keys as every other branch.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1020101sub inserts the projected rows for all twelve ids alike.
                    dacpform.add1020101sub(dbBase, dt1, id, self.Params);
                    // Clearing precedes the style read so the re-added rows follow the new
                    // details.
                    dacpform.clear1020101style(dbBase, id);
                    DbArray dbstyles = dacpform.get1020101style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Style rows are re-added with the target id as code and a padded L boxid.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1020101style(dbBase, ds);
                    }
                    // Totals are read after all 1020101 rows are written.
                    DbObject t3 = dacpform.getsummany1020101(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // The five totals are written back unchanged.
                    dacpform.updatesummany1020101(dbBase, t4, id);
                    dacpform.update1020101stylecomment(dbBase, id);
                }
                //1021001	配货单 拷贝为配货单
                //3001008
                if (menuid == 1021001 || menuid == 3001008)
                {
                    // Menu ids 1021001 and 3001008 share this branch and its 1021001 methods;
                    // neither triggers the box step.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // One write carries the merged quantities of every selected source bill.
                    dacpform.get1021001sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1021001sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // The target's existing style rows decide prices when filter_price is set and
                    // the list is not empty.
                    DbArray styleCodetmp = dacpform.get1021001stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        rd1.Set("get_s_price", null);
                        // A fresh id per row, replaced only when a style row on the target
                        // matches.
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                // discount 1 on this path means s_price equals x_price: 99.50
                                // stays 99.50 for both.
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // Matching by exact style_id string; the last match sets code
                                    // and prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the row's loaded prices are kept.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // Each style ends with the code of the last row processed for it.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // Cells are parsed under the current culture; nums must be whole-number text.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1021001sub serves both 1021001 and 3001008 targets.
                    dacpform.add1021001sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1021001style(dbBase, id);
                    // The style read follows the clear and the detail insert.
                    DbArray dbstyles = dacpform.get1021001style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Re-added style rows carry code = target id and boxid in the L00000 form.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1021001style(dbBase, ds);
                    }
                    // Totals reflect the details and style rows written above.
                    DbObject t3 = dacpform.getsummany1021001(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // The five totals are written back in one call.
                    dacpform.updatesummany1021001(dbBase, t4, id);
                    dacpform.update1021001stylecomment(dbBase, id);
                }
                //1021002	批发收款单 拷贝为批发收款单
                //3001009	批发收款单 拷贝为批发收款单
                if (menuid == 1021002 || menuid == 3001009)
                {
                    // Menu ids 1021002 and 3001009 share this branch; both later trigger the box
                    // step with boxTable u_sell and boxType 0.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // The temp table receives the merged quantities with the target id and
                    // parameters.
                    dacpform.get1021002sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1021002sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Style rows already on the target are read before pricing.
                    DbArray styleCodetmp = dacpform.get1021002stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        rd1.Set("get_s_price", null);
                        // A fresh id serves as the style code when nothing matches.
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                // Example: x_price 210 leaves discount 1 and s_price 210 on this
                                // path.
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // The last style row with an equal style_id sets code and
                                    // prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Loaded prices are kept when filter_price is absent.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // Later rows of the same style overwrite the code stored here.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // The projection turns text cells into numbers and keeps fourteen keys.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // Details go in before the style rebuild and the box step.
                    dacpform.add1021002sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1021002style(dbBase, id);
                    // The style rows read here are re-added in the loop below.
                    DbArray dbstyles = dacpform.get1021002style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // code is set to the target id; boxid is padded as L plus five characters.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1021002style(dbBase, ds);
                    }
                    // Totals are read after every write of this branch.
                    DbObject t3 = dacpform.getsummany1021002(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // The five totals are written back unchanged.
                    dacpform.updatesummany1021002(dbBase, t4, id);
                    dacpform.update1021002stylecomment(dbBase, id);
                }
                //1022001	调拨计划单 拷贝为调拨计划单
                if (menuid == 1022001)
                {
                    // Only menu id 1022001 reaches this branch. It blanks the get_ prices like
                    // most branches, yet its style rows and totals carry get_ values read back
                    // from the database.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1022001sub_nums is also used by the 1022002 branch below.
                    dacpform.get1022001sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1022001sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // The target's style rows are read for style_id, style_code and the three
                    // plain prices; this branch takes no get_ prices from them.
                    DbArray styleCodetmp = dacpform.get1022001stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        // The get_ prices leave the pricing step blank for 1022001.
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            // The empty check covers the whole style list, not the current style.
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("discount", 1);
                                // Example: x_price 75 gives discount 1 and s_price 75.
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // Exact style_id match; the last match wins.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the loaded prices are kept.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // One code per style_id is kept in t7.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        // Rows of one style all receive the same stored code.
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // The fourteen projected keys include the three get_ prices; a cell read as
                    // null becomes 0.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1022001sub is shared with the 1022002 branch below.
                    dacpform.add1022001sub(dbBase, dt1, id, self.Params);
                    // Clearing comes after the detail insert, before the style read.
                    dacpform.clear1022001style(dbBase, id);
                    DbArray dbstyles = dacpform.get1022001style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Unlike most branches, each re-added style row here also carries
                        // get_x_price, get_s_price and get_discount as read.
                        var ds = new
                        {
                            id = g2.GetString("id"),
                            code = id,
                            boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'),
                            style_id = g2.GetValue("style_id"),
                            nums = g2.GetValue("nums"),
                            j_cost = g2.GetValue("j_cost"),
                            j_price = g2.GetValue("j_price"),
                            x_price = g2.GetValue("x_price"),
                            discount = g2.GetValue("discount"),
                            s_price = g2.GetValue("s_price"),
                            get_x_price = g2.GetValue("get_x_price"),
                            get_s_price = g2.GetValue("get_s_price"),
                            get_discount = g2.GetValue("get_discount"),
                            comment = g2.GetValue("comment")
                        };
                        // add1022001style receives the extra get_ keys alongside the usual ones.
                        dacpform.add1022001style(dbBase, ds);
                    }
                    // The totals read here include getxpsums and getspsums besides the usual five.
                    DbObject t3 = dacpform.getsummany1022001(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums"),
                        getxpsums = t3.GetValue("getxpsums"),
                        getspsums = t3.GetValue("getspsums")
                    };
                    // Seven totals, including the two get_ sums, are written back.
                    dacpform.updatesummany1022001(dbBase, t4, id);
                    // The comment update runs last for 1022001.
                    dacpform.update1022001stylecomment(dbBase, id);
                }
                //1022002	要货申请单 拷贝为要货申请单
                //3001017	调拨单 拷贝为调拨计划单
                //3001038	调拨单 拷贝为调拨计划单
                if (menuid == 1022002 || menuid == 3001017 || menuid == 3001038)
                {
                    // Menu ids 1022002, 3001017 and 3001038 reach this branch, which calls the
                    // 1022001 data-access methods throughout; it differs from the 1022001 branch
                    // only in filling the get_ prices instead of blanking them.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // The quantity write is get1022001sub_nums, the same call as the branch above.
                    dacpform.get1022001sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    // Rows are read back through get1022001sub from this branch's own temp-table
                    // name.
                    DbArray result = dacpform.get1022001sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Style rows are read through get1022001stylecode; matches here also supply
                    // get_ prices.
                    DbArray styleCodetmp = dacpform.get1022001stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        // No get_ blanking precedes the pricing in this branch.
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            // With filter_price and an empty style list, both price sets take
                            // x_price at discount 1.
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));

                                // Example: x_price 60 gives x_price 60, discount 1, s_price 60 and
                                // the same 60, 1, 60 for get_x_price, get_discount and
                                // get_s_price.
                                rd1.Set("get_x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("get_discount", 1);
                                rd1.Set("get_s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // A match copies all six prices and the code; the last match
                                    // wins.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");

                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));

                                        // The get_ prices on a match come from the style row's own
                                        // get_ columns.
                                        rd1.Set("get_x_price", g.GetDecimal("get_x_price"));
                                        rd1.Set("get_discount", g.GetDecimal("get_discount"));
                                        rd1.Set("get_s_price", g.GetDecimal("get_s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the three plain prices are kept as loaded.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));

                            // A zero get_ price falls back: get_x_price 0 with x_price 80 becomes
                            // 80, get_discount 0 becomes 1, get_s_price 0 becomes 80, while
                            // non-zero values such as get_discount 0.9 stay.
                            rd1.Set("get_x_price", rd1.GetDecimal("get_x_price") == 0 ? rd1.GetDecimal("x_price") : rd1.GetDecimal("get_x_price"));
                            rd1.Set("get_discount", rd1.GetDecimal("get_discount") == 0 ? 1 : rd1.GetDecimal("get_discount"));
                            rd1.Set("get_s_price", rd1.GetDecimal("get_s_price") == 0 ? rd1.GetDecimal("x_price") : rd1.GetDecimal("get_s_price"));
                        }
                        // The style code map works as in the other branches: last row per style
                        // wins.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        // Codes are assigned by style_id lookup.
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // The get_ prices filled above reach the insert through this projection.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // The insert is add1022001sub, shared with the 1022001 branch.
                    dacpform.add1022001sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1022001style(dbBase, id);
                    // The style rows read back are re-added with their get_ prices.
                    DbArray dbstyles = dacpform.get1022001style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Each style row carries code = target id, an L-padded boxid and all six
                        // prices.
                        var ds = new
                        {
                            id = g2.GetString("id"),
                            code = id,
                            boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'),
                            style_id = g2.GetValue("style_id"),
                            nums = g2.GetValue("nums"),
                            j_cost = g2.GetValue("j_cost"),
                            j_price = g2.GetValue("j_price"),
                            x_price = g2.GetValue("x_price"),
                            discount = g2.GetValue("discount"),
                            s_price = g2.GetValue("s_price"),
                            get_x_price = g2.GetValue("get_x_price"),
                            get_s_price = g2.GetValue("get_s_price"),
                            get_discount = g2.GetValue("get_discount"),
                            comment = g2.GetValue("comment")
                        };
                        dacpform.add1022001style(dbBase, ds);
                    }
                    // Seven totals are read, the get_ sums included.
                    DbObject t3 = dacpform.getsummany1022001(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums"),
                        getxpsums = t3.GetValue("getxpsums"),
                        getspsums = t3.GetValue("getspsums")
                    };
                    // The same seven totals are written back through updatesummany1022001.
                    dacpform.updatesummany1022001(dbBase, t4, id);
                    dacpform.update1022001stylecomment(dbBase, id);
                }
                //1022003	调拨发货单 拷贝为调拨发货单
                //2001006	调拨发货单 拷贝为调拨发货单
                //3001018	调拨单 拷贝为调拨发货单
                if (menuid == 1022003 || menuid == 2001006 || menuid == 3001018)
                {
                    // Menu ids 1022003, 2001006 and 3001018 share this branch; all three later
                    // trigger the box step with boxTable u_move and boxType 3.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1022003sub_nums writes the merged quantities for the target.
                    dacpform.get1022003sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1022003sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Named styleCodeArr here but used exactly as styleCodetmp in the other
                    // branches.
                    DbArray styleCodeArr = dacpform.get1022003stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        // The get_ prices are blanked for these three ids.
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            // An empty style list sends every row on the filter_price path to
                            // discount 1.
                            if (styleCodeArr.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("discount", 1);
                                // Example: x_price 33 gives s_price 33 and discount 1.
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodeArr)
                                {
                                    // The last style row with an equal style_id sets code and
                                    // prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the row's loaded prices stay.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // One code is kept per style_id.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // Typed projection of fourteen keys; cells read as null become 0.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1022003sub runs before the style rebuild and the u_move box step.
                    dacpform.add1022003sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1022003style(dbBase, id);
                    // Style rows are read after the clear.
                    DbArray dbstyles = dacpform.get1022003style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Re-added rows take the target id as code and a padded L boxid; no get_
                        // keys are written here.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1022003style(dbBase, ds);
                    }
                    // Totals are read after all inserts.
                    DbObject t3 = dacpform.getsummany1022003(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // Five totals are written back for these ids.
                    dacpform.updatesummany1022003(dbBase, t4, id);
                    dacpform.update1022003stylecomment(dbBase, id);
                }
                //1022005	数量销售单 拷贝为数量销售单
                //2001008	数量销售单 拷贝为数量销售单
                //3001036	数量销售单 拷贝为数量销售单
                //3001039	数量销售单 拷贝为数量销售单
                if (menuid == 1022005 || menuid == 2001008 || menuid == 3001036 || menuid == 3001039)
                {
                    // Menu ids 1022005, 2001008, 3001036 and 3001039 share this branch; like
                    // 1022002 it fills the get_ prices, and its ids later trigger the box step
                    // with boxTable u_msell and boxType 5.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1022005sub_nums writes the merged quantities.
                    dacpform.get1022005sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1022005sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Matching style rows here also provide get_ prices.
                    DbArray styleCodetmp = dacpform.get1022005stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        // No get_ blanking happens before pricing in this branch.
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));

                                // With no style rows on the target, get_ prices copy x_price at
                                // discount 1: x_price 40 gives get_x_price 40, get_discount 1,
                                // get_s_price 40.
                                rd1.Set("get_x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("get_discount", 1);
                                rd1.Set("get_s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // A match replaces all six prices and the code; the last match
                                    // wins.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");

                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));

                                        // get_ prices on a match come from the style row's get_
                                        // columns.
                                        rd1.Set("get_x_price", g.GetDecimal("get_x_price"));
                                        rd1.Set("get_discount", g.GetDecimal("get_discount"));
                                        rd1.Set("get_s_price", g.GetDecimal("get_s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the three plain prices stay as loaded.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));

                            // Zero get_ prices fall back to x_price, or to 1 for get_discount:
                            // get_s_price 0 with x_price 25 becomes 25.
                            rd1.Set("get_x_price", rd1.GetDecimal("get_x_price") == 0 ? rd1.GetDecimal("x_price") : rd1.GetDecimal("get_x_price"));
                            rd1.Set("get_discount", rd1.GetDecimal("get_discount") == 0 ? 1 : rd1.GetDecimal("get_discount"));
                            rd1.Set("get_s_price", rd1.GetDecimal("get_s_price") == 0 ? rd1.GetDecimal("x_price") : rd1.GetDecimal("get_s_price"));
                        }
                        // Rows of one style end with the last code stored here.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // The projected get_ prices carry the values set above into the insert.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1022005sub serves all four ids.
                    dacpform.add1022005sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1022005style(dbBase, id);
                    // The style rows read here carry get_ prices, which the re-insert keeps.
                    DbArray dbstyles = dacpform.get1022005style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Each style row is re-added with code = target id, padded L boxid and all
                        // six prices.
                        var ds = new
                        {
                            id = g2.GetString("id"),
                            code = id,
                            boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'),
                            style_id = g2.GetValue("style_id"),
                            nums = g2.GetValue("nums"),
                            j_cost = g2.GetValue("j_cost"),
                            j_price = g2.GetValue("j_price"),
                            x_price = g2.GetValue("x_price"),
                            discount = g2.GetValue("discount"),
                            s_price = g2.GetValue("s_price"),
                            get_x_price = g2.GetValue("get_x_price"),
                            get_s_price = g2.GetValue("get_s_price"),
                            get_discount = g2.GetValue("get_discount"),
                            comment = g2.GetValue("comment")
                        };
                        dacpform.add1022005style(dbBase, ds);
                    }
                    // Seven totals including getxpsums and getspsums are read.
                    DbObject t3 = dacpform.getsummany1022005(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums"),
                        getxpsums = t3.GetValue("getxpsums"),
                        getspsums = t3.GetValue("getspsums")
                    };
                    // The seven totals are written back through updatesummany1022005.
                    dacpform.updatesummany1022005(dbBase, t4, id);
                    dacpform.update1022005stylecomment(dbBase, id);
                }
                //1023001	出货计划单 拷贝为出货计划单
                //1023002	出货申请单 拷贝为出货申请单
                //2001011	出货申请单 拷贝为出货申请单
                //3001003	出货申请单 拷贝为出货申请单
                //3001012	出货申请单 拷贝为出货申请单
                //3001013	出货申请单 拷贝为出货申请单
                if (menuid == 1023001 || menuid == 1023002 || menuid == 2001011 || menuid == 3001003 ||
                    menuid == 3001012 || menuid == 3001013)
                {
                    // Six menu ids share this branch and its 1023001 methods; all of them later
                    // trigger the box step with boxTable u_outindentsq and boxType 9.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1023001sub_nums writes the merged quantities for whichever of the six ids
                    // arrived.
                    dacpform.get1023001sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1023001sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // The target's style rows are read before pricing.
                    DbArray styleCodetmp = dacpform.get1023001stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        // The get_ prices are blanked for these ids.
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                // Example: x_price 18 gives discount 1 and s_price 18.
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // The last style row with an equal style_id sets code and
                                    // prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the loaded prices stay.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // One code per style_id.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // Typed projection; nums must be whole-number text.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1023001sub runs before the style rebuild and the box step.
                    dacpform.add1023001sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1023001style(dbBase, id);
                    // Style rows are read after clear1023001style.
                    DbArray dbstyles = dacpform.get1023001style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Re-added style rows take the target id and a padded L boxid.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1023001style(dbBase, ds);
                    }
                    // Totals are read after every write.
                    DbObject t3 = dacpform.getsummany1023001(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // Five totals are written back.
                    dacpform.updatesummany1023001(dbBase, t4, id);
                    dacpform.update1023001stylecomment(dbBase, id);
                }
                //1023003	出货调整单 拷贝为出货调整单
                //3001014	出货执行单 拷贝为出货调整单
                if (menuid == 1023003 || menuid == 3001014)
                {
                    // Menu ids 1023003 and 3001014 share this branch and its 1023003 methods;
                    // neither triggers the box step.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1023003sub_nums writes the merged quantities.
                    dacpform.get1023003sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1023003sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Style rows of the target decide prices when filter_price is set and the list
                    // is not empty.
                    DbArray styleCodetmp = dacpform.get1023003stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        // The get_ prices are blanked for these ids.
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                // Example: x_price 500 gives discount 1 and s_price 500.
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // The last matching style row sets code and prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the loaded prices stay.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // Later rows of the same style overwrite this entry.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // Typed projection of the fourteen keys.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1023003sub inserts the rows for both ids.
                    dacpform.add1023003sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1023003style(dbBase, id);
                    // The style read follows the clear and the detail insert.
                    DbArray dbstyles = dacpform.get1023003style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // code = target id and an L-padded boxid for every re-added row.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1023003style(dbBase, ds);
                    }
                    // Totals are read after all inserts.
                    DbObject t3 = dacpform.getsummany1023003(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // Five totals are written back.
                    dacpform.updatesummany1023003(dbBase, t4, id);
                    dacpform.update1023003stylecomment(dbBase, id);
                }
                //1023004	出货执行单 拷贝为出货执行单
                //2001012	出货执行单 拷贝为出货执行单
                //3001004	出货执行单 拷贝为出货执行单
                //3001015	出货执行单 拷贝为出货执行单
                if (menuid == 1023004 || menuid == 2001012 || menuid == 3001004 || menuid == 3001015)
                {
                    // Menu ids 1023004, 2001012, 3001004 and 3001015 share this branch; all four
                    // later trigger the box step with boxTable u_outindentset and boxType 7.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1023004sub_nums writes the merged quantities.
                    dacpform.get1023004sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1023004sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Style rows are read once, before the loop.
                    DbArray styleCodetmp = dacpform.get1023004stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        // The get_ prices are blanked for these ids.
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                // Example: x_price 66 gives discount 1 and s_price 66.
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // The last matching style row sets code and prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the loaded prices stay.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // One code per style_id.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // Typed projection; cells read as null become 0.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1023004sub runs before the style rebuild and the box step.
                    dacpform.add1023004sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1023004style(dbBase, id);
                    // Style rows are read after clearing.
                    DbArray dbstyles = dacpform.get1023004style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Re-added rows take the target id as code and a padded L boxid.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1023004style(dbBase, ds);
                    }
                    // Totals follow all inserts.
                    DbObject t3 = dacpform.getsummany1023004(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // Five totals are written back.
                    dacpform.updatesummany1023004(dbBase, t4, id);
                    dacpform.update1023004stylecomment(dbBase, id);
                }
                //1023005	出货通知单 拷贝为出货通知单
                if (menuid == 1023005)
                {
                    // Only menu id 1023005 reaches this branch; it later triggers the box step
                    // with boxTable u_outindent and boxType 8.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1023005sub_nums writes the merged quantities.
                    dacpform.get1023005sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1023005sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Style rows of the target are read before pricing.
                    DbArray styleCodetmp = dacpform.get1023005stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        // The get_ prices are blanked here.
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                // Example: x_price 12.5 gives discount 1 and s_price 12.5.
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // The last matching style row sets code and prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the loaded prices stay.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // One code per style_id.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // Typed projection of fourteen keys.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1023005sub runs before the style rebuild and the box step.
                    dacpform.add1023005sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1023005style(dbBase, id);
                    // Style rows are read after clearing.
                    DbArray dbstyles = dacpform.get1023005style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Re-added rows take the target id and a padded L boxid.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1023005style(dbBase, ds);
                    }
                    // Totals follow all inserts.
                    DbObject t3 = dacpform.getsummany1023005(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // Five totals are written back.
                    dacpform.updatesummany1023005(dbBase, t4, id);
                    dacpform.update1023005stylecomment(dbBase, id);
                }
                //1021008	零售销售单 拷贝为零售销售单
                //3001021	零售角色拷贝为零售销售单
                if (menuid == 1021008 || menuid == 3001021)
                {
                    // Menu ids 1021008 and 3001021 share this branch and its 1021008 methods;
                    // neither triggers the box step.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1021008sub_nums writes the merged quantities.
                    dacpform.get1021008sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1021008sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Style rows of the target are read before pricing.
                    DbArray styleCodetmp = dacpform.get1021008stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        // The get_ prices are blanked here.
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                // Example: x_price 9 gives discount 1 and s_price 9.
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // The last matching style row sets code and prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Without filter_price the loaded prices stay.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // One code per style_id.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // Typed projection; nums must be whole-number text.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1021008sub inserts the rows for both ids.
                    dacpform.add1021008sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1021008style(dbBase, id);
                    // Style rows are read after clearing.
                    DbArray dbstyles = dacpform.get1021008style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Re-added rows take the target id and a padded L boxid.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1021008style(dbBase, ds);
                    }
                    // Totals follow all inserts.
                    DbObject t3 = dacpform.getsummany1021008(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // Five totals are written back.
                    dacpform.updatesummany1021008(dbBase, t4, id);
                    dacpform.update1021008stylecomment(dbBase, id);
                }
                //1020113	盘点调整单
                //2001013	盘点调整单
                //3001024	盘点差异调整单
                if (menuid == 1020113 || menuid == 2001013 || menuid == 3001024)
                {
                    // Menu ids 1020113, 2001013 and 3001024 share this branch; all three later
                    // trigger the box step with boxTable u_inventory and boxType 12.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1020113sub_nums writes the merged quantities.
                    dacpform.get1020113sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1020113sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Style rows of the target are read before pricing.
                    DbArray styleCodetmp = dacpform.get1020113stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        // The get_ prices are blanked here.
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        //如果上一单不给价格的话需要重新付价格
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                // Example: x_price 140 gives discount 1 and s_price 140.
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // The last matching style row sets code and prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }//如果上一单给了价格那么这边的价格也用上一单的
                        else
                        {
                            // Without filter_price the loaded prices stay.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // One code per style_id.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // Typed projection of fourteen keys.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1020113sub runs before the style rebuild and the box step.
                    dacpform.add1020113sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1020113style(dbBase, id);
                    // Style rows are read after clearing.
                    DbArray dbstyles = dacpform.get1020113style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Re-added rows take the target id and a padded L boxid.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1020113style(dbBase, ds);
                    }
                    // Totals follow all inserts.
                    DbObject t3 = dacpform.getsummany1020113(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // Five totals are written back.
                    dacpform.updatesummany1020113(dbBase, t4, id);
                    dacpform.update1020113stylecomment(dbBase, id);
                }
                //1020114	初始化单据
                //1020117	盘点差异调整单
                //2001014	盘点调整单
                //2001017	出货通知单 拷贝为出货通知单
                //3001022	初始化单据
                //3001023	出货通知单 拷贝为出货通知单
                if (menuid == 1020114 || menuid == 1020117 ||
                                     menuid == 2001014 || menuid == 2001017 ||
                                     menuid == 3001022 || menuid == 3001023)
                {
                    // Six menu ids share this branch and its 1020114 methods, including 2001017
                    // and 3001023; none of them triggers the box step.
                    DataTable dt = getDataTable(data);
                    string tmp_tmsubstable = self.GetTempTable;
                    // get1020114sub_nums writes the merged quantities.
                    dacpform.get1020114sub_nums(dbBase, id, dt, tmp_tmsubstable, self.Params);
                    DbArray result = dacpform.get1020114sub(dbBase, tmp_tmsubstable);
                    DbObject t7 = new DbObject();
                    // Style rows of the target are read before pricing.
                    DbArray styleCodetmp = dacpform.get1020114stylecode(dbBase, id);
                    string styleCode = null;
                    foreach (DbObject rd1 in result)
                    {
                        rd1.Set("get_x_price", null);
                        rd1.Set("get_discount", null);
                        // The get_ prices are blanked here.
                        rd1.Set("get_s_price", null);
                        styleCode = self.NewId;
                        //如果上一单不给价格的话需要重新付价格
                        if (self.Params.CheckParameter("filter_price"))
                        {
                            if (styleCodetmp.Count == 0)
                            {
                                // Example: x_price 27 gives discount 1 and s_price 27.
                                rd1.Set("x_price", rd1.GetDecimal("x_price"));
                                rd1.Set("discount", 1);
                                rd1.Set("s_price", rd1.GetDecimal("x_price"));
                            }
                            else
                            {
                                foreach (DbObject g in styleCodetmp)
                                {
                                    // The last matching style row sets code and prices.
                                    if (rd1.GetString("style_id") == g.GetString("style_id"))
                                    {
                                        styleCode = g.GetString("style_code");
                                        rd1.Set("x_price", g.GetDecimal("x_price"));
                                        rd1.Set("discount", g.GetDecimal("discount"));
                                        rd1.Set("s_price", g.GetDecimal("s_price"));
                                    }
                                }
                            }
                        }//如果上一单给了价格那么这边的价格也用上一单的
                        else
                        {
                            // Without filter_price the loaded prices stay.
                            rd1.Set("x_price", rd1.GetDecimal("x_price"));
                            rd1.Set("discount", rd1.GetDecimal("discount"));
                            rd1.Set("s_price", rd1.GetDecimal("s_price"));
                        }
                        // One code per style_id.
                        t7.Set(rd1.GetString("style_id"), styleCode);
                    }
                    DataTable dt3 = getDataTable(result);
                    dt3.Columns.Add("style_code", typeof(string));
                    for (int i = 0; i < dt3.Rows.Count; i++)
                    {
                        dt3.Rows[i]["style_code"] = t7.GetString(dt3.Rows[i]["style_id"].ToString());
                    }
                    dt3.Columns.Remove("style_id");
                    // Typed projection of fourteen keys.
                    DbArray result1 = JsonHelper.JsonToDbArray(JsonHelper.ModelToJson(from t1 in dt3.AsEnumerable()
                                                                                      select new
                                                                                      {
                                                                                          id = t1.Field<string>("id"),
                                                                                          code = t1.Field<string>("code"),
                                                                                          clothing_id = t1.Field<string>("clothing_id"),
                                                                                          nums = Convert.ToInt32(t1.Field<string>("nums")),
                                                                                          j_cost = Convert.ToDecimal(t1.Field<string>("j_cost")),
                                                                                          j_price = Convert.ToDecimal(t1.Field<string>("j_price")),
                                                                                          x_price = Convert.ToDecimal(t1.Field<string>("x_price")),
                                                                                          discount = Convert.ToDecimal(t1.Field<string>("discount")),
                                                                                          s_price = Convert.ToDecimal(t1.Field<string>("s_price")),
                                                                                          get_x_price = Convert.ToDecimal(t1.Field<string>("get_x_price")),
                                                                                          get_discount = Convert.ToDecimal(t1.Field<string>("get_discount")),
                                                                                          get_s_price = Convert.ToDecimal(t1.Field<string>("get_s_price")),
                                                                                          style_code = t1.Field<string>("style_code"),
                                                                                          comment = t1.Field<string>("comment")
                                                                                      }));
                    DataTable dt1 = getDataTable(result1);
                    // add1020114sub inserts the rows for all six ids.
                    dacpform.add1020114sub(dbBase, dt1, id, self.Params);
                    dacpform.clear1020114style(dbBase, id);
                    // Style rows are read after clearing.
                    DbArray dbstyles = dacpform.get1020114style(dbBase, id);
                    foreach (DbObject g2 in dbstyles)
                    {
                        // Re-added rows take the target id and a padded L boxid.
                        var ds = new { id = g2.GetString("id"), code = id, boxid = "L" + g2.GetString("boxid").PadLeft(5, '0'), style_id = g2.GetValue("style_id"), nums = g2.GetValue("nums"), j_cost = g2.GetValue("j_cost"), j_price = g2.GetValue("j_price"), x_price = g2.GetValue("x_price"), discount = g2.GetValue("discount"), s_price = g2.GetValue("s_price"), comment = g2.GetValue("comment") };
                        dacpform.add1020114style(dbBase, ds);
                    }
                    // Totals follow all inserts.
                    DbObject t3 = dacpform.getsummany1020114(dbBase, id);
                    var t4 = new
                    {
                        znums = t3.GetValue("znums"),
                        spsums = t3.GetValue("spsums"),
                        jcsums = t3.GetValue("jcsums"),
                        xpsums = t3.GetValue("xpsums"),
                        jpsums = t3.GetValue("jpsums")
                    };
                    // Five totals are written back.
                    dacpform.updatesummany1020114(dbBase, t4, id);
                    dacpform.update1020114stylecomment(dbBase, id);
                }

                //生成装箱数据
                DASystemFormBill formBill = new DASystemFormBill();
                // boxTable names the table the target's bill row is read from and boxType is
                // stored on every copied box; while boxTable stays empty the whole box step is
                // skipped.
                string boxTable = "";
                int boxType = 0;
                // The id lists in these ifs do not overlap, so at most one of them sets the pair.
                if (menuid == 1020109)
                {
                    boxTable = "u_indepot";
                    boxType = 1;
                }
                if (menuid == 1020111)
                {
                    boxTable = "u_outdepot";
                    boxType = 2;
                }
                if (menuid == 1021002 || menuid == 3001009)
                {
                    boxTable = "u_sell";
                    // u_sell keeps boxType 0, the same value as the default, so for these ids only
                    // the non-empty boxTable turns the box step on.
                    boxType = 0;
                }
                if (menuid == 1022003 || menuid == 2001006 || menuid == 3001018)
                {
                    boxTable = "u_move";
                    boxType = 3;
                }
                if (menuid == 1022005 || menuid == 2001008 || menuid == 3001036 || menuid == 3001039)
                {
                    boxTable = "u_msell";
                    boxType = 5;
                }
                if (menuid == 1023001 || menuid == 1023002 || menuid == 2001011 || menuid == 3001003 ||
                    menuid == 3001012 || menuid == 3001013)
                {
                    boxTable = "u_outindentsq";
                    boxType = 9;
                }
                if (menuid == 1023004 || menuid == 2001012 || menuid == 3001004 || menuid == 3001015)
                {
                    boxTable = "u_outindentset";
                    boxType = 7;
                }
                if (menuid == 1023005)
                {
                    boxTable = "u_outindent";
                    boxType = 8;
                }
                if (menuid == 1020113 || menuid == 2001013 || menuid == 3001024)
                {
                    boxTable = "u_inventory";
                    boxType = 12;
                }
                if (boxTable != "")
                {
                    // billInfo is the target's row in boxTable; its code becomes every copied
                    // box's bill value and its depot_id the box's depot.
                    DbObject billInfo = dacpform.GetBillInfo(dbBase, boxTable, id);
                    // The target's current sellbox value is read once, before any box is added.
                    DbObject sellbox = dacpform.GetTmsellbox(dbBase, id);
                    // Numbering continues after that value: if it is 4, three copied boxes become
                    // 5, 6 and 7.
                    int sellboxNo = sellbox.GetInt32("sellbox") + 1;
                    // Boxes are copied per source bill in the order results lists them, and
                    // numbered in that order.
                    foreach (DbObject source in results)
                    {
                        string sourceId = source.GetString("id");
                        // Each source bill's boxes are looked up by its id; a bill with no boxes
                        // adds nothing and uses no number.
                        DbArray boxes = dacpform.GetTmBox(dbBase, sourceId);
                        foreach (DbObject box in boxes)
                        {
                            // Each copied box gets a new id, and its code comes from
                            // formBill.GetID for the TmBox form type with the current user id.
                            string boxId = self.NewId;
                            // znums and zcounts start at 0, sure starts at 0, and cz_id links the
                            // box to the target bill; the comment comes from the source box.
                            var tmbox = new
                            {
                                id = boxId,
                                sure = 0,
                                code = formBill.GetID(dbBase, EnumFormType.TmBox, self.UserId, boxId),
                                bill = billInfo.GetString("code"),
                                cz_id = id,
                                sellbox = sellboxNo,
                                boxtype = boxType,
                                depot_id = billInfo.GetValue("depot_id"),
                                znums = 0,
                                zcounts = 0,
                                cr_date = self.GetDate,
                                cr_name = self.UserName,
                                comment = box.GetValue("comment")
                            };
                            // Order matters: the box header is added first, then AddTmBoxSub
                            // copies rows from the source box id into the new box id, then
                            // UpdateBoxSummary runs on the new box.
                            dacpform.AddTmBox(dbBase, tmbox);
                            dacpform.AddTmBoxSub(dbBase, box.GetString("id"), boxId);
                            dacpform.UpdateBoxSummary(dbBase, boxId);
                            // The counter advances once per copied box, across all source bills.
                            sellboxNo++;
                        }
                    }
                    // The existence check runs after this call's boxes are added; it picks update
                    // when EistsTmbox returns any row, otherwise insert.
                    DataTable existsBox = dacpform.EistsTmbox(dbBase, id);
                    string action = "insert";
                    if (existsBox.Rows.Count > 0)
                    {
                        action = "update";
                    }
                    // self.GetDate is passed as text via ToString here, while the box rows above
                    // store it unconverted.
                    dacpform.EditSellpickSummary(dbBase, id, action, self.UserName, self.GetDate.ToString());
                }

                //刷新价格
                if (self.Params.CheckParameter("filter_refresh_price"))
                {
                    // The price refresh runs only when filter_refresh_price is present and after
                    // all writes, inside the same transaction; it is built from the full request
                    // parameters.
                    BLStylePriceRefreshPublic priceRefresh = new BLStylePriceRefreshPublic(self.Params);
                    // Passes the target id and MenuId; the local menuid read at the top is not
                    // used here.
                    priceRefresh.RefreshPricePublic(dbBase, id, MenuId);
                }
                // The single commit covers everything since BeginTransaction: CopyTmid links,
                // detail and style rows, totals, boxes and the price refresh.
                dbBase.Commit();
            }
        }
        #endregion

        #region 私用方法

        /// <summary>
        /// 动态创建table
        /// </summary>
        /// <param name="items">输入的表ROWS</param>
        /// <returns>动态创建的表</returns>
        private static DataTable getDataTable(DbArray items)
        {
            // Columns are taken from the keys of the first item only, in that item's key order.
            DataTable tb = new DataTable();
            DataColumn dc = null;
            // An empty array leaves the table with no columns, and the fill loop then adds no
            // rows.
            if (items != null && items.Count > 0)
            {
                //动态创建表
                foreach (var key in items[0].Keys)
                {
                    var col = items[0][key];
                    // Convert.ToString always returns a string, even for null, so every column is
                    // typed string whatever the first item's value is; numbers and dates are held
                    // as text.
                    var type = Convert.ToString(col).GetType();
                    dc = tb.Columns.Add(key, type);
                }
            }
            //填充表
            foreach (DbObject item in items)
            {
                // One DataRow per item, added in array order.
                DataRow dr = tb.NewRow();
                // Later items are filled by their own keys; a key the first item lacks has no
                // column, and the DataRow indexer throws ArgumentException for it, while keys a
                // later item lacks are left unset.
                foreach (String key in item.Keys)
                {
                    // A non-string value put into a string column is stored in its text form.
                    dr[key] = item[key];
                }
                tb.Rows.Add(dr);
            }
            // Callers read cells back with Field<string> and convert them themselves.
            return tb;
        }

        #endregion
    }
}
