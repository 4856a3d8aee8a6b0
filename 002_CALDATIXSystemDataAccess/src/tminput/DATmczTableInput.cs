/*
 * Builds comparison tables of source-bill quantities against scanned barcode quantities, one row
 * per article (clothing_id). Each method takes a bill id and builds a T-SQL batch in a fresh
 * SqlBuilderEntity. The batch writes its rows with SELECT ... INTO @@temptable and runs once with
 * only @id bound, and the method then returns entity.TableName. Within each batch, a CTE stacks
 * source lines (giving cznums) and u_tmtake scan rows with the same code (giving nums) by UNION
 * ALL, and GROUP BY plus SUM folds them into one row, because SUM skips the other side's NULLs.
 * The inbound method also first rewrites u_tmtake to match the bill's lines and nets the plan
 * against confirmed receipts. The other four methods differ only in their source table.
 */
using Cloud.Public;
using Cloud.Public.Utility;
using Cloud.Public.Entity;
using Cloud.Public.Interface;
using System.Linq;

namespace CALDATIX.System.DataAccess.tminput
{
    /// <summary>
    /// Holds no state, so one instance can serve any number of calls and connections.
    /// </summary>
    public class DATmczTableInput
    {
        /// <summary>
        ///入库计划转单
        /// </summary>
        /// <returns></returns>
        public string queryIndepotsubcz(DbFactory db, string id)
        {
            // @cz_id below is a SQL local variable filled inside the batch, not a bound parameter.
            var entity = new SqlBuilderEntity(db);
            entity.AppendLine("declare @cz_id bigint;");
            // If the inbound record is missing or has a NULL cz_id, @cz_id stays NULL, and
            // "code=@cz_id" and "t1.cz_id = @cz_id" then match nothing, so cznums comes out NULL
            // for every article.
            entity.AppendLine("select @cz_id = cz_id from u_indepot where id = @id;");
            entity.AppendLine();
            // Deletes scan rows of this bill that have no u_indepotsub line with the same
            // clothing_id and quantity, where isnull makes a NULL quantity compare as 0 on both
            // sides.
            entity.AppendLine("DELETE a FROM u_tmtake a");
            entity.AppendLine("where a.code = @id ");
            entity.AppendLine("    and not exists(select 1 from u_indepotsub t1 where t1.code = @id and t1.clothing_id = a.clothing_id ");
            entity.AppendLine("            and isnull(a.nums,0)=isnull(t1.nums,0));");
            entity.AppendLine();
            // Inserts one u_tmtake row, with d_nums equal to nums, for each u_indepotsub line that
            // has no identical scan row. Running after the delete, this makes u_tmtake mirror the
            // bill; for example, a line changed from 5 to 7 loses its row of 5 above and gets a
            // row of 7 here.
            entity.AppendLine("INSERT INTO u_tmtake(id,code,clothing_id,nums,d_nums)");
            entity.AppendLine("SELECT dbo.func_id(),@id,clothing_id,a.nums,a.nums");
            entity.AppendLine("from u_indepotsub a");
            entity.AppendLine("where a.code = @id");
            entity.AppendLine("    and not exists(select 1 from u_tmtake t1 where t1.code = @id and a.clothing_id = t1.clothing_id");
            entity.AppendLine("                    and isnull(a.nums,0)=isnull(t1.nums,0));");
            entity.AppendLine();
            entity.AppendLine("WITH sub AS ");
            entity.AppendLine("(");
            // The first branch gives the plan quantity as cznums with nums NULL; its id is a typed
            // NULL so that only real scan ids reach MAX(a.id).
            entity.AppendLine("	SELECT cast(NULL as bigint) AS id ,clothing_id,nums AS cznums,NULL AS nums,");
            entity.AppendLine("        x_price,j_price,discount,s_price,j_cost ");
            entity.AppendLine("    FROM dbo.u_indepotplansub 	WHERE code=@cz_id");
            entity.AppendLine("	UNION ALL");
            // The second branch gives this bill's scan rows as nums with cznums NULL, and keeps
            // their ids.
            entity.AppendLine("    SELECT id, clothing_id,null AS cznums,nums,x_price,j_price,discount,s_price,j_cost");
            entity.AppendLine("    FROM dbo.u_tmtake 	WHERE code=@id");
            entity.AppendLine("    --已入库");
            entity.AppendLine("    UNION ALL");
            // Quantities already received on confirmed inbound records (sure > 0) for the same
            // plan are negated so the SUM leaves the plan quantity still open. Example: plan 10,
            // confirmed 4, cznums = 6. Their x_price is left out of the summed price.
            entity.AppendLine("    select null as id,t2.clothing_id,-1*t2.nums as cznums,null as nums,");
            entity.AppendLine("        null AS x_price,t2.j_price,t2.discount,t2.s_price,t2.j_cost ");
            entity.AppendLine("    from u_indepot t1,u_indepotsub t2 ");
            entity.AppendLine("    where t1.id = t2.code and t1.sure >0 and t1.cz_id = @cz_id");
            entity.AppendLine("	)");
            // Rows are numbered by style code, colour code, size showorder and size code;
            // showorder is not grouped on, so it has to be wrapped in max().
            entity.AppendLine("SELECT ROW_NUMBER()OVER(ORDER by c.styleid,d.colorid,max(e.showorder),e.sizeid) as page_xuhao,");
            // An article that has a scan row keeps that row's id, while an article that is only
            // planned gets a fresh id from dbo.func_newid().
            entity.AppendLine("    ISNULL(max(a.id),dbo.func_newid())  AS id,");
            entity.AppendLine("	SUM(a.cznums) AS cznums,");
            // Several scan rows of one article add up here; for example, rows of 2 and 3 give nums
            // 5. An article with no scan row gets NULL, not 0, because SUM over only NULLs is
            // NULL.
            entity.AppendLine("	SUM(a.nums) AS nums,");
            // The x_price values of plan and scan rows are added together; confirmed-receipt rows
            // add nothing because their x_price is NULL.
            entity.AppendLine("	SUM(a.x_price) AS x_price,");
            entity.AppendLine("	b.clothingid,");
            entity.AppendLine("    c.styleid,");
            entity.AppendLine("	c.s_name AS style_name,");
            entity.AppendLine("	d.colorid,");
            entity.AppendLine("	d.colorname as color_name,");
            entity.AppendLine("	e.sizeid,");
            // The price columns take the maximum across all three branches, so a confirmed
            // receipt's j_price or j_cost can win over the plan's.
            entity.AppendLine("    a.clothing_id,max(a.j_price) as j_price,max(a.discount) as discount,max(a.s_price) as s_price,max(a.j_cost)as j_cost  ");
            entity.AppendLine("INTO @@temptable");
            entity.AppendLine("FROM sub a");
            // LEFT JOINs keep articles that are missing from the views, with NULL codes, and SQL
            // Server sorts such NULLs first in the ROW_NUMBER order.
            entity.AppendLine("LEFT JOIN dbo.view_b_clothing b ON a.clothing_id=b.id");
            entity.AppendLine("LEFT JOIN dbo.view_b_style c ON b.style_id=c.id ");
            entity.AppendLine("LEFT JOIN dbo.view_b_color d ON b.color_id=d.id");
            entity.AppendLine("LEFT JOIN dbo.view_b_size e ON b.size_id=e.id");
            entity.AppendLine("GROUP BY a.clothing_id,c.styleid,c.s_name,d.colorid,d.colorname ,e.sizeid,b.clothingid;");
            entity.AppendLine();
            entity.Execute(new { id = id });
            return entity.TableName;
        }

