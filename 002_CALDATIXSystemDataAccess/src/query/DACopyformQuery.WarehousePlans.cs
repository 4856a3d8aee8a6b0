/*
 * Holds the SQL used when lines are copied from one bill into another, for four bill kinds. Each
 * kind has a header table, a detail table keyed by code and clothing_id, and a per-style table:
 * the u_plansked, u_indepotplan, u_indepot and u_outdepotplan families. The list queries pick
 * source bills the user may see, and the sub_nums methods price copied barcode quantities into a
 * named temp table that the matching sub methods read back. The sub merge methods fold rows into
 * the target bill's details, the style methods rebuild per-style rows from the details, the
 * summany methods total the details onto the header, and the stylecomment methods push style
 * comments down to detail rows. Detail writes have to come before the style rebuild and the
 * totals, since both read the detail table.
 */
namespace CALDATIX.System.DataAccess.query {
    using Cloud.Public;
    using Cloud.Public.Entity;
    using Cloud.Public.Extension;
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Data;
    using global::System.Data.SqlClient;
    using global::System.Linq;
    using global::System.Text;

    /// <summary>
    /// 销售销货单喝调出调入通知常用函数(1020107,1020108,1020109,1020110)
    /// </summary>
    public partial class DACopyformQuery {

        #region 复制销售订单(1020107)
        /// <summary>
        /// 获取款式汇总数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbArray get1020107style(DbBase db, String id) {
            // Collapses the bill's detail rows to one row per style. nums is summed, while prices,
            // discount, comment and style_code are each taken with MAX on their own. If two sizes
            // of a style carry s_price 90 and 100, the row shows 100 even when its discount came
            // from the other line. boxid numbers the rows 1, 2, 3 in styleid order. Detail rows
            // whose clothing or style is missing from b_clothing or b_style are dropped by the
            // inner joins.
            var sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_planskedsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";

            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 添加款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="d"></param>
        public void add1020107style(DbBase db, object d) {
            // If d carries the id returned by get1020107style, which is the details' style_code,
            // update1020107stylecomment can later link this style row to its details.
            db.Insert("u_planskedstyle", d);
        }

        /// <summary>
        /// 获取单据总计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject getsummany1020107(DbBase db, String id) {
            // Totals the bill's detail rows as quantity plus quantity times each of the four price
            // columns. Example: lines of 2 at s_price 50 and 3 at s_price 40 give znums 5 and
            // spsums 220. With no detail rows every column comes back NULL rather than 0, and a
            // NULL price drops that line from its own product sum only.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_planskedsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 更新汇总
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void updatesummany1020107(DbBase db, object data, String code) {
            // Writes the totals onto the header row whose id equals code, so the header id, not
            // its display code, must be passed.
            db.Update("u_plansked", data, new { id = code });
        }

        /// <summary>
        /// 更新明细备注
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void update1020107stylecomment(DbBase db, string id) {
            // Copies each style row's comment onto every detail row of the same bill whose
            // style_code equals that style row's id. Details with no matching style row keep their
            // current comment. Both sides filter on @id, so comments never cross bills.
            var sql = @"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_planskedsub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_planskedstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id";
            db.Execute(sql, new { id = id });
        }
        #endregion

        #region 复制入库单(1020108)
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get1020108(DbFactory db, CloudParamEntity p) {
            // The query below filters against the temp tables #supp and #getdpt, so it only runs
            // when those exist on the connection; the two power calls are added to the same
            // builder ahead of it.
            var sql = new SqlBuilderEntity(db);
            sql.AddPowerSupplier(p);
            sql.AddPowerGetdpt(p);

            //查询时间参数
            string dateIndex = "cr_date";
            // filter_date_index picks which date column the range applies to: 0 gives cr_date, 1
            // chk_date and 2 sure_date, while any other value leaves the cr_date default. The
            // column name is spliced into the text because a column cannot be a parameter.
            if (p.Get("filter_date_index").AsInt32 == 0) dateIndex = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 1) dateIndex = "chk_date";
            if (p.Get("filter_date_index").AsInt32 == 2) dateIndex = "sure_date";


