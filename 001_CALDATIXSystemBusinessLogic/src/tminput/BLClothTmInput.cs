/*
 * Tracks scanned serial barcodes against a bill in the label database. A positive nums means a
 * scan in, which must not already be recorded; zero or a negative value means a scan out, which
 * must already be recorded. CheckClohtm applies only that test. Add applies it and then inserts or
 * deletes the record. AddItem bulk-inserts rows with no test, and InputCateSet splits a typed
 * barcode into its parts with ClothingHelper.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.DataService.BusinessLogic;
using CALDATIX.System.DataAccess.tminput;

namespace CALDATIX.System.BusinessLogic.tminput
{
    /// <summary>
    /// 调传唯一码记录
    /// </summary>
    [ApiAttrAttribute("系统管理-条码管理-唯一码记录")]
    public class BLClothTmInput:BaseBusiness
    {

        /// <summary>
        /// 扫描检查
        /// </summary>
        /// <returns></returns>
        [ApiAttrAttribute("business.system.clothtm.box.check", "检查装箱流水码")]
        public void CheckClohtm()
        {
            using (DbLabel db = this.self.GetDbLabel())
            {
                DAClothTmInput DA = new DAClothTmInput();
                // Nothing is written here: the model only feeds getValues, and a failed test
                // throws ResultException back to the caller.
                var model = new
                {
                    id = self.NewId,
                    menuid = self.MenuId,
                    code = self.Get("code").Value,
                    tmid = self.Get("tmid").Value,
                    clothingid = self.Get("clothingid").Value,
                    clothing_id = self.Get("clothing_id").Value,
                    nums = self.Get("nums").AsInt32,
                    user_name = self.UserName,
                    create_date = self.GetDate,
                    select_priceset = 0,
                    dtype = 0
                };
                    // nums decides the direction. For example, nums 1 with a matching row already
                    // stored throws the duplicate error, while nums 0 or -1 with no stored row
                    // throws the not-scanned error.
                    if (model.nums > 0)
                    {
                        //入库
                        DbArray objs = DA.getValues(db, model);
                        if(objs.Count>0)
                        {
                            throw new ResultException("【系统】单据款式流水码重复！");
                        }
                    }
                    else
                    {
                        DbArray objs = DA.getValues(db, model);
                        if (objs.Count == 0)
                        {
                            throw new ResultException("【系统】单据没有扫描过此流水码或已扫出！");
                        }
                    }

            }
        }

        /// <summary>
        /// 行插入唯一码
        /// </summary>
        [ApiAttrAttribute("business.system.clothtm.box.add", "记录装箱流水码")]
        public void Add()
        {
            using (DbLabel db = this.self.GetDbLabel())
            {
                DAClothTmInput DA = new DAClothTmInput();
                
                // A zero MenuId is reported through ShowRaiseMessage before anything is read or
                // written.
                if (self.MenuId == 0) { self.ShowRaiseMessage("业务操作异常，请重新打开界面！");}

                int select_priceset = 0; //实体码

                // select_priceset starts at 0 and becomes 1 only for the menu ids listed here, and
                // it is stored with the record. For example, a scan from menu 3001037 is saved
                // with 1.
                if (self.MenuId == 1021010) { select_priceset = 1; }
                if (self.MenuId == 1022004) { select_priceset = 1; }
                if (self.MenuId == 1022006) { select_priceset = 1; }
                if (self.MenuId == 1023005) { select_priceset = 1; }

                if (self.MenuId == 2001007) { select_priceset = 1; }
                if (self.MenuId == 2001009) { select_priceset = 1; }
                if (self.MenuId == 2001010) { select_priceset = 1; }
                if (self.MenuId == 2001023) { select_priceset = 1; }

                if (self.MenuId == 3001011) { select_priceset = 1; }
                if (self.MenuId == 3001016) { select_priceset = 1; }
                if (self.MenuId == 3001019) { select_priceset = 1; }
                if (self.MenuId == 3001031) { select_priceset = 1; }
                if (self.MenuId == 3001037) { select_priceset = 1; } //变价捡货界面
                if (self.MenuId == 3001040) { select_priceset = 1; } //调出处罚界面


                //把款式作为一个独立的属性插入到box_id字段中，总数会按整个请求区分SQL查询参数唯一，不会产生参数重复替换的问题
                var model = new
                {
                    id = self.NewId,
                    menuid = self.MenuId,
                    code = self.Get("code").Value,
                    tmid = self.Get("tmid").Value,
                    clothingid = self.Get("clothingid").Value,
                    clothing_id = self.Get("clothing_id").Value,
                    nums = self.Get("nums").AsInt32,
                    user_name = self.UserName,
                    create_date = self.GetDate,
                    box_id = self.Get("box_id").Value,
                    select_priceset = select_priceset,
                    dtype = 0
                };
                int isgetnums = 0;
                // When the request carries filter_getnums_cycc, the direction test still runs but
                // the add or delete is skipped, so the call only validates.
                if (self.Params.CheckParameter("filter_getnums_cycc")) { isgetnums = 1; }

                if (model.nums>0)
                {
                    //入库
                    DbArray objs = DA.getValues(db, model);
                    if (objs.Count > 0) 
                    {
                        throw new ResultException("【系统】单据款式流水码重复！");
                    }

                    if (isgetnums == 0)
                    {
                        // The insert happens only after the duplicate test has passed.
                        DA.add(db, model);
                    }
                }
                else
                {
                    DbArray objs = DA.getValues(db, model);
                    if (objs.Count == 0)
                    {
                        throw new ResultException("【系统】单据没有扫描过此流水码或已扫出！");
                    }
                    if (isgetnums == 0)
                    {
                        // A scan out deletes the stored record that the test above required to
                        // exist.
                        DA.del(db, model);
                    }
                }


            }
        }

        /// <summary>
        /// 行插入流水码
        /// </summary>
        [ApiAttrAttribute("business.system.clothtm.item.add", "记录流水码")]
        public void AddItem()
        {
            using (DbLabel db = this.self.GetDbLabel())
            {
                // Each row of the posted values array becomes one record. code comes from the
                // request for all rows, and select_priceset stays 0 here whatever the menu.
                DbArray items = this.self.GetValues;
                
                int select_priceset = 0; //实体码

                DSTmFormList ds = new DSTmFormList(self.Params);
                foreach (DbObject row in items)
                {
                    var model = new
                    {
                        id = self.NewId,
                        menuid = self.MenuId,
                        code = self.Get("code").Value,
                        tmid = row.GetString("tmid"),
                        clothingid = row.GetString("clothingid"),
                        clothing_id = row.GetString("clothing_id"),
                        nums = row.GetInt32("nums"),
                        user_name = self.UserName,
                        create_date = self.GetDate,
                        select_priceset = select_priceset
                    };
                    // Rows are written one at a time through DSTmFormList. There is no duplicate
                    // or direction check, and no dtype or box_id field is set.
                    ds.Add(db, model);
                }

            }
        }

        /// <summary>
        /// 录入配码规则转换
        /// </summary>
        /// <returns></returns>
        [ApiAttrAttribute("business.system.clothtm.rule.get", "按条码截取规则取条码")]
        public CloudDataEntity InputCateSet()
        {
            CloudDataEntity result = new CloudDataEntity();

            string code = self.Get("clothing").AsString;
            if(string.IsNullOrWhiteSpace(code))
            {
                // A blank barcode is reported here, before any parsing.
                self.ShowRaiseMessage("录入条码为空，不允许此操作！");
            }

            Cloud.Public.Entity.ClothingHelper CH = new Cloud.Public.Entity.ClothingHelper();
            // Input parses the code, and success, clothing, tmid and clothingid are read from the
            // helper afterwards, so this call must come first.
            CH.Input(code);

        

            DbObject body = new DbObject();
            body.Add("clothing", CH.clothing);
            body.Add("tmid", CH.tmid);
            body.Add("clothingid", CH.clothingid);

            //返回json， Tag=-1错误，Tag=1001比配正确
            if (CH.success)
            {
                result.Tag = 1001;
            }
            else
            {
                result.Tag = -1;
            }
   

            result.Data = JsonHelper.AsJson(body);

            return result;
        }
        

    }
}
