/*
 * Checks a quantity against a parent quantity plus a fractional allowance. It compares a u_indepot
 * row with the u_indepotplan row named by its cz_id, and a u_indepotplan row with the summed
 * u_plansked rows carrying its cz_id. The DtNums methods return a one-cell table holding allowance
 * minus actual, and the DetailNum methods reduce that cell to 0 or -1.
 */
using System;
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;
using System.Data;

namespace CALDATIX.System.BusinessLogic.FormCheckEntity
{
    public class CheckIndepotEntity
    {
        /// <summary>
        /// Returns -1 only when the actual exceeds the allowance. An empty result, such as a bill
        /// with no matching plan row, leaves num at 0 and returns 0.
        /// </summary>
        public int CheckIndepotDetailNum(DbBase db, double point, string bill_id)
        {
            DataTable dt = CheckIndepotDtNums(db, point, bill_id);
            int num = 0;
            if (dt.Rows.Count > 0)
                num = Convert.ToInt32(dt.Rows[0][0]);
            if (num < 0)
            {
                return -1;
            }
            return 0;
        }

        public int CheckIndepotPlanDetailNum(DbBase db, double point, string bill_id)
        {
            DataTable dt = CheckIndepotPlanDtNums(db, point, bill_id);
            int num =0;
            if (dt.Rows.Count > 0)
                num = Convert.ToInt32(dt.Rows[0][0]);
            if (num < 0)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// With plan znums 100 and point 0.05 the allowance is 105, so a receipt of 103 yields 2
        /// (accepted) and one of 106 yields -1 (rejected).
        /// </summary>
        public DataTable CheckIndepotDtNums(DbBase db, double point, string bill_id)
        {
            string sqlCmd = @"
declare @cz_id bigint
declare @num  int
select @cz_id=cz_id,@num=znums from u_indepot where id=@id;
with sub as 
(
  select znums from u_indepotplan where id=@cz_id 
)
select convert(int,sub.znums*@point+sub.znums)-@num number from sub 

";
            return db.QueryTable(sqlCmd, new { id = bill_id, point = point });
        }

        /// <summary>
        /// Same formula, comparing a receipt plan with the total of its u_plansked rows.
        /// </summary>
        public DataTable CheckIndepotPlanDtNums(DbBase db, double point, string bill_id)
        {
            // The having clause returns no row when no u_plansked row matches, which
            // CheckIndepotPlanDetailNum treats as passing.
            string sqlCmd = @"
declare @cz_id bigint
declare @num  int
select @cz_id=cz_id,@num=znums from u_indepotplan where id=@id;
with sub as 
(
  select sum(znums) znums from u_plansked where cz_id=@cz_id having count(*)>0
)
select convert(int,sub.znums*@point+sub.znums)-@num number from sub 

";
            return db.QueryTable(sqlCmd, new { id = bill_id, point = point });
        }
    }
}