            // Lists inbound plan headers with the supplier shown as setdepot and the depot as
            // depot, skipping bills whose total quantity is null or 0. A bill is kept only if its
            // supplier is in #supp, its depot is in #getdpt, and its chosen date lies between the
            // two filter dates, inclusive at both ends as BETWEEN is.
            sql.AppendLine(@"
select a.id, a.code, a.selltype, b.supplierid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_indepotplan a
INNER JOIN dbo.b_supplier b ON a.supplier_id=b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0
AND EXISTS(SELECT 1 FROM #supp t1 WHERE a.supplier_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + dateIndex + " BETWEEN @filter_begdate  AND @filter_enddate");

            //款式品牌权限过滤

         if(p.SystemParams.GetBoolean("P1002033")){
            //获取未回写款式品牌权限
            sql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_indepotplanstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_indepotplan AS s1 (NOLOCK)
	    LEFT JOIN u_indepotplanstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
                    }

            // When system parameter P1002033 is on, the block above keeps a bill only if one of
            // its style rows belongs to a brand selected for the user, or if it has states 0 and
            // no style rows at all. NOLOCK lets those reads see uncommitted data. Results are
            // always newest cr_date first, whichever date column was filtered.
            sql.AppendLine("order by a.cr_date desc;");
            // User_Id is passed as a string for the @user_id used in the brand filter; the
            // parameter is supplied even when that filter is off.
            return db.Query(sql.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = Convert.ToString((object)p.User_Id) });
        }

        /// <summary>
        /// 获取复制数量表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="dt_sub_nums"></param>
        /// <param name="temp"></param>
        /// <param name="p"></param>
        public void get1020108sub_nums(DbBase db, String id, DataTable dt_sub_nums, String temp, CloudParamEntity p) {
            //生成明细临时表
            var sql = new StringBuilder();

            // Builds a new table named temp from the copied barcode rows with SELECT INTO, so a
            // table of that name must not already exist. Each row gets a fresh id and the target
            // code; j_cost and j_price come from the style, while x_price and s_price come from
            // the input. discount is s_price/x_price to six decimals (160/200 gives 0.800000), or
            // 1 when x_price is null or 0. Input rows whose clothing or style is not found are
            // dropped.
            sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@code AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO "+temp+@" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");

            var _params = new List<SqlParameter>();
            // The DataTable is sent as a table-valued parameter, so its columns must fit the
            // database type type_data_copybillsub_nums.
            _params.Add(new SqlParameter() { ParameterName = "@type_data_copybillsub_nums", SqlDbType = SqlDbType.Structured, TypeName = "type_data_copybillsub_nums", Value = dt_sub_nums });
            // A null id becomes an empty string, so every temp row still gets a non-null code.
            _params.Add(new SqlParameter() { ParameterName = "@code", Value = (object)id ?? string.Empty });

            db.Execute2(sql.ToString(), _params);

        }

        /// <summary>
        /// 获取临时表数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="temp">临时表名</param>
        /// <returns></returns>
        public DbArray get1020108sub(DbBase db, string temp) {
            // Reads back every column of the table made by get1020108sub_nums; the same temp name
            // has to be passed to both, and the name is joined into the text as given.
            var sql = "select * from " + temp;
            return db.Query(sql);
        }

        /// <summary>
        /// 获取款查询条码表数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbArray get1020108stylecode(DbBase db, string id) {
            // Returns the target bill's existing style rows with id exposed as style_code, the key
            // detail rows use to point at their style row.
            var sql = "select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_indepotplanstyle WHERE code=@id";
            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 添加明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub">明细表</param>
        /// <param name="id">单据id</param>
        /// <param name="p"></param>
        public void add1020108sub(DbBase db, DataTable data_sub, String id, CloudParamEntity p) {
            //插入或更新（如存在）明细表
            var sql = new StringBuilder();
            // Merges the copied rows into the inbound plan details, matching on this bill's code
            // plus clothing_id, so each barcode has at most one line per bill. If data_sub holds
            // two rows for a barcode that already has a line, SQL Server stops the MERGE with an
            // error, because one target row cannot be updated twice.
            sql.AppendLine(@"
MERGE dbo.u_indepotplansub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@code AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");

            // filter_addnums and filter_refnums choose how a matched line's quantity changes. With
            // an existing 5 and an incoming 3, add only gives 8, add with refnums gives 2, neither
            // gives 3, and refnums only gives -3.
            if (p.CheckParameter("filter_addnums")) {
                if (!p.CheckParameter("filter_refnums")) sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                else sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
            } else {
                if (!p.CheckParameter("filter_refnums")) sql.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                else sql.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
            }

            // Both branches overwrite x_price, discount, s_price and comment on matched lines and
            // leave j_cost and j_price as they were. New lines get a fresh id rather than the
            // source row's id. Under filter_refnums their quantity is negated, so an incoming 3 is
            // stored as -3.
            if (!p.CheckParameter("filter_refnums")) 
                sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            else
                sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");

            var _params = new List<SqlParameter>();
            // The temp table from get1020108sub_nums has style_id but no style_code, so style_code
            // has to be added to data_sub for new lines to get one; get1020108stylecode returns
            // the style_id to style_code pairs.
            _params.Add(new SqlParameter() { ParameterName = "@type_data_copybillsub", SqlDbType = SqlDbType.Structured, TypeName = "type_data_copybillsub", Value = data_sub });
            _params.Add(new SqlParameter() { ParameterName = "@code", Value = (object)id ?? string.Empty });

            db.Execute2(sql.ToString(), _params);
        }

        /// <summary>
        /// 清空款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void clear1020108style(DbBase db, string id) {
            // Deletes all style rows of the bill, which lets get1020108style and add1020108style
            // rebuild them from the details without old rows left beside new ones.
            var sql = "delete u_indepotplanstyle where code=@id";
            db.Execute(sql, new { id = id });
        }

