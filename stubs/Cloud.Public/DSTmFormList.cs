// Stand-in for the maker's platform (Cloud.DataService.BusinessLogic): the data service of the
// label database's barcode records (tm_formlist), one row a scanned serial barcode of a bill.
using Cloud.Public;

namespace Cloud.DataService.BusinessLogic
{
    /// <summary>
    /// Writes a bill's scanned barcode records.
    /// </summary>
    public class DSTmFormList
    {
        private readonly CloudParamEntity param;

        public DSTmFormList(CloudParamEntity param) { this.param = param; }

        /// <summary>Records one scanned barcode: the fields of model are the columns.</summary>
        public void Add(DbLabel db, object model)
        {
            db.Insert("tm_formlist", model);
        }
    }
}
