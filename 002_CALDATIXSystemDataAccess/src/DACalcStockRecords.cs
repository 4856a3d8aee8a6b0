/*
 * Rebuilds stock figures in b_stock and merchant balances in s_merchant_account by sending T-SQL
 * batches through the Cloud.Public database wrappers. The stock work runs in a fixed order: clear
 * or zero the rows in scope, insert current and allocatable quantity from signed movement sums,
 * merge in-transit quantity from unconfirmed transport rows, then subtract open quota from
 * allocatable quantity. calcDepotStyleStock and CalcDepotStock run all steps in one batch over
 * #dpt (and #sty). InitUserPower, CalcDepotStyleStock2, CalcDepotStyleStock3 and
 * CalcDepotStyleStock4 split the same steps into separate calls that share ##dpt@user and
 * ##sty@user. CalcJxcRecords and UpdateJxcRecords copy a dated snapshot of view_stock_records into
 * stock_jxc_records.
 */
using System;
using System.Linq;
using System.Text;

using System.Data.SqlClient; //ADO.NET的数据提供程序
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// 数据输入|重算库存
    /// </summary>
    public class DACalcStockRecords
    {
        #region 执行存储过程

        /// <summary>
        /// 执行存储过程
        /// </summary>
        /// <param name="db"></param>
        public void proc_calc_stock_knum(DbFactory db)
        {
            // Runs the stored procedure as a parameterless batch; its work lives in the database,
            // not in this class.
            string sql = "exec proc_calc_stock_knum";
            db.Execute(sql);
        }

        
        #endregion

        #region 重算库存-测试

        /// <summary>
        /// 重算某个店铺与款式的库存：
        /// 1、目前库存与可配库存
        /// 2、在途库存
        /// 3、可配库存
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        public void calcDepotStyleStock(DbBase db, CloudParamEntity p)
        {
            // AddPowerDepot and AddPowerStyle are applied to the builder before the SQL text is
            // appended, and every step of the batch below joins #dpt and #sty.
            SqlBuilderEntity sql = new SqlBuilderEntity(db);
            sql.AddPowerDepot(p);
            sql.AddPowerStyle(p);
            // The delete must come first because the first MERGE has only a NOT MATCHED branch, so
            // any surviving rows would keep their old k_num and p_num. k_nums sums io_type*nums:
            // rows (io_type 1, nums 10) and (io_type -1, nums 3) give 7 for both k_num and p_num.
            // The last MERGE subtracts open quota: ph 5 and fh 2 on a row whose ov_sure is not 1
            // give q_nums 3, so p_num becomes 7-3=4. A row with ov_sure 1 adds 0, and a clothing
            // item with no stock row gets p_num -3.
            sql.AppendLine(@"SET NOCOUNT ON;

--计算指定店铺与款式库存
delete a from b_stock a,b_clothing b,#dpt t1,#sty t2
where a.depot_id = t1.id and a.clothing_id = b.id and b.style_id = t2.id;

--计算目前与可配库存
MERGE dbo.b_stock AS aa
USING
(
	SELECT a.depot_id,a.clothing_id,
		SUM(a.io_type*a.nums) AS k_nums,
		SUM(a.io_type*a.nums) AS p_nums	
	FROM dbo.b_stock_records_nums a,dbo.b_clothing c1,#dpt t1,#sty t2
	WHERE a.depot_id = t1.id AND a.clothing_id = c1.id AND c1.style_id = t2.id
	GROUP BY a.depot_id,a.clothing_id
	) bb ON aa.depot_id = bb.depot_id AND aa.clothing_id = bb.clothing_id
WHEN NOT MATCHED THEN INSERT(id,depot_id,clothing_id,k_num,p_num,cr_date)
	VALUES(dbo.func_newid(),bb.depot_id,bb.clothing_id,bb.k_nums,bb.p_nums,GETDATE());

--计算在途库存
MERGE INTO b_stock AS aa
USING
(
	SELECT a.depot_id,a.clothing_id,SUM(a.nums) AS zt_nums
	FROM dbo.view_stock_transport a,dbo.b_clothing c1,#dpt t1,#sty t2
	WHERE ISNULL(a.get_sure,0) = 0 AND a.depot_id = t1.id AND a.clothing_id = c1.id AND c1.style_id = t2.id
	GROUP BY a.depot_id,a.clothing_id
	) bb ON aa.depot_id = bb.depot_id AND aa.clothing_id = bb.clothing_id
WHEN MATCHED THEN UPDATE SET aa.zt_num = bb.zt_nums
WHEN NOT MATCHED THEN INSERT(id,depot_id,clothing_id,zt_num)
	VALUES(dbo.func_id(),bb.depot_id,bb.clothing_id,bb.zt_nums);

--计算可配库存
MERGE INTO dbo.b_stock as aa
USING
(
	SELECT a.depot_id,a.clothing_id,SUM(CASE a.ov_sure WHEN 1 THEN 0 ELSE ISNULL(a.ph_nums,0)-ISNULL(a.fh_nums,0) END) AS q_nums 
	FROM dbo.view_stock_formquota a	,dbo.b_clothing c1,#dpt t1,#sty t2
	WHERE a.depot_id = t1.id AND a.clothing_id = c1.id AND c1.style_id = t2.id
	GROUP BY a.depot_id,a.clothing_id
	) AS bb ON aa.depot_id = bb.depot_id AND aa.clothing_id = bb.clothing_id
WHEN MATCHED THEN UPDATE SET aa.p_num = ISNULL(aa.p_num,0) - ISNULL(bb.q_nums,0)
WHEN NOT MATCHED THEN INSERT(id,depot_id,clothing_id,p_num)
	VALUES(dbo.func_id(),bb.depot_id,bb.clothing_id,-1*bb.q_nums);

SET NOCOUNT OFF;");
            sql.Execute();
        }
        #endregion

        /// <summary>
        /// 计算可配库存
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        public void CalcDepotStyleStock4(DbBase db, CloudParamEntity p)
        {
            // Built with p, unlike calcDepotStyleStock, and reads ##dpt@user and ##sty@user
            // without adding them; in this class only InitUserPower calls AddPowerDepotUser and
            // AddPowerStyleUser.
            SqlBuilderEntity sql = new SqlBuilderEntity(db, p);
            // This is the quota step on its own, so it belongs after CalcDepotStyleStock2. It
            // subtracts from whatever p_num is stored, and a clothing item without a b_stock row
            // is inserted with a negative p_num. A NULL ov_sure falls into the ELSE branch and
            // counts.
            sql.AppendLine(@"--计算可配库存
MERGE INTO dbo.b_stock as aa
USING
(
	SELECT a.depot_id,a.clothing_id,SUM(CASE a.ov_sure WHEN 1 THEN 0 ELSE ISNULL(a.ph_nums,0)-ISNULL(a.fh_nums,0) END) AS q_nums 
	FROM dbo.view_stock_formquota a	,dbo.b_clothing c1,##dpt@user t1,##sty@user t2
	WHERE a.depot_id = t1.id AND a.clothing_id = c1.id AND c1.style_id = t2.id
	GROUP BY a.depot_id,a.clothing_id
	) AS bb ON aa.depot_id = bb.depot_id AND aa.clothing_id = bb.clothing_id
WHEN MATCHED THEN UPDATE SET aa.p_num = ISNULL(aa.p_num,0) - ISNULL(bb.q_nums,0)
WHEN NOT MATCHED THEN INSERT(id,depot_id,clothing_id,p_num)
	VALUES(dbo.func_id(),bb.depot_id,bb.clothing_id,-1*bb.q_nums);

SET NOCOUNT OFF;
");
            sql.Execute();
        }

        /// <summary>
        /// 更新进销存记录
        /// </summary>
        /// <param name="db2"></param>
        /// <param name="table"></param>
        public void UpdateJxcRecords(DbStock db2, string table)
        {
            StringBuilder sbr = new StringBuilder();
            // Empties the target first, so afterwards it holds only the rows of table.
            sbr.AppendLine("TRUNCATE TABLE [dbo].[stock_jxc_records];");
            // select * copies by column position, so table needs the same columns in the same
            // order as stock_jxc_records. The name is joined into the text rather than sent as a
            // parameter.
            sbr.AppendLine(@"insert into stock_jxc_records
select * 
from " + table);
            db2.Execute(sbr.ToString());
        }

        /// <summary>
        /// stock_jxc_records
        /// </summary>
        /// <param name="db"></param>
        /// <param name="date"></param>
        public string CalcJxcRecords(DbBase db, DateTime date)
        {
            SqlBuilderEntity sql = new SqlBuilderEntity(db);
            // Copies every view_stock_records row whose sure_date2 is on or before date into the
            // table written as @@temptable, adding getsure_date2 as the date part of getsure_date.
            sql.AppendLine(@"SELECT [id], [formtype], [form_name], [io_type], [bill_id], [cz_id], [sure_date], [sure_date2], [depot_id], [clothing_id], [nums], [j_cost], [j_price], [x_price], 
	[discount], [s_price], [get_sure], [getsure_date], CAST([getsure_date] AS DATE) AS [getsure_date2]
into @@temptable
FROM dbo.view_stock_records 
WHERE sure_date2 <= @date;");
            sql.Execute(new
            {
                date = date,
            });

            // The builder's TableName is returned after execution, so the caller can pass the new
            // table on, for example as the table argument of UpdateJxcRecords.
            return sql.TableName;
        }

        /// <summary>
        /// 计算在途库存
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        public void CalcDepotStyleStock3(DbBase db, CloudParamEntity p)
        {
            // Counts only transport rows whose get_sure is NULL or 0. A matched row with no such
            // transport keeps its old zt_num, which is why InitUserPower clears the scope
            // beforehand.
            SqlBuilderEntity sql = new SqlBuilderEntity(db, p);
            //计算在途库存
            sql.AppendLine(@"--计算在途库存
MERGE INTO b_stock AS aa
USING
(
	SELECT a.depot_id,a.clothing_id,SUM(a.nums) AS zt_nums
	FROM dbo.view_stock_transport a,dbo.b_clothing c1,##dpt@user t1,##sty@user t2
	WHERE ISNULL(a.get_sure,0) = 0 AND a.depot_id = t1.id AND a.clothing_id = c1.id AND c1.style_id = t2.id
	GROUP BY a.depot_id,a.clothing_id
	) bb ON aa.depot_id = bb.depot_id AND aa.clothing_id = bb.clothing_id
WHEN MATCHED THEN UPDATE SET aa.zt_num = bb.zt_nums
WHEN NOT MATCHED THEN INSERT(id,depot_id,clothing_id,zt_num)
	VALUES(dbo.func_id(),bb.depot_id,bb.clothing_id,bb.zt_nums);");
            sql.Execute();
        }

        /// <summary>
        /// 统计店铺库存
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        public void CalcDepotStyleStock2(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity sql = new SqlBuilderEntity(db, p);
            // Reads b_stock_total rather than b_stock_records_nums. Like the first MERGE of
            // calcDepotStyleStock it only inserts, so rows in scope must already have been removed
            // by InitUserPower.
            sql.AppendLine(@"--计算目前与可配库存
MERGE dbo.b_stock AS aa
USING
(
	SELECT a.depot_id,a.clothing_id,
		SUM(a.io_type*a.nums) AS k_nums,
		SUM(a.io_type*a.nums) AS p_nums	
	FROM dbo.b_stock_total a,dbo.b_clothing c1,##dpt@user t1,##sty@user t2
	WHERE a.depot_id = t1.id AND a.clothing_id = c1.id AND c1.style_id = t2.id
	GROUP BY a.depot_id,a.clothing_id
	) bb ON aa.depot_id = bb.depot_id AND aa.clothing_id = bb.clothing_id
WHEN NOT MATCHED THEN INSERT(id,depot_id,clothing_id,k_num,p_num,cr_date)
	VALUES(dbo.func_newid(),bb.depot_id,bb.clothing_id,bb.k_nums,bb.p_nums,GETDATE());");
            sql.Execute();
        }

        /// <summary>
        /// 初始化用户权限的库存数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        public void InitUserPower(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity sql = new SqlBuilderEntity(db, p);
            sql.AddPowerDepotUser(p);
            sql.AddPowerStyleUser(p);
            // Deletes every b_stock row whose depot is in ##dpt@user and whose clothing belongs to
            // a style in ##sty@user, leaving an empty slice for CalcDepotStyleStock2 to insert
            // into.
            sql.AppendLine(@"--计算指定店铺与款式库存
delete a from b_stock a,b_clothing b,##dpt@user t1,##sty@user t2
where a.depot_id = t1.id and a.clothing_id = b.id and b.style_id = t2.id;");
            sql.Execute();
        }
        #region 重算账户余额

        /// <summary>
        /// 重算加盟商的账户余额
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        public void CalcMerchantSums(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity sql = new SqlBuilderEntity(db);
            sql.AddPowerMerchant(p);
            // Merchants in #jms lose their balance rows, which are then reinserted with yfsums =
            // fc+yf+kq and yssums = th+ys; fc 100, yf 20, kq 5, th 30 and ys 0 give 125 and 30.
            // The second MERGE sets phwf_sums and phfc_sums and inserts a row for merchants that
            // have only occupancy records. A merchant in #jms with no rows in either view ends
            // with no account row.
            sql.AppendLine(@"--重算加盟商余额
DELETE FROM dbo.s_merchant_account where merchant_id in(select id from #jms);
MERGE INTO dbo.s_merchant_account AS aa
USING(
	SELECT a.merchant_id,
			--应收金额=发-退+跨区+凭证应收
			SUM(ISNULL(a.fc_sums,0)+ISNULL(a.yf_sums,0)+ISNULL(a.kq_sums,0)) AS yfsums,
			--已收金额=退+凭证已收
			SUM(ISNULL(a.th_sums,0)+ISNULL(a.ys_sums,0)) AS yssums
	FROM view_merchant_account_records a,#jms b
    where a.merchant_id = b.id
	GROUP BY a.merchant_id
	) AS bb ON aa.merchant_id = bb.merchant_id
WHEN NOT MATCHED THEN INSERT(merchant_id,yfsums,yssums,cr_date,cr_name)
VALUES(bb.merchant_id,bb.yfsums,bb.yssums,GETDATE(),'系统重算');

--余额的占用，通过视图完成
--[view_merchant_account_records_ovsure]	
MERGE INTO dbo.s_merchant_account AS aa
USING
(
	SELECT merchant_id,SUM(phwf_sums) AS phwf_sums,SUM(phfc_sums) AS phfc_sums
	FROM view_merchant_account_records_ovsure a,#jms b
    where a.merchant_id = b.id
	GROUP BY merchant_id 	
	) AS bb ON aa.merchant_id = bb.merchant_id 
WHEN NOT MATCHED THEN INSERT(merchant_id,cr_date,phwf_sums,phfc_sums)
VALUES(bb.merchant_id,GETDATE(),bb.phwf_sums,bb.phfc_sums)
WHEN MATCHED THEN UPDATE SET aa.phwf_sums = bb.phwf_sums,aa.phfc_sums = bb.phfc_sums;
");
            sql.Execute();
        }
        #endregion

        /// <summary>
        /// Covers every clothing item of the depots in scope, with no style filter, and zeroes rows
        /// instead of deleting them.
        /// </summary>
        public void CalcDepotStock(DbBase db, CloudParamEntity p)
        {
            SqlBuilderEntity sql = new SqlBuilderEntity(db);
            sql.AddPowerDepot(p);
            sql.AppendLine("SET NOCOUNT ON;");
            sql.AppendLine("");
            // Zeroing first matters because the in-transit and quota MERGEs touch only clothing
            // items that have matching records, so all others read 0. ec_znum is reset here and
            // not set again in this batch. Because rows are kept, this first MERGE also has a
            // MATCHED branch.
            sql.AppendLine(@"update a
set a.k_num = 0,a.p_num=0,ec_znum =0,zt_num=0
from b_stock a,#dpt t1
where a.depot_id = t1.id;

--计算目前与可配库存
MERGE dbo.b_stock AS aa
USING
(
	SELECT a.depot_id,a.clothing_id,
		SUM(a.io_type*a.nums) AS k_nums,
		SUM(a.io_type*a.nums) AS p_nums	
	FROM dbo.b_stock_total a,#dpt t1
	WHERE a.depot_id = t1.id
	GROUP BY a.depot_id,a.clothing_id
	) bb ON aa.depot_id = bb.depot_id AND aa.clothing_id = bb.clothing_id
WHEN NOT MATCHED THEN INSERT(id,depot_id,clothing_id,k_num,p_num,cr_date)
	VALUES(dbo.func_newid(),bb.depot_id,bb.clothing_id,bb.k_nums,bb.p_nums,GETDATE())
WHEN MATCHED THEN UPDATE SET aa.k_num = bb.k_nums,aa.p_num = bb.p_nums;

--计算在途库存
MERGE INTO b_stock AS aa
USING
(
	SELECT a.depot_id,a.clothing_id,SUM(a.nums) AS zt_nums
	FROM dbo.view_stock_transport a,#dpt t1
	WHERE ISNULL(a.get_sure,0) = 0 AND a.depot_id = t1.id
	GROUP BY a.depot_id,a.clothing_id
	) bb ON aa.depot_id = bb.depot_id AND aa.clothing_id = bb.clothing_id
WHEN MATCHED THEN UPDATE SET aa.zt_num = bb.zt_nums
WHEN NOT MATCHED THEN INSERT(id,depot_id,clothing_id,zt_num)
	VALUES(dbo.func_id(),bb.depot_id,bb.clothing_id,bb.zt_nums);

--计算可配库存
MERGE INTO dbo.b_stock as aa
USING
(
	SELECT a.depot_id,a.clothing_id,SUM(CASE a.ov_sure WHEN 1 THEN 0 ELSE ISNULL(a.ph_nums,0)-ISNULL(a.fh_nums,0) END) AS q_nums 
	FROM dbo.view_stock_formquota a,#dpt t1
	WHERE a.depot_id = t1.id
	GROUP BY a.depot_id,a.clothing_id
	) AS bb ON aa.depot_id = bb.depot_id AND aa.clothing_id = bb.clothing_id
WHEN MATCHED THEN UPDATE SET aa.p_num = ISNULL(aa.p_num,0) - ISNULL(bb.q_nums,0)
WHEN NOT MATCHED THEN INSERT(id,depot_id,clothing_id,p_num)
	VALUES(dbo.func_id(),bb.depot_id,bb.clothing_id,-1*bb.q_nums);

SET NOCOUNT OFF;");
            sql.Execute();
        }
    }
}
