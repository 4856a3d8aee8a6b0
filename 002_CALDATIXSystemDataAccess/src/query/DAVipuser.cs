/*
 * Fetches VIP profiles by matching one input against vipcode, mobtel, code or the id as text, so
 * one input can match several rows. Card, type, account, referrer, employee and depot data are
 * joined into #temp_vip. The hope-gift and hope-service fields are then filled from vip_user_ext,
 * and the result is selected through db.QueryItem.
 */
using System.Text;
using Cloud.Public;

namespace CALDATIX.System.DataAccess.query
{
    public class DAVipuser
    {
        public DbObject getBaseInfo(DbBase db, string vipcode, bool p100042)
        {
            StringBuilder sql = new StringBuilder();
            // Any existing #temp_vip is dropped first, so a repeat call on the same connection
            // does not fail at SELECT INTO. The two hope columns start as empty VARCHAR(1000) to
            // give the UPDATE room. They stay empty when no vip_user_ext row exists.
            sql.AppendLine(@"
IF OBJECT_ID('tempdb..#temp_vip')<>0 DROP TABLE #temp_vip
SELECT a.*,
	   b.states AS cardvip_states,
       --b.viptype_id,
       c.code+'-'+c.name AS viptype_name,c.param_way_scale,
	   d.spsums,d.sssums,d.centum,d.balance,d.waysums,
       t1.vipcode AS expvip_code,e.name AS employe_name,
       t2.depotid+' '+t2.s_name as depot_name,
	   t3.depotid+' '+t3.s_name AS emp_depot_name,
       b.up_date as vipuser_leve_update,
       CAST('' AS VARCHAR(1000)) AS st_hope_gift,
       CAST('' AS VARCHAR(1000)) AS st_hope_service,
        dbo.func_getpwd_value(a.vipcode,@p100042) as pwd_lb_vipcode,
        dbo.func_getpwd_value(a.mobtel,@p100042) as pwd_lb_mobtel,
        dbo.func_getpwd_value(a.sms_phone,@p100042) as pwd_lb_sms_phone
INTO #temp_vip
FROM vip_user a
LEFT JOIN vip_cardvip(NOLOCK) b ON a.vipcard_id=b.id
LEFT JOIN vip_type c(NOLOCK) ON b.viptype_id=c.id
LEFT JOIN vip_account(NOLOCK) d ON d.vipuser_id=a.id
left JOIN vip_user(NOLOCK) t1 ON a.expvip_id > 0 AND a.expvip_id = t1.id
LEFT JOIN dbo.b_employe(NOLOCK) e ON a.employe_id=e.id
left join b_depot(NOLOCK) t2 on a.depot_id = t2.id
LEFT JOIN dbo.b_depot(NOLOCK) t3 ON e.depot_id = t3.id
WHERE (a.vipcode =@vipcode OR a.mobtel =@vipcode or a.code = @vipcode or cast(a.id as varchar(100)) = @vipcode)

UPDATE a SET a.st_hope_gift = b.st_hope_gift,a.st_hope_service = b.st_hope_service
FROM #temp_vip AS a
INNER JOIN dbo.vip_user_ext AS b ON a.id = b.vipuser_id

SELECT * FROM #temp_vip");

            return db.QueryItem(sql.ToString(), new {vipcode=vipcode,p100042=p100042});
        }
    }
}
