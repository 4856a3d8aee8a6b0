/*
 * Creates, edits and deletes plat_accounts rows, maintains their links to depots
 * (plat_accounts_dpt) and brands (plat_accounts_brand), and publishes the account parameter
 * definitions. Add and Edit read the posted object, check that code and name are non-blank and not
 * used by another row, then insert or update. Del reports rows whose states is 1 as not deletable.
 * AddList runs every sub-operation whose flag is true, in the order written, so one request can
 * both add and remove links. RegParamsJson serializes the list built by GetParams, whose combo
 * options come from the static get helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.BusinessLogic
{
    [ApiAttr("系统管理-公众号-业务处理")]
    public class BLPlatAccounts : BaseBusiness
    {
        [ApiAttr("business.system.plat.accounts.add", "添加公众号")]
        public void Add()
        {
            DbObject data = Self.GetDbObject;
            // parent_id is always written as 0, and modifydate and modifyuser are stamped from the
            // session. The id comes from the posted data rather than being generated here.
            var model = new
            {
                id = data.GetValue("id"),
                parent_id = 0,
                code = data.GetString("code"),
                name = data.GetString("name"),
                wxpub_appid = data.GetString("wxpub_appid"),
                appub_appid = data.GetString("appub_appid"),
                vip_tag = data.GetString("vip_tag"),
                comment = data.GetString("comment"),
                modifydate = self.GetDate,
                modifyuser = self.UserName
            };

            // A blank code or name is reported before any database access takes place.
            if (String.IsNullOrWhiteSpace(model.code))
            {
                self.ShowRaiseMessage("编号不能为空！");
            }
            if (String.IsNullOrWhiteSpace(model.name))
            {
                Self.ShowRaiseMessage("名称不能为空！");
            }
            
            using (DbBase db = Self.GetDbBase())
            {
                // Uniqueness is checked across all rows, so a second account with the same code or
                // the same name is reported. Edit repeats these checks but excludes its own id.
                if (db.ExistsSql("select id from plat_accounts where code =@code",
                    new { code = model.code })) 
                {
                    self.ShowRaiseMessage("编号已经存在！");
                }
                if (db.ExistsSql("select id from plat_accounts where name =@name",
                    new { name = model.name }))
                {
                    self.ShowRaiseMessage("名称已经存在！");
                }
                db.Insert("plat_accounts", model);
            }
        }
        [ApiAttr("business.system.plat.accounts.edit", "编辑公众号")]
        public void Edit()
        {
            // When filter_save_params is set, only the paramjson column is replaced for the given
            // id, with no checks on other fields. Otherwise the full field set below is validated
            // and updated.
            if (Self.Get("filter_save_params").AsBoolean)
            {
                String id = Self.Get("id").Value;
                String paramjson = Self.Get("paramjson").Value;

                using (DbBase db = Self.GetDbBase())
                {
                    var model = new
                    {
                        paramjson = paramjson
                    };

                    db.Update("plat_accounts", model, new { id = id });
                }
            }
            else
            {
                DbObject data = Self.GetDbObject;
                String id = data.GetString("id");
                // Unlike Add, this model carries states and leaves id and parent_id untouched.
                var model = new
                {
                    states = data.GetValue("states"),
                    code = data.GetString("code"),
                    name = data.GetString("name"),
                    vip_tag = data.GetString("vip_tag"),
                    wxpub_appid = data.GetString("wxpub_appid"),
                    appub_appid = data.GetString("appub_appid"),
                    comment = data.GetString("comment"),
                    modifydate = self.GetDate,
                    modifyuser = self.UserName
                };

                if (String.IsNullOrWhiteSpace(model.code))
                {
                    self.ShowRaiseMessage("编号不能为空！");
                }
                if (String.IsNullOrWhiteSpace(model.name))
                {
                    Self.ShowRaiseMessage("名称不能为空！");
                }
                using (DbBase db = Self.GetDbBase())
                {
                    // The 'id <> @id' clause lets a row keep its own code or name. For example,
                    // saving account 5 with its existing code matches only row 5 itself, so the
                    // check passes.
                    if (db.ExistsSql("select id from plat_accounts where code = @code and id <> @id",
                        new { code = model.code, id = id }))
                    {
                        self.ShowRaiseMessage("编号已经存在！");
                    }
                    if (db.ExistsSql("select id from plat_accounts where name = @name and id <> @id",
                        new { name = model.name, id = id }))
                    {
                        self.ShowRaiseMessage("名称已经存在！");
                    }
                    db.Update("plat_accounts", model, new { id = id });
                }
            }
        }
        [ApiAttr("business.system.plat.accounts.del", "删除公众号")]
        public void Del()
        {
            String id = Self.Get("id").Value;
            using (DbBase db = Self.GetDbBase())
            {
                // The row is loaded first so its states value can be checked before the delete.
                DbObject info = db.QueryItem("select * from plat_accounts where id = @id", new { id = id });

                if (info.IsEmpty()) self.ShowRaiseMessage("记录不存在！");

                // An account whose states equals 1 is reported as enabled and not deletable.
                if (info.GetInt32("states") == 1)
                    self.ShowRaiseMessage("已启用，不允许删除！");

                db.Delete("plat_accounts", new { id = id });
            }
        }
        [ApiAttr("business.system.plat.accounts.addlist", "批量添加店铺与品牌")]
        public void AddList()
        {
            // Each flag below is tested on its own, so several sub-operations can run in one call.
            // Their order matters when two of them touch the same depot or brand.
            if (Self.Get("filter_dpt").AsBoolean)
            {
                String id = Self.Get("webchat_id").AsString;
                using (DbBase db = Self.GetDbBase())
                {
                    SqlBuilderEntity builder = new SqlBuilderEntity(db, Self.Params);
                    // The appended SQL reads the temporary table #dpt, so AddPowerDepot is added
                    // to the builder before that SQL.
                    builder.AddPowerDepot(self.Params);
                    // Depots already present in plat_accounts_dpt for any account are skipped, so
                    // a bulk add never moves a depot from one account to another.
                    builder.AppendLine(
@"insert into plat_accounts_dpt(webchat_id,depot_id)
select @id as webchat_id,id as depot_id
from #dpt t1 where t1.id not in(select depot_id from plat_accounts_dpt);");
                    builder.Execute(new { id = id });
                }
            }

            if (self.Get("filter_add_depot").AsBoolean)
            {
                String depot_id = Self.Get("depot_id").AsString;
                String webchat_id = Self.Get("webchat_id").AsString;
                using (DbBase db = Self.GetDbBase())
                {
                    // Deleting the depot's existing link first makes this a move. Afterwards the
                    // depot has exactly one link, to the given webchat_id, whatever account held
                    // it before.
                    String deletesql = "delete from plat_accounts_dpt where depot_id  = @depot_id";
                    db.Execute(deletesql, new { depot_id = depot_id });
                    db.Insert("plat_accounts_dpt", new { webchat_id = webchat_id, depot_id = depot_id });
                }
            }

            if (Self.Get("filter_deldpt").AsBoolean)
            {
                String id = Self.Get("webchat_id").AsString;
                using (DbBase db = Self.GetDbBase())
                {
                    SqlBuilderEntity builder = new SqlBuilderEntity(db, Self.Params);
                    builder.AddPowerDepot(self.Params);
                    // Only this account's links whose depot is in #dpt are removed. Links of the
                    // same depots to other accounts stay.
                    builder.AppendLine(
@"delete from plat_accounts_dpt 
where webchat_id = @id and depot_id in(select id from #dpt);");
                    builder.Execute(new { id = id });
                }
            }
            if (self.Get("filter_del_depot").AsBoolean)
            {
                String webchat_id = Self.Get("webchat_id").AsString;
                String depot_id = Self.Get("depot_id").AsString;
                using (DbBase db = Self.GetDbBase())
                {
                    // This removes just the one account-depot pair. If the depot is linked to a
                    // different account, nothing is deleted.
                    String deletesql = "delete from plat_accounts_dpt where webchat_id = @webchat_id and depot_id = @depot_id;";
                    db.Execute(deletesql, new { webchat_id = webchat_id, depot_id = depot_id });
                }
            }

            if (Self.Get("filter_brand_add").AsBoolean)
            {
                String id = Self.Get("webchat_id").AsString;
                // Each array item supplies a brand id in its 'id' field.
                DbArray Items = Self.GetDbArray;
                using (DbBase db = self.GetDbBase())
                {
                    foreach (DbObject rv in Items)
                    {
                        // The existence check looks at the brand only, so a brand already linked
                        // to any account is skipped rather than reassigned.
                        if (!db.ExistsSql("select 1 from plat_accounts_brand where brand_id = @id", new { id = rv.GetString("id") }))
                        {
                            db.Insert("plat_accounts_brand", new { webchat_id = id, brand_id = rv.GetString("id") });
                        }
                    }
                }
            }
            if (Self.Get("filter_type_del_brand_item").AsBoolean)
            {
                String brand_id = Self.Get("brand_id").AsString;
                using (DbBase db = Self.GetDbBase())
                {
                    // This removes the brand's link whichever account holds it, because no
                    // webchat_id is used in the filter.
                    db.Execute("delete from plat_accounts_brand where brand_id = @brand_id",
                        new { brand_id = brand_id });
                }
            }
        }
        [ApiAttr("business.system.plat.accounts.regparams", "获取公众号参数")]
        public CloudDataEntity RegParamsJson()
        {
            CloudDataEntity result = new CloudDataEntity();
            // The list built by GetParams is serialized to JSON and returned as the response data.
            result.Data = JsonHelper.AsJson(GetParams());

    
            return result;
        }
        /// <summary>
        /// Each entry except the first (id 1001, empty key) pairs a numeric id with a key made of
        /// 'P' plus that id, e.g. 1001038 and P1001038. The descriptions say that P1001039 and
        /// P1001040 are read together with P1001038. Combo entries take their choices from the get
        /// helpers, and each combo default is one of those choices.
        /// </summary>
        public List<BusinessParamEntity> GetParams()
        {
            List<BusinessParamEntity> Items = new List<BusinessParamEntity>();
            Items.Add(BusinessParamEntity.AddText(1001, "N-CRM同步地址", "基本参数", "", "", "N-CRM系统的URL地址", true));
            Items.Add(BusinessParamEntity.AddCombox(1001027, "F100商品属性对应Next商品大类", "Next接口配置", "P1001027", "款式大类", get1001027(), "用于F100提供或推送Next商品资料属性映射大类,默认【款式大类】", true));
            Items.Add(BusinessParamEntity.AddCombox(1001028, "F100商品属性对应Next商品中类", "Next接口配置", "P1001028", "款式小类", get1001028(), "用于F100提供或推送Next商品资料属性映射中类,默认【款式小类】", true));
            Items.Add(BusinessParamEntity.AddCombox(1001029, "F100商品属性对应Next商品小类", "Next接口配置", "P1001029", "款式布种", get1001029(), "用于F100提供或推送Next商品资料属性映射小类,默认【款式布种】", true));
            Items.Add(BusinessParamEntity.AddCombox(1001058, "F100商品属性对应Next商品卖点", "Next接口配置", "P1001058", "款式说明", get1001058(), "用于F100提供或推送Next商品资料属性映射商品卖点,默认【款式说明】", true));
            Items.Add(BusinessParamEntity.AddCheck(1001041, "F100-NEXT的中类小类不上传", "Next接口配置", "P1001041", false, "", true));
            Items.Add(BusinessParamEntity.AddCheck(1001043, "F100的图片路径不上传到NEXT", "Next接口配置", "P1001043", false, "", true));
            Items.Add(BusinessParamEntity.AddText(1001044, "F100同步NEXT款式图片URL链接地址", "Next接口配置", "P1001044", "", "原来取配置文件中FileServerUrl节点的地址，现在按公众号进行设置读取，如：https://photo.example:6025/", true));
            Items.Add(BusinessParamEntity.AddCombox(1001038, "F100生成NEXT零售单时线下销售店铺取值", "Next接口配置", "P1001038", "发货店铺", get1001038(), "F100生成NEXT订单销售店铺取值：1.【发货店铺】取全渠道发货单的发货店铺做为F100销售单的店铺。2.【订单店铺】取全渠道订单的店铺。3.【指定仓店】取P1001039设置的仓店", true));
            Items.Add(BusinessParamEntity.AddText(1001039, "F100生成NEXT零售单时指定线下销售仓店", "Next接口配置", "P1001039", "", "配合参数P1001038使用，当P1001038为【指定仓店】时，F100生成销售单取这里的设置仓店编号", true));
            Items.Add(BusinessParamEntity.AddText(1001040, "F100生成NEXT退货销售单时指定线下调拨进仓店", "Next接口配置", "P1001040", "", "配合参数P1001038，P1001039使用，当P1001038为【指定仓店】时，F100生成退货销售单店铺取P1001039，然后再由P1001039调拨到P1001040设置的仓店编号", true));
            Items.Add(BusinessParamEntity.AddText(1001045, "NEXT批发商城订单传输F100时取默认补货仓", "Next接口配置", "P1001045", "", "NEXT批发商城订单传输F100时,F100生成补货单的发货地取值", true));
            Items.Add(BusinessParamEntity.AddCheck(1001050, "NEXT传输会员到F100覆盖线下推荐人", "Next接口配置", "P1001050", false, "", true));
            Items.Add(BusinessParamEntity.AddCheck(1001052, "NEXT占用线下指定仓店库存(调拨通知单占用可配)不检查可配库存", "Next接口配置", "P1001052", false,
                @"NEXT调用F100【next.sellcode.stockshare.change NEXT占用/核减线下指定仓店库存】接口生成调拨通知单登帐是否检查可配库存，勾中则不检查，
其他操作生成调拨通知单登帐检查按原有流程处理，跟此控制无关！", true));
            return Items;
        }

        /// <summary>
        /// Builds a new array on each call, holding twelve options, each an object with a single
        /// "value" field. get1001028 and get1001029 return the same twelve options in the same
        /// order.
        /// </summary>
        static DbArray get1001027()
        {
            DbArray Items = new DbArray();
            Items.AddRange(new DbObject[] { 
                new DbObject("value", "款式年份"), new DbObject("value", "款式季节")
                ,new DbObject("value", "款式品牌"), new DbObject("value", "款式大类")
                , new DbObject("value", "款式小类"), new DbObject("value", "款式布种")
                , new DbObject("value", "款式科目"), new DbObject("value", "款式种类")
                , new DbObject("value", "款式定位"), new DbObject("value", "款式风格")
                , new DbObject("value", "款式波段"), new DbObject("value", "销售类型") });
            return Items;
        }
        static DbArray get1001028()
        {
            DbArray Items = new DbArray();
            Items.AddRange(new DbObject[] {
                new DbObject("value", "款式年份"), new DbObject("value", "款式季节")
                ,new DbObject("value", "款式品牌"), new DbObject("value", "款式大类")
                , new DbObject("value", "款式小类"), new DbObject("value", "款式布种")
                , new DbObject("value", "款式科目"), new DbObject("value", "款式种类")
                , new DbObject("value", "款式定位"), new DbObject("value", "款式风格")
                , new DbObject("value", "款式波段"), new DbObject("value", "销售类型") });
            return Items;
        }
        static DbArray get1001029()
        {
            DbArray Items = new DbArray();
            Items.AddRange(new DbObject[] {
                new DbObject("value", "款式年份"), new DbObject("value", "款式季节")
                ,new DbObject("value", "款式品牌"), new DbObject("value", "款式大类")
                , new DbObject("value", "款式小类"), new DbObject("value", "款式布种")
                , new DbObject("value", "款式科目"), new DbObject("value", "款式种类")
                , new DbObject("value", "款式定位"), new DbObject("value", "款式风格")
                , new DbObject("value", "款式波段"), new DbObject("value", "销售类型") });
            return Items;
        }
        /// <summary>
        /// There are two options, and the default of P1001058 is the first of them.
        /// </summary>
        static DbArray get1001058()
        {
            DbArray Items = new DbArray();
            Items.AddRange(new DbObject[] { 
                new DbObject("value", "款式说明"), new DbObject("value", "卖点说明") });
            return Items;
        }
        /// <summary>
        /// Six options for P1001038. The parameter's description explains the first three,
        /// including that 指定仓店 takes the store from P1001039.
        /// </summary>
        static DbArray get1001038()
        {
            DbArray Items = new DbArray();
            Items.AddRange(new DbObject[] { 
                new DbObject("value", "发货店铺"), new DbObject("value", "订单店铺")
                , new DbObject("value", "指定仓店")
                , new DbObject("value", "会员所属门店")
                , new DbObject("value", "会员专属导购门店")
                , new DbObject("value", "订单销售导购所属店铺") });
            return Items;
        }
    }
}
