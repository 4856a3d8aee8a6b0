// Stand-in for the maker's platform (Cloud.Public.DataAccess.system): bill numbering. A bill's
// number is the day (yyyyMMdd) and the next of that day's numbers for its table or bill type,
// counted in sys_billno.
using System;
using Cloud.Public;

namespace Cloud.Public.DataAccess.system
{
    /// <summary>
    /// Gives new bill numbers.
    /// </summary>
    public class DASystemFormBill
    {
        /// <summary>A new number for a bill of the table.</summary>
        public string GetCode(DbFactory db, string table, string user_id)
        {
            return Next(db, table);
        }

        /// <summary>A new number for the bill (id) of the bill type.</summary>
        public string GetID(DbFactory db, EnumFormType type, string user_id, string id)
        {
            return Next(db, type.ToString());
        }

        private static string Next(DbFactory db, string form)
        {
            string no_date = DateTime.Now.ToString("yyyyMMdd");
            if (db.Execute("UPDATE sys_billno SET last_no=last_no+1 WHERE form=@form AND no_date=@no_date", new { form, no_date }) == 0)
            {
                db.Execute("INSERT INTO sys_billno(form,no_date,last_no) VALUES(@form,@no_date,1)", new { form, no_date });
            }
            int last_no = db.QueryItem("SELECT last_no FROM sys_billno WHERE form=@form AND no_date=@no_date", new { form, no_date }).GetInt32("last_no");
            return no_date + last_no.ToString("0000");
        }
    }
}
