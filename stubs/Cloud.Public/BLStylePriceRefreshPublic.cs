// Stand-in for the maker's platform (Cloud.Public.BusinessLogic.system): refreshing a bill's
// prices from its styles' current prices, by the bill's menu.
using Cloud.Public;
using Cloud.Public.Entity;

namespace Cloud.Public.BusinessLogic.system
{
    /// <summary>
    /// Sets a bill's lines to their styles' current prices (cost j_cost, tag j_price, retail
    /// x_price; the sale price s_price stays at the line's discount), then re-totals the head.
    /// </summary>
    public class BLStylePriceRefreshPublic
    {
        private readonly CloudParamEntity param;

        public BLStylePriceRefreshPublic(CloudParamEntity param)
        {
            this.param = param;
        }

        /// <summary>Refreshes the prices of the bill (id) of the menu.</summary>
        public void RefreshPricePublic(DbFactory db, string id, int menuid)
        {
            // The bill's head is the one BLFormCheckPublic maps the menu to; its style rows and
            // size lines are the head's table with "style" and "sub".
            string head;
            if (!Cloud.Public.BusinessLogic.form.BLFormCheckPublic.tables.TryGetValue(menuid, out head)) throw new ResultException("该单据不支持刷新价格：" + menuid);
            string[] t = { head, head + "style", head + "sub" };
            string price = "(SELECT s.{0} FROM b_clothing c INNER JOIN b_style s ON c.style_id=s.id WHERE c.id=" + t[2] + ".clothing_id)";
            string stylePrice = "(SELECT s.{0} FROM b_style s WHERE s.id=" + t[1] + ".style_id)";
            db.Execute(string.Format(@"
UPDATE {0} SET j_cost={1}, j_price={2}, x_price={3}
WHERE code=@id AND EXISTS(SELECT 1 FROM b_clothing c INNER JOIN b_style s ON c.style_id=s.id WHERE c.id={0}.clothing_id);
UPDATE {0} SET s_price=x_price*ISNULL(discount,1) WHERE code=@id;
UPDATE {4} SET j_cost={5}, j_price={6}, x_price={7}
WHERE code=@id AND EXISTS(SELECT 1 FROM b_style s WHERE s.id={4}.style_id);
UPDATE {4} SET s_price=x_price*ISNULL(discount,1) WHERE code=@id;
UPDATE {8} SET
spsums=(SELECT SUM(nums*s_price) FROM {0} WHERE code=@id),
jcsums=(SELECT SUM(nums*j_cost) FROM {0} WHERE code=@id),
xpsums=(SELECT SUM(nums*x_price) FROM {0} WHERE code=@id),
jpsums=(SELECT SUM(nums*j_price) FROM {0} WHERE code=@id)
WHERE id=@id",
                t[2], string.Format(price, "j_cost"), string.Format(price, "j_price"), string.Format(price, "x_price"),
                t[1], string.Format(stylePrice, "j_cost"), string.Format(stylePrice, "j_price"), string.Format(stylePrice, "x_price"),
                t[0]), new { id });
        }
    }
}
