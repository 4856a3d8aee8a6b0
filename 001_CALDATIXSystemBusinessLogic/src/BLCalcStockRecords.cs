/*
 * Recomputes stored stock and settlement-party balances, and carries inventory (jxc) records
 * forward to a cutoff date. Each operation opens a base-database connection and hands the work to
 * DACalcStockRecords. CalcDepotStyleStock runs a single step per call, picked by the "taskindex"
 * parameter, so the caller drives the steps in turn. The two carry-forward methods follow the same
 * path. They compute into a table named by the key CalcJxcRecords returns, apply it to the stock
 * database and drop that table. They then replace the contents of b_jxc_stockset with one row
 * recording the cutoff.
 */
using System;
using Cloud.Public;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess;

namespace CALDATIX.System.BusinessLogic
{
    [ApiAttr("系统管理-数据重算-业务")]
    public class BLCalcStockRecords : BaseBusiness
    {
        /// <summary>
        /// （1）目前库存
        /// （2）在途库存
        /// （3）可配库存
        /// </summary>
        /// <returns></returns>
        [ApiAttr("business.system.calcstock.dptsty.set", "重算指定店铺与款式的库存")]
        public CloudDataEntity CalcDepotStyleStock()
        {
            var result = new CloudDataEntity();
            using (var db = self.GetDbBase())
            {
                var dac = new DACalcStockRecords();
                // taskindex selects the step: 1 initialises permissions, 2 current stock, 3
                // in-transit stock and 4 allocatable stock; each branch returns at once with its
                // own completion message.
                var taskIndex = self.Get("taskindex").AsInt32;
                if (taskIndex == 1)
                {

                    dac.InitUserPower(db, self.Params);
                    result.MessageInfo = "权限初始化完成";
                    return result;
                }
                else if (taskIndex == 2)
                {
                    dac.CalcDepotStyleStock2(db, self.Params);
                    result.MessageInfo = "目前库存计算完成";
                    return result;
                }
                else if (taskIndex == 3)
                {
                    dac.CalcDepotStyleStock3(db, self.Params);
                    result.MessageInfo = "在途库存计算完成";
                    return result;
                }
                else if (taskIndex == 4)
                {
                    dac.CalcDepotStyleStock4(db, self.Params);
                    result.MessageInfo = "可配库存计算完成";
                    return result;
                }
            }
            // Reached for any taskindex outside 1–4, such as 0 or 5: nothing is recalculated and
            // MessageInfo is left unset.
            return result;
        }

        /// <summary>
        /// 重新计算店铺库存记录
        /// </summary>
        [ApiAttr("business.system.calcstock.depot.set", "重算指定店铺的库存")]
        public void CalcDepotStock()
        {
            using (var db = self.GetDbBase())
            {
                var dac = new DACalcStockRecords();
                dac.CalcDepotStock(db, self.Params);
            }
        }

        /// <summary>
        /// 重新计算客户/供应商的余额
        /// </summary>
        [ApiAttr("business.system.calcsums.merchant.set", "重算指定结算方余额")]
        public void CalcMerchantSums()
        {
            using (var db = self.GetDbBase())
            {
                var dac = new DACalcStockRecords();
                dac.CalcMerchantSums(db, self.Params);
            }
        }

        /// <summary>
        /// 进销存数据的结转
        /// </summary>
        [ApiAttr("business.system.jxcrecords.data.set", "系统进销存按日期结转")]
        public void CalcJxcRecords()
        {
            using (var db = self.GetDbBase())
            {
                // The cutoff comes from the caller here, while TaskCalcJxcRecords derives it from
                // the clock.
                var date = self.Get("date").AsDateTime;

                var dac = new DACalcStockRecords();
                // The returned key doubles as the name of the working table that is dropped below,
                // so it must be kept until UpdateJxcRecords has read from it.
                var calcKeyCode = dac.CalcJxcRecords(db, date);

                using (var stock_db = self.GetDbStock())
                {
                    // The stock-database connection is opened inside the base connection's scope,
                    // so both are open while the results are applied.
                    dac.UpdateJxcRecords(stock_db, calcKeyCode);
                }
                // 清除计算的临时表
                db.Execute(string.Format("drop table {0}", calcKeyCode));

                // Truncating before the insert leaves b_jxc_stockset holding just the latest
                // cutoff, with the operator and time that set it.
                db.Execute("TRUNCATE TABLE [b_jxc_stockset];");
                db.Insert("b_jxc_stockset", new
                {
                    keycode = self.NewId,
                    jzdate = date,
                    opername = self.UserName,
                    opertime = self.GetDate
                });
            }
        }

        [ApiAttr("business.system.jxcrecords.task.set", "每天晚上自动结转60天之前的进销存")]
        public void TaskCalcJxcRecords()
        {
            using (var db = self.GetDbBase())
            {
                // Uses the server's local clock, time of day included: a run at 23:00 gives a
                // cutoff 60 × 24 hours earlier, also at 23:00.
                var date = DateTime.Now.AddDays(-60);

                var dac = new DACalcStockRecords();
                var calcKeyCode = dac.CalcJxcRecords(db, date);

                using (var stock_db = self.GetDbStock())
                {
                    dac.UpdateJxcRecords(stock_db, calcKeyCode);
                    // The stored procedure runs on the stock database right after the update,
                    // while the same connection is still open.
                    stock_db.Execute("exec [proc_sys_clear_dblog];", null);
                }

                // 清除计算的临时表
                db.Execute(string.Format("drop table {0}", calcKeyCode));
                
                // Same cutoff bookkeeping as CalcJxcRecords, recording the computed 60-day date
                // rather than a caller-supplied one.
                db.Execute("TRUNCATE TABLE [b_jxc_stockset];");
                db.Insert("b_jxc_stockset", new
                {
                    keycode = self.NewId,
                    jzdate = date,
                    opername = self.UserName,
                    opertime = self.GetDate
                });
            }
        }
    }
}
