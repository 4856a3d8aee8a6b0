/*
 * Builds the reference stock figures for a two-dimensional form edit screen, for one style and
 * color. First it picks which figures apply from the user type, the menu id and whether the
 * current depot is the sending or the receiving side. It then keeps only the figures whose info id
 * is enabled for that menu, queries each one and returns them as a JSON array together with grid
 * setup data. The enabled ids for a menu come from GetMenuInfo, which reads a Redis entry or falls
 * back to the s_formedit_info table and caches what it finds. UpdateParams rewrites those entries
 * for every menu in view_formedit_menu, using the same key format and query.
 */
using System.Text;
using Cloud.Public.Entity;
using Cloud.Public;
using Cloud.Public.BusinessLogic.system;
using CALDATIX.System.DataAccess.query;

namespace CALDATIX.System.BusinessLogic.query
{
    /// <summary>
    ///  二维单据编辑
    /// </summary>
    [ApiAttr("系统管理-单据编辑-参考数据")]
    public class BLFormEditQueryInfo : BaseBusiness
    {
        #region 物流后台-参考数据

        /// <summary>
        /// 参考数据-库存
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.formedit.data.get", "二维单据编辑界面获取参考数据")]
        public CloudDataEntity QueryDptStyColorInfoStock()
        {
            // Returned with Data and MessageInfo filled only after the database work succeeds; the
            // validation calls below run before any connection is opened.
            CloudDataEntity result = new CloudDataEntity();

            string style_id = this.self.Get("style_id").Value;
            string color_id = this.self.Get("color_id").Value;
            // Menu id decides most of the branching below: which figures are dropped, added or
            // replaced, and the Redis key of the enabled info ids.
            int menuid = this.self.Get("menuid").ToInt32();

            this.self.CheckStringParams("款式编号", style_id, true, 301);
            this.self.CheckStringParams("颜色编号", color_id, true, 301);

            using (DbBase db = this.self.GetDbBase())
            {
                // Created but not used further in this method.
                DAStockQuery stockquery = new DAStockQuery();
                
                //获取菜单
                DbObject menu = GetMenuInfo(db, menuid);
                // An empty set means no enabled ids were found for the menu, either in Redis or in
                // the table. All fifteen ids are then turned on: 1001 to 1007 for sending-side
                // figures and 2001 to 2008 for receiving-side figures, as mapped in the loop
                // below.
                if (menu.IsEmpty())
                {
                    menu.Add("1001", true);
                    menu.Add("1002", true);
                    menu.Add("1003", true);
                    menu.Add("1004", true);
                    menu.Add("1005", true);
                    menu.Add("1006", true);
                    menu.Add("1007", true);

                    menu.Add("2001", true);
                    menu.Add("2002", true);
                    menu.Add("2003", true);
                    menu.Add("2004", true);
                    menu.Add("2005", true);
                    menu.Add("2006", true);
                    menu.Add("2007", true);
                    menu.Add("2008", true);
                }

                // Bound to the validated style and color; every figure below is asked of this
                // object with a depot id, and it also supplies the grid setup.
                BLQueryStyleColorKcRetailInfo bllocstock = new BLQueryStyleColorKcRetailInfo(db, style_id, color_id);

                //查询库存===========================================================================  
                DbArray stockarray = new DbArray();

                //收货仓
                DbObject setdepotobj = this.self.GetDbObject;
                // Collects the figures to compute in InfoItems; the permission blocks add and
                // remove items, and the final loop walks the result.
                BLFormEditInfoHelper formedit = new BLFormEditInfoHelper();

                #region 菜单权限设置

                //1 总部
                if (this.self.UserType == EnumUserType.Headquarters)
                {
                    //发货地
                    formedit.SetItem(FormEditInfoEnums.setdptx_num);
                    formedit.SetItem(FormEditInfoEnums.setdpls15_num);
                    formedit.SetItem(FormEditInfoEnums.setdpls7_num);
                    formedit.SetItem(FormEditInfoEnums.setdptk_num);
                    formedit.SetItem(FormEditInfoEnums.setdptz_num);
                    formedit.SetItem(FormEditInfoEnums.setdptstocktotal_num);
                    formedit.SetItem(FormEditInfoEnums.setdptp_num);

                    //收货地
                    formedit.SetItem(FormEditInfoEnums.getdptx_num);
                    formedit.SetItem(FormEditInfoEnums.getdpls15_num);
                    formedit.SetItem(FormEditInfoEnums.getdpls7_num);
                    formedit.SetItem(FormEditInfoEnums.getdptk_num);
                    formedit.SetItem(FormEditInfoEnums.getdptz_num);
                    formedit.SetItem(FormEditInfoEnums.getdptstocktotal_num);
                }

                //2 仓库
                if (this.self.UserType == EnumUserType.Depot)
                {
                    //如果是发货仓
                    if (this.self.Depot_Id == setdepotobj.GetString("setdepot_id"))
                    {
                        //发货地
                        formedit.SetItem(FormEditInfoEnums.setdptx_num);
                        formedit.SetItem(FormEditInfoEnums.setdptk_num);
                        formedit.SetItem(FormEditInfoEnums.setdptz_num);
                        formedit.SetItem(FormEditInfoEnums.setdptp_num);
                        formedit.SetItem(FormEditInfoEnums.setdptstocktotal_num);
                    }
                    //如果是收货仓
                    if (this.self.Depot_Id == setdepotobj.GetString("depot_id"))
                    {
                        //如果是调拨退单允许查看发货仓信息
                        if (menuid == 2001005)
                        {
                            // Only when this system parameter is true does the receiving depot on
                            // menu 2001005 also see the sender's current and allocatable stock.
                            if (this.self.SystemParams.GetBoolean("P1009023"))
                            {
                                formedit.SetItem(FormEditInfoEnums.setdptk_num);
                                formedit.SetItem(FormEditInfoEnums.setdptp_num);
                            }
                        }

                        //显示本仓
                        formedit.SetItem(FormEditInfoEnums.getdptx_num);
                        formedit.SetItem(FormEditInfoEnums.getdptk_num);
                        formedit.SetItem(FormEditInfoEnums.getdptz_num);
                        formedit.SetItem(FormEditInfoEnums.getdptstocktotal_num);
                    }
                }

                // Agents see the sender's current and allocatable stock, and the receiver's sales,
                // current and in-transit stock.
                if (this.self.Params.UserType == EnumUserType.Agent)
                {
                    //发货地
                    formedit.SetItem(FormEditInfoEnums.setdptk_num);
                    formedit.SetItem(FormEditInfoEnums.setdptp_num);
                    //收货地
                    formedit.SetItem(FormEditInfoEnums.getdptx_num);
                    formedit.SetItem(FormEditInfoEnums.getdptk_num);
                    formedit.SetItem(FormEditInfoEnums.getdptz_num);
                }

                //逆向退货
                switch (menuid)
                {
                    // This runs after the user-type blocks, so for these menus every sending-side
                    // figure is removed whatever the user type added; receiving-side figures stay.
                    case 1020106:
                    case 1020107:
                    case 1020108:
                    case 1020109:
                    case 1020110:
                    case 1020111:
                    case 1020113:
                    case 1020114:
                    case 1020115:
                    case 1020117:
                        formedit.DelItem(FormEditInfoEnums.setdptx_num);
                        formedit.DelItem(FormEditInfoEnums.setdpls15_num);
                        formedit.DelItem(FormEditInfoEnums.setdpls7_num);
                        formedit.DelItem(FormEditInfoEnums.setdptk_num);
                        formedit.DelItem(FormEditInfoEnums.setdptp_num);
                        formedit.DelItem(FormEditInfoEnums.setdptstocktotal_num);
                        break;
                }

                //插单 
                if (menuid == 1021001)
                {
                    // Insert orders also show the receiving depot's allocated but not yet shipped
                    // quantity.
                    formedit.SetItem(FormEditInfoEnums.getdptHaveNotKc_num);
                }

                //入库
                if (menuid == 3001001 || menuid == 3001002)
                {
                    // Clearing first makes the inbound menus show only these three receiving-side
                    // figures, whatever the user type chose.
                    formedit.InfoItems.Clear();
                    formedit.SetItem(FormEditInfoEnums.getdptx_num);
                    formedit.SetItem(FormEditInfoEnums.getdptk_num);
                    formedit.SetItem(FormEditInfoEnums.getdptz_num);
                }

                //出库
                if (menuid == 3001003 || menuid == 3001004)
                {
                    // Outbound menus likewise get only the three sending-side figures, discarding
                    // the earlier choices.
                    formedit.InfoItems.Clear();
                    formedit.SetItem(FormEditInfoEnums.setdptx_num);
                    formedit.SetItem(FormEditInfoEnums.setdptk_num);
                    formedit.SetItem(FormEditInfoEnums.setdptz_num);
                }

                #endregion

                // Checked after all permission rules, so this menu's list replaces everything set
                // above.
                if (menuid == 1021008)
                {
                    formedit.InfoItems.Clear();
                    // The receiving depot id is copied into setdepot_id, so the sending-side
                    // queries below run against the receiving depot. For example, depot_id "D1"
                    // makes GetSetdptk_num(db, "D1") produce the row labelled as sending-side
                    // current stock.
                    setdepotobj.Set("setdepot_id", setdepotobj.GetString("depot_id"));

                    formedit.SetItem(FormEditInfoEnums.setdptx_num);
                    formedit.SetItem(FormEditInfoEnums.setdpls15_num);
                    formedit.SetItem(FormEditInfoEnums.setdpls7_num);
                    formedit.SetItem(FormEditInfoEnums.setdptk_num);
                    formedit.SetItem(FormEditInfoEnums.setdptp_num);
                }

                // Each item matches at most one branch, so rows come out in InfoItems order. An
                // item is queried only if its info id key is also in the menu set; for example,
                // setdptk_num with "1001" missing produces no row.
                foreach (FormEditInfoEnums e in formedit.InfoItems)
                {
                    // Receiving-side rows query with depot_id and sending-side rows with
                    // setdepot_id. The d_type label written on each row is the only field here
                    // that tells the rows apart.
                    if (e == FormEditInfoEnums.getdptk_num && menu.ContainsKey("2001"))//收货地目前库存
                    {
                        DbObject st2 = bllocstock.GetGetdptk_num(db, setdepotobj.GetString("depot_id"));
                        st2.Set("d_type", "收货地目前库存");
                        stockarray.Add(st2);
                    }

                    if (e == FormEditInfoEnums.getdptp_num && menu.ContainsKey("2002"))//2 收货地可配库存
                    {
                        // This receiving-side row is fetched through GetSetdptp_num with the
                        // receiving depot id.
                        DbObject st2 = bllocstock.GetSetdptp_num(db, setdepotobj.GetString("depot_id"));
                        st2.Set("d_type", "收货地可配库存");
                        stockarray.Add(st2);
                    }

                    // Added to InfoItems only by the insert-order menu in the code above, and
                    // returned only when info id 2007 is enabled.
                    if (e == FormEditInfoEnums.getdptHaveNotKc_num && menu.ContainsKey("2007"))//3 收货地已配未发
                    {
                        DbObject st3 =  bllocstock.GetYPWF_num(db, setdepotobj.GetString("depot_id"));
                        st3.Set("d_type", "收货地已配未发");
                        stockarray.Add(st3);                        
                    }

                    if (e == FormEditInfoEnums.getdptx_num && menu.ContainsKey("2004"))//4 收货地销售明细
                    {
                        DbObject st3 = bllocstock.GetGetdptx_num(db, setdepotobj.GetString("depot_id"));
                        st3.Set("d_type", "收货地销售明细");
                        stockarray.Add(st3);
                    }

                    if (e == FormEditInfoEnums.getdpls15_num && menu.ContainsKey("2006"))//15天销售
                    {
                        DbObject st3 = bllocstock.GetGetdpls15_num(db, setdepotobj.GetString("depot_id"));
                        st3.Set("d_type", "收货地15天销售");
                        stockarray.Add(st3);
                    }

                    if (e == FormEditInfoEnums.getdpls7_num && menu.ContainsKey("2005"))//7天销售
                    {
                        DbObject st3 = bllocstock.GetGetdpls7_num(db, setdepotobj.GetString("depot_id"));
                        st3.Set("d_type", "收货地7天销售");
                        stockarray.Add(st3);

                    }

                    if (e == FormEditInfoEnums.getdptz_num && menu.ContainsKey("2003"))//5 收货地在途库存
                    {
                        DbObject st4 = bllocstock.GetSetdptz_num(db, setdepotobj.GetString("depot_id"));
                        st4.Set("d_type", "收货地在途库存");
                        stockarray.Add(st4);
                    }

                    // Total stock for the receiving depot, gated by info id 2008.
                    if (e == FormEditInfoEnums.getdptstocktotal_num && menu.ContainsKey("2008"))
                    {
                        DbObject st5 = bllocstock.GetGetdptStockTotal(db, setdepotobj.GetString("depot_id"));
                        st5.Set("d_type", "收货地总库存");
                        stockarray.Add(st5);

                    }

                    if (e == FormEditInfoEnums.setdptk_num && menu.ContainsKey("1001"))//目前库存
                    {
                        // Sending-side rows from here on use setdepot_id, which for menu 1021008
                        // holds the receiving depot id.
                        var stock = bllocstock.GetSetdptk_num(db, setdepotobj.GetString("setdepot_id"));
                        stock.Set("d_type", "发货地目前库存");
                        stockarray.Add(stock);                        
                    }

                    if (e == FormEditInfoEnums.setdptp_num && menu.ContainsKey("1002"))//可配库存
                    {
                        DbObject st1 = bllocstock.GetSetdptp_num(db, setdepotobj.GetString("setdepot_id"));
                        st1.Set("d_type","发货地可配库存");
                        stockarray.Add(st1);
                    }

                    if (e == FormEditInfoEnums.setdptx_num && menu.ContainsKey("1004"))//销售明细
                    {
                        DbObject st1 = bllocstock.GetSetdptx_num(db, setdepotobj.GetString("setdepot_id"));
                        st1.Set("d_type", "发货地销售明细");
                        stockarray.Add(st1);
                    }

                    if (e == FormEditInfoEnums.setdpls7_num && menu.ContainsKey("1005"))//发货地7天销售
                    {
                        DbObject st1 = bllocstock.GetSetdpls7_num(db, setdepotobj.GetString("setdepot_id"));
                        st1.Set("d_type", "发货地7天销售");
                        stockarray.Add(st1);
                    }

                    if (e == FormEditInfoEnums.setdptz_num && menu.ContainsKey("1003"))//在途库存
                    {
                        DbObject st2 = bllocstock.GetSetdptz_num(db, setdepotobj.GetString("setdepot_id"));
                        st2.Set("d_type", "发货地在途库存");
                        stockarray.Add(st2);
                    }

                    if (e == FormEditInfoEnums.setdpls15_num && menu.ContainsKey("1006"))//发货地15天销售
                    {
                        DbObject st2 = bllocstock.GetSetdpls15_num(db, setdepotobj.GetString("setdepot_id"));
                        st2.Set("d_type", "发货地15天销售");
                        stockarray.Add(st2);
                    }

                    // Total stock for the sending depot, gated by info id 1007.
                    if (e == FormEditInfoEnums.setdptstocktotal_num && menu.ContainsKey("1007"))
                    {
                        DbObject st5 = bllocstock.GetSetdptStockTotal(db, setdepotobj.GetString("setdepot_id"));
                        st5.Set("d_type", "发货地总库存");
                        stockarray.Add(st5);
                    }
                }

                // Data carries the figure rows and MessageInfo the grid setup from the same
                // helper; the two are serialized with different JsonHelper methods.
                result.Data = JsonHelper.ModelTofastJSON(stockarray);
                result.MessageInfo = JsonHelper.ModelToJson(bllocstock.getGridinit());
            }

            return result;
        }