        /// <summary>
        ///退货单转单
        /// </summary>
        /// <returns></returns>
        public string queryoutdepotsubcz(DbFactory db, string id)
        {
            // This follows the same scheme as queryIndepotsubcz but only reads. u_tmtake is not
            // rewritten, and no confirmed quantities are subtracted, so cznums is simply the
            // u_outdepotsub quantity.
            var entity = new SqlBuilderEntity(db);
            entity.AppendLine("WITH sub AS ");
            entity.AppendLine("(");
            // Here x_price comes only from the source lines, so SUM(x_price) adds the x_price of
            // every source line of that article.
            entity.AppendLine("	SELECT NULL AS id ,clothing_id,nums AS cznums,NULL AS nums,x_price  FROM dbo.u_outdepotsub 	WHERE code=@id");
            entity.AppendLine("	UNION ALL");
            // An article that is only scanned ends with cznums and x_price NULL, and one that is
            // only on the bill ends with nums NULL.
            entity.AppendLine("    SELECT id, clothing_id,null AS cznums,nums,null AS x_price FROM dbo.u_tmtake 	WHERE code=@id");
            entity.AppendLine("	)");
            entity.AppendLine("SELECT ROW_NUMBER()OVER(ORDER by c.styleid,d.colorid,max(e.showorder),e.sizeid) as page_xuhao,");
            // This keeps an existing scan id, or else takes a new id from dbo.func_newid(), as in
            // the inbound method.
            entity.AppendLine("    ISNULL(MAX(a.id),dbo.func_newid())  AS id,");
            entity.AppendLine("	SUM(a.cznums) AS cznums,");
            entity.AppendLine("	SUM(a.nums) AS nums,");
            entity.AppendLine("	SUM(a.x_price) AS x_price,");
            entity.AppendLine("	b.clothingid,");
            entity.AppendLine("    c.styleid,");
            entity.AppendLine("	c.s_name AS style_name,");
            entity.AppendLine("	d.colorid,");
            entity.AppendLine("	d.colorname as color_name,");
            entity.AppendLine("	e.sizeid,");
            entity.AppendLine("    a.clothing_id");
            entity.AppendLine("INTO @@temptable");
            entity.AppendLine("FROM sub a");
            // This joins the b_ tables directly, where queryIndepotsubcz uses the view_b_ views.
            entity.AppendLine("LEFT JOIN dbo.b_clothing b ON a.clothing_id=b.id");
            entity.AppendLine("LEFT JOIN dbo.b_style c ON b.style_id=c.id ");
            entity.AppendLine("LEFT JOIN dbo.b_color d ON b.color_id=d.id");
            entity.AppendLine("LEFT JOIN dbo.b_size e ON b.size_id=e.id");
            entity.AppendLine("GROUP BY a.clothing_id,c.styleid,c.s_name,d.colorid,d.colorname ,e.sizeid,b.clothingid;");
            entity.Execute(new { id = id });
            return entity.TableName;
        }

