// Stand-in for the maker's platform (Cloud.Public.BusinessLogic.domain): the refreshes that
// re-total a bill's style rows and head from its size lines after the lines change.
using Cloud.Public;

namespace Cloud.Public.BusinessLogic.domain
{
    /// <summary>
    /// Re-totals bills from their lines.
    /// </summary>
    public partial class BLRefreshSummary
    {
        /// <summary>
        /// Re-totals an inventory bill (u_inventory): each style row's nums from its size lines
        /// (u_inventorysub.style_code), then the head's quantity and amounts.
        /// </summary>
        public void RefreshInventory(DbBase db, string id)
        {
            db.Execute(@"
UPDATE u_inventorystyle SET nums=(SELECT SUM(b.nums) FROM u_inventorysub b WHERE b.code=@id AND b.style_code=u_inventorystyle.id)
WHERE code=@id;
UPDATE u_inventory SET
znums=(SELECT SUM(nums) FROM u_inventorysub WHERE code=@id),
spsums=(SELECT SUM(nums*s_price) FROM u_inventorysub WHERE code=@id),
jcsums=(SELECT SUM(nums*j_cost) FROM u_inventorysub WHERE code=@id),
xpsums=(SELECT SUM(nums*x_price) FROM u_inventorysub WHERE code=@id),
jpsums=(SELECT SUM(nums*j_price) FROM u_inventorysub WHERE code=@id)
WHERE id=@id", new { id });
        }
    }
}
