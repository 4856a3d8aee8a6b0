/*
 * Reads style data: colours, sizes, size groups and the style row. Most lookups accept either the
 * style's GUID or its styleid code. Size groups come with row and column numbers for laying them
 * out as a grid.
 */
using System.Linq;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.System.DataAccess.query
{
    /// <summary>
    /// 款式查询
    /// </summary>
    public class DAQueryStyle
    {
        /// <summary>
        /// 查询明细颜色
        /// </summary>
        /// <param name="db"></param>
        /// <param name="style_id">款式ID或编号</param>
        /// <returns></returns>
        public DbArray getStylesubc(DbBase db, string style_id)
        {
            // The key matches either the GUID as text or the styleid code. Colours come back in
            // stylecolor order.
            string sql = @"SELECT b.id,b.colorid,b.colorname AS color_name,a.image_url 
FROM dbo.b_stylesubc a,dbo.b_color b
WHERE a.color_id = b.id 
    and exists(select 1 from b_style t1 where a.style_id=t1.id
                    and (CONVERT(VARCHAR(36),t1.id)=@style_id or t1.styleid=@style_id))
ORDER BY a.stylecolor";

            return db.Query(sql, new { style_id = style_id});
        }

        /// <summary>
        /// 获取现选款式的尺码组
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray getSelStyleSizegroupList(DbBase db, CloudParamEntity p)
        {
            var builder = new SqlBuilderEntity(db);
            // The SQL reads #sty, which this call must set up first.
            builder.AddPowerStyle(p);

            // row_no numbers report size groups by name. col_no numbers the sizes within each
            // group by showorder and then sizeid. For example, group A with S and M and group B
            // with one size gives (1,1), (1,2) and (2,1). GROUP BY removes duplicates when several
            // styles share a group.
            builder.AppendLine(@"--获取选定款式的尺码组
SELECT DENSE_RANK()OVER(ORDER BY  b.name) AS row_no, 
	ROW_NUMBER()OVER(PARTITION BY b.id ORDER BY b.name,d.showorder,d.sizeid) AS col_no,
	b.id,b.name,c.size_id,d.sizeid
FROM b_style a,dbo.b_sizegroup b,dbo.b_sizegroups c,dbo.b_size d
WHERE a.rptsizegrp_id=b.id AND b.id = c.code AND c.size_id = d.id
	AND EXISTS(SELECT 1 FROM #sty t1 WHERE t1.id = a.id)
GROUP BY b.id,b.name,c.size_id,d.showorder,d.sizeid
ORDER BY b.name;");

            return db.Query(builder.ToSql());
        }

        /// <summary>
        /// 查询尺码组
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id">尺码组ID</param>
        /// <returns></returns>
        public DbArray getSizeGroup(DbBase db, string id)
        {
            // @id is a comma list of group GUIDs. Quotes and spaces are stripped and the list is
            // wrapped in commas, so "'g1', 'g2'" becomes ",g1,g2," and CHARINDEX finds ",g2,".
            // Groups are numbered by showorder, code and name.
            string sql = @"SELECT DENSE_RANK()OVER(ORDER BY  b.showorder,b.code,b.name) AS row_no, 
	ROW_NUMBER()OVER(PARTITION BY b.id ORDER BY b.showorder,b.code,b.name,d.showorder,d.sizeid) AS col_no,
	b.id,b.name,c.size_id,d.sizeid,c.rptsize_id
FROM dbo.b_sizegroup b,dbo.b_sizegroups c,dbo.b_size d
WHERE b.id = c.code AND c.size_id = d.id
    AND CHARINDEX(',' + CONVERT(VARCHAR(36),b.id) + ',', ',' + REPLACE(REPLACE(@id,'''',''),' ','') + ',') > 0
GROUP BY b.id,b.name,c.size_id,b.showorder,b.code,d.showorder,d.sizeid,c.rptsize_id
ORDER BY b.showorder,b.code,b.name;";
            return db.Query(sql, new { id });
        }

        /// <summary>
        /// 查询款式的尺码，排序
        /// </summary>
        /// <param name="db"></param>
        /// <param name="style">款式编号或ID</param>
        /// <returns></returns>
        public DbArray getStyleSize(DbBase db, string style)
        {
            // Only sizes with states = 1 on the style are returned. size_order follows showorder
            // and then sizeid.
            string sql = @"SELECT c.id,ROW_NUMBER()OVER(ORDER BY c.showorder,c.sizeid) AS size_order,
	c.sizeid,c.sizename AS size_name
FROM dbo.b_style a,dbo.b_stylesubs b,dbo.b_size c
WHERE (CONVERT(VARCHAR(36),a.id) = @style OR a.styleid =@style) AND a.id = b.style_id
	AND b.size_id = c.id 
	AND b.states = 1";
            return db.Query(sql, new { style });
        }

        /// <summary>
        /// 查询款式资料
        /// </summary>
        /// <param name="db"></param>
        /// <param name="style_id">款式ID或编号</param>
        /// <returns>款式一行，无则为空</returns>
        public DbObject getItem(DbBase db, string style_id)
        {
            // The key matches either the GUID as text or the styleid code.
            string sql = @"SELECT * FROM b_style WHERE CONVERT(VARCHAR(36),id) = @style_id OR styleid = @style_id";
            return db.QueryItem(sql, new { style_id });
        }
    }
}