        #endregion

        #region 后台刷新缓存表

        /// <summary>
        /// 更新二维设置
        /// </summary>
        [ApiAttr("system.query.formedit.data.params.set","更新二维单据编辑界面参考数据设置")]
        public void UpdateParams()
        {
            // Rebuilds the cached enabled-id set for each menu listed in the view, in menuid
            // order. Menus missing from the view keep whatever entry they already have.
            using (DbBase db = this.self.GetDbBase())
            {
                //循环菜单
                DbArray menus = db.Query("SELECT * FROM dbo.view_formedit_menu ORDER BY menuid;");
                foreach (DbObject menu in menus)
                {
                    // Each call overwrites that menu's Redis entry, including with an empty set
                    // when no row is selected.
                    UpdateMenuInfo(db, menu.GetInt32("menuid"));
                }
            }
        }

        /// <summary>
        /// 刷新缓存菜单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="menuid"></param>
        private void UpdateMenuInfo(DbFactory db, int menuid)
        {
            //key必须-业务逻辑也使用它
            string key = Cloud.Public.Entity.myHelper.DataBaseRedisKeyName + ":form.edit.info." + menuid.ToString();
            // Filled as a set, with each selected info_id as a key mapped to true. The stock query
            // method only checks whether a key is present.
            DbObject obj = new DbObject();

            // Only rows with selection = 1 count; a menu with no such rows produces an empty
            // object.
            string sql = @"SELECT menuid,info_id,selection FROM s_formedit_info WHERE selection = 1 AND menuid = @menuid  ORDER BY menuid,info_id;";
            DbArray result = db.Query(sql, new
            {
                menuid = menuid,
            });

            //是否符合业务定义
            foreach (DbObject item in result)
            {
                obj.Add(item.GetString("info_id"), true);
            }

            //保存到Redis中
            using (RedisHelper redis = new RedisHelper())
            {
                // Uses the same expiry and JSON form as GetMenuInfo, so an entry looks the same
                // whether it was refreshed here or filled on a cache miss.
                redis.Set(key, JsonHelper.AsJson(obj), 31536000);
            }
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        private DbObject GetMenuInfo(DbFactory db, int menuid)
        {
            //key必须-业务逻辑也使用它
            string key = Cloud.Public.Entity.myHelper.DataBaseRedisKeyName + ":form.edit.info." + menuid.ToString();

            //保存到Redis中
            using (RedisHelper redis = new RedisHelper())
            {
                // A hit returns the stored set without touching the database, so table changes
                // show only after UpdateParams runs or the entry expires.
                if (redis.ExistsKey(key))
                {
                    // A cached empty object comes back empty as well, which makes the caller fall
                    // back to enabling all fifteen ids.
                    return JsonHelper.JsonToDbObject(redis.GetString(key));
                }
                DbObject obj = new DbObject();

                string sql = @"SELECT menuid,info_id,selection FROM s_formedit_info WHERE selection = 1 AND menuid = @menuid  ORDER BY menuid,info_id;";
                // Same query as UpdateMenuInfo, so a cache miss builds exactly what a refresh
                // would store.
                DbArray result = db.Query(sql, new
                {
                    menuid = menuid,
                });

                //是否符合业务定义
                foreach (DbObject item in result)
                {
                    obj.Add(item.GetString("info_id"), true);
                }

                // The result is cached even when empty, so later calls for this menu skip the
                // database until a refresh.
                redis.Set(key, JsonHelper.AsJson(obj), 31536000);

                return obj;
            }
        }

        #endregion
    }
}