        /// <summary>
        /// 获取款式汇总数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbArray get1020108style(DbBase db, string id) {
            // Same per-style rollup as get1020107style, here over the inbound plan details: nums
            // summed, other columns each taken by MAX on their own, boxid numbered by styleid.
            var sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_indepotplansub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";

            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 添加款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="d"></param>
        public void add1020108style(DbBase db, object d) {
            // Adds one style row for the inbound plan; if its id is the style_code from
            // get1020108style, update1020108stylecomment will link it to its details.
            db.Insert("u_indepotplanstyle", d);
        }

        /// <summary>
        /// 获取单据总计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject getsummany1020108(DbBase db, String id) {
            // Totals the inbound plan details the same way as getsummany1020107, returning NULLs
            // when the bill has no lines.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_indepotplansub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 更新汇总
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void updatesummany1020108(DbBase db, object data, String code) {
            // Writes the totals to the u_indepotplan header whose id equals code.
            db.Update("u_indepotplan", data, new { id = code });
        }

        /// <summary>
        /// 更新明细备注
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void update1020108stylecomment(DbBase db, string id) {
            // Pushes each inbound plan style row's comment onto the detail rows whose style_code
            // is that row's id, within the one bill.
            var sql = @"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_indepotplansub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_indepotplanstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id";
            db.Execute(sql, new { id = id });
        }
        #endregion

        #region 复制调出单(1020109)
        /// <summary>
        /// 获取数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get1020109(DbFactory db, CloudParamEntity p) {
            // As in get1020108, the query filters against #supp and #getdpt, so the power calls go
            // on the builder first.
            var sql = new SqlBuilderEntity(db);
            sql.AddPowerSupplier(p);
            sql.AddPowerGetdpt(p);

            //查询时间参数
            string dateIndex = "cr_date";
            // Same date column choice: 0 cr_date, 1 chk_date, 2 sure_date, and anything else
            // cr_date.
            if (p.Get("filter_date_index").AsInt32 == 0) dateIndex = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 1) dateIndex = "chk_date";
            if (p.Get("filter_date_index").AsInt32 == 2) dateIndex = "sure_date";


            // Lists u_indepot headers with the same columns, filters and date range as get1020108;
            // only the tables differ.
            sql.AppendLine(@"
select a.id, a.code, a.selltype, b.supplierid setdepotid,b.s_name AS setdepot_name ,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_indepot a
INNER JOIN dbo.b_supplier b ON a.supplier_id=b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0
AND EXISTS(SELECT 1 FROM #supp t1 WHERE a.supplier_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + dateIndex + " BETWEEN @filter_begdate  AND @filter_enddate");

            //款式品牌权限过滤

         if(p.SystemParams.GetBoolean("P1002033")){
            //获取未回写款式品牌权限
            sql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_indepotstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_indepot AS s1 (NOLOCK)
	    LEFT JOIN u_indepotstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
                    }

            // With P1002033 on, the block above applies the brand rule to u_indepotstyle: a
            // visible bill has a style of a selected brand, or states 0 and no style rows.
            // Ordering is newest cr_date first.
            sql.AppendLine("order by a.cr_date desc;");
            // Same three parameters as get1020108, with the user id as a string.
            return db.Query(sql.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = Convert.ToString((object)p.User_Id) });
        }

