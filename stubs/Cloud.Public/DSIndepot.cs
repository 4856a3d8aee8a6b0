// Stand-in for the maker's platform (Cloud.DataService.BusinessLogic): the purchase receipt
// (u_indepot) service the bill corrections call to book a difference receipt: read a receipt,
// open a new one from it, and add lines to it by clothing (SKU).
using Cloud.Public;
using Cloud.Public.DataAccess.system;

namespace Cloud.DataService.BusinessLogic
{
    /// <summary>
    /// Purchase receipts (u_indepot, u_indepotstyle, u_indepotsub) for the calling user.
    /// </summary>
    public class DSIndepot
    {
        private readonly CloudParamEntity param;

        public DSIndepot(CloudParamEntity param)
        {
            this.param = param;
        }

        /// <summary>The receipt's head row, or an empty object.</summary>
        public DbObject GetIndepotItem(DbFactory db, string id)
        {
            return db.QueryItem("SELECT * FROM u_indepot WHERE id=@id", new { id });
        }

        /// <summary>
        /// Opens a new receipt with the head of receipt id (same depot, supplier, reference),
        /// a new id and number, not confirmed, no lines and zero totals; returns the new id.
        /// </summary>
        public string AddForIndepot(DbFactory db, string id)
        {
            DbObject head = GetIndepotItem(db, id);
            if (head.IsEmpty()) throw new Cloud.Public.Entity.ResultException("单据已删除，不允许此操作！");
            string newid = System.Guid.NewGuid().ToString("N").ToUpper();
            head["id"] = newid;
            head["code"] = new DASystemFormBill().GetCode(db, "u_indepot", param.User_Id);
            foreach (string k in new[] { "sure", "chk_sure", "znums", "spsums", "jcsums", "xpsums", "jpsums" })
            {
                if (head.ContainsKey(k)) head[k] = 0;
            }
            db.Insert("u_indepot", head);
            return newid;
        }

        /// <summary>
        /// Adds item.nums of the clothing item.clothing_id to the receipt: under its style row
        /// (made when the style has none yet), at the clothing's prices (cost, tag, retail; sold at
        /// retail, discount 1).
        /// </summary>
        public void AddSubForCloth(DbFactory db, DbObject item, string id)
        {
            DbObject cloth = db.QueryItem("SELECT style_id, j_cost, j_price, x_price FROM b_clothing WHERE id = @clothing_id",
                new { clothing_id = item.GetString("clothing_id") });
            if (cloth.IsEmpty()) return;
            var price = new
            {
                j_cost = cloth.GetDecimal("j_cost"),
                j_price = cloth.GetDecimal("j_price"),
                x_price = cloth.GetDecimal("x_price"),
                discount = 1m,
                s_price = cloth.GetDecimal("x_price")
            };
            string style_code = db.QueryItem("SELECT id FROM u_indepotstyle WHERE code=@id AND style_id=@style_id",
                new { id, style_id = cloth.GetString("style_id") }).GetString("id");
            if (string.IsNullOrEmpty(style_code))
            {
                style_code = System.Guid.NewGuid().ToString("N").ToUpper();
                int n = db.QueryItem("SELECT COUNT(*) AS n FROM u_indepotstyle WHERE code=@id", new { id }).GetInt32("n") + 1;
                db.Insert("u_indepotstyle", new
                {
                    id = style_code, code = id, boxid = "L" + n.ToString("00000"), style_id = cloth.GetString("style_id"),
                    nums = item.GetInt32("nums"), price.j_cost, price.j_price, price.x_price, price.discount, price.s_price
                });
            }
            db.Insert("u_indepotsub", new
            {
                id = System.Guid.NewGuid().ToString("N").ToUpper(), code = id, style_code, clothing_id = item.GetString("clothing_id"),
                nums = item.GetInt32("nums"), price.j_cost, price.j_price, price.x_price, price.discount, price.s_price
            });
        }
    }
}
