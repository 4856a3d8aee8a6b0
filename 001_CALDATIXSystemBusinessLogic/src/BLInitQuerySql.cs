/*
 * Returns SQL query text chosen by the request parameter query_sql_key. GetQuerySql compares the
 * key with four fixed identifiers. The two 200100120 keys return fixed balance-history queries
 * that take a @vipuser_id parameter. The two 10001136 keys build a detail query around a
 * caller-supplied temporary table name, after IsSafeTableName screens that name. Any other key
 * returns an entity whose Data is never set.
 */
using System;
using System.Text.RegularExpressions;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.BusinessLogic
{
    [ApiAttr("系统配置-查询脚本-初始化")]
    public class BLInitQuerySql : BaseBusiness
    {
        [ApiAttr("business.system.querysql.init.get", "初始化内存表查询脚本")]
        public CloudDataEntity GetQuerySql()
        {
            CloudDataEntity result = new CloudDataEntity();

            String systemid = Self.Get("query_sql_key").Value;

            // A blank or missing key returns the empty entity before any comparison is made.
            if (String.IsNullOrWhiteSpace(systemid)) return result;

            // This query keeps only rows whose d_type is 0 or 2. The LEFT JOIN on t1 sets
            // un_sure_info to 1 when any vip_balance row points back to this one through cz_id.
            if (systemid == "200100120S001")
            {
                result.Data = @"SELECT a.id,ISNULL(a.selltype,CASE a.d_type WHEN 1 THEN '反充值' ELSE '充值' END) AS selltype,a.code,a.set_date,a.depot_id,c.depotid,c.s_name AS depot_name,
	SUM(b.balance) AS balance,SUM(b.waysums) AS waysums,
	MAX(a.comment) AS comment,b.vipuser_id,a.d_type,
	CAST(MAX(CASE WHEN t1.id IS NULL THEN 0 ELSE 1 END) AS BIT) AS un_sure_info
FROM dbo.vip_balance a(NOLOCK)
LEFT JOIN dbo.vip_balancesub b(NOLOCK) ON a.id = b.code
LEFT JOIN dbo.b_depot c(NOLOCK) ON a.depot_id = c.id
LEFT JOIN dbo.vip_balance t1 ON a.id = t1.cz_id
WHERE  b.id IS NOT NULL  
	AND a.sure > 0 and a.d_type in(0,2)
	AND b.vipuser_id = @vipuser_id
GROUP BY a.id,a.selltype,a.code,a.set_date,a.depot_id,c.depotid,c.s_name,a.d_type,b.vipuser_id
ORDER BY a.set_date DESC;
";
            }
            // This is the same query without the d_type filter, so it returns rows of every d_type
            // that have sure > 0.
            if (systemid == "200100120S002")
            {
                result.Data = @"SELECT a.id,ISNULL(a.selltype,CASE a.d_type WHEN 1 THEN '反充值' ELSE '充值' END) AS selltype,a.code,a.set_date,a.depot_id,c.depotid,c.s_name AS depot_name,
	SUM(b.balance) AS balance,SUM(b.waysums) AS waysums,
	MAX(a.comment) AS comment,b.vipuser_id,a.d_type,
	CAST(MAX(CASE WHEN t1.id IS NULL THEN 0 ELSE 1 END) AS BIT) AS un_sure_info
FROM dbo.vip_balance a(NOLOCK)
LEFT JOIN dbo.vip_balancesub b(NOLOCK) ON a.id = b.code
LEFT JOIN dbo.b_depot c(NOLOCK) ON a.depot_id = c.id
LEFT JOIN dbo.vip_balance t1 ON a.id = t1.cz_id
WHERE  b.id IS NOT NULL  
	AND a.sure > 0
	AND b.vipuser_id = @vipuser_id
GROUP BY a.id,a.selltype,a.code,a.set_date,a.depot_id,c.depotid,c.s_name,a.d_type,b.vipuser_id
ORDER BY a.set_date DESC;
";
            }
            if (systemid == "10001136S001")//查询申请单提交列表查询结果集
            {
                String temptable = Self.Get("temptable").Value;
                // The table name is inserted into the SQL text by string.Format rather than passed
                // as a parameter, so it is screened first. A rejected name returns the entity with
                // Data unset.
                if (!IsSafeTableName(temptable)) return result;
                result.Data = string.Format(
@"--查询申请单明细
SELECT c.styleid,c.s_name,c.helpid,c.st_year,c.st_month,c.st_dl,c.st_xl,SUM(a.nums) AS nums,
	SUM(a.nums*a.s_price) AS sums
FROM dbo.u_outindentsqsub a,b_clothing b,dbo.b_style c,{0} d
WHERE a.code = d.code AND a.clothing_id = b.id AND b.style_id = c.id
    and c.id = d.style_id
GROUP BY c.styleid,c.s_name,c.helpid,c.st_year,c.st_month,c.st_dl,c.st_xl
ORDER BY c.styleid
", temptable);
            }
            if (systemid == "10001136S002")//查询审批单提交列表查询结果集
            {
                String temptable = Self.Get("temptable").Value;
                if (!IsSafeTableName(temptable)) return result;
                result.Data = string.Format(
@"--查询审批单明细
SELECT c.styleid,c.s_name,c.helpid,c.st_year,c.st_month,c.st_dl,c.st_xl,SUM(a.nums) AS nums,
	SUM(a.nums*a.s_price) AS sums
FROM dbo.u_outindentchksub a,b_clothing b,dbo.b_style c,{0} d
WHERE a.code = d.code AND a.clothing_id = b.id AND b.style_id = c.id
    and c.id = d.style_id
GROUP BY c.styleid,c.s_name,c.helpid,c.st_year,c.st_month,c.st_dl,c.st_xl
ORDER BY c.styleid
", temptable);
            }
            
            return result;
        }

        /// <summary>
        /// The pattern accepts only letters, digits, underscores, '#', '.', '[' and ']'. For
        /// example '#tmp_codes' or '[dbo].[list]' passes, while 'a b' or 'x;drop' fails on the
        /// space or the semicolon.
        /// </summary>
        static bool IsSafeTableName(String name)
        {
            return String.IsNullOrEmpty(name) || Regex.IsMatch(name, @"^[#\w\.\[\]]+$");
        }
    }
}