        /// <summary>
        ///其他出库转单
        /// </summary>
        /// <returns></returns>
        public string queryoutindentsetsubcz(DbFactory db, string id)
        {
            // This is the same as queryoutdepotsubcz except that the source lines come from
            // u_outindentsetsub.
            var entity = new SqlBuilderEntity(db);
            entity.AppendLine("WITH sub AS ");
            entity.AppendLine("(");
            entity.AppendLine("	SELECT NULL AS id ,clothing_id,nums AS cznums,NULL AS nums,x_price  FROM dbo.u_outindentsetsub 	WHERE code=@id");
            entity.AppendLine("	UNION ALL");
            entity.AppendLine("    SELECT id, clothing_id,null AS cznums,nums,null AS x_price FROM dbo.u_tmtake 	WHERE code=@id");
            entity.AppendLine("	)");
            entity.AppendLine("SELECT ROW_NUMBER()OVER(ORDER by c.styleid,d.colorid,max(e.showorder),e.sizeid) as page_xuhao,");
            // A scan id is reused where one exists; an article only on the source bill gets a new
            // id.
            entity.AppendLine("    ISNULL(MAX(a.id),dbo.func_newid())  AS id,");
            entity.AppendLine("	SUM(a.cznums) AS cznums,");
            entity.AppendLine("	SUM(a.nums) AS nums,");
            entity.AppendLine("	SUM(a.x_price) AS x_price,");
            entity.AppendLine("	b.clothingid,");
            entity.AppendLine("    c.styleid,");
            entity.AppendLine("	c.s_name AS style_name,");
            entity.AppendLine("	d.colorid,");
            entity.AppendLine("	d.colorname as color_name,");
            entity.AppendLine("	e.sizeid,");
            entity.AppendLine("    a.clothing_id");
            entity.AppendLine("INTO @@temptable");
            entity.AppendLine("FROM sub a");
            entity.AppendLine("LEFT JOIN dbo.b_clothing b ON a.clothing_id=b.id");
            entity.AppendLine("LEFT JOIN dbo.b_style c ON b.style_id=c.id ");
            entity.AppendLine("LEFT JOIN dbo.b_color d ON b.color_id=d.id");
            entity.AppendLine("LEFT JOIN dbo.b_size e ON b.size_id=e.id");
            entity.AppendLine("GROUP BY a.clothing_id,c.styleid,c.s_name,d.colorid,d.colorname ,e.sizeid,b.clothingid;");
            entity.Execute(new { id = id });
            return entity.TableName;
        }

