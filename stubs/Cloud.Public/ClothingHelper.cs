// Stand-in for the maker's platform (Cloud.Public.Entity): reading a scanned barcode by the
// barcode cut rule. A serial (unique) barcode is a product barcode (b_clothing.clothingid)
// followed by a serial number; the rule takes the longest product barcode the scan begins with.
using Cloud.Public;

namespace Cloud.Public.Entity
{
    /// <summary>
    /// Splits a scanned barcode into the product barcode and the whole serial barcode.
    /// </summary>
    public class ClothingHelper
    {
        /// <summary>The scan as given (trimmed).</summary>
        public string clothing { get; private set; } = "";

        /// <summary>The serial barcode: the whole scan.</summary>
        public string tmid { get; private set; } = "";

        /// <summary>The product barcode the scan begins with ("" when none matched).</summary>
        public string clothingid { get; private set; } = "";

        /// <summary>True when a product barcode matched.</summary>
        public bool success { get; private set; }

        /// <summary>Reads the scan by the rule.</summary>
        public void Input(string code)
        {
            clothing = (code ?? "").Trim();
            tmid = clothing;
            using (var db = new DbFactory())
            {
                DbObject row = db.QueryItem(@"SELECT clothingid FROM b_clothing
WHERE clothingid <> '' AND SUBSTR(@code, 1, LENGTH(clothingid)) = clothingid ORDER BY LENGTH(clothingid) DESC LIMIT 1", new { code = clothing });
                clothingid = row.GetString("clothingid");
            }
            success = clothingid.Length > 0;
        }
    }
}
