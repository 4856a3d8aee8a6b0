// Stand-in for the maker's platform (Cloud.Public.BusinessLogic.domain): the print counter of
// bills, one row of sys_form_printinfo a bill (times printed, last printed by and when).
using System;
using Cloud.Public;

namespace Cloud.Public.BusinessLogic.domain
{
    /// <summary>
    /// Counts the prints of bills.
    /// </summary>
    public class BLPrintInfoDomain
    {
        /// <summary>Adds one print to the bill, by the user named.</summary>
        public void AddPrnCount(DbFactory db, string id, string user_name)
        {
            var values = new { id, user_name, prn_date = DateTime.Now };
            if (db.Execute("UPDATE sys_form_printinfo SET prn_count = prn_count + 1, prn_name = @user_name, prn_date = @prn_date WHERE id = @id", values) == 0)
                db.Execute("INSERT INTO sys_form_printinfo(id, prn_count, prn_name, prn_date) VALUES(@id, 1, @user_name, @prn_date)", values);
        }

        /// <summary>Adds one print to each bill of the list (its rows' id).</summary>
        public void AddArrayPrnCount(DbFactory db, DbArray list, string user_name)
        {
            foreach (DbObject row in list) AddPrnCount(db, row.GetString("id"), user_name);
        }
    }
}