        /// <summary>
        ///调拨单转单
        /// </summary>
        /// <returns></returns>
        public string querymovesubcz(DbFactory db, string id)
        {
            // This is the same as queryoutdepotsubcz except that the source lines come from
            // u_movesub.
            var entity = new SqlBuilderEntity(db);
            entity.AppendLine("WITH sub AS ");
            entity.AppendLine("(");
            entity.AppendLine("	SELECT NULL AS id ,clothing_id,nums AS cznums,NULL AS nums,x_price  FROM dbo.u_movesub 	WHERE code=@id");
            entity.AppendLine("	UNION ALL");
            entity.AppendLine("    SELECT id, clothing_id,null AS cznums,nums,null AS x_price FROM dbo.u_tmtake 	WHERE code=@id");
            entity.AppendLine("	)");
            entity.AppendLine("SELECT ROW_NUMBER()OVER(ORDER by c.styleid,d.colorid,max(e.showorder),e.sizeid) as page_xuhao,");
            // A scan id is reused where one exists; an article only on the source bill gets a new
            // id.
            entity.AppendLine("    ISNULL(MAX(a.id),dbo.func_newid())  AS id,");
            entity.AppendLine("	SUM(a.cznums) AS cznums,");
            entity.AppendLine("	SUM(a.nums) AS nums,");
            entity.AppendLine("	SUM(a.x_price) AS x_price,");
            entity.AppendLine("	b.clothingid,");
            entity.AppendLine("    c.styleid,");
            entity.AppendLine("	c.s_name AS style_name,");
            entity.AppendLine("	d.colorid,");
            entity.AppendLine("	d.colorname as color_name,");
            entity.AppendLine("	e.sizeid,");
            entity.AppendLine("    a.clothing_id");
            entity.AppendLine("INTO @@temptable");
            entity.AppendLine("FROM sub a");
            entity.AppendLine("LEFT JOIN dbo.b_clothing b ON a.clothing_id=b.id");
            entity.AppendLine("LEFT JOIN dbo.b_style c ON b.style_id=c.id ");
            entity.AppendLine("LEFT JOIN dbo.b_color d ON b.color_id=d.id");
            entity.AppendLine("LEFT JOIN dbo.b_size e ON b.size_id=e.id");
            entity.AppendLine("GROUP BY a.clothing_id,c.styleid,c.s_name,d.colorid,d.colorname ,e.sizeid,b.clothingid;");
            entity.Execute(new { id = id });
            return entity.TableName;
        }

        /// <summary>
        ///销售单转单
        /// </summary>
        /// <returns></returns>
        public string querymsellsubcz(DbFactory db, string id)
        {
            // This is the same as queryoutdepotsubcz except that the source lines come from
            // u_msellsub.
            var entity = new SqlBuilderEntity(db);
            entity.AppendLine("WITH sub AS ");
            entity.AppendLine("(");
            entity.AppendLine("	SELECT NULL AS id ,clothing_id,nums AS cznums,NULL AS nums,x_price  FROM dbo.u_msellsub 	WHERE code=@id");
            entity.AppendLine("	UNION ALL");
            entity.AppendLine("    SELECT id, clothing_id,null AS cznums,nums,null AS x_price FROM dbo.u_tmtake 	WHERE code=@id");
            entity.AppendLine("	)");
            entity.AppendLine("SELECT ROW_NUMBER()OVER(ORDER by c.styleid,d.colorid,max(e.showorder),e.sizeid) as page_xuhao,");
            // A scan id is reused where one exists; an article only on the source bill gets a new
            // id.
            entity.AppendLine("    ISNULL(MAX(a.id),dbo.func_newid())  AS id,");
            entity.AppendLine("	SUM(a.cznums) AS cznums,");
            entity.AppendLine("	SUM(a.nums) AS nums,");
            entity.AppendLine("	SUM(a.x_price) AS x_price,");
            entity.AppendLine("	b.clothingid,");
            entity.AppendLine("    c.styleid,");
            entity.AppendLine("	c.s_name AS style_name,");
            entity.AppendLine("	d.colorid,");
            entity.AppendLine("	d.colorname as color_name,");
            entity.AppendLine("	e.sizeid,");
            entity.AppendLine("    a.clothing_id");
            entity.AppendLine("INTO @@temptable");
            entity.AppendLine("FROM sub a");
            entity.AppendLine("LEFT JOIN dbo.b_clothing b ON a.clothing_id=b.id");
            entity.AppendLine("LEFT JOIN dbo.b_style c ON b.style_id=c.id ");
            entity.AppendLine("LEFT JOIN dbo.b_color d ON b.color_id=d.id");
            entity.AppendLine("LEFT JOIN dbo.b_size e ON b.size_id=e.id");
            entity.AppendLine("GROUP BY a.clothing_id,c.styleid,c.s_name,d.colorid,d.colorname ,e.sizeid,b.clothingid;");
            entity.Execute(new { id = id });
            return entity.TableName;
        }
    }
}
