/*
 * Serves stock queries for depots, styles and colors from the base database. Two methods return
 * SQL text rather than rows: DAStockQuery fills a work table, and Data then holds a SQL text that
 * pivots that table into one column per size. In those methods MessageInfo carries the table name
 * and RecordCount carries the size count, and running the SQL drops the table at its end. The
 * color reference method chooses which parent and child depot figures to gather based on the menu
 * id and the user type.
 */
using System;
using System.Linq;
using System.Text;
using Cloud.Public.Entity;
using Cloud.Public;
using Cloud.Public.DataAccess;
using CALDATIX.System.DataAccess.query;
using Cloud.Public.BusinessLogic;
using Cloud.Public.BusinessLogic.system;

namespace CALDATIX.System.BusinessLogic.query
{
    [ApiAttr("系统管理-业务查询-库存查询")]
    public class BLStockQuery : BaseBusiness
    {
        [ApiAttr("system.query.dptsty.knum.get", "查询指定仓店款式的目前库存")]
        public CloudDataEntity QueryDepotStyleStock()
        {
            CloudDataEntity result = new CloudDataEntity();
            string depot_id = self.Get("depot_id").Value;
            string style_id = self.Get("style_id").Value;
            // Both ids are required and are checked with error code 301.
            self.CheckStringParams("仓店编号", depot_id, true, 301);
            self.CheckStringParams("款式编号", style_id, true, 301);
            using (var Data = self.GetDbBase())
            {
                DAStockQuery dal = new DAStockQuery();
                result.Data = JsonHelper.ModelToJson(dal.queryDepotStyleStock(Data, depot_id, style_id));
            }
            return result;
        }