        /// <summary>
        /// 获取复制数量表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="dt_sub_nums"></param>
        /// <param name="temp"></param>
        /// <param name="p"></param>
        public void get1020109sub_nums(DbBase db, String id, DataTable dt_sub_nums, String temp, CloudParamEntity p) {
            //生成明细临时表
            var sql = new StringBuilder();

            // Same temp table build as get1020108sub_nums: fresh ids, style costs, input prices,
            // and discount s_price/x_price, or 1 when x_price is null or 0. The name in temp must
            // be unused.
            sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@code AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO "+temp+@" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");

            var _params = new List<SqlParameter>();
            // Table-valued parameter whose columns must fit type_data_copybillsub_nums.
            _params.Add(new SqlParameter() { ParameterName = "@type_data_copybillsub_nums", SqlDbType = SqlDbType.Structured, TypeName = "type_data_copybillsub_nums", Value = dt_sub_nums });
            _params.Add(new SqlParameter() { ParameterName = "@code", Value = (object)id ?? string.Empty });

            db.Execute2(sql.ToString(), _params);

        }

        /// <summary>
        /// 获取临时表数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="temp">临时表名</param>
        /// <returns></returns>
        public DbArray get1020109sub(DbBase db, string temp) {
            // Reads back the table made by get1020109sub_nums under the same temp name.
            var sql = "select * from " + temp;
            return db.Query(sql);
        }

        /// <summary>
        /// 获取款查询条码表数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbArray get1020109stylecode(DbBase db, string id) {
            // Existing u_indepotstyle rows of the bill with id given as style_code, the key the
            // details use.
            var sql = "select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_indepotstyle WHERE code=@id";
            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 添加明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data_sub">明细表</param>
        /// <param name="id">单据id</param>
        /// <param name="p"></param>
        public void add1020109sub(DbBase db, DataTable data_sub, String id, CloudParamEntity p) {
            //插入或更新（如存在）明细表
            var sql = new StringBuilder();
            // Same merge as add1020108sub but into u_indepotsub: one line per code and
            // clothing_id. Duplicate barcodes in data_sub that hit an existing line make SQL
            // Server reject the MERGE.
            sql.AppendLine(@"
MERGE dbo.u_indepotsub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@code AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");

            // Quantity rule for matched lines, with an existing 5 and an incoming 3: add only
            // gives 8, add with refnums 2, neither 3, and refnums only -3.
            if (p.CheckParameter("filter_addnums")) {
                if (!p.CheckParameter("filter_refnums")) sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                else sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
            } else {
                if (!p.CheckParameter("filter_refnums")) sql.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                else sql.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
            }

            // Matched lines take the incoming prices, discount and comment but keep their costs;
            // new lines get a fresh id, and with filter_refnums a negated quantity.
            if (!p.CheckParameter("filter_refnums")) 
                sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");
            else
                sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@code,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");

            var _params = new List<SqlParameter>();
            _params.Add(new SqlParameter() { ParameterName = "@type_data_copybillsub", SqlDbType = SqlDbType.Structured, TypeName = "type_data_copybillsub", Value = data_sub });
            _params.Add(new SqlParameter() { ParameterName = "@code", Value = (object)id ?? string.Empty });

            db.Execute2(sql.ToString(), _params);
        }

        /// <summary>
        /// 清空款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void clear1020109style(DbBase db, string id) {
            // Deletes all u_indepotstyle rows of the bill before they are rebuilt from the
            // details.
            var sql = "delete u_indepotstyle where code=@id";
            db.Execute(sql, new { id = id });
        }

        /// <summary>
        /// 获取款式汇总数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbArray get1020109style(DbBase db, string id) {
            // Per-style rollup of u_indepotsub: SUM of nums, independent MAX of the other columns,
            // and boxid by styleid.
            var sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_indepotsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";

            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// 添加款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="d"></param>
        public void add1020109style(DbBase db, object d) {
            // Adds one u_indepotstyle row; its id must equal the details' style_code for
            // update1020109stylecomment to reach them.
            db.Insert("u_indepotstyle", d);
        }

