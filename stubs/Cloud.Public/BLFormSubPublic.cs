// Stand-in for the maker's platform (Cloud.Public.BusinessLogic.form): reading a bill's size
// lines (u_<bill>sub, the rows whose code is the bill's id), as the copy-bill job reads its
// source bills.
using Cloud.Public;

namespace Cloud.Public.BusinessLogic.form
{
    /// <summary>
    /// The size lines of a bill of each kind: clothing_id, nums, the prices and comment.
    /// </summary>
    public class BLFormSubPublic
    {
        /// <summary>Lines of a goods plan (u_plan).</summary>
        public DbArray PlanSub(DbFactory db, string id) { return Lines(db, "u_plan", id); }
        /// <summary>Lines of an internal account bill (u_make).</summary>
        public DbArray MakeSub(DbFactory db, string id) { return Lines(db, "u_make", id); }
        /// <summary>Lines of a style-colour plan (u_plansked).</summary>
        public DbArray PlanskedSub(DbFactory db, string id) { return Lines(db, "u_plansked", id); }
        /// <summary>Lines of an inbound plan (u_indepotplan).</summary>
        public DbArray IndepotplanSub(DbFactory db, string id) { return Lines(db, "u_indepotplan", id); }
        /// <summary>Lines of an inbound bill (u_indepot).</summary>
        public DbArray IndepotSub(DbFactory db, string id) { return Lines(db, "u_indepot", id); }
        /// <summary>Lines of an outbound plan (u_outdepotplan).</summary>
        public DbArray OutdepotplanSub(DbFactory db, string id) { return Lines(db, "u_outdepotplan", id); }
        /// <summary>Lines of an outbound bill (u_outdepot).</summary>
        public DbArray OutdepotSub(DbFactory db, string id) { return Lines(db, "u_outdepot", id); }
        /// <summary>Lines of an order, wholesale or retail bill (u_indent).</summary>
        public DbArray IndentSub(DbFactory db, string id) { return Lines(db, "u_indent", id); }
        /// <summary>Lines of an allocation bill (u_quota).</summary>
        public DbArray QuotaSub(DbFactory db, string id) { return Lines(db, "u_quota", id); }
        /// <summary>Lines of a wholesale sale (u_sell).</summary>
        public DbArray SellSub(DbFactory db, string id) { return Lines(db, "u_sell", id); }
        /// <summary>Lines of a transfer plan or request (u_moveplan).</summary>
        public DbArray MoveplanSub(DbFactory db, string id) { return Lines(db, "u_moveplan", id); }
        /// <summary>Lines of a transfer (u_move).</summary>
        public DbArray MoveSub(DbFactory db, string id) { return Lines(db, "u_move", id); }
        /// <summary>Lines of a quantity sale or quotation (u_msell).</summary>
        public DbArray MsellSub(DbFactory db, string id) { return Lines(db, "u_msell", id); }
        /// <summary>Lines of a shipment plan or request (u_outindentsq).</summary>
        public DbArray OutindentsqSub(DbFactory db, string id) { return Lines(db, "u_outindentsq", id); }
        /// <summary>Lines of a shipment adjustment (u_outindentchk).</summary>
        public DbArray OutindentchkSub(DbFactory db, string id) { return Lines(db, "u_outindentchk", id); }
        /// <summary>Lines of a shipment execution (u_outindentset).</summary>
        public DbArray OutindentsetSub(DbFactory db, string id) { return Lines(db, "u_outindentset", id); }
        /// <summary>Lines of a shipment notice (u_outindent).</summary>
        public DbArray OutindentSub(DbFactory db, string id) { return Lines(db, "u_outindent", id); }
        /// <summary>Lines of a retail sale (u_retail).</summary>
        public DbArray RetailSub(DbFactory db, string id) { return Lines(db, "u_retail", id); }
        /// <summary>Lines of a stock-take, adjustment or opening bill (u_inventory).</summary>
        public DbArray InventorySub(DbFactory db, string id) { return Lines(db, "u_inventory", id); }

        private static DbArray Lines(DbFactory db, string bill, string id)
        {
            return db.Query("SELECT * FROM " + bill + "sub WHERE code = @id", new { id });
        }
    }
}
