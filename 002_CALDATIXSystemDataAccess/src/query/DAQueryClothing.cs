/*
 * Looks up clothing by barcode. One method returns full style, colour, size and price details; the
 * other also checks that the user may see the item's brand.
 */
using System.Linq;
using System.Text;
using Cloud.Public;
using Cloud.Public.Domain;

namespace CALDATIX.System.DataAccess.query
{
    /// <summary>
    /// 查询服装
    /// </summary>
    public class DAQueryClothing
    {
        /// <summary>
        /// 根据条码获取服装信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="clothingid">条码号</param>
        /// <returns></returns>
        public DbObject getClothingId(DbBase db, string clothingid)
        {

            // The barcode (tmid) is in b_clothingsub, whose code is the b_clothing id. Style,
            // colour and size are then joined for names, prices and the image.
            string sql = @"SELECT a.id,b.tmid,a.clothingid,t1.styleid,t2.colorid,t3.sizeid,
    t1.id as style_id,t1.s_name AS style_name,t2.colorname AS color_name,t3.sizename AS size_name,
	t1.x_price,t1.j_price,t1.px_price,t1.pj_price,t1.j_cost,t1.h_cost,
    t1.image_url
FROM dbo.b_clothing a,dbo.b_clothingsub b,dbo.b_style t1,dbo.b_color t2,dbo.b_size t3
WHERE a.id = b.code AND a.style_id=t1.id AND a.color_id=t2.id AND a.size_id = t3.id
	AND b.tmid = @clothingid";
            //根据条码查找服装
            return db.QueryItem(sql, new { clothingid });
        }

        /// <summary>
        /// 根据条码号查找服装信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="tmid">条码号</param>
        /// <param name="user_id">用户ID</param>
        /// <returns>(code,clothingid,styleid,st_wl)</returns>
        public DbObject getClothingInfo(DbBase db, string tmid, string user_id)
        {
            // The first step maps the barcode to the clothing id (code) and clothing code.
            string sql = @"select code,clothingid from b_clothingsub where tmid=@tmid";

            DbObject row = db.QueryItem(sql, new { tmid });

            // The join to plat_user_brand means a style whose brand is not linked to this user
            // returns no row. st_wl defaults to 0 when null.
            string sql2 = @"SELECT top 1 a.id,b.styleid,isnull(b.st_wl,0) as st_wl
FROM dbo.b_clothing(nolock) a,dbo.b_style(nolock) b,dbo.plat_user_brand(nolock) c
WHERE a.style_id = b.id AND b.brand_id = c.brand_id
    and A.id = @code AND c.user_id=@user_id;";

            DbObject row2 = db.QueryItem(sql2, new { code = row.GetString("code"), user_id });

            // Both an unknown item and one outside the user's brands produce the same empty
            // result.
            if (row2.IsEmpty())
            {
                return new DbObject();
            }

            // The brand-checked fields are added to the first row instead of building a new
            // object.
            row.Add("styleid", row2.GetString("styleid"));

            row.Add("st_wl", row2.GetBoolean("st_wl"));

            return row;

        }
    }
}