        /// <summary>
        /// 获取单据总计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject getsummany1020109(DbBase db, String id) {
            // Totals of u_indepotsub for the bill, NULL in every column when it has no lines.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_indepotsub where code=@id
             ", new { id = id });
        }

        /// <summary>
        /// 更新汇总
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="code"></param>
        public void updatesummany1020109(DbBase db, object data, String code) {
            // Writes the totals to the u_indepot header whose id equals code.
            db.Update("u_indepot", data, new { id = code });
        }

        /// <summary>
        /// 更新明细备注
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void update1020109stylecomment(DbBase db, string id) {
            // Copies u_indepotstyle comments onto the details sharing that style_code, inside the
            // one bill; unmatched details keep theirs.
            var sql = @"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_indepotsub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_indepotstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id";
            db.Execute(sql, new { id = id });
        }

        #endregion

        /// <summary>
        /// 复制调出通知单(1020110)
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get1020110(DbFactory db, CloudParamEntity p) {
            // The supplier and depot filters again rely on #supp and #getdpt, so the power calls
            // are placed on the builder first.
            var sql = new SqlBuilderEntity(db);
            sql.AddPowerSupplier(p);
            sql.AddPowerGetdpt(p);

            //查询时间参数
            string dateIndex = "cr_date";
            // 0 gives cr_date, 1 chk_date, 2 sure_date, and anything else cr_date.
            if (p.Get("filter_date_index").AsInt32 == 0) dateIndex = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 1) dateIndex = "chk_date";
            if (p.Get("filter_date_index").AsInt32 == 2) dateIndex = "sure_date";


            // Lists u_outdepotplan headers. Unlike get1020108 and get1020109, the supplier is
            // returned as depotid and depot_name and the depot as setdepotid and setdepot_name.
            // Filters are otherwise the same: non-zero total, both rights sets, inclusive date
            // range.
            sql.AppendLine(@"
select a.id, a.code, a.selltype, b.supplierid depotid,b.s_name AS depot_name ,
	c.depotid setdepotid,c.s_name AS setdepot_name, a.znums, a.xpsums,
	a.cr_name, a.cr_date, a.comment, a.bill
from u_outdepotplan a
INNER JOIN dbo.b_supplier b ON a.supplier_id=b.id
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) and ISNULL(a.znums,0)!=0
AND EXISTS(SELECT 1 FROM #supp t1 WHERE a.supplier_id=t1.id)
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)
AND a." + dateIndex + " BETWEEN @filter_begdate  AND @filter_enddate");

            //款式品牌权限过滤

         if(p.SystemParams.GetBoolean("P1002033")){
            //获取未回写款式品牌权限
            sql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_outdepotplanstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_outdepotplan AS s1 (NOLOCK)
	    LEFT JOIN u_outdepotplanstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
                    }

            // With P1002033 on, visibility follows u_outdepotplanstyle brands, or states 0 with no
            // style rows; results are newest cr_date first.
            sql.AppendLine("order by a.cr_date desc;");
            return db.Query(sql.ToSql(), new { filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, user_id = Convert.ToString((object)p.User_Id) });
        }

        /// <summary>
        /// 获取复制数量表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="dt_sub_nums"></param>
        /// <param name="temp"></param>
        /// <param name="p"></param>
        public void get1020110sub_nums(DbBase db, String id, DataTable dt_sub_nums, String temp, CloudParamEntity p) {
            //生成明细临时表
            var sql = new StringBuilder();

            // Same SELECT INTO as the other sub_nums methods, pricing copied barcode rows into a
            // new table named temp. discount is 1 when x_price is null or 0, otherwise
            // s_price/x_price, so 90/100 gives 0.900000.
            sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@code AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.px_price,0) = 0 THEN 1 ELSE a.s_price/c.px_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");

            var _params = new List<SqlParameter>();
            _params.Add(new SqlParameter() { ParameterName = "@type_data_copybillsub_nums", SqlDbType = SqlDbType.Structured, TypeName = "type_data_copybillsub_nums", Value = dt_sub_nums });
            // A null id is stored as an empty code.
            _params.Add(new SqlParameter() { ParameterName = "@code", Value = (object)id ?? string.Empty });

            db.Execute2(sql.ToString(), _params);

        }

        /// <summary>
        /// 获取临时表数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="temp">临时表名</param>
        /// <returns></returns>
        public DbArray get1020110sub(DbBase db, string temp) {
            // Reads the table built by get1020110sub_nums; both calls need the same temp name.
            var sql = "select * from " + temp;
            return db.Query(sql);
        }

        /// <summary>
        /// 获取款查询条码表数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbArray get1020110stylecode(DbBase db, string id) {
            // Existing u_outdepotplanstyle rows of the bill, with id given as style_code for
            // linking details to their style.
            var sql = "select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_outdepotplanstyle WHERE code=@id";
            return db.Query(sql, new { id = id });
        }
    }
}
