// Stand-in for the maker's platform (Cloud.Public.Entity): one tool menu of a screen, the items
// of the list business.system.formtool.menus.get returns. The project reads none of its members.
namespace Cloud.Public.Entity
{
    /// <summary>
    /// One tool menu of a screen.
    /// </summary>
    public class FormToolMenusEntity
    {
    }
}
