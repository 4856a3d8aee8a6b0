/*
 * Validates a business document before a state change and tells the caller whether the change may
 * go ahead. Check reads the document id, menuid and states from the request and picks one branch
 * by menu number. Most branches first run depot and lock-date checks from BLFormCheckCommon. When
 * parameter P1002034 is on and states is 1, a branch rebuilds style-level rows through dpSaveSub
 * and then refreshes summaries through BLRefreshSummary. Each branch returns a CloudDataEntity:
 * either an SQL string from GetQuerySql over a checker's temp table, or Tag 9996 with a JSON
 * object naming a module and class. QueryKpStockOccupy separately maps a menu to its bill tables
 * and returns stock-occupancy rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Domain.BusinessLogic;
using Cloud.Domain.BusinessLogic.business;
using Cloud.Public.Domain;
using Cloud.Public.Domain.business;
using Cloud.Public.BusinessLogic;
using Cloud.Public.BusinessLogic.domain;
using Cloud.Public.DataAccess;
using Cloud.Public.Entity.domain;
using Cloud.Domain.BusinessLogic.wholesale;
using Cloud.Public.BusinessLogic.system;
using Cloud.Public.BusinessLogic.sms;
using CALDATIX.System.DataAccess;
using CALDATIX.System.BusinessLogic.FormCheckEntity;

namespace CALDATIX.System.BusinessLogic
{
    /// <summary>
    /// 系统管理-业务单据检查
    /// </summary>
    [ApiAttr("系统管理-业务单据检查-业务")]
    public class BLFormCheck : BaseBusiness
    {
        /// <summary>
        /// 系统管理-业务单据检查
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.form.check.get", "业务单据检查")]
        public CloudDataEntity Check()
        {
            // Tag starts at 0. Branches that pass every check, or that do not match the menu, hand
            // this value back unchanged.
            CloudDataEntity result = new CloudDataEntity();
            result.Tag = 0;

            // Every checker and refresher in this method gets this one DbBase. dpSaveSub is the
            // exception and asks GetDbBase for its own.
            using (DbBase db = this.self.GetDbBase())
            {
                // The document id is read from the request parameter "id". It is checked as
                // required (flag true, code 301) before any query runs.
                string code = this.self.Get("id").Value;
                this.self.CheckStringParams("单据编号", code, true, 301);

                // menuid selects the branch and states selects the operation inside it. The values
                // 1, 2 and 4 are the ones the branches test.
                int menuid = this.self.Get("menuid").ToInt32();
                int states = this.self.Get("states").ToInt32();

                // objAll is the whole request object. The branches read depot_id, setdepot_id,
                // date and d_type from it.
                DbObject objAll = this.self.GetDbObject;
                // This one DAFormCheck instance serves the box-scan and quota lookups further
                // down.
                DAFormCheck da = new DAFormCheck();

                // This gate tests this.self.MenuId, not the local menuid read above; every later
                // block tests the local menuid. The block sets no result and has no return, so
                // execution carries on into the menuid checks below.
                if (this.self.MenuId == 1020101 || this.self.MenuId == 1020102 || this.self.MenuId == 1020103 || this.self.MenuId == 1020104 || this.self.MenuId == 1020105 || this.self.MenuId == 2001004
                    || this.self.MenuId == 2001005 || this.self.MenuId == 3001001 || this.self.MenuId == 3001002 || this.self.MenuId == 3001005 || this.self.MenuId == 3001006)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    // Both the settling depot and the document depot are checked. Either may be
                    // empty in the request; the check receives the value as read.
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    // The detail-quantity and allocation checks below run only for states 1.
                    if (states == 1)
                    {
                        // GetIndent reports problems through its tag. -1 means a detail quantity
                        // below zero; -2 means allocation control is on and the regional
                        // warehouse, calculation method and demand store do not match. Both become
                        // exceptions here.
                        FormCheckCommon fc = blch.GetIndent(db, code);
                        if (fc.tag == -1)
                        {
                            throw new ResultException("系统控制，明细数量不允许小于零！");
                        }
                        else if (fc.tag == -2)
                        {
                            throw new ResultException("系统启用分货控制，区域仓 计算方式 需求店铺不匹配！");
                        }

                        // With P1002034 on, dpSaveSub rebuilds the style and detail rows first.
                        // The summary refresh for the indent runs after it so that it reads the
                        // rebuilt rows.
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshIndent(db, code);
                        }
                    }
                }

                // From here on each block tests the local menuid from the request. A block that
                // matches and has a states of 1 or 2 returns; any other states falls through to
                // the blocks below.
                if (menuid == 1020108)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    // The lock-date check uses the document depot and the document date. It runs
                    // before the states test, so it applies to every operation on this menu.
                    blch.CheckLockzmDate(db, objAll.GetString("depot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshIndepotplan(db, code);
                        }
                        // A non-zero P1003021 turns on a tolerance check on the plan details. The
                        // parameter is stored as a percentage.
                        if (this.self.SystemParams.GetDouble("P1003021") != 0)
                        {
                            CheckIndepotEntity ci = new CheckIndepotEntity();
                            double num = this.self.SystemParams.GetDouble("P1003021");
                            // For example, a parameter value of 5 becomes 0.05 here before it is
                            // passed to the plan-detail check.
                            num = num / 100.00;
                            int tag = ci.CheckIndepotPlanDetailNum(db, num, code);
                            // A tag of -1 from the tolerance check stops the method early.
                            // GetIndepotPlan is then skipped, and the caller gets Tag 9996 with a
                            // module and class name plus the document id and Code "indepotplan".
                            if (tag == -1)
                            {
                                result.Tag = 9996;
                                DbObject dbObject = new DbObject();
                                dbObject.Set("modulename", "plugin.yhcreport.business.dll");
                                dbObject.Set("classname", "plugin.yhcreport.business.CheckIndepot.BLSystemParmsIndepot");
                                dbObject.Set("id", code);
                                dbObject.Set("Code", "indepotplan");
                                result.Data = dbObject.AsJson();
                                return result;
                            }
                        }
                        // Otherwise the plan checker's tag goes back as is. Data is the SQL that
                        // GetQuerySql builds for that tag over the checker's temp table.
                        FormCheckCommon item = blch.GetIndepotPlan(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 1020109)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("depot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    // States 1 and 2 share this path. States 4 takes the separate branch below;
                    // any other states value falls through to the later menu blocks.
                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshIndepot(db, code);
                        }
                        if (this.self.SystemParams.GetDouble("P1003021") != 0)
                        {
                            // The exact text of P1003018 picks which check runs. When it equals
                            // this option, only the percentage tolerance check runs, and
                            // GetIndepot is skipped.
                            if (this.self.SystemParams.GetString("P1003018") == "明细超出通知数量范围可审核")
                            {
                                CheckIndepotEntity ci = new CheckIndepotEntity();
                                double num = this.self.SystemParams.GetDouble("P1003021");
                                num = num / 100.00;
                                int tag = ci.CheckIndepotDetailNum(db, num, code);
                                // If the tolerance check passes, result keeps Tag 0 and no Data.
                                // The method still returns through the shared return after this
                                // if-block.
                                if (tag == -1)
                                {
                                    result.Tag = 9996;
                                    DbObject dbObject = new DbObject();
                                    dbObject.Set("modulename", "plugin.yhcreport.business.dll");
                                    dbObject.Set("classname", "plugin.yhcreport.business.CheckIndepot.BLSystemParmsIndepot");
                                    dbObject.Set("id", code);
                                    dbObject.Set("Code", "indepot");
                                    result.Data = dbObject.AsJson();
                                }
                            }
                            else
                            {
                                // When P1003018 holds any other value, the full GetIndepot check
                                // runs instead of the tolerance check.
                                FormCheckCommon item1 = blch.GetIndepot(db, code);
                                result.Tag = item1.tag;
                                result.Data = GetQuerySql(item1);
                                // MessageInfo carries the checker's field list as JSON, next to
                                // the SQL in Data.
                                result.MessageInfo = JsonHelper.ModelToJson<List<CloudFieldEntity>>(item1.datafieldslist);
                            }
                        }
                        else
                        {
                            // When P1003021 is zero, the tolerance check is skipped altogether and
                            // GetIndepot decides the result.
                            FormCheckCommon item = blch.GetIndepot(db, code);
                            result.Tag = item.tag;
                            result.Data = GetQuerySql(item);
                            result.MessageInfo = JsonHelper.ModelToJson<List<CloudFieldEntity>>(item.datafieldslist);
                        }
                        return result;
                    }
                    else if (states == 4)
                    {
                        // States 4 runs GetIndepotUnSure and returns the same three parts: Tag,
                        // query SQL and field list.
                        FormCheckCommon item = blch.GetIndepotUnSure(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        result.MessageInfo = JsonHelper.ModelToJson<List<CloudFieldEntity>>(item.datafieldslist);
                        return result;
                    }
                }

                if (menuid == 1020111)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("depot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshOutdepot(db, code);
                        }
                        // Unlike the inbound branch, this outbound branch sends no MessageInfo,
                        // only Tag and the query SQL.
                        FormCheckCommon item = blch.GetOutdepot(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 1021001)
                {
                    // The quota header is read again from the database. The state checks below
                    // therefore compare the stored row, not what the request says about it.
                    DbObject getQuotaItem = da.getQuotaItem(db, code);
                    if (getQuotaItem.IsEmpty())
                    {
                        // An empty result means the document no longer exists. The message says
                        // the document has been deleted and the operation is not allowed.
                        this.self.ShowRaiseMessage("单据已被删除，不允许此操作！");
                    }

                    // States 1 requires the stored states column to be 0, and states 2 requires it
                    // to be 1. Any other stored value gets the "already audited and posted"
                    // message.
                    if (states == 1)
                    {
                        if (getQuotaItem.GetInt32("states") != 0)
                            this.self.ShowRaiseMessage("单据已审核登帐，不允许此操作！");
                    }

                    if (states == 2)
                    {
                        if (getQuotaItem.GetInt32("states") != 1)
                            this.self.ShowRaiseMessage("单据已审核登帐，不允许此操作！");
                    }

                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        // For this menu the lock date is checked against the settling depot, and
                        // only for states 1 and 2. The depot-in-use checks above run for every
                        // states.
                        blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshQuota(db, code);
                        }
                        // GetQuota may return a special tag. The three tags handled below are
                        // turned into Tag 9996 payloads that carry the checker's data as "items";
                        // any other tag gets the usual query SQL.
                        FormCheckCommon item = blch.GetQuota(db, code);
                        result.Tag = item.tag;

                        // Tag 1005012 is mapped to one distribution check class.
                        if (item.tag == 1005012)
                        {
                            result.Tag = 9996;
                            DbObject dbObject = new DbObject();
                            dbObject.Set("modulename", "plugin.ata.distribution.dll");
                            dbObject.Set("classname", "plugin.ata.distribution.VirtualDistributeByBill.BLKFCheck");
                            dbObject.Set("items", item.data);
                            result.Data = dbObject.AsJson();
                        }
                        else if (item.tag == 60024041)
                        {
                            result.Tag = 9996;
                            DbObject dbObject = new DbObject();
                            dbObject.Set("modulename", "plugin.ata.distribution.dll");
                            dbObject.Set("classname", "plugin.ata.distribution.VirtualDistribute.BLSecondFHCheck");
                            dbObject.Set("items", item.data);
                            result.Data = dbObject.AsJson();
                        }
                        else if (item.tag == 60024042)
                        {
                            result.Tag = 9996;
                            DbObject dbObject = new DbObject();
                            dbObject.Set("modulename", "plugin.ata.distribution.dll");
                            dbObject.Set("classname", "plugin.ata.distribution.VirtualDistribute.BLSJKFCheck");
                            dbObject.Set("items", item.data);
                            result.Data = dbObject.AsJson();
                        }
                        else
                        {
                            result.Data = GetQuerySql(item);
                        }

                        return result;
                    }
                }

                if (menuid == 1021002)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshSell(db, code);
                        }

                        // The box-scan rule applies only while P1005003 is off. It demands that
                        // scanned box records exist for the sale unless the request's d_type is
                        // -1. For example, d_type 0 with no box records throws the "scan into
                        // boxes before auditing" exception.
                        if (!this.self.SystemParams.GetBoolean("P1005003"))
                        {
                            if (objAll.GetInt32("d_type") != -1)
                            {
                                // The inner d_type test repeats the outer one; only the
                                // existsSellTmbox result changes the outcome here.
                                if (!da.existsSellTmbox(db, code) && !(objAll.GetInt32("d_type") == -1))
                                {
                                    throw new ResultException("请装箱扫描后再进行审核！");
                                }
                            }
                        }
                        // GetSellPick decides the final tag for this sales document.
                        FormCheckCommon item = blch.GetSellPick(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 1021003)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    if (states == 1 || states == 2)
                    {
                        // The key combines the menu number and the document id. For example,
                        // MenuId 1021003 and code "A1" give "TMBOX_1021003_A1".
                        string formKey = "TMBOX_" + this.self.MenuId.ToString() + "_" + code;
                        string value = Cloud.Public.Entity.RdsCheckHelper.GetFormCacheValue(formKey);
                        // A non-empty cached value that differs from the current user id means
                        // another user holds the boxing entry. That user is asked to retry in 10
                        // seconds; an empty value or the user's own id passes.
                        if (!String.IsNullOrWhiteSpace(value))
                        {
                            if (value != this.self.UserId)
                            {
                                this.self.ShowRaiseMessage("其他用户在装箱，请在10秒后重试！");//当前，其他租户，正在执行中……
                            }
                        }

                        // With P1005019 on, existsTmboxSure returning true raises the message that
                        // the box list is not confirmed and the document cannot be audited.
                        if (this.self.SystemParams.GetBoolean("P1005019"))
                        {
                            if (da.existsTmboxSure(db, code))
                            {
                                this.self.ShowRaiseMessage("【参数控制】装箱单没有确认，不允许审核！");
                            }
                        }

                        // The boxing lock and confirmation checks come before this scan-existence
                        // test. A document that fails the lock check never reaches the scan query.
                        if (!this.self.SystemParams.GetBoolean("P1005003"))
                        {
                            if (objAll.GetInt32("d_type") != -1)
                            {
                                if (!da.existsSellTmbox(db, code))
                                {
                                    throw new ResultException("请装箱扫描后再进行审核！");
                                }
                            }
                        }
                        FormCheckCommon item = blch.GetSellPick(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 1021012)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    if (states == 1 || states == 2)
                    {
                        string formKey = "TMBOX_" + this.self.MenuId.ToString() + "_" + code;
                        string value = Cloud.Public.Entity.RdsCheckHelper.GetFormCacheValue(formKey);
                        if (!String.IsNullOrWhiteSpace(value))
                        {
                            if (value != this.self.UserId)
                            {
                                this.self.ShowRaiseMessage("其他用户在装箱，请在10秒后重试！");//当前，其他租户，正在执行中……
                            }
                        }

                        if (this.self.SystemParams.GetBoolean("P1005019"))
                        {
                            if (da.existsTmboxSure(db, code))
                            {
                                this.self.ShowRaiseMessage("【参数控制】装箱单没有确认，不允许审核！");
                            }
                        }

                        // For this menu the box-scan requirement has no d_type exemption. Every
                        // document needs box records unless P1005003 is on.
                        if (!this.self.SystemParams.GetBoolean("P1005003"))
                        {
                            if (!da.existsSellTmbox(db, code))
                            {
                                throw new ResultException("请装箱扫描后再进行审核！");
                            }
                        }

                        // GetSelljh gives the result here, where the sibling sales blocks use
                        // GetSellPick.
                        FormCheckCommon item = blch.GetSelljh(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 1022001)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshMoveplan(db, code);
                        }
                        FormCheckCommon item = blch.GetMovePlan(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                // Menu 2001031 is split by the request's d_type, read with this.self.Get rather
                // than from objAll. A value of 0 takes this block, and a value of 1 takes the next
                // one.
                if (menuid == 1022003 || (menuid == 2001031 && this.self.Get("d_type").ToInt32() == 0))
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshMove(db, code);
                        }
                        // GetMoveset decides the tag for this block.
                        FormCheckCommon item = blch.GetMoveset(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 1022002 || (menuid == 2001031 && this.self.Get("d_type").ToInt32() == 1))
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            // This block refreshes with RefreshMoveplan but checks with
                            // GetMsellPlan.
                            blrs.RefreshMoveplan(db, code);
                        }
                        FormCheckCommon item = blch.GetMsellPlan(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 1022005)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshMsell(db, code);
                        }
                        FormCheckCommon item = blch.GetMsellset(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 1023001 || menuid == 1023002)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshOutindentsq(db, code);
                        }

                        // With P1022006 on, ChkOutIndentSQExceedIndent throws if the return
                        // request's details go beyond what was ordered and sold. It runs before
                        // the P1022009 comparison.
                        if (this.self.SystemParams.GetBoolean("P1022006"))
                        {
                            this.ChkOutIndentSQExceedIndent(db, code);
                        }

                        if (this.self.SystemParams.GetBoolean("P1022009"))
                        {
                            // A non-empty difference list returns Tag 9996 early, so
                            // GetOutindentsq is skipped. The table name, id and list go to the
                            // caller instead.
                            DbArray chkres = this.ChkOutIndentSQ(db, code);
                            if (chkres.Count > 0)
                            {
                                result.Tag = 9996;
                                var resultObj = new DbObject();
                                resultObj.Set("modulename", "plugin.system.business.dll");
                                resultObj.Set("classname", "plugin.system.business.BLKTCheck");
                                var itemObj = new DbObject();
                                itemObj.Set("tablename", "u_outindentsq");
                                itemObj.Set("id", code);
                                // The difference list is serialized to a JSON string, and itemObj
                                // is serialized again under "items". The caller therefore receives
                                // "items" as a JSON string nested inside the outer JSON.
                                itemObj.Set("data", JsonHelper.ModelToJson(chkres));
                                resultObj.Set("items", JsonHelper.ModelToJson(itemObj));
                                result.Data = resultObj.AsJson();
                                return result;
                            }
                        }
                        FormCheckCommon item = blch.GetOutindentsq(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 1023003)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        // This check takes the document date from the request as well as the id.
                        // No rebuild or refresh runs for this menu.
                        FormCheckCommon item = blch.GetOutindentchk(db, code, objAll.GetDateTime("date"));
                        result.Tag = item.tag;
                        // Tag 10003 covers received and issued amounts that differ, and 10004 goes
                        // to another module's check class. Both pass item.data through as "items";
                        // other tags get the usual query SQL.
                        if (item.tag == 10003)
                        {
                            //收发款金额不相等是否允许审核
                            result.Tag = 9996;
                            DbObject dbObject = new DbObject();
                            dbObject.Set("modulename", "plugin.goods.smart.dll");
                            dbObject.Set("classname", "plugin.goods.smart.OutIndentControl.BLOutindentCheck");
                            dbObject.Set("items", item.data);
                            result.Data = dbObject.AsJson();
                        }
                        else if (item.tag == 10004)
                        {
                            result.Tag = 9996;
                            DbObject dbObject = new DbObject();
                            dbObject.Set("modulename", "plugin.jhhy.business.dll");
                            dbObject.Set("classname", "plugin.jhhy.business.AYJYBLOutindentCheck");
                            dbObject.Set("items", item.data);
                            result.Data = dbObject.AsJson();
                        }
                        else
                        {
                            result.Data = GetQuerySql(item);
                        }
                        return result;
                    }
                }

                if (menuid == 1023004)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    // CheckOutindentSetControl runs before the states test, so it applies to every
                    // operation on this menu. It receives the settling depot.
                    blch.CheckOutindentSetControl(db, code, objAll.GetString("setdepot_id"));

                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshOutindentset(db, code);
                        }

                        if (this.self.SystemParams.GetBoolean("P1022009"))
                        {
                            // Same early-return shape as the return-request branch, but it
                            // compares the u_outindentset tables through ChkOutIndentSet.
                            DbArray chkres = this.ChkOutIndentSet(db, code);
                            if (chkres.Count > 0)
                            {
                                result.Tag = 9996;
                                var resultObj = new DbObject();
                                resultObj.Set("modulename", "plugin.system.business.dll");
                                resultObj.Set("classname", "plugin.system.business.BLKTCheck");
                                var itemObj = new DbObject();
                                itemObj.Set("tablename", "u_outindentset");
                                itemObj.Set("id", code);
                                itemObj.Set("data", JsonHelper.ModelToJson(chkres));
                                resultObj.Set("items", JsonHelper.ModelToJson(itemObj));
                                result.Data = resultObj.AsJson();
                                return result;
                            }
                        }
                        FormCheckCommon item = blch.GetOutindentset(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 1081023)
                {
                    // Only states 1, 2 and 4 check anything here. Other states values leave result
                    // untouched.
                    switch (states)
                    {
                        case 1:
                        case 2:
                        case 4:
                            // This block reads P1010001 through base.SystemParams, where most
                            // other blocks use this.self.SystemParams.
                            if (base.SystemParams.GetBoolean("P1010001"))
                            {
                                BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                                FormCheckCommon fc = blch.CheckMerchantCert(db, code);
                                if (fc.tag == -1)
                                {
                                    // fc.data is put straight into the message as the closing
                                    // deposit balance that the receipt amount may not exceed.
                                    throw new ResultException("本次订金收款凭证金额不可大于期末订金余额:" + fc.data + "！");
                                }
                            }
                            break;
                    }
                }

                if (menuid == 1081007)
                {
                    switch (states)
                    {
                        case 1:
                        case 2:
                        case 4:
                            if (base.SystemParams.GetBoolean("P1010001"))
                            {
                                BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                                FormCheckCommon fc = blch.CheckMerchantCertAccount(db, code);
                                if (fc.tag == -1)
                                {
                                    // Same rule as the deposit case, but CheckMerchantCertAccount
                                    // compares the settlement party's receipt against its closing
                                    // balance.
                                    throw new ResultException("本次结算方收款凭证金额不可大于期末余额:" + fc.data + "！");
                                }
                            }
                            break;
                    }
                }

                if (menuid == 1020113)
                {
                    // In this block the states test comes before the depot check. States other
                    // than 1 or 2 skip even the depot-in-use check.
                    if (states == 1 || states == 2)
                    {
                        BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                        blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                        // A true result from checkkStockrk returns Tag 9996 naming a sub-query
                        // class, along with the id, the depot and the type "盘点" (stocktaking). A
                        // false result returns Tag 0 with no Data.
                        if (blch.checkkStockrk(db, code, objAll.GetString("depot_id")))
                        {
                            result.Tag = 9996;
                            DbObject dbObject = new DbObject();
                            dbObject.Set("modulename", "plugin.system.business.dll");
                            dbObject.Set("classname", "plugin.system.business.BLInventorySubQuery");
                            dbObject.Set("id", code);
                            dbObject.Set("depot_id", objAll.GetString("depot_id"));
                            dbObject.Set("type", "盘点");
                            result.Data = dbObject.AsJson();
                        }
                        return result;
                    }
                }

                if (menuid == 1020114)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    // Unlike the stocktaking block, the depot check here runs before the states
                    // test, so it applies to every states value.
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    if (states == 1 || states == 2)
                    {
                        if (blch.checktzStockrk(db, code, objAll.GetString("depot_id")))
                        {
                            result.Tag = 9996;
                            DbObject dbObject = new DbObject();
                            dbObject.Set("modulename", "plugin.system.business.dll");
                            dbObject.Set("classname", "plugin.system.business.BLInventorySubQuery");
                            dbObject.Set("id", code);
                            dbObject.Set("depot_id", objAll.GetString("depot_id"));
                            // The type "库存调整" (stock adjustment) is the only value this payload
                            // changes from the stocktaking one. It goes with the result of
                            // checktzStockrk.
                            dbObject.Set("type", "库存调整");
                            result.Data = dbObject.AsJson();
                        }
                        return result;
                    }
                }

                if (menuid == 2001011)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    // Here the lock date is checked against the document depot, not the settling
                    // depot as in the other return-request blocks.
                    blch.CheckLockzmDate(db, objAll.GetString("depot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshOutindentsq(db, code);
                        }

                        if (this.self.SystemParams.GetBoolean("P1022009"))
                        {
                            DbArray chkres = this.ChkOutIndentSQ(db, code);
                            if (chkres.Count > 0)
                            {
                                result.Tag = 9996;
                                var resultObj = new DbObject();
                                resultObj.Set("modulename", "plugin.system.business.dll");
                                resultObj.Set("classname", "plugin.system.business.BLKTCheck");
                                var itemObj = new DbObject();
                                itemObj.Set("tablename", "u_outindentsq");
                                itemObj.Set("id", code);
                                itemObj.Set("data", JsonHelper.ModelToJson(chkres));
                                resultObj.Set("items", JsonHelper.ModelToJson(itemObj));
                                result.Data = resultObj.AsJson();
                                return result;
                            }
                        }
                        FormCheckCommon item = blch.GetOutindentsq(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 2001012)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshOutindentset(db, code);
                        }

                        if (this.self.SystemParams.GetBoolean("P1022009"))
                        {
                            DbArray chkres = this.ChkOutIndentSet(db, code);
                            if (chkres.Count > 0)
                            {
                                result.Tag = 9996;
                                var resultObj = new DbObject();
                                resultObj.Set("modulename", "plugin.system.business.dll");
                                resultObj.Set("classname", "plugin.system.business.BLKTCheck");
                                var itemObj = new DbObject();
                                itemObj.Set("tablename", "u_outindentset");
                                itemObj.Set("id", code);
                                itemObj.Set("data", JsonHelper.ModelToJson(chkres));
                                resultObj.Set("items", JsonHelper.ModelToJson(itemObj));
                                result.Data = resultObj.AsJson();
                                return result;
                            }
                        }
                        FormCheckCommon item = blch.GetOutindentset(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 2001006)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshMove(db, code);
                        }
                        FormCheckCommon item = blch.GetMoveset(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 2001008)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshMsell(db, code);
                        }
                        FormCheckCommon item = blch.GetMsellset(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 3001008)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshQuota(db, code);
                        }
                        FormCheckCommon item = blch.GetQuota(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 3001009)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        // The sales blocks for 3001009 and 3001010 do no summary rebuild. They go
                        // straight to the box-scan rule and GetSellPick.
                        if (!this.self.SystemParams.GetBoolean("P1005003"))
                        {
                            if (objAll.GetInt32("d_type") != -1)
                            {
                                if (!da.existsSellTmbox(db, code))
                                {
                                    throw new ResultException("请装箱扫描后再进行审核！");
                                }
                            }
                        }
                        FormCheckCommon item = blch.GetSellPick(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 3001010)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        if (!this.self.SystemParams.GetBoolean("P1005003"))
                        {
                            if (objAll.GetInt32("d_type") != -1)
                            {
                                if (!da.existsSellTmbox(db, code))
                                {
                                    throw new ResultException("请装箱扫描后再进行审核！");
                                }
                            }
                        }
                        FormCheckCommon item = blch.GetSellPick(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 3001017)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshMoveplan(db, code);
                        }
                        FormCheckCommon item = blch.GetMovePlan(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 3001018)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshMove(db, code);
                        }
                        FormCheckCommon item = blch.GetMoveset(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                // Three menus share this return-request path. It matches the 1023001 block, except
                // that the lock-date check here also runs.
                if (menuid == 3001003 || menuid == 3001012 || menuid == 3001013)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));

                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshOutindentsq(db, code);
                        }

                        if (this.self.SystemParams.GetBoolean("P1022009"))
                        {
                            DbArray chkres = this.ChkOutIndentSQ(db, code);
                            if (chkres.Count > 0)
                            {
                                result.Tag = 9996;
                                var resultObj = new DbObject();
                                resultObj.Set("modulename", "plugin.system.business.dll");
                                resultObj.Set("classname", "plugin.system.business.BLKTCheck");
                                var itemObj = new DbObject();
                                itemObj.Set("tablename", "u_outindentsq");
                                itemObj.Set("id", code);
                                itemObj.Set("data", JsonHelper.ModelToJson(chkres));
                                resultObj.Set("items", JsonHelper.ModelToJson(itemObj));
                                result.Data = resultObj.AsJson();
                                return result;
                            }
                        }
                        FormCheckCommon item = blch.GetOutindentsq(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }

                if (menuid == 3001014)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        FormCheckCommon item = blch.GetOutindentchk(db, code, objAll.GetDateTime("date"));
                        result.Tag = item.tag;
                        if (item.tag == 10003)
                        {
                            //收发款金额不相等是否允许审核
                            result.Tag = 9996;
                            DbObject dbObject = new DbObject();
                            dbObject.Set("modulename", "plugin.goods.smart.dll");
                            dbObject.Set("classname", "plugin.goods.smart.OutIndentControl.BLOutindentCheck");
                            dbObject.Set("items", item.data);
                            result.Data = dbObject.AsJson();
                        }
                        else if (item.tag == 10004)
                        {
                            result.Tag = 9996;
                            DbObject dbObject = new DbObject();
                            dbObject.Set("modulename", "plugin.jhhy.business.dll");
                            dbObject.Set("classname", "plugin.jhhy.business.AYJYBLOutindentCheck");
                            dbObject.Set("items", item.data);
                            result.Data = dbObject.AsJson();
                        }
                        else
                        {
                            result.Data = GetQuerySql(item);
                        }
                        return result;
                    }
                }

                // Same rebuild, difference check and GetOutindentset flow as the 1023004 block,
                // without the CheckOutindentSetControl call.
                if (menuid == 3001004 || menuid == 3001015)
                {
                    BLFormCheckCommon blch = new BLFormCheckCommon(base.self.Params);
                    blch.CheckLockzmDate(db, objAll.GetString("setdepot_id"), objAll.GetDateTime("date"));
                    blch.CheckDepotNoUse(db, objAll.GetString("setdepot_id"));
                    blch.CheckDepotNoUse(db, objAll.GetString("depot_id"));
                    if (states == 1 || states == 2)
                    {
                        if (states == 1 && this.self.SystemParams.GetBoolean("P1002034"))
                        {
                            dpSaveSub(menuid, code);
                            BLRefreshSummary blrs = new BLRefreshSummary();
                            blrs.RefreshOutindentset(db, code);
                        }

                        if (this.self.SystemParams.GetBoolean("P1022009"))
                        {
                            DbArray chkres = this.ChkOutIndentSet(db, code);
                            if (chkres.Count > 0)
                            {
                                result.Tag = 9996;
                                var resultObj = new DbObject();
                                resultObj.Set("modulename", "plugin.system.business.dll");
                                resultObj.Set("classname", "plugin.system.business.BLKTCheck");
                                var itemObj = new DbObject();
                                itemObj.Set("tablename", "u_outindentset");
                                itemObj.Set("id", code);
                                itemObj.Set("data", JsonHelper.ModelToJson(chkres));
                                resultObj.Set("items", JsonHelper.ModelToJson(itemObj));
                                result.Data = resultObj.AsJson();
                                return result;
                            }
                        }
                        FormCheckCommon item = blch.GetOutindentset(db, code);
                        result.Tag = item.tag;
                        result.Data = GetQuerySql(item);
                        return result;
                    }
                }
            }

            // This test is reached only by paths that did not return earlier. A Tag of 1001108
            // becomes an exception with the shared-stock-shortage message; any other tag is
            // returned normally.
            if (result.Tag == 1001108)
            {
                throw new Exception("共享库存不足");
            }
            return result;
        }

        /// <summary>
        /// 按款计算通过
        /// </summary>
        /// <param name="menuid">菜单编号</param>
        /// <param name="code">单据编号</param>
        private void dpSaveSub(int menuid, string code)
        {
            // dpSaveSub gets its own DbBase through GetDbBase. It executes and commits its SQL
            // batches on that instance, not on the caller's db.
            using (DbBase db = this.self.GetDbBase())
            {
                DAFormCheck da = new DAFormCheck();

                // The document id is validated again here, with the same required flag and code as
                // in Check.
                this.self.CheckStringParams("单据编号", code, true, 301);

                string tabelname = "";
                string tabelnamesub = "";

                // The menu number picks the pair of tables to rebuild: the style-level table and
                // the detail table. Both names must be set before any query runs.
                switch (menuid)
                {
                    case 1020101:
                    case 1020102:
                    case 1020103:
                    case 1020104:
                    case 1020105:
                    case 2001005:
                    case 3001001:
                    case 3001002:
                    case 3001005:
                    case 3001006:
                    case 3001007:
                        tabelname = "u_indentstyle";
                        tabelnamesub = "u_indentsub";
                        break;
                    case 1021001:
                    case 3001008:
                        tabelname = "u_quotastyle";
                        tabelnamesub = "u_quotasub";
                        break;
                    case 1021002:
                    case 3001009:
                        tabelname = "u_sellstyle";
                        tabelnamesub = "u_sellsub";
                        break;
                    case 1023001:
                    case 1023002:
                    case 2001011:
                    case 3001003:
                    case 3001012:
                    case 3001013:
                        tabelname = "u_outindentsqstyle";
                        tabelnamesub = "u_outindentsqsub";
                        break;
                    case 1023004:
                    case 2001012:
                    case 3001004:
                    case 3001015:
                        tabelname = "u_outindentsetstyle";
                        tabelnamesub = "u_outindentsetsub";
                        break;
                    case 1022001:
                    case 1022002:
                    case 3001017:
                    case 3001038:
                        tabelname = "u_moveplanstyle";
                        tabelnamesub = "u_moveplansub";
                        break;
                    case 1022003:
                    case 2001006:
                    case 3001018:
                        tabelname = "u_movestyle";
                        tabelnamesub = "u_movesub";
                        break;
                    case 1022005:
                    case 2001008:
                    case 3001039:
                        tabelname = "u_msellstyle";
                        tabelnamesub = "u_msellsub";
                        break;
                    case 1020106:
                        tabelname = "u_planstyle";
                        tabelnamesub = "u_plansub";
                        break;
                    case 1020108:
                        tabelname = "u_indepotplanstyle";
                        tabelnamesub = "u_indepotplansub";
                        break;
                    case 1020109:
                        tabelname = "u_indepotstyle";
                        tabelnamesub = "u_indepotsub";
                        break;
                    case 1020110:
                        tabelname = "u_outdepotplanstyle";
                        tabelnamesub = "u_outdepotplansub";
                        break;
                    case 1020111:
                        tabelname = "u_outdepotstyle";
                        tabelnamesub = "u_outdepotsub";
                        break;
                }

                // An unmapped menu leaves both names empty. The method then returns without
                // touching the database.
                if (tabelname == "" || tabelnamesub == "") { return; }

                // The style rows of the document come back in data. No style rows means nothing to
                // rebuild.
                DbArray data = da.Getindent(db, code, menuid, tabelname);
                if (data.Count() == 0) { return; }

                // The detail rows come back in data_stylesub. Their clothing_id and nums are what
                // the component multipliers below are applied to.
                DbArray data_stylesub = da.Getindentsub(db, code, menuid, tabelnamesub);
                if (data_stylesub.Count() == 0) { return; }

                // The highest existing box number decides where new numbers start. For example,
                // "L00012" splits on 'L' into "00012" and gives boxidmax 12; a first character
                // other than "L" leaves it at 0.
                DbObject result = da.GetindentBoxid(db, code, menuid, tabelname);
                string eidx = result.GetString("boxid").Substring(0, 1);
                int boxidmax = 0;
                if (eidx == "L")
                    boxidmax = Convert.ToInt32(result.GetString("boxid").Split('L')[1]);

                //动态组比例
                DbArray bl = da.Getquotadpzk(db);
                // Without ratio rows, or when the first row's "sure" reads "False", no rebuild is
                // done. The text comparison depends on how the boolean column turns into a string.
                if (bl.Count() == 0 || bl[0].GetString("sure") == "False") { return; }

                // dp_sub holds one row per style to rebuild. Each row supplies style_id, prices
                // and comment for both the new style row and its new detail rows.
                DbArray dp_sub = da.Getquotadpdp(db, code, tabelname);
                if (dp_sub.Count() == 0 || bl[0].GetString("sure") == "False") { return; }

                //清空原有打码，在生成新的打码
                string styledpc = "";

                //1 执行插入语句 款号动态组
                foreach (var objsty in data)
                {
                    // Only ratio rows whose style_id appears among the document's styles are
                    // collected. A style listed in several ratio rows is added once per row.
                    bl.ForEach(j =>
                    {
                        if (j.GetString("style_id") == objsty.GetString("style_id"))
                        {
                            // Each id is quoted and escaped. For example, styles A and B give
                            // "'A','B',", and the trailing comma is removed on the next step to
                            // give "'A','B'".
                            styledpc = styledpc + "'" + SqlText(j.GetString("style_id")) + "',";
                        }
                    });
                }

                styledpc = styledpc.Remove(styledpc.Length - 1, 1);

                StringBuilder stb = new StringBuilder();

                int iCnt = 0;
                dp_sub.ForEach(m =>
                {
                    // The component rows of this style are fetched against the matched style list.
                    // Each row links a component clothing_id to a target dp_clothing_id with a
                    // multiplier in nums.
                    DbArray styledpsub = da.Getquotadpsub(db, m.GetString("style_id"), styledpc);

                    // This new id becomes the primary key of the rebuilt style row. The same id is
                    // written as style_code on every detail row produced for the style.
                    string id = this.self.NewId;
                    string boxid = "";

                    #region 编号生成
                    // Each style gets the next box number, padded to five digits after "L". For
                    // example, 12 becomes 13 and gives "L00013", and 150 becomes 151 and gives
                    // "L00151".
                    if (boxidmax >= 0 && boxidmax < 9)
                    {
                        boxidmax = boxidmax + 1;
                        boxid = "L0000" + boxidmax.ToString();
                    }

                    if (boxidmax >= 9 && boxidmax < 99)
                    {
                        boxidmax = boxidmax + 1;
                        boxid = "L000" + boxidmax.ToString();
                    }

                    if (boxidmax >= 99 && boxidmax < 999)
                    {
                        boxidmax = boxidmax + 1;
                        boxid = "L00" + boxidmax.ToString();
                    }

                    if (boxidmax >= 999 && boxidmax < 9999)
                    {
                        boxidmax = boxidmax + 1;
                        boxid = "L0" + boxidmax.ToString();
                    }
                    #endregion

                    int snum = 0;

                    // These groups are the target SKUs that several component rows feed into.
                    // Their quantities are summed into one detail row instead of one row per
                    // component.
                    var tmplist = styledpsub.GroupBy(x => x.GetString("dp_clothing_id")).Where(x => x.Count() > 1).ToList();

                    tmplist.ForEach(y =>
                    {
                        var Typelist = new List<DbObject>();

                        int summuns = 0;
                        styledpsub.ForEach(g =>
                        {
                            if (g.GetString("dp_clothing_id") == y.Key)
                            {
                                Typelist.Add(g);
                            }
                        });

                        // The grouped rows are removed from styledpsub so the single-row loop
                        // below does not write them a second time.
                        styledpsub.RemoveAll(u => u.GetString("dp_clothing_id").Contains(y.Key));

                        foreach (var obj in Typelist)
                        {
                            data_stylesub.ForEach(i =>
                            {
                                if (i.GetString("clothing_id") == obj.GetString("clothing_id"))
                                {
                                    // Each component adds its bill quantity times its multiplier.
                                    // For example, components X (multiplier 2) and Y (multiplier
                                    // 1) with bill quantities 3 and 4 give 3×2 + 4×1 = 10.
                                    int nums = Convert.ToInt32(i.GetString("nums")) * Convert.ToInt32(obj.GetString("nums"));
                                    summuns = summuns + nums;
                                }
                            });
                        }

                        // The old detail rows for the target SKU are deleted before the summed row
                        // is inserted. Running the rebuild twice therefore does not double the
                        // quantities.
                        stb.AppendLine(string.Format("DELETE {2} WHERE code='{0}' AND clothing_id='{1}';", SqlText(code), SqlText(y.Key), tabelnamesub));
                        stb.AppendLine(string.Format(@"insert into {9}(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,
discount,comment)values(
'{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}',1,'{8}');",
 this.self.NewId, SqlText(code), id, SqlText(y.Key), summuns, m.GetValue("j_cost"), m.GetValue("j_price"), m.GetValue("x_price"), SqlText(m.GetString("comment")), tabelnamesub));
                        // snum collects the quantity of every detail row written for this style,
                        // and becomes the nums of the new style row.
                        snum = snum + summuns;
                    });


                    // Targets fed by a single component are handled here. One delete and one
                    // insert are written for each bill detail row that matches the component's
                    // clothing_id.
                    foreach (var obj in styledpsub)
                    {
                        data_stylesub.ForEach(i =>
                        {
                            if (i.GetString("clothing_id") == obj.GetString("clothing_id"))
                            {
                                int nums = Convert.ToInt32(obj.GetString("nums")) * Convert.ToInt32(i.GetString("nums"));
                                snum = snum + nums;
                                stb.AppendLine(string.Format("DELETE {2} WHERE code='{0}' AND clothing_id='{1}';", SqlText(code), SqlText(obj.GetString("dp_clothing_id")), tabelnamesub));
                                stb.AppendLine(string.Format(@"insert into {9}(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,
discount,comment)values(
'{0}','{1}','{2}','{3}','{4}','{5}','{6}','{7}',1,'{8}');",
this.self.NewId, SqlText(code), id, SqlText(obj.GetString("dp_clothing_id")), nums, m.GetValue("j_cost"), m.GetValue("j_price"), m.GetValue("x_price"), SqlText(m.GetString("comment")), tabelnamesub));

                            }
                        });
                    }

                    // The style row is replaced last. Its id matches the style_code already
                    // written on the new detail rows of the same batch.
                    stb.AppendLine(string.Format("DELETE dbo.{2} WHERE code='{0}' AND style_id='{1}';", SqlText(code), SqlText(m.GetString("style_id")), tabelname));
                    stb.AppendLine(string.Format(@"insert into {9}(id,code,boxid,style_id,x_price,discount,nums,j_price,j_cost,comment)
values('{0}','{1}','{2}','{3}','{4}',1,'{5}','{6}','{7}','{8}');",
     id, SqlText(code), boxid, SqlText(m.GetString("style_id")), m.GetValue("x_price"), snum, m.GetValue("j_price"), m.GetValue("j_cost"), SqlText(m.GetString("comment")), tabelname));

                    iCnt++;

                    // Every 100 styles, the statements gathered so far run in one transaction and
                    // the buffer is cleared. A failure affects only the current batch, and batches
                    // already committed stay.
                    if (iCnt == 100)
                    {
                        db.BeginTransaction();
                        db.Execute(stb.ToString());
                        db.Commit();

                        stb.Clear();

                        iCnt = 0;
                    }
                });

                // Statements left over after the last full batch of 100 run here, in a final
                // transaction.
                if (stb.ToString() != "")
                {
                    db.BeginTransaction();
                    db.Execute(stb.ToString());
                    db.Commit();
                }

                //2 执行插入语句 款号所有打码通过
                BLStylePriceRefreshPublic st = new BLStylePriceRefreshPublic(this.self.Params);
                // Prices for the document are refreshed through the same db once all batches have
                // been committed.
                st.RefreshPricePublic(db, code, menuid);
            }
        }

        /// <summary>
        /// SQL文本值转义
        /// </summary>
        /// <param name="value">值</param>
        /// <returns></returns>
        private static string SqlText(object value)
        {
            // Single quotes are doubled so the value can sit inside a quoted SQL literal. For
            // example, O'Neil becomes O''Neil, and null becomes an empty string.
            return value == null ? "" : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 检查正常退货申请订发超出
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据ID</param>
        private void ChkOutIndentSQExceedIndent(DbBase db, string bill_id)
        {
            var da = new DAFormCheck();
            var info = da.GetOutIndentSqInfo(db, bill_id);
            // An empty header lookup skips the check, so a document that is not found passes
            // silently. A true result from the link comparison throws "franchisee return request
            // details exceed orders and shipments".
            if (info.Count != 0)
            {
                if (da.CheckOutIndentSQLinkIndentSellDiff(db, bill_id, info.GetString("setmerchant_id")))
                {
                    throw new ResultException("加盟商正常退货申请订发明细超出!");
                }
            }
        }

        /// <summary>
        /// 检查正常退货申请前后单据差异
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据ID</param>
        /// <returns></returns>
        private DbArray ChkOutIndentSQ(DbBase db, string bill_id)
        {
            var da = new DAFormCheck();
            var info = da.GetOutIndentSqInfo(db, bill_id);
            // The comparison runs against the settling depot of the return request, using the
            // u_outindentsq tables. A missing header gives an empty array, which the caller reads
            // as no differences.
            if (info.Count != 0)
            {
                var list = da.CheckSQTFSellAndMoveHsitory(db, bill_id, info.GetString("setdepot_id"), "u_outindentsq", "u_outindentsqsub");
                return list;
            }
            return new DbArray();
        }

        /// <summary>
        /// 检查正常退货申明前后单据差异
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据ID</param>
        /// <returns></returns>
        private DbArray ChkOutIndentSet(DbBase db, string bill_id)
        {
            var da = new DAFormCheck();
            // Same as ChkOutIndentSQ, but the header and comparison use the u_outindentset tables.
            var info = da.GetOutIndentSetInfo(db, bill_id);
            if (info.Count != 0)
            {
                var list = da.CheckSQTFSellAndMoveHsitory(db, bill_id, info.GetString("setdepot_id"), "u_outindentset", "u_outindentsetsub");
                return list;
            }
            return new DbArray();
        }


        /// <summary>
        /// 获取查询SQL
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private string GetQuerySql(FormCheckCommon item)
        {
            // Only text is built here and none of it is executed. Each tag picks which columns and
            // filters apply to the checker's temp table in item.temptable.
            if (item.tag == 6)
            {
                string kp = item.tag == 1 ? "p_num" : "k_num";

                // Box difference is nums − box_nums and reference difference is ref_nums − nums.
                // Only SKUs whose style appears on a confirmed indent (sure > 0) of
                // item.merchant_id are listed.
                string sql = string.Format(@"SELECT b.clothingid,a.clothing_id,d.styleid,d.s_name AS style_name,
	e.colorid,e.colorname AS color_name,f.sizeid,
	a.nums,a.box_nums,a.ref_nums,
    --装箱差异=单据数量-装箱数量
	ISNULL(a.nums,0)-ISNULL(a.box_nums,0) AS box_cynums,
    --参照差异=上级参照数量-单据数量
	ISNULL(a.ref_nums,0)-ISNULL(a.nums,0) AS ref_cynums
FROM {0} a
INNER JOIN dbo.b_clothing b ON a.clothing_id=b.id
LEFT JOIN dbo.b_style d ON b.style_id=d.id
LEFT JOIN dbo.b_color e ON b.color_id=e.id
LEFT JOIN dbo.b_size f ON b.size_id=f.id
WHERE EXISTS(SELECT 1 FROM u_indent t1,u_indentstyle t2
	WHERE t1.id = t2.code AND t1.sure > 0 AND t1.merchant_id = '{1}'
	AND t2.style_id=d.id)
ORDER BY d.styleid,e.colorid,f.showorder;", item.temptable, SqlText(item.merchant_id));

                return sql;
            }
            else if (item.tag == 22)
            {
                // Tag 22 lists every temp-table row with its SKU, style, color and size codes,
                // with no filter.
                string sql = string.Format(@"
select aa.*,
    b.clothingid,d.styleid,d.s_name AS style_name,
	e.colorid,e.colorname AS color_name,f.sizeid
from {0} aa
LEFT JOIN dbo.b_clothing b ON aa.clothing_id=b.id
LEFT JOIN dbo.b_style d ON b.style_id=d.id
LEFT JOIN dbo.b_color e ON b.color_id=e.id
LEFT JOIN dbo.b_size f ON b.size_id=f.id
ORDER BY d.styleid,e.colorid,f.showorder;
", item.temptable);
                return sql;
            }
            else if (item.tag == 8)
            {
                // Tag 8 shows the document quantity beside k_num as stock_nums and m_nums.
                string sql = string.Format(@"SELECT b.clothingid,a.clothing_id,d.styleid,d.s_name AS style_name,
	e.colorid,e.colorname AS color_name,f.sizeid,
	a.nums,a.k_num as stock_nums,a.m_nums
FROM {0} a
INNER JOIN dbo.b_clothing b ON a.clothing_id=b.id
LEFT JOIN dbo.b_style d ON b.style_id=d.id
LEFT JOIN dbo.b_color e ON b.color_id=e.id
LEFT JOIN dbo.b_size f ON b.size_id=f.id
ORDER BY d.styleid,e.colorid,f.showorder;", item.temptable);
                return sql;
            }
            else if (item.tag == 4)
            {
                // For tag 4 the checker's data is already the text to return, so it passes through
                // unchanged.
                return item.data;
            }
            else if (item.tag == 3)
            {
                // Within this branch tag is 3, so kp resolves to k_num.
                string kp = item.tag == 1 ? "p_num" : "k_num";
                // Only rows where box_nums differs from nums are listed. For example, nums 10 with
                // box_nums 8 gives box_cynums 2.
                string sql = string.Format(@"SELECT b.clothingid,a.clothing_id,d.styleid,d.s_name AS style_name,
	e.colorid,e.colorname AS color_name,f.sizeid,
	a.nums,a.box_nums,a.ref_nums,c.{1} as stock_nums,
    --装箱差异 = 单据数量 - 装箱数量
	ISNULL(a.nums,0) - ISNULL(a.box_nums,0) AS box_cynums, 
    --参照差异 = 上级参照数量 - 本单数量
	ISNULL(a.ref_nums,0) - ISNULL(a.nums,0) AS ref_cynums, 
	ISNULL(c.{1},0)-ISNULL(a.nums,0) AS stock_cynums  --库存差异
FROM {0} a
INNER JOIN dbo.b_clothing b ON a.clothing_id=b.id
LEFT JOIN dbo.b_stock c(nolock) ON c.depot_id='{2}' AND b.id=c.clothing_id
LEFT JOIN dbo.b_style d ON b.style_id=d.id
LEFT JOIN dbo.b_color e ON b.color_id=e.id
LEFT JOIN dbo.b_size f ON b.size_id=f.id
WHERE ISNULL(a.box_nums,0) <> ISNULL(a.nums,0)
ORDER BY d.styleid,e.colorid,f.showorder;", item.temptable, kp, SqlText(item.depot_id));

                return sql;
            }
            else if (item.tag == 1001108) //共享库存
            {
                string kp = "p_num";

                // Shared stock comes from b_stock_share by p_num. Rows appear only when the style
                // is flagged for sharing and the document depot is too.
                string sql = string.Format(@"
SELECT b.clothingid,a.clothing_id,d.styleid,d.s_name AS style_name,
e.colorid,e.colorname,f.sizeid,
a.nums,c.{1} as stock_nums,
ISNULL(c.{1},0)-ISNULL(a.nums,0) AS stock_cynums  --共享库存差异
FROM {0} a
INNER JOIN dbo.b_clothing b ON a.clothing_id=b.id
LEFT JOIN dbo.b_stock_share c ON b.id=c.clothing_id
LEFT JOIN dbo.b_style d ON b.style_id=d.id
LEFT JOIN dbo.b_color e ON b.color_id=e.id
LEFT JOIN dbo.b_size f ON b.size_id=f.id
WHERE 1=1
AND ISNULL(d.STOCK_SHARE_FLAG,0)=1
AND EXISTS(SELECT 1 FROM B_DEPOT bb WHERE bb.id='{2}' AND ISNULL(bb.STOCK_SHARE_FLAG,0)=1)
ORDER BY d.styleid,e.colorid,f.showorder;", item.temptable, kp, SqlText(item.depot_id));

                return sql;
            }
            else if (item.tag == 1)
            {
                string kp = item.tag == 1 ? "p_num" : "k_num";

                // Only rows whose p_num falls short of the document quantity are listed. For
                // example, p_num 5 against nums 8 gives stock_cynums −3.
                string sql = string.Format(@"SELECT b.clothingid,a.clothing_id,d.styleid,d.s_name AS style_name,
	e.colorid,e.colorname AS color_name,f.sizeid,
	a.nums,a.box_nums,a.ref_nums,c.{1} as stock_nums,
	ISNULL(a.nums,0)  - ISNULL(a.box_nums,0) AS box_cynums,  --装箱差异 = 单据数量 - 装箱数量
	ISNULL(a.ref_nums,0) - ISNULL(a.nums,0) AS ref_cynums, --参照差异
	ISNULL(c.{1},0)-ISNULL(a.nums,0) AS stock_cynums  --库存差异
FROM {0} a
INNER JOIN dbo.b_clothing b ON a.clothing_id=b.id
LEFT JOIN dbo.b_stock c(nolock) ON c.depot_id='{2}' AND b.id=c.clothing_id
LEFT JOIN dbo.b_style d ON b.style_id=d.id
LEFT JOIN dbo.b_color e ON b.color_id=e.id
LEFT JOIN dbo.b_size f ON b.size_id=f.id
WHERE 
ISNULL(c.p_num,0)-ISNULL(a.nums,0)<0 
ORDER BY d.styleid,e.colorid,f.showorder;", item.temptable, kp, SqlText(item.depot_id));

                return sql;
            }
            else
            {
                // Tag 0 and every tag not handled above end here, where kp resolves to k_num.
                string kp = item.tag == 1 ? "p_num" : "k_num";

                // A row is listed if any one test fails: box mismatch, reference below quantity,
                // or stock shortfall. For example, nums 10, box 10, ref 12 and k_num 7 is listed
                // for its stock difference of −3.
                string sql = string.Format(@"SELECT b.clothingid,a.clothing_id,d.styleid,d.s_name AS style_name,
	e.colorid,e.colorname AS color_name,f.sizeid,
	a.nums,a.box_nums,a.ref_nums,c.{1} as stock_nums,
	ISNULL(a.nums,0)  - ISNULL(a.box_nums,0) AS box_cynums,  --装箱差异 = 单据数量 - 装箱数量
	ISNULL(a.ref_nums,0) - ISNULL(a.nums,0) AS ref_cynums, --参照差异
	ISNULL(c.{1},0)-ISNULL(a.nums,0) AS stock_cynums  --库存差异
FROM {0} a
INNER JOIN dbo.b_clothing b ON a.clothing_id=b.id
LEFT JOIN dbo.b_stock c(nolock) ON c.depot_id='{2}' AND b.id=c.clothing_id
LEFT JOIN dbo.b_style d ON b.style_id=d.id
LEFT JOIN dbo.b_color e ON b.color_id=e.id
LEFT JOIN dbo.b_size f ON b.size_id=f.id
WHERE 
(     ISNULL(a.box_nums,0) <> ISNULL(a.nums,0) 
      OR ISNULL(a.ref_nums,0) < ISNULL(a.nums,0)
      OR ISNULL(c.{1},0)-ISNULL(a.nums,0) <0)

ORDER BY d.styleid,e.colorid,f.showorder;", item.temptable, kp, SqlText(item.depot_id));

                return sql;
            }
        }

        /// <summary>
        /// 检查端配差异检查
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据编号</param>
        /// <returns></returns>
        private CloudDataEntity CheckMsellRefMovePlanDif(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            // A non-empty difference list gives Tag 2 with the list as JSON. An empty or null list
            // gives Tag 0.
            var list = da.CheckMsellRefMovePlanDif(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Tag = 2;
                result.Data = JsonHelper.ModelToJson(list);
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 检查端配缺库存
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据编号</param>
        /// <returns></returns>
        private CloudDataEntity CheckMsellMQStock(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            // A non-empty shortage list gives Tag 1, the same code the other stock checks use.
            var list = da.CheckMsellMQStock(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Tag = 1;
                result.Data = JsonHelper.ModelToJson(list);
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 检查发货差异检查
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据编号</param>
        /// <returns></returns>
        private CloudDataEntity CheckQuotaRefIndentDif(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            var list = da.GetQuotaRefIndentDif(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Tag = 2;
                result.Data = JsonHelper.ModelToJson(list);
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 检查发货可配库存
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据编号</param>
        /// <returns></returns>
        private CloudDataEntity CheckQuotaKPStock(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            var list = da.CheckQuotaKPStock(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Data = JsonHelper.ModelToJson(list);
                result.Tag = 1;
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 检查加盟商余额
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据编号</param>
        /// <returns></returns>
        private CloudDataEntity CheckQuotaBalance(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            DbArray list = da.GetQuotaMerchantBalanceControl(db, bill_id);
            // Tag is set only when a control row exists. With no row it stays as the new
            // CloudDataEntity left it.
            if (list != null && list.Count > 0)
            {
                // The balance is compared only when s_type is 0 or more and m_type is neither 10
                // nor 20. Any other combination gives Tag 0.
                if (list[0].GetInt32("s_type") >= 0 && list[0].GetInt32("m_type") != 10
                    && list[0].GetInt32("m_type") != 20)
                {
                    var da1 = new DAFormCheck();
                    DbArray dif = da1.GetQuotaDif(db, bill_id);
                    if (dif != null && dif.Count > 0)
                    {
                        decimal cyje = dif[0].GetDecimal("cyje");
                        // Only the first difference row counts. A negative cyje, for example
                        // −150.00, gives Tag 4 with all difference rows; zero or positive gives
                        // Tag 0.
                        if (cyje < 0)
                        {
                            result.Tag = 4;
                            result.Data = JsonHelper.ModelToJson(dif);
                        }
                        else
                        {
                            result.Tag = 0;
                        }
                    }
                    else
                    {
                        result.Tag = 0;
                    }
                }
                else
                {
                    result.Tag = 0; //不需要检查
                }
            }
            return result;
        }

        /// <summary>
        /// 检查销售参照发货差异
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据编号</param>
        /// <returns></returns>
        private CloudDataEntity CheckSellRefQuotaDif(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            var list = da.CheckSellRefQuotaDif(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Tag = 2;
                result.Data = JsonHelper.ModelToJson(list);
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 检查销售可配库存
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据编号</param>
        /// <returns></returns>
        private CloudDataEntity CheckSellKPStock(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            var list = da.CheckSellKPStock(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Data = JsonHelper.ModelToJson(list);
                result.Tag = 1;
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 检查销售拣货装箱差异
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据编号</param>
        /// <returns></returns>
        private CloudDataEntity CheckSellJHBoxDif(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            // Box differences on picking use Tag 3, separate from stock (1) and reference (2)
            // differences.
            var list = da.CheckSellJHBoxDif(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Data = JsonHelper.ModelToJson(list);
                result.Tag = 3;
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 检查销售进货可配库
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据编号</param>
        /// <returns></returns>
        private CloudDataEntity CheckSellJHKPStock(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            // This calls the same DAFormCheck query as CheckSellKPStock, so both give the same
            // result for one bill.
            var list = da.CheckSellKPStock(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Data = JsonHelper.ModelToJson(list);
                result.Tag = 1;
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 出库申请单参照销售申请单差异
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        private CloudDataEntity CheckOutIndentSPRefSQDif(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            var list = da.CheckOutIndentSPRefSQDif(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Tag = 2;
                result.Data = JsonHelper.ModelToJson(list);
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 发货单参照申请单差异
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        private CloudDataEntity CheckOutIndentFHRefSPDif(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            var list = da.CheckOutIndentFHRefSPDif(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Tag = 2;
                result.Data = JsonHelper.ModelToJson(list);
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 发货单参照申请单检查缺库存
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        private CloudDataEntity CheckOutIndentMQStock(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            var list = da.CheckOutIndentMQStock(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Tag = 1;
                result.Data = JsonHelper.ModelToJson(list);
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 端配单可配库存
        /// </summary>
        /// <param name="db">数据库实例</param>
        /// <param name="bill_id">单据编号</param>
        /// <returns></returns>
        private CloudDataEntity CheckMovePlanKPStock(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            var list = da.CheckMovePlanKPStock(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Tag = 1;
                result.Data = JsonHelper.ModelToJson(list);
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 检查要货参照端配单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        private CloudDataEntity CheckMoveRefMovePlanDif(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            var list = da.CheckMoveRefMovePlanDif(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Tag = 2;
                result.Data = JsonHelper.ModelToJson(list);
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 要货单好检查端配库存
        /// </summary>
        /// <param name="db"></param>
        /// <param name="bill_id"></param>
        /// <returns></returns>
        private CloudDataEntity CheckMoveMQStock(DbBase db, string bill_id)
        {
            var result = new CloudDataEntity();
            var da = new DAFormCheck();
            var list = da.CheckMoveMQStock(db, bill_id);
            if (list != null && list.Count > 0)
            {
                result.Tag = 1;
                result.Data = JsonHelper.ModelToJson(list);
            }
            else
            {
                result.Tag = 0;
            }
            return result;
        }

        /// <summary>
        /// 查询单据可配库存占用明细数据
        /// </summary>
        [ApiAttr("system.query.kpstock.occupy.item.get", "查询单据可配库存占用明细数据")]
        public CloudDataEntity QueryKpStockOccupy()
        {
            // The id is validated as required before the connection opens, and menuid picks the
            // bill tables.
            string code = this.self.Get("id").Value;
            this.self.CheckStringParams("单据编号", code, true, 301);

            int menuId = this.self.Get("menuid").ToInt32();
            DbObject objAll = this.self.GetDbObject;
            CloudDataEntity result = new CloudDataEntity();

            using (DbBase db = this.self.GetDbBase())
            {
                var da = new DAFormCheck();

                string billTable = "";
                string billSubTable = "";

                // The menu groups do not overlap, so at most one of these assignments applies.
                if (menuId == 1022001 || menuId == 1022002)
                {
                    billTable = "u_moveplan";
                    billSubTable = "u_moveplansub";
                }

                if (menuId == 1022003 || menuId == 2001006 || menuId == 3001018)
                {
                    billTable = "u_move";
                    billSubTable = "u_movesub";
                }

                if (menuId == 1022005 || menuId == 2001008 || menuId == 3001036 || menuId == 3001039)
                {
                    billTable = "u_msell";
                    billSubTable = "u_msellsub";
                }

                if (menuId == 1021001 || menuId == 3001008)
                {
                    billTable = "u_quota";
                    billSubTable = "u_quotasub";
                }

                if (menuId == 1021002 || menuId == 3001009)
                {
                    billTable = "u_sell";
                    billSubTable = "u_sellsub";
                }

                if (menuId == 1023004 || menuId == 2001012 || menuId == 3001004 || menuId == 3001015)
                {
                    billTable = "u_outindentset";
                    billSubTable = "u_outindentsetsub";
                }

                // An unmapped menu runs no query. result then goes back without Data.
                if (billTable != "" && billSubTable != "")
                {
                    // The settling depot is read from the bill header. It scopes the occupancy
                    // lookup below.
                    var setObj = da.GetBusinessSetDepotId(db, billTable, code);
                    var setDepotId = setObj.GetString("setdepot_id");
                    var tmpTable = this.self.GetTempTable;
                    // The bill's SKUs go into a temp table first, because GetKpStockOccupy reads
                    // from it. Reversing the two calls would query an empty table.
                    da.InsertBusinessSku(db, billTable, billSubTable, code, tmpTable);
                    result.Data = JsonHelper.ModelToJson(da.GetKpStockOccupy(db, setDepotId, tmpTable));
                }
            }

            return result;
        }
    }
}
