// Stand-in for the maker's platform (Cloud.Public): the calling user's rights on the screen
// (menu) the call comes from, read from plat_menupower (user_id, menu_id, by_viewprice,
// by_viewcost). A user with no row for the menu has none of these rights.
namespace Cloud.Public
{
    public partial class BusinessContext
    {
        /// <summary>The calling user's rights on the call's menu.</summary>
        public MenuPowerEntity GetMenuPower
        {
            get
            {
                using (var db = new DbFactory())
                {
                    DbObject row = db.QueryItem("SELECT by_viewprice, by_viewcost FROM plat_menupower WHERE user_id = @user_id AND menu_id = @menu_id",
                        new { user_id = UserId, menu_id = MenuId });
                    return new MenuPowerEntity { byViewpirce = row.GetBoolean("by_viewprice"), byViewcost = row.GetBoolean("by_viewcost") };
                }
            }
        }
    }

    /// <summary>
    /// A user's rights on one menu.
    /// </summary>
    public class MenuPowerEntity
    {
        /// <summary>May see settlement prices (discount, s_price and their sums).</summary>
        public bool byViewpirce { get; set; }

        /// <summary>May see cost prices.</summary>
        public bool byViewcost { get; set; }
    }
}
