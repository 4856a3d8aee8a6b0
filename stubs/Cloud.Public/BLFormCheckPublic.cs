// Stand-in for the maker's platform (Cloud.Public.BusinessLogic.form): BLFormCheckPublic, the
// check a bill's state passes before its lines may be changed.
using System.Collections.Generic;
using Cloud.Public.Entity;

namespace Cloud.Public.BusinessLogic.form
{
    /// <summary>
    /// Checks that the bill of the call's menu still exists and is not yet approved.
    /// </summary>
    public class BLFormCheckPublic
    {
        /// <summary>The head table of each menu's bills (BLStylePriceRefreshPublic takes its bill tables from it).</summary>
        internal static readonly Dictionary<int, string> tables = new Dictionary<int, string>();

        static BLFormCheckPublic()
        {
            Map("u_inventory", 1020113, 1020114, 1020117, 2001013, 2001014, 3001024, 3001022, 3001023);
            Map("u_plan", 1020106);
            Map("u_make", 1020115);
            Map("u_plansked", 1020107);
            Map("u_indepotplan", 1020108);
            Map("u_indepot", 1020109);
            Map("u_outdepotplan", 1020110);
            Map("u_outdepot", 1020111);
            Map("u_indent", 1020101, 1020102, 1020103, 1020104, 1020105, 2001004, 2001005, 3001001, 3001002, 3001005, 3001006, 3001007);
            Map("u_quota", 1021001, 3001008);
            Map("u_sell", 1021002, 3001009);
            Map("u_moveplan", 1022001, 1022002, 3001017);
            Map("u_move", 1022003, 1022004, 2001006, 2001007, 3001018, 3001019);
            Map("u_msell", 1022005, 2001008, 1022006, 2001009);
            Map("u_outindentsq", 1023001, 1023002, 2001011, 3001003, 3001012, 3001013);
            Map("u_outindentchk", 1023003, 3001014);
            Map("u_outindentset", 1023004, 2001012, 3001004, 3001015);
            Map("u_retail", 1021008);
        }

        private static void Map(string table, params int[] menus)
        {
            foreach (int m in menus) tables[m] = table;
        }

        private readonly CloudParamEntity param;

        public BLFormCheckPublic(CloudParamEntity param)
        {
            this.param = param;
        }

        /// <summary>
        /// Raises when the bill (id) of the call's menu is gone or already approved (sure &gt; 0).
        /// </summary>
        public void CheckBillStates(DbFactory db, string id)
        {
            string table;
            if (!tables.TryGetValue(param.MenuId, out table)) return;
            DbObject bill = db.QueryItem("SELECT sure FROM " + table + " WHERE id = @id", new { id });
            if (bill.IsEmpty())
                throw new ResultException("单据已被删除，不允许此操作！");
            if (bill.GetInt32("sure") > 0)
                throw new ResultException("单据已审核登帐，不允许此操作！");
        }
    }
}
