// Stand-in for the maker's platform (Cloud.Public.Domain.business): FormCheckCommon, the result of
// a bill check that the check methods fill and the check API returns.
using System.Collections.Generic;
using Cloud.Public.Entity;

namespace Cloud.Public.Domain.business
{
    /// <summary>
    /// One bill check's outcome: its tag (which check failed, 0 when none), the data or SQL it
    /// carries, the work table holding the failing lines and the columns to show them with.
    /// </summary>
    public class FormCheckCommon
    {
        /// <summary>Which check the bill failed (0 when it passed).</summary>
        public int tag { get; set; }
        /// <summary>The check's data: a message value, a JSON list or a query.</summary>
        public string data { get; set; }
        /// <summary>The work table that holds the failing lines.</summary>
        public string temptable { get; set; }
        /// <summary>The columns the failing lines are shown with.</summary>
        public List<CloudFieldEntity> datafieldslist { get; set; }
        /// <summary>The bill's depot.</summary>
        public string depot_id { get; set; }
        /// <summary>The bill's merchant.</summary>
        public string merchant_id { get; set; }
    }
}
