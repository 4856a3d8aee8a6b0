// Stand-in for the maker's platform (Cloud.Public.BusinessLogic.system): the style attributes a
// customer defines. Each is a row of sys_style_attribute: its name (e.g. 款式大类), the b_style
// column that holds it (filed) and the b_looksub code of its values (code).
using Cloud.Public;

namespace Cloud.Public.BusinessLogic.system
{
    /// <summary>
    /// Finds a style attribute by its name.
    /// </summary>
    public class StyleAttributeFiled
    {
        /// <summary>The attribute's column ("filed") and look code ("code"); empty when no attribute has the name.</summary>
        public DbObject QueryStyleAttribute(string name)
        {
            using (var db = new DbFactory())
            {
                return db.QueryItem("SELECT filed, code FROM sys_style_attribute WHERE name=@name", new { name });
            }
        }
    }
}