        [ApiAttr("system.query.dptstycolor.sellout.records.get", "查询店铺款色的发退记录")]
        public CloudDataEntity QueryDptSellAndOutData()
        {
            CloudDataEntity result = new CloudDataEntity();
            using (var Data = self.GetDbBase())
            {
                DAStockQuery dal = new DAStockQuery();
                string style_id = self.Get("style_id").Value;
                string color_id = self.Get("color_id").Value;
                int menuid = self.Get("menuid").ToInt32(); //菜单ID
                // The request body object supplies both depot_id and setdepot_id; menuid decides
                // which of the two is used.
                DbObject dbo = self.GetDbObject;
                string depot_id = dbo.GetString("depot_id");
                //再批退货、自营退货，直接取setdepot_id值。
                if ((menuid == 1023003 || menuid == 3001014 || menuid == 1023004 || menuid == 1023002))
                {
                    // setdepot_id replaces depot_id for menus 1023003, 3001014, 1023004 and
                    // 1023002. The stock-shortage menus 1020101 to 1020105 below keep depot_id.
                    depot_id = dbo.GetString("setdepot_id");
                }
                if (menuid == 1020101 ||menuid == 1020102 ||menuid == 1020103 ||menuid == 1020104 ||menuid ==1020105)
                {//缺货登记
                    depot_id = dbo.GetString("depot_id");
                }
                string table_data = string.Empty;
                // Headquarters users go through queryDepotSellAndOutData and all other users go
                // through queryDepotSellAndOutData2. Both return the name of the table that the
                // SQL below reads from.
                if (self.UserType == EnumUserType.HQ)
                {
                    //涉及到结算方查询，传当前仓店，在方法里面处理
                    table_data =  dal.queryDepotSellAndOutData(Data, self.Params, depot_id, style_id, color_id);
                }
                else
                {
                    table_data = dal.queryDepotSellAndOutData2(Data, self.Params, depot_id, style_id, color_id);
                }
                // The style's sizes come back ordered by size_order, and each one becomes a pivot
                // column.
                DbArray sizes = Data.Query("select * from dbo.[func_get_style_size_order](@style_id) order by size_order;", new object[] { new { style_id } });
                //产品类型可能存在多个
                //确认日期，产品类型，折扣，共享进入同一个产品类型（就是同一行）
                StringBuilder sb_query = new StringBuilder();
                // style_id and color_id are embedded as string literals, with each single quote
                // doubled so the SQL text stays well formed. A null id becomes an empty string.
                sb_query.AppendLine("SELECT '{0}' as style_id,'{1}' as color_id,formtype_name,selltype,".Formats((style_id ?? "").Replace("'", "''"), (color_id ?? "").Replace("'", "''")));
                foreach (DbObject so in sizes)
                {
                    // Each size gets one column that sums nums over the rows whose size_order
                    // equals that size. For example, size orders 1, 2 and 3 give columns s1, s2
                    // and s3, and a size with no rows yields NULL in its column.
                    sb_query.AppendLine("    SUM(CASE size_order  WHEN {0} THEN nums END) AS s{1},".Formats(so.GetString("size_order"), so.GetInt32("size_order")));
                }
                // sall totals all sizes. Rows are grouped by form type, sell type, confirm date,
                // discount and price, so equal combinations share one row, and the table name
                // fills both the FROM clause and the DROP.
                sb_query.AppendLine(@"	SUM(nums) AS sall,
	sure_date,discount,s_price
FROM {0}
GROUP BY formtype_name,selltype,sure_date,discount,s_price
ORDER BY sure_date,MAX(formtype),s_price;
drop table {1};".Formats(table_data, table_data));

                // Data holds SQL text, not rows, and RecordCount is the number of size columns,
                // not a row count.
                result.MessageInfo = table_data;//执行完才删除
                result.Data = sb_query.ToString();
                result.RecordCount = sizes.Count;
            }
            return result;
        }

        [ApiAttr("system.query.dptsty.xqphcy.data.get", "查询单据明细需求配货差异")]
        public CloudDataEntity QueryDptXqQuotaCy()
        {
            CloudDataEntity result = new CloudDataEntity();
            using (var Data = self.GetDbBase())
            {
                string depot_id = self.Get("depot_id").AsString;
                string style_id = self.Get("style_id").AsString;
                string code = self.Get("code").Value;
                string cz_id = self.Get("cz_id").Value;
                DAStockQuery dal = new DAStockQuery();
                // The DA call fills a table for the given depot, style, code and cz_id and returns
                // its name, which the SQL below reads and then drops.
                string table_data = dal.intoQueryDptXqQuotaCy(Data, depot_id, style_id, code, cz_id);
                DbArray sizes = Data.Query("select * from dbo.[func_get_style_size_order](@style_id) order by size_order;", new object[] { new { style_id } });
                StringBuilder sb_query = new StringBuilder();
                sb_query.AppendLine("SELECT style_id,colorid,color_name,");
                foreach (DbObject so in sizes)
                {
                    // Here the CASE matches sizeid as a quoted string, while the column alias
                    // still uses size_order. The columns are therefore still named s1, s2 and so
                    // on in size order.
                    sb_query.AppendLine("    SUM(CASE sizeid  WHEN '{0}' THEN nums END) AS s{1},".Formats(so.GetString("sizeid"), so.GetInt32("size_order")));
                }
                // Rows are grouped per color and ordered by colorid, and sall is the total over
                // all sizes.
                sb_query.AppendLine(@"	SUM(nums) AS sall
FROM {0}
GROUP BY style_id,colorid,color_name
ORDER BY colorid;

drop table {1};".Formats(table_data, table_data));

                // As in QueryDptSellAndOutData, MessageInfo carries the table name, and the
                // returned SQL drops that table after reading it.
                result.MessageInfo = table_data;//执行完才删
                result.Data = sb_query.ToString();
                result.RecordCount = sizes.Count;
            }
            return result;
        }

        [ApiAttr("system.query.dptstycolor.kcinfo.get", "查询指定仓店款色参考数据")]
        public CloudDataEntity QueryDptStyColorInfoStock()
        {
            CloudDataEntity result = new CloudDataEntity();
            string style_id = self.Get("style_id").Value;
            string color_id = self.Get("color_id").Value;
            int menuid = self.Get("menuid").ToInt32();  //菜单ID
            self.CheckStringParams("款式编号", style_id, true, 301);
            self.CheckStringParams("颜色编号", color_id, true, 301);
            using (var Data = self.GetDbBase())
            {
                DAStockQuery dal = new DAStockQuery();
                // The helper is built for one style and color, and each Get call below adds one
                // figure for a given depot. The order of the Add calls fixes the position of each
                // figure in the returned array.
                BLQueryStyleColorKcRetailInfo st = new BLQueryStyleColorKcRetailInfo(Data, style_id, color_id);
                DbObject dbo = self.GetDbObject; //表体(没有关联货号)
                DbArray kcInfoDbo = new DbArray();
                // Headquarters users get ten entries: the parent depot figures for setdepot_id
                // first, then the child depot figures for depot_id. Menu 1021001 adds an eleventh
                // entry, and the method returns here without reaching the menu branches below.
                if (self.UserType == EnumUserType.HQ)
                {
                    kcInfoDbo.Add(st.GetSetdptx_num(Data, dbo.GetString("setdepot_id")));                   //母店铺实时库存
                    kcInfoDbo.Add(st.GetSetdpls15_num(Data, dbo.GetString("setdepot_id")));                 //最近15天的销量 lishou58
                    kcInfoDbo.Add(st.GetSetdpls7_num(Data, dbo.GetString("setdepot_id")));                  //最近7天的销量  lishou54
                    kcInfoDbo.Add(st.GetSetdptk_num(Data, dbo.GetString("setdepot_id")));                   //母店铺库存        kucun32
                    kcInfoDbo.Add(st.GetSetdptp_num(Data, dbo.GetString("setdepot_id")));                   //母店铺配货中    peihuo34
                    kcInfoDbo.Add(st.GetGetdptx_num(Data, dbo.GetString("depot_id")));                       //子店铺实时库存
                    kcInfoDbo.Add(st.GetGetdpls15_num(Data, dbo.GetString("depot_id")));                     //最近15天的销量
                    kcInfoDbo.Add(st.GetGetdpls7_num(Data, dbo.GetString("depot_id")));                      //最近7天的销量
                    kcInfoDbo.Add(st.GetGetdptk_num(Data, dbo.GetString("depot_id")));                       //子库存
                    kcInfoDbo.Add(st.GetGetdptz_num(Data, dbo.GetString("depot_id")));                       //子在途
                    if (menuid == 1021001) //原批发退货的值 (废弃1021001菜单主表setdepot_id)
                    {
                        kcInfoDbo.Add(st.GetYPWF_num(Data, dbo.GetString("depot_id")));                      //原批发未发
                    }
                    // This early return serializes with ModelToJson, while the other paths use
                    // ModelTofastJSON.
                    result.Data = JsonHelper.ModelToJson(kcInfoDbo);
                    return result;
                }
                // Menus 3001001 and 3001002 read the child depot, and menus 3001003 and 3001004
                // read the parent depot. Menu 1021008 reads only stock, taken at depot_id.
                if (menuid == 3001001 || menuid == 3001002)
                {
                    kcInfoDbo.Add(st.GetGetdptx_num(Data, dbo.GetString("depot_id")));           //店铺实时库存
                    kcInfoDbo.Add(st.GetGetdptk_num(Data, dbo.GetString("depot_id")));           //读取 店铺  库存
                    kcInfoDbo.Add(st.GetGetdptz_num(Data, dbo.GetString("depot_id")));           //读取 店铺  在途
                }
                else if (menuid == 3001003 || menuid == 3001004)
                {
                    kcInfoDbo.Add(st.GetSetdptx_num(Data, dbo.GetString("setdepot_id")));        //经销铺实时库存
                    kcInfoDbo.Add(st.GetSetdptk_num(Data, dbo.GetString("setdepot_id")));        //读取经销铺  库存
                    kcInfoDbo.Add(st.GetSetdptz_num(Data, dbo.GetString("setdepot_id")));        //读取经销铺  在途
                }
                else if (menuid == 1021008)// 经销缺货登记
                {
                    kcInfoDbo.Add(st.GetSetdptk_num(Data, dbo.GetString("depot_id")));
                }
                else
                {
                    // Other menus fall to user-type rules read from self.Params.UserType. The
                    // three checks are independent ifs, so a type that matches none of them adds
                    // nothing and kcInfoDbo stays empty.
                    if (self.Params.UserType == EnumUserType.JM)
                    {//加盟参看  发货 比较特殊 需要经销铺 、配货中 发未回、总部单据数据
                        // For JM users, entries depend on which side of the document the current
                        // depot is on. The parent side adds four parent figures and the child side
                        // adds three child figures; if both ids equal the current depot, both sets
                        // are added, parent first.
                        if (self.Depot_Id == dbo.GetString("setdepot_id"))
                        {
                            kcInfoDbo.Add(st.GetSetdptx_num(Data, dbo.GetString("setdepot_id")));     //经销铺实时库存
                            kcInfoDbo.Add(st.GetSetdptk_num(Data, dbo.GetString("setdepot_id")));     //经销铺库存
                            kcInfoDbo.Add(st.GetSetdptz_num(Data, dbo.GetString("setdepot_id")));     //经销铺在途
                            kcInfoDbo.Add(st.GetSetdptp_num(Data, dbo.GetString("setdepot_id")));     //经销铺配货
                        }
                        if (self.Depot_Id == dbo.GetString("depot_id"))
                        {
                            // Only menu 2001005 with system parameter P1009023 turned on adds
                            // parent stock and allocation ahead of the child figures.
                            if (menuid == 2001005)
                            {//采购发货单 因为：只在发货界面调入，加如下判定，批发看收货时，如果有门店代付也不需要显示了
                                if (self.SystemParams.GetBoolean("P1009023"))
                                { //开启配置【门店代购时调入加盟商发货数据】
                                    kcInfoDbo.Add(st.GetSetdptk_num(Data, dbo.GetString("setdepot_id")));     //经销铺库存
                                    kcInfoDbo.Add(st.GetSetdptp_num(Data, dbo.GetString("setdepot_id")));     //经销铺配货
                                }
                            }
                            kcInfoDbo.Add(st.GetGetdptx_num(Data, dbo.GetString("depot_id")));        //店铺实时库存
                            kcInfoDbo.Add(st.GetGetdptk_num(Data, dbo.GetString("depot_id")));        //店铺库存
                            kcInfoDbo.Add(st.GetGetdptz_num(Data, dbo.GetString("depot_id")));        //店铺在途
                        }
                    }
                    // In this branch FX and HQ add the same five figures in the same order: parent
                    // stock and allocation, then child live stock, stock and in-transit.
                    if (self.Params.UserType == EnumUserType.FX)
                    {//经销 批发所有单据
                        kcInfoDbo.Add(st.GetSetdptk_num(Data, dbo.GetString("setdepot_id")));         //经销铺   库存
                        kcInfoDbo.Add(st.GetSetdptp_num(Data, dbo.GetString("setdepot_id")));         //经销铺   配货
                        kcInfoDbo.Add(st.GetGetdptx_num(Data, dbo.GetString("depot_id")));            //店铺实时库存
                        kcInfoDbo.Add(st.GetGetdptk_num(Data, dbo.GetString("depot_id")));            //店铺    库存
                        kcInfoDbo.Add(st.GetGetdptz_num(Data, dbo.GetString("depot_id")));            //店铺    在途
                    }
                    if (self.Params.UserType == EnumUserType.HQ)
                    {//总部 参看 发货 
                        kcInfoDbo.Add(st.GetSetdptk_num(Data, dbo.GetString("setdepot_id")));         //经销铺   库存
                        kcInfoDbo.Add(st.GetSetdptp_num(Data, dbo.GetString("setdepot_id")));         //经销铺   配货
                        kcInfoDbo.Add(st.GetGetdptx_num(Data, dbo.GetString("depot_id")));            //店铺实时库存
                        kcInfoDbo.Add(st.GetGetdptk_num(Data, dbo.GetString("depot_id")));            //店铺    库存
                        kcInfoDbo.Add(st.GetGetdptz_num(Data, dbo.GetString("depot_id")));            //店铺    在途
                    }
                }
                result.Data = JsonHelper.ModelTofastJSON(kcInfoDbo);
            }
            return result;
        }

        [ApiAttr("system.query.dptsty.data.test", "数据查询测试")]
        public CloudDataEntity QueryDataTest()
        {
            CloudDataEntity result = new CloudDataEntity();
            using (var db = self.GetDbBase())
            {
                // Data is self.GetDate formatted as a long time string.
                result.Data = self.GetDate.ToLongTimeString();
            }
            return result;
        }

    }
}
