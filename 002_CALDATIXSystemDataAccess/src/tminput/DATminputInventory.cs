/*
 * Reads and writes an inventory-count bill held in u_inventorysub lines per article,
 * u_inventorystyle rows per style, and a u_inventory row whose id is the bill code. QuerySub
 * writes a per-article summary of the lines into a temp target and returns its name. The small
 * getters look up a line's style_code, a style row, or an article's style_id. editNums, addStyle
 * and addSub write rows, and updateSummary then rolls line quantities up to the style row and
 * style totals up to u_inventory.znums, so it must run after those writes to keep the totals
 * current.
 */
using System.Linq;
using System.Text;
using System.Data;
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.Utility;
using Cloud.Public.Interface;

namespace CALDATIX.System.DataAccess.tminput
{
    public class DATminputInventory
    {
        /// <summary>
        /// 询子明细
        /// </summary>
        /// <returns></returns>
        public string QuerySub(DbFactory db, string id)
        {
            var entity = new SqlBuilderEntity(db);
            entity.AppendLine("WITH sub AS");
            entity.AppendLine("(");
            entity.AppendLine("	SELECT a.clothing_id,b.clothingid,");
            entity.AppendLine("		b.style_id,b.color_id,b.size_id,");
            // stock_nums is nums minus dnums with NULLs counted as 0; for example, nums 10 and
            // dnums 3 give 7.
            entity.AppendLine("		SUM(a.nums) AS nums,SUM(ISNULL(a.nums,0) - ISNULL(a.dnums,0)) AS stock_nums,SUM(a.dnums) AS cy_nums,");
            entity.AppendLine("		MAX(a.j_price) AS j_price,");
            entity.AppendLine("		MAX(a.x_price) AS x_price,MAX(a.s_price) AS s_price,");
            entity.AppendLine("        MAX(a.j_cost) AS j_cost,");
            entity.AppendLine("		MAX(a.discount) AS discount");
            // The inner join with b_clothing drops lines whose clothing_id has no article row.
            entity.AppendLine("	FROM u_inventorysub a,dbo.b_clothing b");
            entity.AppendLine("	WHERE a.clothing_id=b.id ");
            entity.AppendLine("		AND a.code=@id");
            entity.AppendLine("	GROUP BY a.clothing_id,b.clothingid,");
            entity.AppendLine("		b.style_id,b.color_id,b.size_id");
            entity.AppendLine(")");
            entity.AppendLine("SELECT a.clothing_id,a.style_id,a.clothingid,");
            entity.AppendLine("    c.styleid,c.s_name AS style_name,image_url,");
            entity.AppendLine("	d.colorid,d.colorname ,e.sizeid,");
            entity.AppendLine("	a.nums,a.stock_nums,a.cy_nums,a.j_price,a.x_price,");
            // cznums is created as an int column of zeros in the result.
            entity.AppendLine("    a.s_price,a.discount,cast(0 as int) as cznums");
            entity.AppendLine("Into @@temptable");
            // Inner joins mean that an article with a missing style, colour or size row is left
            // out of the result.
            entity.AppendLine("FROM sub a,b_style c,b_color d,b_size  e");
            entity.AppendLine("WHERE a.style_id=c.id AND a.color_id=d.id");
            entity.AppendLine("	AND a.size_id = e.id");
            entity.AppendLine("ORDER BY c.styleid,d.colorid,e.showorder,e.sizeid;");
            entity.Execute(new { id = id });
            return entity.TableName;
        }
        /// <summary>
        /// 查询款号（显示当前款号）
        /// </summary>
        /// <returns></returns>
        public string getStylecode(DbFactory db, string id, string clothing_id)
        {
            // Lines are matched on bill code and article, and only the style_code column is read
            // from the returned item.
            string sql = @"select style_code from u_inventorysub 
where code=@id and clothing_id=@clothing_id";
            return db.QueryItem(sql, new { id = id, clothing_id = clothing_id }).GetString("style_code");
        }
        /// <summary>
        /// 询款式
        /// </summary>
        /// <returns></returns>
        public DbObject getStyle(DbFactory db,string style_id,string id)
        {
            // This returns the whole u_inventorystyle row for the bill and style, with style_id as
            // the parameter name bound to the style_id argument.
            string sql = @"SELECT * FROM dbo.u_inventorystyle a
WHERE a.code=@id and a.style_id=@style_id;";
            return db.QueryItem(sql, new { id = id,style_id=style_id});
        }
        /// <summary>
        /// 根据颜色尺码询款号
        /// </summary>
        /// <returns></returns>
        public DbObject GetStyleIdByCltothing(DbFactory db, string clothing_id)
        {
            // The article id is bound as @id, and the result holds only the style_id column.
            string sql = "SELECT a.style_id FROM dbo.b_clothing a WHERE a.id=@id;";
            return db.QueryItem(sql, new {id=clothing_id});
        }

        /// <summary>
        /// 修改数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        public void editNums(DbFactory db,object data,string id,string clothing_id)
        {
            // The where object matches on both the bill (code) and clothing_id, so only the
            // bill's line of that article is updated.
            db.Update("u_inventorysub", data, new { code = id, clothing_id = clothing_id });
        }
        /// <summary>
        /// 保存至款式单
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        public void addStyle(DbBase db,object data)
        {
            // This overload and addSub take a DbBase rather than a DbFactory, and they insert the
            // data object as given.
            db.Insert("u_inventorystyle", data);
        }
        /// <summary>
        /// 保存至眀细
        /// </summary>
        /// <param name="data"></param>
        public void addSub(DbBase db,object data)
        {
            db.Insert("u_inventorysub", data);
        }
        /// <summary>
        /// 统计汇总款数和数量
        /// </summary>
        /// <param name="db"></param>
        public void updateSummary(DbFactory db,string id,string style_code)
        {
            // The first statement sums nums of the bill's lines with the given style_code and
            // writes the sum to the u_inventorystyle row whose id equals that style_code. The
            // second statement adds up nums of all style rows with code=@id into znums of the
            // u_inventory row with id=@id. For example, lines of 2 and 5 for one style give that
            // style row 7, and style rows of 7 and 3 give znums 10. When no row matches, the CTE
            // is empty and the old totals stay unchanged.
            string sql = @"with sub as
(
    select a.style_code as id,sum(nums) as nums
    from u_inventorysub a
    where a.code=@id and a.style_code=@style_code
    group by a.style_code
)
update aa
set aa.nums=bb.nums
from u_inventorystyle aa,sub bb
where aa.id=bb.id;

with sub as 
(
    select code as id,sum(nums) as znums
    from u_inventorystyle a
    where a.code=@id
    group by code
)
update aa
set aa.znums=bb.znums
from u_inventory aa,sub bb
where aa.id=bb.id;";

            // Both statements run in one Execute call with the same parameters, and the style row
            // is updated before it is summed into the bill total.
            db.Execute(sql,new { id = id,style_code = style_code });
        }
    }
}
