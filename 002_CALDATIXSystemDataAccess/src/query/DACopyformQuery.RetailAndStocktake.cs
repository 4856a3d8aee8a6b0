/*
 * Lists, stages, merges and totals copied lines for retail bills (u_retail with its sub and style
 * tables) and for inventory bills (u_inventory, separated by d_type) on SQL Server. Each family
 * follows one path: a header query picks candidate bills by date window, user-type scope and an
 * optional brand filter; a *sub_nums call joins caller-supplied clothing rows (a table-valued
 * parameter) to the catalog into a temp table the caller names, which the matching *sub call then
 * reads back; a MERGE writes the lines into the sub table. Style rows are then rebuilt per style
 * and header totals recomputed from the sub table. The bill id ties sub rows, style rows and the
 * header together, so the temp table must exist before its *sub read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.DataAccess.query
{
    public partial class DACopyformQuery
    {
        /// <summary>
        /// 搜摘要
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray get1021008(DbFactory db, CloudParamEntity p)
        {
            // The later filters read #getdpt and #dpt, so these scope calls stay ahead of the
            // appended select text.
            var sql = new SqlBuilderEntity(db);
            sql.AddPowerGetdpt(p);
            sql.AddPowerDepot(p);

            //--往来掩护日期
            bool issfyhzdate = false;
            // Reads the parameter JSON stored for the current depot; P1021 is a day count that,
            // when positive, replaces the caller's start date for store users.
            DbObject paramdata = JsonHelper.JsonToDbObject(this.Getparms(db, p.Depot_Id).GetString("paramjson"));
            var P1021 = paramdata.GetInt32("P1021");
            if (P1021 > 0)
            {
                // Days to go back are P1021 − 1, capped at (current year − 1900) × 365 so DATEADD
                // stays near or after 1900; for example P1021 = 30 gives 29, so the window starts
                // 29 days before today.
                var cal_ops = (DateTime.Now.Year - 1900) * 365 > P1021 - 1 ? P1021 - 1 : (DateTime.Now.Year - 1900) * 365;
                // Declares the substitute window: the start is clamped to 1900-01-01 if the
                // subtraction lands earlier, and both ends are cut to yyyy-mm-dd text by style 126
                // with length 10.
                sql.AppendLine(@"
DECLARE @filter_start_begdate VARCHAR(10),@filter_end_enddate VARCHAR(10);
SET @filter_start_begdate = CONVERT(VARCHAR(10), (SELECT CASE WHEN DATEDIFF(DAY, CONVERT(VARCHAR(10), '1900-01-01', 126), DATEADD(DAY, -" + cal_ops + @",  GETDATE())) < 0 THEN CONVERT(VARCHAR(10),CONVERT(VARCHAR(10), '1900-01-01', 126), 126) ELSE DATEADD(DAY, -" + cal_ops + @", GETDATE()) END), 126)
SET @filter_end_enddate = CONVERT(VARCHAR(10), @filter_enddate, 126);");
                // Only the store branch below reads this flag; other user types keep the caller's
                // dates.
                issfyhzdate = true;
            }

            // Bills whose znums is null or zero are never offered.
            sql.AppendLine(@"
select a.id,a.code,a.selltype,
	c.depotid,c.s_name AS depot_name, a.znums, a.xpsums,
	a.cr_name,a.cr_date, a.comment,a.bill 
from u_retail a (NOLOCK)
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
where (1 = 1) AND ISNULL(a.znums,0)!=0");

            // Proxy and merchant users filter on creation date and on depots listed in #getdpt.
            if (p.UserType == EnumUserType.PROXY || p.UserType == EnumUserType.MERCHANT) 
            {
                sql.AppendLine(@"AND a.cr_date BETWEEN @filter_begdate AND @filter_enddate
AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");
            }

            // Store users see only confirmed bills (sure > 0) of their own depot, filtered on
            // sure_date; user types other than proxy, merchant and store get no date or depot
            // condition at all.
            if (p.UserType == EnumUserType.STORE)
            {
                // With P1021 set, the start of the window comes from cal_ops and filter_begdate is
                // ignored; the end still comes from filter_enddate.
                if (issfyhzdate)
                {

                    sql.AppendLine(@"AND sure > 0 AND a.sure_date BETWEEN @filter_start_begdate AND @filter_end_enddate");
                }
                else
                {
                    sql.AppendLine(@"AND sure > 0 AND a.sure_date BETWEEN @filter_begdate AND @filter_enddate");
                }
                sql.AppendLine(@"AND a.depot_id = @filter_depot");
            }


            // When P1002033 is on, a bill passes if any of its style rows belongs to a brand
            // selected for this user, or if it has states = 0 and no style rows at all (the LEFT
            // JOIN finds no s2 row).
            if ( p.SystemParams.GetBoolean("P1002033") )
            {
                sql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_retailstyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @filter_user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_retail AS s1 (NOLOCK)
	    LEFT JOIN u_retailstyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            sql.AppendLine("order by a.cr_date desc;");
            // A null User_Id is sent as an empty string for @filter_user_id.
            return db.Query(sql.ToSql(), new { filter_depot = p.Depot_Id, Merchant_Id = p.Merchant_Id, filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, filter_user_id = p.User_Id ?? "" });
                
               

        }

        /// <summary>
        ///明细表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="dt_sub_nums"></param>
        /// <param name="temp"></param>
        public void get1021008sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            // Stages incoming lines with SELECT INTO, so the temp table named by the caller must
            // not exist yet; inner joins drop rows whose clothing or style is missing from the
            // catalog.
            StringBuilder sql = new StringBuilder();
            // j_cost and j_price come from the style catalog, not the input; discount is s_price /
            // x_price, or 1 when x_price is null or zero, e.g. x_price 200 and s_price 150 give
            // 0.75.
            sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@id AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment

     --c.x_price AS x_price,
     --CASE WHEN ISNULL(c.x_price,0) = 0 THEN 1 ELSE a.s_price/c.x_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");

            // The DataTable is sent as the table type type_data_copybillsub_nums, so its columns
            // must match that type.
            var sqlpar = new List<SqlParameter>();
            var par = new SqlParameter();
            par.ParameterName = "@type_data_copybillsub_nums";
            par.SqlDbType = SqlDbType.Structured;
            par.TypeName = "type_data_copybillsub_nums";
            par.Value = dt_sub_nums;
            sqlpar.Add(par); //添加
            // A null bill id is sent as an empty string and becomes the code of every staged row.
            sqlpar.Add(new SqlParameter("@id", id ?? ""));
            db.Execute2(sql.ToString(), sqlpar);
        }

       /// <summary>
       /// Reads back the temp table filled by get1021008sub_nums; it only works once that call has
       /// created the table under the same name.
       /// </summary>
       public DbArray get1021008sub(DbBase db, string temp)
       {
           string sql = "select * from "+temp;
           return db.Query(sql);
       }

       //get1021008stylecode
       public DbArray get1021008stylecode(DbBase db,string id) 
       {
           // Returns the bill's existing style rows, exposing each row's id as style_code.
           string sql = @"select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_retailstyle WHERE code=@id";
           return db.Query(sql, new { id = id });
       }


        /// <summary>
        /// 合计表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="data_sub"></param>
        public void add1021008sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            // The MERGE matches existing lines on bill id plus clothing_id; two source rows with
            // the same clothing_id hitting one existing line make SQL Server reject the whole
            // statement.
            StringBuilder sql = new StringBuilder();
            
            sql.AppendLine(@"
MERGE dbo.u_retailsub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@id AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");
            // Four quantity modes for a matched line: with existing 5 and incoming 2, add gives 7,
            // add with refnums gives 3, plain gives 2, and refnums alone gives −2.
            if (p.CheckParameter("filter_addnums")) 
            {
                if (!p.CheckParameter("filter_refnums"))   sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                else                                       sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
            }
            else
            {
                if (!p.CheckParameter("filter_refnums"))   sql.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                else                                       sql.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
            }
            // In every mode a matched line also takes the incoming prices, discount and comment;
            // the two branches differ only in the sign of nums for newly inserted lines.
            if (!p.CheckParameter("filter_refnums"))
            {
                sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");

                                                        }
            else
            {
                // With filter_refnums, new lines are inserted with negated quantity, e.g. incoming
                // 2 is stored as −2.
                sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");

            }

            // The line rows go in as table type type_data_copybillsub; @id is the bill the lines
            // belong to.
            var sqlpar = new List<SqlParameter>();
            var par = new SqlParameter();
            par.ParameterName = "@type_data_copybillsub"; ;
            par.SqlDbType = SqlDbType.Structured;
            par.TypeName = "type_data_copybillsub";
            par.Value = data_sub;
            sqlpar.Add(par); //添加
            sqlpar.Add(new SqlParameter("@id", id ?? ""));
            db.Execute2(sql.ToString(), sqlpar);

        }


        /// <summary>
        /// 清空u_retailstyle
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void clear1021008style(DbBase db, string id)
        {
            // Deletes every style row of the bill; new style rows are added one at a time through
            // add1021008style.
            string sql = "delete u_retailstyle where code=@id";
            db.Execute(sql, new { id = id });
        }

        /// <summary>
        /// 款号表
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public DbArray get1021008style(DbBase db, string id)
        {
            // One row per style: quantities are summed, while prices, discount and comment take
            // the MAX across the style's lines, so differing values collapse to the largest; boxid
            // numbers the styles 1, 2, … in styleid order.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_retailsub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";

            return db.Query(sql,new{id=id});
        }

        public void add1021008style(DbBase db, Object d)
        {
            // Inserts a single style row from the object's properties.
            db.Insert("u_retailstyle", d);
        }

        /// <summary>
        /// 获得合计表的数量
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DbObject getsummany1021008(DbBase db, string id)
        {
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_retailsub where code=@id
             ", new { id = id });

        }
        //更新合计数表
        public void updatesummany1021008(DbBase db, object data, string code)
        {
            // Writes the totals object onto the header row whose id is code.
            db.Update("u_retail", data, new { id = code });
        }

        public void update1021008stylecomment(DbBase db, string id)
        {
            // Copies each style row's comment onto the bill's lines whose style_code equals that
            // style row's id; lines without a matching style row keep their comment.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_retailsub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_retailstyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id = id });
             

        }


        /// <summary>
        /// Lists inventory bills with d_type 0 or 1 for copying, using the same scope and brand
        /// rules as the retail list but on the inventory tables.
        /// </summary>
        public DbArray get1020113(DbFactory db, CloudParamEntity p)
        {
            var sql = new SqlBuilderEntity(db);
            sql.AddPowerGetdpt(p);
            sql.AddPowerDepot(p);

            // filter_date_index picks the date column: 0 cr_date, 1 chk_date, 2 sure_date; any
            // other value keeps cr_date, so only these three names reach the SQL text.
            string field = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
                field = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 1)
                field = "chk_date";
            if (p.Get("filter_date_index").AsInt32 == 2)
                field = "sure_date";

            // Unlike the retail list, the date window here applies to every user type and always
            // uses the caller's begin and end dates.
            sql.AppendLine(@"
SELECT a.id,a.code,a.selltype,
	c.depotid,c.s_name AS depot_name,a.znums,a.xpsums,
	a.cr_name,a.cr_date,a.comment,a.bill
FROM dbo.u_inventory a
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE a.d_type IN (0,1) 
AND ISNULL(a.znums,0)!=0
AND a." + field + " BETWEEN @filter_begdate AND @filter_enddate");

            if (p.UserType == EnumUserType.PROXY || p.UserType == EnumUserType.MERCHANT)
                sql.AppendLine(@"AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");

            // Store users are limited to depots in #dpt rather than to a single depot.
            if (p.UserType == EnumUserType.STORE)
                sql.AppendLine(@"AND EXISTS(SELECT 1 FROM #dpt t1 WHERE a.depot_id=t1.id)");

            // Same brand rule as the retail list, read from u_inventorystyle; the styleless
            // fallback is limited to d_type 0 or 1.
            if (p.SystemParams.GetBoolean("P1002033"))
            {
                sql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_inventorystyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @filter_user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_inventory AS s1 (NOLOCK)
	    LEFT JOIN u_inventorystyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type IN (0,1) AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            sql.AppendLine("ORDER BY a.cr_date DESC;");
            return db.Query(sql.ToSql(), new { DepotId = p.Depot_Id, filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, filter_user_id = p.User_Id ?? "" });
        }

        /// <summary>
        /// Same staging as get1021008sub_nums for inventory lines: SELECT INTO a new temp table,
        /// catalog costs, and discount 1 when x_price is null or zero.
        /// </summary>
        public void get1020113sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@id AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.x_price,0) = 0 THEN 1 ELSE a.s_price/c.x_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");

            var sqlpar = new List<SqlParameter>();
            var par = new SqlParameter();
            par.ParameterName = "@type_data_copybillsub_nums";
            par.SqlDbType = SqlDbType.Structured;
            par.TypeName = "type_data_copybillsub_nums";
            par.Value = dt_sub_nums;
            sqlpar.Add(par); //添加
            sqlpar.Add(new SqlParameter("@id", id ?? ""));
            db.Execute2(sql.ToString(), sqlpar);
        }

        /// <summary>
        /// Reads back the temp table created by get1020113sub_nums under the same name.
        /// </summary>
        public DbArray get1020113sub(DbBase db, string temp)
        {
            string sql = "select * from "+temp;
            return db.Query(sql);
        }

        /// <summary>
        /// Returns the inventory bill's style rows with id exposed as style_code.
        /// </summary>
        public DbArray get1020113stylecode(DbBase db, string id)
        {
            string sql = @"select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_inventorystyle WHERE code=@id";
            return db.Query(sql, new { id = id });
        }

        /// <summary>
        /// Same four-mode MERGE as add1021008sub, writing to u_inventorysub; for existing 5 and
        /// incoming 2 the results are 7, 3, 2 or −2.
        /// </summary>
        public void add1020113sub(DbBase db, DataTable data_sub, string id, CloudParamEntity p)
        {
            StringBuilder sql = new StringBuilder();

            sql.AppendLine(@"
MERGE dbo.u_inventorysub AS aa
USING
(
    SELECT a.id,a.code,a.style_code,a.clothing_id,a.nums,a.j_cost,a.j_price,a.x_price,a.discount,a.s_price,comment
    FROM @type_data_copybillsub a
) AS bb ON aa.code=@id AND aa.clothing_id=bb.clothing_id
WHEN MATCHED THEN");
            if (p.CheckParameter("filter_addnums"))
            {
                if (!p.CheckParameter("filter_refnums"))   sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) + ISNULL(bb.nums,0)");
                else                                       sql.AppendLine("UPDATE SET aa.nums=ISNULL(aa.nums,0) - ISNULL(bb.nums,0)");
            }
            else
            {
                if (!p.CheckParameter("filter_refnums"))   sql.AppendLine("UPDATE SET aa.nums=ISNULL(bb.nums,0)");
                else                                       sql.AppendLine("UPDATE SET aa.nums= - ISNULL(bb.nums,0)");
            }
            if (!p.CheckParameter("filter_refnums"))
            {
                sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");

            }
            else
            {
                // Under filter_refnums new inventory lines are inserted with negated quantity.
                sql.AppendLine(@",aa.x_price = bb.x_price,aa.discount = bb.discount,aa.s_price = bb.s_price,aa.comment = bb.comment
WHEN NOT MATCHED
THEN INSERT(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price,comment)
VALUES(dbo.func_newid(),@id,bb.style_code,bb.clothing_id,-1 * bb.nums,bb.j_cost,bb.j_price,bb.x_price,bb.discount,bb.s_price,bb.comment);");

            }

            var sqlpar = new List<SqlParameter>();
            var par = new SqlParameter();
            par.ParameterName = "@type_data_copybillsub";
            par.SqlDbType = SqlDbType.Structured;
            par.TypeName = "type_data_copybillsub";
            par.Value = data_sub;
            sqlpar.Add(par); //添加
            sqlpar.Add(new SqlParameter("@id", id ?? ""));
            db.Execute2(sql.ToString(), sqlpar);

        }

        /// <summary>
        /// Removes all style rows of the inventory bill before add1020113style inserts the new
        /// ones.
        /// </summary>
        public void clear1020113style(DbBase db, string id)
        {
            string sql = "delete u_inventorystyle where code=@id";
            db.Execute(sql, new { id = id });
        }

        public DbArray get1020113style(DbBase db, string id)
        {
            // Groups the inventory bill's lines by style, summing nums and taking MAX of each
            // price, discount and comment; boxid follows styleid order.
            string sql = @"SELECT ROW_NUMBER()OVER(ORDER BY c.styleid) AS boxid,
	MAX(a.style_code) AS id,b.style_id,SUM(a.nums) AS nums,
	MAX(a.j_cost) AS j_cost,MAX(a.j_price) AS j_price,MAX(a.x_price) AS x_price,
	MAX(a.discount) AS discount,MAX(a.s_price) AS s_price,MAX(a.comment) AS comment	
FROM u_inventorysub a
INNER JOIN dbo.b_clothing b ON b.id=a.clothing_id
INNER JOIN dbo.b_style c ON b.style_id=c.id
WHERE a.clothing_id=b.id AND a.code=@id
GROUP BY b.style_id,c.styleid";

            return db.Query(sql,new{id=id});
        }

        public void add1020113style(DbBase db, Object d)
        {
            db.Insert("u_inventorystyle", d);
        }

        public DbObject getsummany1020113(DbBase db, string id)
        {
            // Recomputes inventory header totals from u_inventorysub; an empty bill yields NULL
            // totals.
            return db.Single(@"select sum(nums) as znums,sum(nums*s_price) as spsums,sum(nums*j_cost) as jcsums,
sum(nums*x_price) as xpsums,sum(nums*j_price) as jpsums from u_inventorysub where code=@id
             ", new { id = id });

        }
        //更新合计数表
        public void updatesummany1020113(DbBase db, object data, string code)
        {
            db.Update("u_inventory", data, new { id = code });
        }

        public void update1020113stylecomment(DbBase db, string id)
        {
            // Pushes each inventory style row's comment down to the lines whose style_code matches
            // that row's id.
            db.Execute(@"
UPDATE a 
SET a.comment = b.comment
FROM dbo.u_inventorysub AS a
INNER JOIN(
    SELECT k1.id, k1.comment
    FROM dbo.u_inventorystyle AS k1
    WHERE k1.code = @id
) AS b ON a.style_code = b.id
WHERE a.code = @id", new { id = id });
             

        }


        /// <summary>
        /// Same list as get1020113 but only for inventory bills with d_type 3, including the
        /// styleless fallback of the brand filter.
        /// </summary>
        public DbArray get1020114(DbFactory db, CloudParamEntity p)
        {
            var sql = new SqlBuilderEntity(db);
            sql.AddPowerGetdpt(p);
            sql.AddPowerDepot(p);

            string field = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
                field = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 1)
                field = "chk_date";
            if (p.Get("filter_date_index").AsInt32 == 2)
                field = "sure_date";

            sql.AppendLine(@"SELECT a.id,a.code,a.selltype,
	c.depotid,c.s_name AS depot_name,a.znums,a.xpsums,
	a.cr_name,a.cr_date,a.comment,a.bill
FROM dbo.u_inventory a
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE a.d_type = 3
AND ISNULL(a.znums,0)!=0 
AND a." + field + " BETWEEN @filter_begdate AND @filter_enddate");

            if (p.UserType == EnumUserType.PROXY || p.UserType == EnumUserType.MERCHANT)
                sql.AppendLine(@"AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");

            if (p.UserType == EnumUserType.STORE)
                sql.AppendLine(@"AND EXISTS(SELECT 1 FROM #dpt t1 WHERE a.depot_id=t1.id)");

            if (p.SystemParams.GetBoolean("P1002033"))
            {
                sql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_inventorystyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @filter_user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_inventory AS s1 (NOLOCK)
	    LEFT JOIN u_inventorystyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 3 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            sql.AppendLine("ORDER BY a.cr_date DESC;");
            return db.Query(sql.ToSql(), new { DepotId = p.Depot_Id, filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, filter_user_id = p.User_Id ?? "" });
        }

        /// <summary>
        /// Same list again for inventory bills with d_type 5; date column choice, scope and brand
        /// rule are unchanged.
        /// </summary>
        public DbArray get1020116(DbFactory db, CloudParamEntity p)
        {
            var sql = new SqlBuilderEntity(db);
            sql.AddPowerGetdpt(p);
            sql.AddPowerDepot(p);

            string field = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 0)
                field = "cr_date";
            if (p.Get("filter_date_index").AsInt32 == 1)
                field = "chk_date";
            if (p.Get("filter_date_index").AsInt32 == 2)
                field = "sure_date";

            sql.AppendLine(@"SELECT a.id,a.code,a.selltype,
	c.depotid,c.s_name AS depot_name,a.znums,a.xpsums,
	a.cr_name,a.cr_date,a.comment,a.bill
FROM dbo.u_inventory a
INNER JOIN dbo.b_depot c ON a.depot_id=c.id
WHERE a.d_type = 5
AND ISNULL(a.znums,0)!=0 
AND a." + field + " BETWEEN @filter_begdate AND @filter_enddate");

            if (p.UserType == EnumUserType.PROXY || p.UserType == EnumUserType.MERCHANT)
                sql.AppendLine(@"AND EXISTS(SELECT 1 FROM #getdpt t2 WHERE a.depot_id=t2.id)");

            if (p.UserType == EnumUserType.STORE)
                sql.AppendLine(@"AND EXISTS(SELECT 1 FROM #dpt t1 WHERE a.depot_id=t1.id)");

            if (p.SystemParams.GetBoolean("P1002033"))
            {
                sql.AppendLine(@"
AND EXISTS (
    SELECT TOP 1 1
    FROM (
        SELECT k1.code
        FROM dbo.u_inventorystyle AS k1 (NOLOCK)
        INNER JOIN (
	        SELECT t1.id AS style_id 
            FROM b_style AS t1 (NOLOCK)
            INNER JOIN dbo.plat_user_brand AS t2 ON t1.brand_id = t2.brand_id
            WHERE t2.user_id = @filter_user_id AND t2.selection = 1
        ) AS k2 ON k1.style_id = k2.style_id
        UNION ALL
        SELECT s1.id AS code
	    FROM dbo.u_inventory AS s1 (NOLOCK)
	    LEFT JOIN u_inventorystyle AS s2 (NOLOCK) ON s2.code = s1.id
	    WHERE s1.d_type = 5 AND s1.states = 0 AND ISNULL(s2.id,'') = '' 
    ) AS r1
	WHERE r1.code = a.id
)");
            }

            sql.AppendLine("ORDER BY a.cr_date DESC;");
            return db.Query(sql.ToSql(), new { DepotId = p.Depot_Id, filter_begdate = p.Get("filter_begdate").Value, filter_enddate = p.Get("filter_enddate").Value, filter_user_id = p.User_Id ?? "" });
        }

        /// <summary>
        /// Stages d_type 3 lines exactly as get1020113sub_nums does, into a temp table the caller
        /// names.
        /// </summary>
        public void get1020114sub_nums(DbBase db, string id, DataTable dt_sub_nums, string temp, CloudParamEntity p)
        {
            StringBuilder sql = new StringBuilder();
            sql.AppendLine(@"
SELECT dbo.func_newid() AS id,@id AS code,
       c.id AS style_id,a.clothing_id,a.nums,c.j_cost,c.j_price,a.x_price,
       CONVERT(NUMERIC(18,6), CASE WHEN ISNULL(a.x_price,0) = 0 THEN 1 ELSE a.s_price / a.x_price END) AS discount,a.s_price,a.comment
     --c.px_price AS x_price,
     --CASE WHEN ISNULL(c.x_price,0) = 0 THEN 1 ELSE a.s_price/c.x_price END AS discount,a.s_price,a.comment
INTO " + temp + @" 
FROM @type_data_copybillsub_nums a
INNER JOIN b_clothing b on a.clothing_id = b.id
INNER JOIN b_style c on b.style_id = c.id");

            var sqlpar = new List<SqlParameter>();
            var par = new SqlParameter();
            par.ParameterName = "@type_data_copybillsub_nums";
            par.SqlDbType = SqlDbType.Structured;
            par.TypeName = "type_data_copybillsub_nums";
            par.Value = dt_sub_nums;
            sqlpar.Add(par); //添加
            sqlpar.Add(new SqlParameter("@id", id ?? ""));
            db.Execute2(sql.ToString(), sqlpar);
        }

        /// <summary>
        /// Reads back the temp table filled by get1020114sub_nums.
        /// </summary>
        public DbArray get1020114sub(DbBase db, string temp)
        {
            string sql = "select * from " + temp;
            return db.Query(sql);
        }

        /// <summary>
        /// Reads style rows from u_inventorystyle, the same table get1020113stylecode reads.
        /// </summary>
        public DbArray get1020114stylecode(DbBase db, string id)
        {
            string sql = @"select style_id,id AS style_code,x_price,discount,s_price FROM dbo.u_inventorystyle WHERE code=@id";
            return db.Query(sql, new { id = id });
        }
    }
}
