// Stand-in for the maker's platform (Cloud.DataService.BusinessLogic): the inventory (stock
// adjustment) bill's confirm and submit. Submitting posts the bill's lines to the depot's stock.
using System;
using Cloud.Public;

namespace Cloud.DataService.BusinessLogic
{
    /// <summary>
    /// Confirms and submits inventory bills (u_inventory) for the calling user.
    /// </summary>
    public class DSInventory
    {
        private readonly CloudParamEntity param;

        public DSInventory(CloudParamEntity param)
        {
            this.param = param;
        }

        /// <summary>Confirms the bill on the date.</summary>
        public void Chksure(DbFactory db, string id, DateTime date, string name)
        {
            db.Execute("UPDATE u_inventory SET chksure_flag=1, chksure_date=@date WHERE id=@id", new { id, date });
        }

        /// <summary>
        /// Submits the bill on the date, by name (blank: the calling user), and adds each line's
        /// quantity to the depot's current and allocatable stock (b_stock k_num, p_num).
        /// </summary>
        public void Sure(DbFactory db, string id, DateTime date, string name)
        {
            string sure_name = string.IsNullOrEmpty(name) ? param.UserInfo.GetString("name") : name;
            string depot_id = db.QueryItem("SELECT depot_id FROM u_inventory WHERE id=@id", new { id }).GetString("depot_id");
            db.Execute(@"
UPDATE u_inventory SET sure=1, sure_date=@date, sure_name=@sure_name WHERE id=@id;
UPDATE b_stock SET
k_num=ISNULL(k_num,0)+(SELECT SUM(s.nums) FROM u_inventorysub s WHERE s.code=@id AND s.clothing_id=b_stock.clothing_id),
p_num=ISNULL(p_num,0)+(SELECT SUM(s.nums) FROM u_inventorysub s WHERE s.code=@id AND s.clothing_id=b_stock.clothing_id)
WHERE depot_id=@depot_id AND clothing_id IN (SELECT clothing_id FROM u_inventorysub WHERE code=@id);
INSERT INTO b_stock(depot_id,clothing_id,k_num,p_num)
SELECT @depot_id, s.clothing_id, SUM(s.nums), SUM(s.nums) FROM u_inventorysub s
WHERE s.code=@id AND NOT EXISTS(SELECT 1 FROM b_stock b WHERE b.depot_id=@depot_id AND b.clothing_id=s.clothing_id)
GROUP BY s.clothing_id", new { id, date, sure_name, depot_id });
        }
    }
}
