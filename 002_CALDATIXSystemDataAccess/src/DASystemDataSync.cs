/*
 * Reads and writes SQL Server data for a sync process. It covers depots, styles with their
 * barcodes, employees, colors, sizes, size groups, members, tickets, retail bills, stock, storage
 * seats, and out-stock and inventory bills. Each method takes an open DbBase or DbFactory from the
 * caller, runs one SQL batch and returns the DbArray, DbObject or DbPageTable the library gives
 * back; the class keeps no state between calls. Many methods paste a caller-built id list into an
 * IN clause, so callers must pass a parenthesized SQL list. Many reads keep only rows whose depot
 * or style has ec_next_set = 1.
 */
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// 数据同步数据访问
    /// </summary>
    public class DASystemDataSync
    {
        /// <summary>
        /// Returns one row per depot whose id is in ids. ids is pasted into IN {0}, so it must
        /// already be a parenthesized list such as ('a','b'); an empty "()" is not valid T-SQL. A
        /// row needs a merchant, a type found in view_dptype and a nonzero states value, so
        /// negative states still pass. Rows are ordered by merchantid, then depotid.
        /// </summary>
        public DbArray GetNextDepotListByIds(DbBase db, string ids)
        {
            // When st_take is not blank, d_type and typename come from the b_looksub row with code
            // '2013' whose name equals st_take; otherwise they come from the depot's own type. If
            // that lookup finds no row, d_type is NULL while typename still shows st_take.
            // stock_flag is 1 only when ec_next_set and ec_next_stock are both 1, and depot_level
            // falls back to 0 when st_level has no match.
            string sql = string.Format(@"
SELECT
         a.depotid ,a.states,
         a.helpid,
         a.s_name,
         b.merchantid ,
         b.s_name AS merchant_name ,
         --a.d_type,
         --c.typename,
         (CASE WHEN ISNULL(a.st_take,'')!='' THEN G.lookid ELSE A.d_type END) AS d_type,--当st_take为空时则取：原有店铺类别和类别名称
         (CASE WHEN ISNULL(a.st_take,'')!='' THEN a.st_take ELSE c.typename END) AS typename,
         a.st_area,
         a.st_province,
         a.st_city,
         a.st_district,
         a.st_add,
         a.st_lx_name,
         a.st_phone,
         a.st_tel,
         a.st_longitude,
         a.st_latitude,
         ISNULL(F.VALUE_INT,0) AS depot_level,
         ISNULL(A.ec_next_set, 0) AS ec_next_set,
         (CASE WHEN ISNULL(A.ec_next_set, 0)=1 and ISNULL(A.ec_next_stock, 0) = 1 THEN 1 ELSE 0 END)  AS stock_flag,
         a.st_sup_area as mayor
FROM     b_depot a
         LEFT JOIN b_merchant b ON a.merchant_id = b.id
         LEFT JOIN view_dptype c ON a.d_type = c.d_type
         LEFT JOIN dbo.b_depot_params d ON a.id = d.depot_id
         LEFT JOIN b_looksub f on(f.code='2007' and a.st_level=f.name)
         LEFT JOIN b_looksub G on(G.code='2013' and a.st_take=G.name)
WHERE    b.id IS NOT NULL AND c.d_type IS NOT NULL AND ISNULL(a.states,0)!=0
--AND ISNULL(A.ec_next_set, 0)=1
AND a.id IN {0}
ORDER BY b.merchantid ,
         a.depotid;
", ids);
            return db.Query(sql, new { });
        }

        /// <summary>
        /// Returns styles whose ids are in the parenthesized list ids, keeping only those with
        /// nonzero states and ec_next_set 1. Each DbObject argument carries a 'filed' entry that
        /// names a b_style column. All except obj_spmd also carry a 'code' entry that selects the
        /// b_looksub group used to map that column's value to a lookid.
        /// </summary>
        public DbArray GetNextStyleListByIds(DbBase db, DbObject obj_dl, DbObject obj_xl, DbObject obj_bz, DbObject obj_spmd, string ids)
        {
            string dlField = obj_dl["filed"].ToString();
            string dlCode = obj_dl["code"].ToString();
            string xlField = obj_xl["filed"].ToString();
            string xlCode = obj_xl["code"].ToString();
            string bzField = obj_bz["filed"].ToString();
            string bzCode = obj_bz["code"].ToString();
            string labelField = obj_spmd["filed"].ToString();
            // Column names cannot be SQL parameters, so the configured field names are
            // concatenated into the text before string.Format inserts ids, while the lookup codes
            // are bound as @dl_code, @xl_code and @bz_code. goodstypecode becomes '其它' both when
            // no lookup row matches and when the matched lookid is empty. showyear and showseason
            // are 1 only when st_year or st_month is not NULL.
            string sql = string.Format(@"
SELECT   A.id as style_id,
         A.styleid ,
         A.s_name ,
         CASE WHEN ISNULL(B.lookid,'其它')='' THEN '其它' ELSE ISNULL(B.lookid,'其它') END AS goodstypecode ,
         ISNULL(A." + dlField + @",'其它') as goodstype,ISNULL(B.value_int,0) as is_material,
         C.lookid AS subgoodstypecode ,
         A." + xlField + @" as subgoodstype,
         F.lookid AS xlgoodstypecode ,
         A." + bzField + @" as xlgoodstype,
         ISNULL(A.j_price, 0) AS j_price ,
         ISNULL(A.x_price, 0) AS x_price ,
        ISNULL(A.j_cost, 0) AS j_cost ,
         ISNULL(A.ec_next_set, 0) AS ec_next_set ,
         ISNULL(A.image_url, '') AS image_url,
         ISNULL(BRAND.lookid,'') AS brand_code,
         ISNULL(BRAND.name,'') AS brand_name,
         ISNULL(BRAND.value_int,0) as is_material_brand,
A." + labelField + @" as style_label,
A.st_year as goodsyear,
A.st_month as goodsseason,
D.lookid AS goodsseasonno,
CASE WHEN A.st_year IS NULL THEN 0 ELSE 1 END AS showyear,
CASE WHEN A.st_month IS NULL THEN 0 ELSE 1 END AS showseason,
1 AS showcolor,
1 AS showsize,
0 AS showpattern,
G.code as groupsizeno
FROM     [dbo].[b_style] A
         LEFT JOIN dbo.b_looksub B ON A." + dlField + @" = B.name AND B.code = @dl_code
         LEFT JOIN dbo.b_looksub C ON A." + xlField + @" = C.name AND C.code = @xl_code
         LEFT JOIN dbo.b_looksub F ON A." + bzField + @" = F.name AND F.code = @bz_code
         LEFT JOIN dbo.b_looksub D ON A.st_month=D.name AND D.code='1002'
         LEFT JOIN dbo.b_looksub BRAND ON A.brand_id=BRAND.id AND BRAND.code='1000'
         LEFT JOIN b_sizegroup G on a.rptsizegrp_id=G.id
WHERE    ISNULL(A.[states], 0) !=0 
AND ISNULL(A.[ec_next_set], 0) = 1 
AND A.id IN {0}
", ids);
            return db.Query(sql, new { dl_code = dlCode, xl_code = xlCode, bz_code = bzCode });
        }

        /// <summary>
        /// Lists every barcode of one style with its size and color codes; style_id is the internal
        /// b_style id, bound as a parameter.
        /// </summary>
        public DbArray GetStyleSKU(DbBase db, string style_id)
        {
            string sql = @"
SELECT a.clothingid,a.sizeid,a.colorid
FROM b_clothing a
WHERE a.style_id=@style_id
";
            return db.Query(sql, new { style_id });
        }

        /// <summary>
        /// Pairs each b_clothingsub tmid with its barcode through b_clothingsub.code =
        /// b_clothing.id, for every barcode of one style. A barcode with several tmid rows appears
        /// once per row.
        /// </summary>
        public DbArray GetStyleTMIDS(DbBase db, string style_id)
        {
            string sql = @"
SELECT a.tmid,b.clothingid
FROM b_clothingsub a inner join b_clothing b on a.code = b.id
WHERE b.style_id=@style_id
";
            return db.Query(sql, new { style_id });
        }

        /// <summary>
        /// Returns every employee column plus the depot's depotid, with ids pasted into IN {0} as a
        /// parenthesized list. The ec_next_set filter reads the LEFT JOINed depot, so an employee
        /// without a depot sees NULL there and is dropped.
        /// </summary>
        public DbArray GetEmpByIds(DbFactory db, string ids)
        {
            string sql = string.Format(@"
SELECT a.*,b.depotid
FROM b_employe a LEFT JOIN b_depot b on a.depot_id=b.id
WHERE a.id IN {0}
AND ISNULL(a.states,0)!=0
AND ISNULL(b.ec_next_set, 0)=1
", ids);
            return db.Query(sql, new { });
        }

        /// <summary>
        /// Passes straight to DbFactory.Update on whatever table name is given, so it is not tied
        /// to b_employe. data holds the new values and where holds the match condition.
        /// </summary>
        public void edit_b_employe(DbFactory db, string tablename, object data, object where)
        {
            db.Update(tablename, data, where);
        }

        public DbArray GetViptype(DbFactory db)
        {
            string sql = @"
SELECT
a.code,a.name
FROM vip_type a 
WHERE ISNULL(a.states,0)!=0
";
            return db.Query(sql, new { });
        }

        /// <summary>
        /// Returns colors with nonzero states. The states column is normalized: 1 stays 1, and any
        /// other nonzero value, such as -1 or 2, is reported as 0.
        /// </summary>
        public DbArray GetColor(DbFactory db)
        {
            string sql = @"
SELECT
CASE WHEN a.states=1 THEN 1 ELSE 0 END AS states, 
a.colorid,a.colorname,a.id
FROM b_color a 
WHERE ISNULL(a.states,0)!=0
";
            return db.Query(sql, new { });
        }

        /// <summary>
        /// Applies the same states filter and normalization as GetColor, but to b_size.
        /// </summary>
        public DbArray GetSize(DbFactory db)
        {
            string sql = @"
SELECT
CASE WHEN a.states=1 THEN 1 ELSE 0 END AS states, 
a.sizeid,a.sizename
FROM b_size a 
WHERE ISNULL(a.states,0)!=0
";
            return db.Query(sql, new { });
        }

        /// <summary>
        /// Lists size groups with their internal id, reporting code and name as groupsizeno and
        /// groupsizename, with the same states handling as GetColor.
        /// </summary>
        public DbArray GetSizeGroup(DbFactory db)
        {
            string sql = @"
SELECT
a.id,
CASE WHEN a.states=1 THEN 1 ELSE 0 END AS states, 
a.code as groupsizeno,a.name as groupsizename
FROM b_sizegroup a 
WHERE ISNULL(a.states,0)!=0
";
            return db.Query(sql, new { });
        }

        /// <summary>
        /// Returns the sizes of one size group through b_sizegroups.size_id, with showorder
        /// reported as showindex (0 when NULL). There is no ORDER BY, so callers that need a
        /// sequence must sort by showindex.
        /// </summary>
        public DbArray GetSizeGroupSubs(DbFactory db, string code)
        {
            string sql = @"
SELECT
b.sizeid,ISNULL(b.showorder,0) as showindex
FROM b_sizegroups a inner join b_size b on a.size_id=b.id
WHERE a.code=@code
";
            return db.Query(sql, new { code });
        }

        /// <summary>
        /// Returns tickets whose ids are in the parenthesized list ticket_id, flagged ec_next = 1
        /// and having a known type. ticket_typename is built from the type name, the value rounded
        /// to two decimals and a unit: dtype 2 appends '折' and any other dtype appends '元', so type
        /// A with value 8 and dtype 2 gives 'A8.00折'. useflag is 1 whenever SURE is nonzero. The
        /// three dates are formatted as yyyy-mm-dd hh:mi:ss.
        /// </summary>
        public DbArray GetTicket(DbFactory db, string ticket_id)
        {
            string sql = string.Format(@"
SELECT 
a.ticket_code,
b.name+convert(varchar(20),convert(decimal(18,2),a.value))+CASE b.dtype WHEN 2 THEN '折' ELSE '元' END  as ticket_typename,
CASE ISNULL(a.SURE,0) WHEN 0 THEN 0 ELSE 1 END as useflag,
--(CASE WHEN ISNULL(a.states,0)>=0 THEN 1 ELSE 0 END) as useflag,
a.value as ticket_value,
CONVERT(varchar(100), CAST(a.use_date AS DATETIME), 120) as use_date,
D.depotid AS use_depotid,
a.cr_date as gettime,
e.code as billno,
CONVERT(varchar(100), CAST(a.begdate AS DATETIME), 120) as begdate,
CONVERT(varchar(100), CAST(a.enddate AS DATETIME), 120) as enddate,
c.comment as memo,c.comment as title
FROM vip_ticketsub a LEFT JOIN vip_ticktype b ON a.ticktype_id=b.id
LEFT JOIN vip_ticket c ON a.code=c.id
LEFT JOIN B_DEPOT D ON A.use_depot_id=D.ID
left join u_retail e on a.use_retail_id=e.id
WHERE a.id in {0} 
--and a.states>0
AND ISNULL(a.ec_next,0)=1
AND b.id IS NOT NULL;

", ticket_id);
            return db.Query(sql, new { });
        }

        /// <summary>
        /// Counterpart of GetTicket for one member. It keeps tickets with ec_next 0 or NULL, states
        /// above 0 and an enddate not earlier than today, and adds the depotid of the member's own
        /// depot. Dates are returned unformatted.
        /// </summary>
        public DbArray GetVipUserTickets(DbFactory db, string vipuser_id)
        {
            string sql = @"

SELECT 
a.ticket_code,
b.name+convert(varchar(20),convert(decimal(18,2),a.value))+CASE b.dtype WHEN 2 THEN '折' ELSE '元' END  as ticket_typename,
CASE ISNULL(a.SURE,0) WHEN 0 THEN 0 ELSE 1 END as useflag,
--(CASE WHEN ISNULL(a.states,0)>=0 THEN 1 ELSE 0 END) as useflag,
a.value as ticket_value,
a.use_date,
a.cr_date as gettime,
a.begdate,a.enddate,c.comment as memo,c.comment as title,dpt.depotid
FROM vip_ticketsub a(nolock) LEFT JOIN vip_ticktype b(nolock) ON a.ticktype_id=b.id
LEFT JOIN vip_ticket c(nolock) ON a.code=c.id
left join vip_user v(nolock) on a.vipuser_id=v.id
left join b_depot dpt(nolock) on v.depot_id=dpt.id
WHERE a.vipuser_id=@vipuser_id
AND a.states>0
AND CAST(GETDATE() AS DATE) <= a.enddate
AND ISNULL(A.ec_next,0)=0
--AND NOT EXISTS (SELECT TOP 1 1 FROM vip_ticket C WHERE C.name='线上接口专用券' AND A.code=C.id)  --线上发的券不展示
AND b.id IS NOT NULL;

";
            return db.Query(sql, new { vipuser_id });
        }

        /// <summary>
        /// Pages through confirmed retail bills: SURE above 0, d_type other than 11 (NULL counts as
        /// 0), and sure_date between begdate and enddate inclusive. The depot restriction is
        /// whatever subquery p.GetDepot returns for a.depot_id, wrapped in EXISTS. PrimaryKey is
        /// set to the sort clause sure_date ASC.
        /// </summary>
        public DbPageTable query(DbFactory db, DbPageTable pt, CloudParamEntity p, string begdate, string enddate)
        {
            SqlBuilderEntity sb = new SqlBuilderEntity(db);
            sb.AppendLine(@"
SELECT a.id,a.sure_date
FROM U_RETAIL A
WHERE a.SURE>0 AND ISNULL(A.D_TYPE,0)<>11
AND A.SURE_DATE BETWEEN @begdate AND @enddate ");
            sb.AppendFormat(" AND exists({0})", p.GetDepot(1, "a.depot_id"));
            pt.Sql = sb.SqlValue;
            pt.PrimaryKey = " sure_date ASC";
            return db.PageQuery(pt, new { begdate, enddate });
        }

        /// <summary>
        /// Returns the lines of one retail bill, where code is the bill's internal id. Amount
        /// columns are a unit price times NUMS, so 3 units at s_price 50 give saleamount and
        /// account of 150. kind maps line states 0 or NULL to 1, -1 to 2 and anything else to 3.
        /// paymoney uses fcalcprice times NUMS.
        /// </summary>
        public DbArray GetRetailDetailInfoById(DbFactory db, string code)
        {
            string sql = @"
SELECT 
B.clothingid AS barcode,
A.NUMS AS quantity,
A.x_price AS price,
A.j_cost AS purchaseprice,
A.j_cost*A.NUMS AS purchaseamount,
A.j_price AS baseprice,
A.x_price*A.NUMS AS amount,
A.discount,
A.s_price AS saleprice,
A.s_price*A.NUMS AS saleamount,
A.S_PRICE*A.NUMS AS account,
0 AS exchangepoint,
CASE ISNULL(a.states,0) WHEN 0 THEN 1 WHEN -1 THEN 2 ELSE 3 END AS kind,
A.j_price*A.NUMS AS baseamount,
0 AS pointmoney,
CAST(a.vipcentum AS INT) as point,
0 AS deposit,
0 AS credit,
0 AS present,
0 AS ticketmoney,
A.fcalcprice*A.NUMS AS paymoney,
0 AS minuspoint,
0 AS isoffer,
'' as guideno,
B.styleid AS goodsno,
B.colorid AS colorid,
B.sizeid AS sizeid
FROM U_RETAILSUB A(NOLOCK) INNER JOIN B_CLOTHING B(NOLOCK) ON A.clothing_id=B.ID
WHERE A.CODE =@code
";
            return db.Query(sql, new { code });
        }

        /// <summary>
        /// Lists the employees recorded on one retail bill, with each employee's code as guideno
        /// and the SUMS value from U_RETAILEMP.
        /// </summary>
        public DbArray GetRetailEMPInfoById(DbFactory db, string code)
        {
            string sql = @"
SELECT 
B.code AS guideno,
A.SUMS AS sums
FROM U_RETAILEMP A(NOLOCK) INNER JOIN B_EMPLOYE B(NOLOCK) ON A.EMP_id=B.ID
WHERE A.CODE =@code
";
            return db.Query(sql, new { code });
        }

        /// <summary>
        /// Builds one row per matching member in #data, then fills two aggregated columns from
        /// confirmed U_RETAIL bills. retail_cnt counts the bills, and lastbuy_depot takes the
        /// depotid of the bill ranked first by latest SURE_DATE through ROW_NUMBER. Both columns
        /// start as 0 and '' and are set by LEFT JOIN updates, so members without bills keep those
        /// values. Each temp table is dropped first, so a repeated call on the same connection does
        /// not fail.
        /// </summary>
        public DbArray GetVipuserByIds(DbFactory db, string ids)
        {
            // A member passes only with a mobile of at most 11 characters (a NULL mobile fails
            // this test), positive states, and a home depot with ec_next_set = 1. departmentno
            // prefers the depot of the member's assigned employee and falls back to the member's
            // own depot. depositamount adds balance and waysums: balance 100 and waysums 20 give
            // 120, with realamount 100 and presentamount 20. sex is 1 for '男', 2 for '女' and 0
            // otherwise.
            string sql = string.Format(@"
IF object_id('tempdb..#data')<>0 drop table #data;

SELECT a.id as vipuser_id, a.vipcode,a.vipcode as code,a.name,b.code as viptypecode,
CONVERT(varchar(100),a.st_birthday, 23) as birthday,
a.mobtel as mobile,
a.st_province as province,
a.st_city as city,

ISNULL(c.depotid,'') as cr_departmentno,--开卡门店
ISNULL(m.code,'') as cr_guideno,--开卡导购

(CASE WHEN ISNULL(n.depotid,'') !='' THEN ISNULL(n.depotid,'') ELSE ISNULL(K.depotid,'') END ) as departmentno,--专属门店
ISNULL(e.code,'') as guideno,--专属导购

CONVERT(varchar(100),a.cr_date, 23) as registtime,
CONVERT(varchar(100),a.cr_date, 120) as cr_date,
CONVERT(varchar(100),a.lastbuydate, 120) as lastbuy_date,
CAST('' AS VARCHAR(50)) AS lastbuy_depot,
CAST(0 AS INT) AS retail_cnt,
ISNULL(acc.SPSUMS,0) AS retail_spsums,
ISNULL(acc.SSSUMS,0) AS retail_fcalcsums,
f.vipcode as recommender,
ISNULL(acc.centum,0) AS point,
--0 AS depositamount,
--0 AS realamount,
--0 AS presentamount,
ISNULL(acc.balance,0)+ISNULL(acc.waysums,0) AS depositamount,
ISNULL(acc.balance,0) AS realamount,
ISNULL(acc.waysums,0) AS presentamount,
CASE a.st_sex WHEN '男' THEN 1 WHEN '女' THEN 2 ELSE 0 END AS sex
INTO #data
FROM vip_user a (NOLOCK) 
LEFT JOIN vip_type b (NOLOCK) on a.viptype_id=b.id
LEFT JOIN b_depot c (NOLOCK) on a.cr_depot_id=c.id
LEFT JOIN b_employe e (NOLOCK) on a.employe_id=e.id
LEFT JOIN vip_user f (NOLOCK) on a.expvip_id=f.id
LEFT JOIN vip_account acc (NOLOCK) on a.id=acc.vipuser_id
LEFT JOIN b_employe m(NOLOCK) ON A.CR_EMP_ID=m.ID 
LEFT JOIN b_depot n (NOLOCK) on e.depot_id=n.id
left join b_depot K (NOLOCK) on A.depot_id=K.id
WHERE a.id IN {0}
AND LEN(a.mobtel)<=11
AND ISNULL(a.states,0)>0
AND ISNULL(k.ec_next_set, 0)=1

--累计消费次数
IF object_id('tempdb..#data_retail1')<>0 drop table #data_retail1;
SELECT VIPUSER_ID,COUNT(1) AS RETAIL_CNT INTO #data_retail1
FROM U_RETAIL A(NOLOCK)
WHERE A.SURE>0
AND A.VIPUSER_ID IN(SELECT AA.VIPUSER_ID FROM #data AA)
GROUP BY A.VIPUSER_ID

--最近消费门店
IF object_id('tempdb..#data_retail2')<>0 drop table #data_retail2;
SELECT AA.VIPUSER_ID,BB.DEPOTID
INTO #data_retail2
FROM(
    SELECT A.VIPUSER_ID,A.DEPOT_ID,ROW_NUMBER() OVER(PARTITION BY A.VIPUSER_ID ORDER BY A.SURE_DATE DESC) AS XUHAO 
    FROM U_RETAIL A(NOLOCK)
    WHERE A.SURE>0
    AND A.VIPUSER_ID IN(SELECT AA.VIPUSER_ID FROM #data AA)
) AA LEFT JOIN B_DEPOT BB(NOLOCK) ON AA.DEPOT_ID=BB.ID
WHERE AA.XUHAO=1

UPDATE A SET A.RETAIL_CNT=ISNULL(B.RETAIL_CNT,0) FROM #data A LEFT JOIN #data_retail1 B ON A.VIPUSER_ID=B.VIPUSER_ID;
UPDATE A SET A.LASTBUY_DEPOT=ISNULL(B.DEPOTID,'') FROM #data A LEFT JOIN #data_retail2 B ON A.VIPUSER_ID=B.VIPUSER_ID;

SELECT * FROM #data;

", ids);
            return db.Query(sql, new { });
        }

        /// <summary>
        /// Uses the same projection and aggregation as GetVipuserByIds, but selects members by
        /// by_edit_states, with NULL treated as -1; passing -1 therefore also picks members never
        /// flagged. Its temp tables have their own names.
        /// </summary>
        public DbArray GetVipuserByEditState(DbFactory db, int by_edit_states)
        {
            string sql = @"
IF object_id('tempdb..#vip_data_edit')<>0 drop table #vip_data_edit;

SELECT a.id as vipuser_id, a.vipcode,a.vipcode as code,a.name,b.code as viptypecode,
CONVERT(varchar(100),a.st_birthday, 23) as birthday,
a.mobtel as mobile,
a.st_province as province,
a.st_city as city,

ISNULL(c.depotid,'') as cr_departmentno,--开卡门店
ISNULL(m.code,'') as cr_guideno,--开卡导购

(CASE WHEN ISNULL(n.depotid,'') !='' THEN ISNULL(n.depotid,'') ELSE ISNULL(K.depotid,'') END ) as departmentno,--专属门店
ISNULL(e.code,'') as guideno,--专属导购

CONVERT(varchar(100),a.cr_date, 23) as registtime,
CONVERT(varchar(100),a.cr_date, 120) as cr_date,
CONVERT(varchar(100),a.lastbuydate, 120) as lastbuy_date,
CAST('' AS VARCHAR(50)) AS lastbuy_depot,
CAST(0 AS INT) AS retail_cnt,
ISNULL(acc.SPSUMS,0) AS retail_spsums,
ISNULL(acc.SSSUMS,0) AS retail_fcalcsums,
f.vipcode as recommender,
ISNULL(acc.centum,0) AS point,
--0 AS depositamount,
--0 AS realamount,
--0 AS presentamount,
ISNULL(acc.balance,0)+ISNULL(acc.waysums,0) AS depositamount,
ISNULL(acc.balance,0) AS realamount,
ISNULL(acc.waysums,0) AS presentamount,
CASE a.st_sex WHEN '男' THEN 1 WHEN '女' THEN 2 ELSE 0 END AS sex
INTO #vip_data_edit
FROM vip_user a (NOLOCK) 
    LEFT JOIN vip_type b (NOLOCK) on a.viptype_id=b.id
    LEFT JOIN b_depot c (NOLOCK) on a.cr_depot_id=c.id
    LEFT JOIN b_employe e (NOLOCK) on a.employe_id=e.id
    LEFT JOIN vip_user f (NOLOCK) on a.expvip_id=f.id
    LEFT JOIN vip_account acc (NOLOCK) on a.id=acc.vipuser_id
    LEFT JOIN b_employe m(NOLOCK) ON A.CR_EMP_ID=m.ID 
    LEFT JOIN b_depot n (NOLOCK) on e.depot_id=n.id
    left join b_depot K (NOLOCK) on A.depot_id=K.id

WHERE ISNULL(a.by_edit_states,-1)=@by_edit_states
AND LEN(a.mobtel)<=11
AND ISNULL(a.states,0)>0
AND ISNULL(k.ec_next_set, 0)=1

--累计消费次数
IF object_id('tempdb..#vip_data_edit_retail1')<>0 drop table #vip_data_edit_retail1;
SELECT VIPUSER_ID,COUNT(1) AS RETAIL_CNT INTO #vip_data_edit_retail1
FROM U_RETAIL A(NOLOCK)
WHERE A.SURE>0
AND A.VIPUSER_ID IN(SELECT AA.VIPUSER_ID FROM #vip_data_edit AA)
GROUP BY A.VIPUSER_ID

--最近消费门店
IF object_id('tempdb..#vip_data_edit_retail2')<>0 drop table #vip_data_edit_retail2;
SELECT AA.VIPUSER_ID,BB.DEPOTID
INTO #vip_data_edit_retail2
FROM(
    SELECT A.VIPUSER_ID,A.DEPOT_ID,ROW_NUMBER() OVER(PARTITION BY A.VIPUSER_ID ORDER BY A.SURE_DATE DESC) AS XUHAO 
    FROM U_RETAIL A(NOLOCK)
    WHERE A.SURE>0
    AND A.VIPUSER_ID IN(SELECT AA.VIPUSER_ID FROM #vip_data_edit AA)
) AA LEFT JOIN B_DEPOT BB(NOLOCK) ON AA.DEPOT_ID=BB.ID
WHERE AA.XUHAO=1

UPDATE A SET A.RETAIL_CNT=ISNULL(B.RETAIL_CNT,0) FROM #vip_data_edit A LEFT JOIN #vip_data_edit_retail1 B ON A.VIPUSER_ID=B.VIPUSER_ID;
UPDATE A SET A.LASTBUY_DEPOT=ISNULL(B.DEPOTID,'') FROM #vip_data_edit A LEFT JOIN #vip_data_edit_retail2 B ON A.VIPUSER_ID=B.VIPUSER_ID;

SELECT * FROM #vip_data_edit;
";
            return db.Query(sql, new { by_edit_states });
        }

        /// <summary>
        /// Sets by_edit_states on every member matching both vipcode and mobtel, so data must
        /// expose by_edit_states, vipcode and mobtel. Several members sharing that pair are all
        /// updated.
        /// </summary>
        public void edit_by_edit_states(DbFactory db, object data)
        {
            db.Execute("UPDATE vip_user SET by_edit_states=@by_edit_states WHERE vipcode =@vipcode and mobtel=@mobtel ", data);
        }

        /// <summary>
        /// Resolves the storage seat of each barcode of the styles in ids, per depot. Color-level
        /// settings from b_seatstylec win: style-level rows from b_seatstyle are added only for
        /// depot and style pairs with no color-level row whose seat_id is above 0. In both parts a
        /// missing sub row falls back to defseat_id.
        /// </summary>
        public DbArray GetDepotStyleSeatByIds(DbFactory db, string ids)
        {
            // UNION and DISTINCT remove duplicate depot, barcode and seat triples. The final
            // filter needs both the depot and the style flagged ec_next_set = 1. A barcode with no
            // seat setting gets a NULL depot from the LEFT JOIN, so that filter drops it.
            string sql = string.Format(@"
--款色仓位
IF OBJECT_ID(N'tempdb.dbo.#data_styc') IS NOT NULL DROP TABLE #data_styc;
select a.depot_id,a.style_id,clo.clothingid,isnull(b.seat_id,a.defseat_id) as seat_id
into #data_styc
from b_clothing clo(nolock)
left join b_seatstylec a(nolock) on clo.style_id=a.style_id and clo.color_id=a.color_id
left join b_seatstylecsub b(nolock) ON a.id = b.code 
where clo.style_id in {0}

--款式仓位
IF OBJECT_ID(N'tempdb.dbo.#data_sty') IS NOT NULL DROP TABLE #data_sty;
select a.depot_id,a.style_id,clo.clothingid,isnull(b.seat_id,a.defseat_id) as seat_id
into #data_sty
from b_clothing clo(nolock)
left join b_seatstyle a(nolock) on clo.style_id=a.style_id
left join b_seatstylesub b(nolock) ON a.id = b.code 
where clo.style_id in {0}
and not exists(select 1 from #data_styc aa where aa.depot_id=a.depot_id and aa.style_id=a.style_id and aa.seat_id>0)

select distinct b.depotid,a.clothingid,c.seatid
from 
(
    select * from #data_styc
    union
    select * from #data_sty
)a 
left join b_depot b(nolock) on a.depot_id=b.id
left join b_seat c(nolock) on a.seat_id=c.id
left join b_style d(nolock) on a.style_id=d.id
where isnull(b.ec_next_set,0)=1 and isnull(d.ec_next_set,0)=1

", ids);
            return db.Query(sql, new { });
        }

        /// <summary>
        /// Returns the ids of members whose home depot is depot_id, provided that depot has
        /// ec_next_set = 1 and the member's mobile is at most 11 characters.
        /// </summary>
        public DbArray GetDepotVip(DbFactory db, string depot_id)
        {
            string sql = @"
SELECT 
a.id
FROM vip_user a (NOLOCK) 
LEFT JOIN b_depot b (nolock) on a.depot_id=b.id
WHERE a.depot_id=@depot_id
AND LEN(a.mobtel)<=11
AND ISNULL(b.ec_next_set, 0)=1
";
            return db.Query(sql, new { depot_id });
        }

        /// <summary>
        /// Builds the header rows of the retail bills in ids into #TMP_MAIN, skipping d_type 11 and
        /// depots flagged no_retail_next. When ignore_st_wl is true, a bill is also skipped if any
        /// line belongs to a style with st_wl = 1; otherwise filter is empty and {1} adds nothing.
        /// ids is reused in every IN clause of the batch.
        /// </summary>
        public DbArray GetRetailMainInfoByIds(DbFactory db, string ids, bool ignore_st_wl)
        {
            string filter = ignore_st_wl ? " and not exists(select 1 from u_retailsub aa(nolock) left join b_clothing bb(nolock) on aa.clothing_id=bb.id left join b_style cc(nolock) on bb.style_id=cc.id where aa.code=a.id and isnull(cc.st_wl,0)=1) " : "";
            // kind is 3 when BACK = 1 and 1 otherwise; source is 6 for d_type 15 and 1 otherwise.
            // discount divides spsums by jpsums, with a zero jpsums turned into NULL and then 0,
            // so 80 over 100 gives 0.8. point, paymoney and cashpay are then replaced by sums over
            // the bill's lines, and bills without lines get 0.
            string sql = string.Format(@"

--主数据
IF OBJECT_ID(N'tempdb.dbo.#TMP_MAIN') IS NOT NULL DROP TABLE #TMP_MAIN;
SELECT 
A.ID AS id,
A.STATES AS submitflag,
A.CODE AS billno,
CONVERT(varchar(100), CAST(A.sure_date AS DATETIME), 120) AS saledate,
CASE WHEN ISNULL(A.BACK,0)=1 THEN 3 ELSE 1 END AS kind,
B.mobtel AS vipcode,
C.depotid AS deptcode,
ISNULL(A.znums,0) AS quantity,
ISNULL(A.jpsums,0) AS baseamount,
ISNULL(A.jcsums,0) AS purchaseamount,
ISNULL(a.xpsums,0) AS totalamount,
ISNULL(A.yhsums,0) AS salediscount,
CAST(0 AS DECIMAL(18,6)) AS totaldiscount,
ISNULL(CAST(A.spsums/CASE WHEN A.jpsums=0 THEN NULL ELSE A.jpsums END AS DECIMAL(18,6)),0) discount,

CAST(0 AS DECIMAL(18,6)) AS deposit,
CAST(0 AS DECIMAL(18,6)) AS credit,
CAST(0 AS DECIMAL(18,6)) AS present,

--ISNULL(A.vip_balance,0)+ISNULL(A.vip_waysums,0) AS deposit,
--ISNULL(A.vip_balance,0) AS credit,
--ISNULL(A.vip_waysums,0) AS present,

CAST(0 AS DECIMAL(18,6)) AS pointmoney,
CAST(0 AS DECIMAL(18,6)) AS ticketmoney,
ISNULL(a.spsums,0) AS account,
CAST(0 AS INT) AS point,
CAST('' AS VARCHAR(5000)) AS ticketno,
A.cr_name AS username,
CASE WHEN A.d_type=15 THEN 6 ELSE 1 END AS source,
A.comment as memo,
CONVERT(varchar(100), CAST(A.cr_date AS DATETIME), 120) AS createtime,
A.CR_NAME AS creator,
CONVERT(varchar(100), CAST(A.update_date AS DATETIME), 120) AS modifytime,
A.update_name AS modifier,
CAST(ISNULL(A.dk_centum,0)AS INT) AS minuspoint,
CAST(0 AS INT) AS exchangepoint,
CAST(0 AS INT) AS pointrate,
ISNULL(a.spsums,0) AS totalsaleamount,
CAST('' AS VARCHAR(8000)) AS promotions,
CAST(2 AS INT) AS guidemanner,
CAST(1 AS INT) AS paytype,
ISNULL(a.fcalcsums,0) AS paymoney,
sure_name AS submitname,
CONVERT(varchar(100), CAST(A.SURE_DATE AS DATETIME), 120) AS submittime,
0 AS otherpay,
ISNULL(a.fcalcsums,0) AS cashpay,
0 AS bankcardpay,
0 AS wechatpay,
0 AS alipay
INTO #TMP_MAIN
FROM U_RETAIL A(NOLOCK) 
LEFT JOIN VIP_USER B(NOLOCK) ON A.vipuser_id=B.ID
LEFT JOIN B_DEPOT C(NOLOCK) ON A.depot_id=C.ID
WHERE A.ID IN {0}
AND A.d_type<>11
AND ISNULL(C.no_retail_next,0)=0
{1}

--本单积分 实销
IF OBJECT_ID(N'tempdb.dbo.#TMP_VIPCENTUM') IS NOT NULL DROP TABLE #TMP_VIPCENTUM;
SELECT A.CODE,CAST(SUM(A.vipcentum) AS INT) AS vipcentum,SUM(A.fcalcprice*A.NUMS) AS fcalcsums
INTO #TMP_VIPCENTUM 
FROM u_retailsub A(NOLOCK) 
WHERE A.CODE IN {0}
GROUP BY A.CODE

UPDATE A 
SET A.point=ISNULL(b.vipcentum,0),A.paymoney=ISNULL(b.fcalcsums,0),A.cashpay=ISNULL(b.fcalcsums,0)
FROM #TMP_MAIN A 
LEFT JOIN #TMP_VIPCENTUM B ON A.id=b.code;

--收款方式
IF OBJECT_ID(N'tempdb.dbo.#TMP_SKFS') IS NOT NULL DROP TABLE #TMP_SKFS;
SELECT A.CODE,A.skfs_id,A.sums,A.byfcalc INTO #TMP_SKFS FROM U_RETAILSKFS A(NOLOCK) 
WHERE A.CODE IN {0}

--更新：抹零、积分支付金额、券支付金额
UPDATE A 
SET A.totaldiscount=ISNULL(B.SUMS_2011,0.00),
A.pointmoney=ISNULL(B.SUMS_2010,0.00),
A.ticketmoney=ISNULL(B.SUMS_2007,0.00)
FROM #TMP_MAIN A 
LEFT JOIN 
(
    SELECT AA.CODE,
    CAST(SUM(CASE WHEN AA.skfs_id='2011' THEN AA.sums ELSE 0 END) AS DECIMAL(18,6)) AS SUMS_2011,
    CAST(SUM(CASE WHEN AA.skfs_id='2010' THEN AA.sums ELSE 0 END) AS DECIMAL(18,6)) AS SUMS_2010,
    CAST(SUM(CASE WHEN AA.skfs_id='2007' THEN AA.sums ELSE 0 END) AS DECIMAL(18,6)) AS SUMS_2007
    FROM #TMP_SKFS AA
    GROUP BY AA.CODE
)B ON A.id=b.code

--更新：现金=现金-计算实销的收款方式(非2001)
--UPDATE A 
--SET A.cashpay=ISNULL(A.cashpay,0)-ISNULL(B.SUMS,0)
--FROM #TMP_MAIN A 
--LEFT JOIN 
--(
--    SELECT AA.CODE,CAST(SUM(AA.sums) AS DECIMAL(18,6)) AS SUMS
--    FROM #TMP_SKFS AA
--    WHERE AA.skfs_id!='2001' AND AA.byfcalc=1
--   GROUP BY AA.CODE
--)B ON A.id=b.code

--促销
IF OBJECT_ID(N'tempdb.dbo.#TMP_CX') IS NOT NULL DROP TABLE #TMP_CX;
SELECT A.CODE,B.sales_name INTO #TMP_CX FROM u_retailsalespro A(NOLOCK) LEFT JOIN u_salespro B(NOLOCK) ON A.salespro_id=B.ID
WHERE A.CODE IN {0}

--更新：促销
UPDATE A 
SET A.promotions=b.sales_name
FROM #TMP_MAIN A 
LEFT JOIN 
(
    SELECT AA.CODE,AA.sales_name
    FROM #TMP_CX AA
)B ON A.id=b.code


--获取券明细
IF OBJECT_ID(N'tempdb.dbo.#TMP_retailticket') IS NOT NULL DROP TABLE #TMP_retailticket;
IF OBJECT_ID(N'tempdb.dbo.#TMP_retailticketSum') IS NOT NULL DROP TABLE #TMP_retailticketSum;

SELECT
    a.code,
    B.ticket_code
INTO #TMP_retailticket
FROM  dbo.view_u_retailticket A
      INNER JOIN view_vip_ticketsub B ON A.ticket_id = B.id
WHERE A.code IN {0}
and exists(select 1 from view_vip_ticktype t where b.ticktype_id=t.id and t.name in ('NEXT现金券','NEXT折扣券'))   --只同步next对接的券

--SELECT * FROM #TMP_retailticket;

SELECT
    A.code ,
    STUFF(( SELECT
                 ','+convert(VARCHAR(5000), b.ticket_code)
            FROM
                #TMP_retailticket B
            WHERE
                B.code = A.code
          FOR
            XML PATH('') ), 1, 1, '') AS 'ticket_code'
INTO #TMP_retailticketSum
FROM
    #TMP_retailticket A
GROUP BY
     A.code 
ORDER BY
    A.code ;
    
--SELECT * FROM #TMP_retailticketSum;  

--更新：券明细
UPDATE A SET A.ticketno=B.ticket_code
FROM #TMP_MAIN A LEFT JOIN #TMP_retailticketSum B ON A.ID=B.code;

SELECT * FROM #TMP_MAIN
", ids, filter);
            // totaldiscount, pointmoney and ticketmoney take the summed payment rows with skfs_id
            // '2011', '2010' and '2007'. promotions gets a single sales name even when a bill has
            // several, and NULL when it has none. ticketno joins the codes of tickets of the two
            // named ticket types with commas, where STUFF strips the leading comma so T1 and T2
            // give 'T1,T2'; bills without such tickets get NULL.
            return db.Query(sql, new { });
        }

        /// <summary>
        /// Returns stock of depot_id for the barcodes in ids, only where a b_stock row exists. The
        /// depot needs states 1, ec_next_set 1 and ec_next_stock 1 or NULL, and the style needs
        /// ec_next_set 1. total_quantity sums p_num from b_stock_share for the barcode, multiplies
        /// it by rate and casts to int, which truncates: a sum of 7 at rate 0.5 gives 3.
        /// </summary>
        public DbArray GetStockByIds2(DbFactory db, decimal rate, string depot_id, string ids)
        {
            string sql = string.Format(@"
SELECT b.depotid,c.clothingid,d.styleid,e.colorid,f.sizeid,a.k_num,a.p_num,a.zt_num,d.x_price,
(
    SELECT CAST(SUM(aa.p_num)*{1} AS INT)
    FROM b_stock_share aa (nolock) 
    WHERE aa.clothing_id=a.clothing_id 
) as total_quantity
FROM b_stock a (NOLOCK) 
LEFT JOIN b_depot b (NOLOCK) ON a.depot_id=b.id
LEFT JOIN b_clothing c (NOLOCK) ON a.clothing_id=c.id
LEFT JOIN b_style d (NOLOCK) ON c.style_id=d.id
LEFT JOIN b_color e (NOLOCK) ON c.color_id=e.id
LEFT JOIN b_size f (NOLOCK) ON c.size_id=f.id
WHERE
a.depot_id=@depot_id 
AND b.states=1
AND a.clothing_id IN {0}
AND ISNULL(b.ec_next_set, 0)=1
AND ISNULL(B.EC_NEXT_STOCK,1)=1
AND ISNULL(d.ec_next_set, 0)=1
", ids, rate);
            return db.Query(sql, new { depot_id });
        }

        /// <summary>
        /// Starts from b_clothing and joins the depot on 1=1 before filtering it to depot_id, so
        /// each requested barcode yields a row even without stock, with quantities of 0.
        /// total_quantity sums p_num over every qualifying depot, times rate, truncated to int, and
        /// is 0 when no rows exist.
        /// </summary>
        public DbArray GetStockByIdsByPnum(DbFactory db, decimal rate, string depot_id, string ids)
        {
            string sql = string.Format(@"
SELECT b.depotid,c.clothingid,d.styleid,e.colorid,f.sizeid,
ISNULL(a.k_num,0) AS k_num,
ISNULL(a.p_num,0) AS p_num,
ISNULL(a.zt_num,0) AS zt_num,
d.x_price,
(
    SELECT ISNULL(CAST(SUM(aa.p_num)*{1} AS INT),0)
    FROM b_stock aa (nolock) 
    WHERE aa.clothing_id=c.id
    AND EXISTS(SELECT 1 FROM b_depot bb WHERE aa.depot_id=bb.id AND ISNULL(bb.ec_next_set,0)=1 AND ISNULL(bb.ec_next_stock,1)=1)
) as total_quantity
FROM 
b_clothing c (NOLOCK)
LEFT JOIN b_depot b (NOLOCK) on 1=1
LEFT JOIN b_stock a (NOLOCK) on(a.depot_id=b.id and a.clothing_id=c.id)
LEFT JOIN b_style d (NOLOCK) ON c.style_id=d.id
LEFT JOIN b_color e (NOLOCK) ON c.color_id=e.id
LEFT JOIN b_size f (NOLOCK) ON c.size_id=f.id
WHERE
b.id=@depot_id
AND b.states=1
AND c.id IN {0}
AND ISNULL(b.ec_next_set, 0)=1
AND ISNULL(B.EC_NEXT_STOCK,1)=1
AND ISNULL(d.ec_next_set, 0)=1

", ids, rate);
            return db.Query(sql, new { depot_id });
        }

        /// <summary>
        /// Identical to GetStockByIdsByPnum except that total_quantity sums k_num. For example,
        /// k_num totals of 4 and 6 at rate 0.8 give CAST(8.0 AS INT) = 8.
        /// </summary>
        public DbArray GetStockByIds(DbFactory db, decimal rate, string depot_id, string ids)
        {
            string sql = string.Format(@"
SELECT b.depotid,c.clothingid,d.styleid,e.colorid,f.sizeid,
ISNULL(a.k_num,0) AS k_num,
ISNULL(a.p_num,0) AS p_num,
ISNULL(a.zt_num,0) AS zt_num,
d.x_price,
(
    SELECT ISNULL(CAST(SUM(aa.k_num)*{1} AS INT),0)
    FROM b_stock aa (nolock) 
    WHERE aa.clothing_id=c.id
    AND EXISTS(SELECT 1 FROM b_depot bb WHERE aa.depot_id=bb.id AND ISNULL(bb.ec_next_set,0)=1 AND ISNULL(bb.ec_next_stock,1)=1)
) as total_quantity
FROM 
b_clothing c (NOLOCK)
LEFT JOIN b_depot b (NOLOCK) on 1=1
LEFT JOIN b_stock a (NOLOCK) on(a.depot_id=b.id and a.clothing_id=c.id)
LEFT JOIN b_style d (NOLOCK) ON c.style_id=d.id
LEFT JOIN b_color e (NOLOCK) ON c.color_id=e.id
LEFT JOIN b_size f (NOLOCK) ON c.size_id=f.id
WHERE
b.id=@depot_id
AND b.states=1
AND c.id IN {0}
AND ISNULL(b.ec_next_set, 0)=1
AND ISNULL(B.EC_NEXT_STOCK,1)=1
AND ISNULL(d.ec_next_set, 0)=1

", ids, rate);
            return db.Query(sql, new { depot_id });
        }

        /// <summary>
        /// Finds one depot by its depotid code or its internal id, so p must supply both depotid
        /// and id. The INNER JOIN drops depots whose d_type is missing from view_dptype.
        /// </summary>
        public DbObject getDepotInfo(DbFactory db, object p)
        {
            string sql = @"SELECT
                                A.[depotid],
                                A.[s_name],
                                A.[d_type],
                                B.[typename]
                            FROM
                                [dbo].[b_depot] A
                                INNER JOIN [dbo].[view_dptype] B ON A.[d_type] = B.[d_type]
                            WHERE
                                (A.[depotid] =@depotid or A.id=@id ) ";
            return db.QueryItem(sql, p);
        }

        /// <summary>
        /// Returns one row whose stylist column joins the distinct styleid values with commas. It
        /// covers styles with states 1 and a by_notbi_sync equal to p's by_notbi_sync, where NULL
        /// counts as 0. The column is NULL when nothing matches.
        /// </summary>
        public DbObject getNotBIStyInfo(DbFactory db, object p)
        {
            string sql = " SELECT STUFF((SELECT ','+B.[styleid] from (SELECT distinct [styleid] from [b_style] A WHERE ISNULL(a.[states],0)=1 and ISNULL(a.by_notbi_sync,0)=@by_notbi_sync ) B FOR xml PATH('')), 1, 1, '') as stylist ";
            return db.QueryItem(sql, p);
        }

        /// <summary>
        /// Reads one sell bill by id, adding exp_name and exp_number from u_logistics and the
        /// depotid of setdepot_id. The INNER JOIN returns nothing when that depot is missing, while
        /// missing logistics only leave NULLs.
        /// </summary>
        public DbObject Getsell(DbBase db, string id)
        {
            return db.QueryItem(@"
                            SELECT   a.code,a.bill,a.d_type,b.exp_name,b.exp_number,c.depotid,a.sure_name,a.getstates
                            FROM dbo.u_sell a
                            LEFT JOIN dbo.u_logistics b ON a.id=b.code 
                            INNER JOIN dbo.b_depot c ON a.setdepot_id=c.id
                            WHERE a.id=@id", new { id });
        }

        /// <summary>
        /// Lists the lines of one sell bill, where code is the bill id, with each barcode's style,
        /// color and size codes and the quantity.
        /// </summary>
        public DbArray Getsellsub(DbBase db, string code)
        {
            return db.Query(@"
                            SELECT b.styleid,b.clothingid,b.colorid,b.sizeid,a.nums FROM dbo.u_sellsub a
                            LEFT JOIN dbo.b_clothing b ON a.clothing_id = b.id
                            WHERE a.code=@code", new { code });
        }

        /// <summary>
        /// Lists styles with states 1 and st_ec2 1, ordered by styleid; the text has no parameters,
        /// so null is passed.
        /// </summary>
        public DbArray GetVsetStyleList(DbBase db)
        {
            string sql = @"SELECT
                                styleid ,
                                s_name ,
                                st_dl ,
                                st_xl ,
                                isnull(j_price,0) AS j_price ,
                                isnull(x_price,0) AS x_price ,
                                isnull(st_ec2,0) as st_ec2,
                                isnull(a.image_url,'') as image_url
                            FROM
                                [dbo].[b_style] A
                            WHERE
                                ISNULL(A.[states], 0) = 1 AND ISNULL(A.[st_ec2], 0) = 1
                            order by styleid ";
            return db.Query(sql, null);
        }

        /// <summary>
        /// Lists depots with states 1 and ec_vs_set 1 that have a merchant and a view_dptype type,
        /// ordered by merchant, then depot.
        /// </summary>
        public DbArray GetVsetDepotList(DbBase db)
        {
            string sql = @"
SELECT
         a.depotid ,
         a.helpid,
         a.s_name,
         b.merchantid ,
         b.s_name AS merchant_name ,
         c.typename,
         a.st_area,
         a.st_province,
         a.st_city,
         a.st_district,
         a.st_add,
         a.st_lx_name,
         a.st_phone,
         a.st_tel,
         a.st_longitude,
         a.st_latitude,
         ISNULL(A.ec_vs_set, 0) AS ec_vs_set
FROM     b_depot a
         LEFT JOIN b_merchant b ON a.merchant_id = b.id
         LEFT JOIN view_dptype c ON a.d_type = c.d_type
         LEFT JOIN dbo.b_depot_params d ON a.id = d.depot_id
WHERE    b.id IS NOT NULL AND c.d_type IS NOT NULL AND ISNULL(a.states,0)=1
AND ISNULL(A.ec_vs_set, 0)=1
ORDER BY b.merchantid ,
         a.depotid;
";
            return db.Query(sql, null);
        }

        /// <summary>
        /// Like GetVsetDepotList but keyed on ec_next_set. Unlike GetNextDepotListByIds, it
        /// requires states to be exactly 1 and reports the depot's own type without the st_take
        /// mapping.
        /// </summary>
        public DbArray GetNextDepotList(DbBase db)
        {
            string sql = @"
SELECT
         a.depotid ,
         a.helpid,
         a.s_name,
         b.merchantid ,
         b.s_name AS merchant_name ,
         a.d_type,
         c.typename,
         a.st_area,
         a.st_province,
         a.st_city,
         a.st_district,
         a.st_add,
         a.st_lx_name,
         a.st_phone,
         a.st_tel,
         a.st_longitude,
         a.st_latitude,
         ISNULL(A.ec_next_set, 0) AS ec_next_set
FROM     b_depot a
         LEFT JOIN b_merchant b ON a.merchant_id = b.id
         LEFT JOIN view_dptype c ON a.d_type = c.d_type
         LEFT JOIN dbo.b_depot_params d ON a.id = d.depot_id
WHERE    b.id IS NOT NULL AND c.d_type IS NOT NULL AND ISNULL(a.states,0)=1
AND ISNULL(A.ec_next_set, 0)=1
ORDER BY b.merchantid ,
         a.depotid;
";
            return db.Query(sql, null);
        }

        public void AddLog(DbFactory db, object p)
        {
            db.Insert("API_LogMsg", p);
        }

        /// <summary>
        /// Sets ec_vs_set to 1 for one employee; edit_ec_next_set below does the same for
        /// ec_next_set. Neither method ever clears the flag.
        /// </summary>
        public void edit_ec_vs_set(DbFactory db, string id)
        {
            db.Execute("UPDATE b_employe SET ec_vs_set=1 WHERE id=@id ", new { id });
        }

        public void edit_ec_next_set(DbFactory db, string id)
        {
            db.Execute("UPDATE b_employe SET ec_next_set=1 WHERE id=@id ", new { id });
        }

        /// <summary>
        /// Uses the same configured lookup fields as GetNextStyleListByIds but requires states
        /// exactly 1 and returns fewer columns. A null or empty styleid returns all matching
        /// styles; otherwise only that styleid is returned. Results are ordered by styleid.
        /// </summary>
        public DbArray GetNextStyleList(DbBase db, string styleid, DbObject obj_dl, DbObject obj_xl, DbObject obj_bz, DbObject obj_spmd)
        {
            string dlField = obj_dl["filed"].ToString();
            string dlCode = obj_dl["code"].ToString();
            string xlField = obj_xl["filed"].ToString();
            string xlCode = obj_xl["code"].ToString();
            string bzField = obj_bz["filed"].ToString();
            string bzCode = obj_bz["code"].ToString();
            string labelField = obj_spmd["filed"].ToString();
            string sql = @"
SELECT
         A.styleid ,
         A.s_name ,
         B.lookid AS goodstypecode ,
         A." + dlField + @" as goodstype,
         C.lookid AS subgoodstypecode ,
         A." + xlField + @" as subgoodstype,
         F.lookid AS xlgoodstypecode ,
         A." + bzField + @" as xlgoodstype,
         ISNULL(A.j_price, 0) AS j_price ,
         ISNULL(A.x_price, 0) AS x_price ,
         ISNULL(A.ec_next_set, 0) AS ec_next_set ,
         ISNULL(A.image_url, '') AS image_url,
A." + labelField + @" as style_label,
A.st_year as goodsyear,
A.st_month as goodsseason,
D.lookid AS goodsseasonno,
CASE WHEN A.st_year IS NULL THEN 0 ELSE 1 END AS showyear,
CASE WHEN A.st_month IS NULL THEN 0 ELSE 1 END AS showseason,
1 AS showcolor,
1 AS showsize,
0 AS showpattern
FROM     [dbo].[b_style] A
         LEFT JOIN dbo.b_looksub B ON A." + dlField + @" = B.name AND B.code = @dl_code
         LEFT JOIN dbo.b_looksub C ON A." + xlField + @" = C.name AND C.code = @xl_code
         LEFT JOIN dbo.b_looksub F ON A." + bzField + @" = F.name AND F.code = @bz_code
         LEFT JOIN dbo.b_looksub D ON A.st_month=D.name AND D.code='1002'
WHERE    ISNULL(A.[states], 0) = 1 
AND ISNULL(A.[ec_next_set], 0) = 1 
";
            if (!string.IsNullOrEmpty(styleid))
            {
                sql += " AND A.styleid = @styleid ";
            }
            sql += " ORDER BY A.styleid ";
            return db.Query(sql, new { styleid, dl_code = dlCode, xl_code = xlCode, bz_code = bzCode });
        }

        /// <summary>
        /// Reads one order with all u_order columns plus its depot's merchant_id; the INNER JOIN
        /// returns nothing if the depot is missing.
        /// </summary>
        public DbObject GetOrder(DbFactory db, string order_id)
        {
            string sql = "select a.*,b.merchant_id from u_order a inner join b_depot b(nolock) on a.depot_id=b.id where a.id=@order_id";
            return db.QueryItem(sql, new { order_id });
        }

        /// <summary>
        /// Reads the out-stock header linked to order_id and adds the depot's depotid.
        /// </summary>
        public DbObject GetOutStockOrder(DbFactory db, string order_id)
        {
            string sql = "select a.*,b.depotid from u_orderoutstock a inner join b_depot b(nolock) on a.depot_id=b.id where a.order_id=@order_id";
            return db.QueryItem(sql, new { order_id });
        }

        /// <summary>
        /// Groups one out-stock bill's lines by barcode. s_price is total spsums over total nums,
        /// and discount is s_price over the lowest x_price; NULLIF turns a zero divisor into NULL.
        /// Lines of 2 at 100 selling for 160 and 1 at 100 for 70 give nums 3, spsums 230, s_price
        /// about 76.67 and discount about 0.767.
        /// </summary>
        public DbArray QueryOutStockOrderSub(DbFactory db, string code)
        {
            string sql = @"

IF OBJECT_ID(N'tempdb.dbo.#data') IS NOT NULL DROP TABLE #data;

select b.clothingid,sum(a.nums) as nums,min(a.x_price) as x_price,
sum(a.x_price*a.nums) as xpsums,CAST(0 AS DECIMAL(18,6)) as s_price,
sum(a.s_price*a.nums) as spsums,CAST(0 AS DECIMAL(18,6)) as discount
into #data
from u_orderoutstocksub a inner join b_clothing b(nolock) on a.clothing_id=b.id
where a.code=@code
group by b.clothingid

update a set a.s_price=a.spsums/NULLIF(a.nums,0) from #data a;
update a set a.discount=a.s_price/NULLIF(a.x_price,0) from #data a;

select * from #data;

";
            return db.Query(sql, new { code });
        }

        public void Add(DbFactory db, object data)
        {
            db.Insert("u_orderoutstock", data);
        }

        public void AddInventory(DbFactory db, object data)
        {
            db.Insert("u_inventory", data);
        }

        /// <summary>
        /// Copies order lines flagged by_stock_out = 1 into inventory bill code. It first inserts
        /// one u_inventorystyle row per style with summed nums, then one u_inventorysub row per
        /// barcode. The second insert needs the first, because it finds the new style row id by
        /// style and code. discount is 1, s_price equals x_price and boxid is 'L00001'.
        /// </summary>
        public void AddInventoryStySub(DbFactory db, string code, string order_id)
        {
            string sql = @"
insert into u_inventorystyle(id,code,boxid,style_id,nums,j_cost,j_price,x_price,discount,s_price)
select dbo.func_newid(),@code,'L00001',b.style_id,SUM(a.nums),c.j_cost,c.j_price,c.x_price,1,c.x_price
from u_ordersub a(nolock) 
left join b_clothing b(nolock) on a.clothing_id=b.id
left join b_style c(nolock) on b.style_id=c.id
where a.code=@order_id and isnull(a.by_stock_out,0)=1
group by b.style_id,c.j_cost,c.j_price,c.x_price,c.x_price

insert into u_inventorysub(id,code,style_code,clothing_id,nums,j_cost,j_price,x_price,discount,s_price)
select dbo.func_newid(),@code,d.id,a.clothing_id,SUM(a.nums),c.j_cost,c.j_price,c.x_price,1,c.x_price
from u_ordersub a(nolock) 
left join b_clothing b(nolock) on a.clothing_id=b.id
left join b_style c(nolock) on b.style_id=c.id
left join u_inventorystyle d(nolock) on (c.id=d.style_id and d.code=@code)
where a.code=@order_id and isnull(a.by_stock_out,0)=1
group by d.id,a.clothing_id,c.j_cost,c.j_price,c.x_price,c.x_price
";
            db.Execute(sql, new { code, order_id });
        }

        /// <summary>
        /// Copies each u_ordersub line of order_id flagged by_stock_out = 1 into u_orderoutstocksub
        /// under code, one to one without grouping. Each copy gets a new dbo.func_newid id and the
        /// server's current time as cr_date.
        /// </summary>
        public void AddSub(DbFactory db, string code, string order_id)
        {
            string sql = @"
insert into u_orderoutstocksub(id,code,clothing_id,x_price,discount,s_price,fcalcsums,nums,cr_date)
select dbo.func_newid(),@code,clothing_id,x_price,discount,s_price,fcalcsums,nums,getdate()
from u_ordersub
where code=@order_id and isnull(by_stock_out,0)=1";
            db.Execute(sql, new { code, order_id });
        }

        /// <summary>
        /// Passes data and where to DbFactory.Update for u_orderoutstocksub.
        /// </summary>
        public void UpdateOutStockOrderSub(DbFactory db, object data, object where)
        {
            db.Update("u_orderoutstocksub", data, where);
        }
    }
}
