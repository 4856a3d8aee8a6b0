/*
 * Produces grouped item listings for many kinds of stock documents. Each list method builds one
 * SQL Server batch that reads a document's detail lines, joins clothing, style, colour, size and
 * brand rows, aggregates per item and writes the rows with SELECT ... INTO @@temptable, then
 * returns the SqlBuilderEntity's TableName instead of data. Most methods bind @id as a key list
 * holding either the id argument or id_table, while the stock-count methods bind one code. The
 * flag properties and id_table are read while the SQL is built, so they must be set before a call.
 * check_isbuildcy is a separate yes/no test on u_inventory.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using System.Data;
using System.Data.SqlClient;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// Holds no connection of its own: every method takes the DbBase to run on, and only the four
    /// properties carry state between calls. The SQL text is assembled from the flags when a method
    /// runs, so changing a flag affects the next call and not any table already built.
    /// </summary>
    public class DAFormSubview
    {
        public DataTable id_table { get; set; }

        public bool filter_view_selform { get; set; }

        /// <summary>
        /// Read only by GetIndepotSub and GetSellSub. When true, they switch to a box-aware query
        /// that uses LEFT JOINs with NOLOCK and sorts by box number first; every other method
        /// ignores it.
        /// </summary>
        public bool filter_input_order { get; set; }

        /// <summary>
        /// Picks e.sizename over e.sizeid for the column aliased sizeid, and for the matching GROUP
        /// BY and ORDER BY terms, in every list method. The alias stays sizeid either way, so the
        /// column name is the same whether it holds a size code or a size name. Each clothing_id
        /// maps to one size row, so the switch changes labels and tie-break order, not the number
        /// of rows.
        /// </summary>
        public bool filter_size_name { get; set; }

        /// <summary>
        /// 获取计划单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetPlanSub(DbBase db, string id)
        {
            // Lists u_plansub lines as one row per clothing_id in three steps: append one SELECT
            // ... INTO to the builder, bind @id, then execute. The string returned is the
            // builder's TableName, not data; the rows are written by the INTO @@temptable
            // statement.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // Every non-aggregated column must appear in GROUP BY, which is why the style, colour,
            // size and brand columns are repeated there; they come from joins keyed by
            // clothing_id, so they never split a row. Quantities add up and prices take the
            // maximum: lines of 2 at s_price 100 and 3 at s_price 120 give nums 5, s_price 120 and
            // spsums 2*100+3*120 = 560. cznums repeats nums, and stock_nums and cy_nums are fixed
            // at 0. The INNER JOINs drop any line whose clothing, style, colour, size or brand row
            // does not exist.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id,b.clothingid,c.styleid,c.helpid,c.s_name AS style_name,c.image_url,d.colorid,d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
       SUM(a.nums) AS cznums,SUM(a.nums) AS nums,MAX(a.j_price) AS j_price,MAX(a.j_cost) AS j_cost,
       MAX(a.x_price) AS x_price,MAX(a.s_price) AS s_price,MAX(a.discount) AS discount,0 AS stock_nums,
       0 AS cy_nums,SUM(a.nums * a.s_price) AS spsums,SUM(a.nums * a.j_cost) AS jhsums,MAX(a.comment) AS comment,
	   f.[name] AS brand_name,c.[st_year],c.[st_month],c.[st_dl],c.[st_xl],c.[st_cloth],c.[st_xz],c.[st_type],
	   c.[st_sex],c.[st_pitch],c.[st_patern],c.[st_bd],c.[st_selltype],c.[st_form],c.[st_stylist],
	   c.rptsizegrp_id,c.[st_price],c.[unit],c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_plansub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id,b.clothingid,c.styleid,c.helpid,c.s_name,c.image_url,d.colorid,d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
         f.[name],c.[st_year],c.[st_month],c.[st_dl],c.[st_xl],c.[st_cloth],c.[st_xz],c.[st_type],c.[st_sex],c.[st_pitch],
         c.[st_patern],c.[st_bd],c.[st_selltype],c.[st_form],c.[st_stylist],c.rptsizegrp_id,c.[st_price],c.[unit],c.[comment]
ORDER BY c.styleid,d.colorid,MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            sbuilder.Sql.AppendLine("");

            // tmp_id holds the id argument as a single key-list row. It is built on every call,
            // but bound to @id only when filter_view_selform is false.
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            // The SQL filters with a.code IN (SELECT [value] FROM @id), so either list works with
            // the same text: one code selects one document, and id_table selects the union of
            // several.
            if (filter_view_selform)
            {
                // Clearing first means the batch sees only this @id list, whatever parameters an
                // earlier call left on the same db.
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }

            // Execute is called with no arguments, so it relies on the parameters just placed on
            // db. Binding must therefore come before this call, and the SQL text must already be
            // complete.
            sbuilder.Execute();
            // SELECT INTO creates the table even when no line matches, so an unknown code gives a
            // named table with zero rows rather than an error.
            return sbuilder.TableName;
        }

        /// <summary>
        /// 获取生产单序时簿;
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetMakeSub(DbBase db, string id)
        {
            // Lists u_makesub lines in two steps. The grouped rows go into the session temp table
            // #temp_data, and a second SELECT copies them into @@temptable with a supplier name
            // added. Both statements run in one batch, so #temp_data only has to live until the
            // second step reads it.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // The OBJECT_ID check drops any #temp_data left in the same session, because SELECT
            // INTO fails if the table already exists. The extra INNER JOIN to u_makestyle on
            // style_code drops lines without a matching row. g.st_diamond and g.st_plating are
            // grouped, so one clothing_id gives two rows when its lines point at style rows with
            // different values. style_supplier_id is MAX(c.supplier_id), which lets the LEFT JOIN
            // to b_supplier add supplier_name, left NULL when no supplier matches.
            sbuilder.Sql.AppendLine(@"
IF OBJECT_ID('tempdb..#temp_data') <> 0 DROP TABLE #temp_data;
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, c.image_url, d.colorid, d.colorname, 
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, MAX(g.get_date) AS get_date, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums,
	   MAX(a.comment) AS comment, f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl],
	   c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype],
	   c.[st_form], c.[st_stylist], c.rptsizegrp_id, c.[st_price], c.[unit], MAX(c.supplier_id) AS style_supplier_id,
	   c.[comment] AS style_comment, c.[st_sup_stycode], c.[st_sup_stycard], g.[st_diamond], g.[st_plating]
INTO #temp_data
FROM dbo.u_makesub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
INNER JOIN dbo.u_makestyle AS g ON a.style_code = g.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, c.image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
	     f.[name], c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
	     c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
	     c.[st_price], c.[unit], c.[comment], c.[st_sup_stycode], c.[st_sup_stycard], g.[st_diamond], g.[st_plating]
ORDER BY c.styleid, d.colorid, MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + @";

SELECT a.*,c.s_name AS supplier_name
INTO @@temptable
FROM #temp_data AS a
LEFT JOIN b_supplier AS c ON a.style_supplier_id = c.id");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            // Same binding rule as the other key-list methods. Only the first statement reads @id;
            // the second works from #temp_data alone.
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 获取计划任务单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetPlanSkedSub(DbBase db, string id)
        {
            // Same grouped listing as GetPlanSub, read from u_planskedsub; the output columns,
            // aggregates and join rules match GetPlanSub's.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // Rows are ordered by style, then colour, then MAX(e.showorder), with the size key as
            // the tie-break. MAX is needed because showorder is not grouped, but with one size per
            // clothing_id it is simply that size's showorder. Example: sizes with showorder 1 and
            // 2 under the same style and colour list in that order whatever their codes or names.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname, 
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
       SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
       MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
       0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
       f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
       c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
       c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_planskedsub a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT[value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @", 
         f.[name], c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + "; ");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            // filter_view_selform is checked on each call, so one instance can list a single code
            // and then a set of codes if the flag is changed between calls.
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 获取进货单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetSelljhSub(DbBase db, string id)
        {
            // Grouped listing of u_selljhsub lines by the standard pattern: one row per
            // clothing_id, quantities summed, and unit prices and discount taken by MAX.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // jhsums is SUM(nums * j_cost), multiplied per line before summing. Lines of 4 at
            // j_cost 30 and 1 at j_cost 35 give jhsums 155, while the j_cost column shows 35.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
       SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
       MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
       0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
       f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
       c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
       c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_selljhsub a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT[value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @", 
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            // id goes into tmp_id unchanged; a code with no u_selljhsub lines simply yields an
            // empty result table.
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 获取发包单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetIndepotPlanSub(DbBase db, string id)
        {
            // Reads u_indepotplansub with the same columns as GetPlanSub; only the source table
            // differs.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // b_looksub is joined through c.brand_id with an INNER JOIN, so lines whose style has
            // no brand row are excluded. A style with a NULL brand_id therefore drops all of its
            // lines from the listing.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_indepotplansub a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT[value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @", 
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 获取委外领料单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetMSellSubGet(DbBase db, string id)
        {
            // Reads u_msellsub like GetMSellSub, but fills x_price, s_price and discount from the
            // get_ columns. A table from this method has the same column names as GetMSellSub's
            // but different price values.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // spsums follows that choice and uses get_s_price, while jhsums still uses j_cost.
            // Example: 2 pieces with get_s_price 80 and j_cost 50 give spsums 160 and jhsums 100.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.get_x_price) AS x_price, MAX(a.get_s_price) AS s_price, MAX(a.get_discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.get_s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums,
	   MAX(a.comment) AS comment, f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl],
	   c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype],
	   c.[st_form], c.[st_stylist], c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_msellsub a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT[value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @", 
	     f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
	     c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
	     c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            // The binding does not depend on which price columns were chosen; both u_msellsub
            // variants filter by code the same way.
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }


        /// <summary>
        /// 获取商品验收单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetIndepotSub(DbBase db, string id)
        {
            // Lists u_indepotsub lines in one of two shapes chosen by filter_input_order; both
            // shapes bind @id the same way afterwards.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // The box-aware branch also groups by t2.boxid, so the same clothing_id received in
            // two boxes gives two rows, each with its own show_boxid.
            if (filter_input_order)
            {
                // LEFT JOINs keep lines whose clothing or style data does not exist, with NULL in
                // those columns, where the other branch would drop them. NOLOCK reads the master
                // tables without shared locks, so uncommitted changes can appear. A line with no
                // u_indepotstyle row gets a NULL show_boxid, and SQL Server sorts NULLs first in
                // ascending order, so such rows come before boxed ones.
                sbuilder.Sql.AppendLine(@"
SELECT t2.boxid AS show_boxid, a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
       SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price,
	   MAX(a.j_cost) AS j_cost, MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount,
	   0 AS stock_nums, 0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums,
	   MAX(a.comment) AS comment, f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl],
	   c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype],
	   c.[st_form], c.[st_stylist], c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_indepotsub a
LEFT JOIN b_clothing b (NOLOCK) ON a.clothing_id = b.id
LEFT JOIN b_style c (NOLOCK) ON b.style_id = c.id
LEFT JOIN b_color d (NOLOCK) ON b.color_id = d.id
LEFT JOIN b_size e (NOLOCK) ON b.size_id = e.id
LEFT JOIN b_looksub f (NOLOCK) ON c.brand_id = f.id
LEFT JOIN dbo.u_indepotstyle t2 ON t2.id = a.style_code
WHERE a.code IN ( SELECT value FROM @id )
GROUP BY t2.boxid, a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
		 f.[name], c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY t2.boxid, c.styleid,c.helpid, d.colorid, MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            }
            else
            {
                // Without box grouping, all lines of one clothing_id merge into a single row and
                // there is no show_boxid column. The two branches therefore produce tables with
                // different columns.
                sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname, 
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_indepotsub a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT[value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            }
            // tmp_id is filled after the SQL text is chosen. The order of these two steps does not
            // matter, as long as both happen before Execute.
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 获取委外发料单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetOutdepotPlanSub(DbBase db, string id)
        {
            // Standard grouped listing over u_outdepotplansub, column for column the same as
            // GetPlanSub.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // The size term appears in SELECT, GROUP BY and ORDER BY, and each use reads
            // filter_size_name separately. They must agree, or SQL Server rejects a selected
            // column that is not grouped; they do agree because the flag is read within one
            // expression.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname, 
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_outdepotplansub a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT[value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @", 
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 获取发料单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetOutdepotSub(DbBase db, string id)
        {
            // Standard grouped listing over u_outdepotsub.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // Repeated lines for one clothing_id in a document are merged: three lines of 1 piece
            // each give nums 3 and cznums 3.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname, 
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_outdepotsub a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT[value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @", 
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 获取要货申请单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetIndentSqSub(DbBase db, string id)
        {
            // Grouped listing of u_indentsqsub lines with the same columns as GetPlanSub. The
            // column names are written without brackets here, which T-SQL treats the same as the
            // bracketed form used elsewhere.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id,b.clothingid,c.styleid,c.helpid,c.s_name AS style_name,c.image_url,d.colorid,d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
       SUM(a.nums) AS cznums,SUM(a.nums) AS nums,MAX(a.j_price) AS j_price,MAX(a.j_cost) AS j_cost,
       MAX(a.x_price) AS x_price,MAX(a.s_price) AS s_price,MAX(a.discount) AS discount,0 AS stock_nums,
       0 AS cy_nums,SUM(a.nums * a.s_price) AS spsums,SUM(a.nums * a.j_cost) AS jhsums,MAX(a.comment) AS comment,
	   f.name AS brand_name,c.st_year,c.st_month,c.st_dl,c.st_xl,c.st_cloth,c.st_xz,c.st_type,
	   c.st_sex,c.st_pitch,c.st_patern,c.st_bd,c.st_selltype,c.st_form,c.st_stylist,
	   c.rptsizegrp_id,c.st_price,c.unit,c.comment AS style_comment
INTO @@temptable
FROM dbo.u_indentsqsub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id,b.clothingid,c.styleid,c.helpid,c.s_name,c.image_url,d.colorid,d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
         f.name,c.st_year,c.st_month,c.st_dl,c.st_xl,c.st_cloth,c.st_xz,c.st_type,c.st_sex,c.st_pitch,c.st_patern,
         c.st_bd,c.st_selltype,c.st_form,c.st_stylist,c.rptsizegrp_id,c.st_price,c.unit,c.comment
ORDER BY c.styleid,d.colorid,MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 要货申请
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetIndentSub(DbBase db, string id)
        {
            // Same query as GetIndentSqSub with u_indentsub as the source; only the FROM table
            // differs.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id,b.clothingid,c.styleid,c.helpid,c.s_name AS style_name,c.image_url,d.colorid,d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
       SUM(a.nums) AS cznums,SUM(a.nums) AS nums,MAX(a.j_price) AS j_price,MAX(a.j_cost) AS j_cost,
       MAX(a.x_price) AS x_price,MAX(a.s_price) AS s_price,MAX(a.discount) AS discount,0 AS stock_nums,
       0 AS cy_nums,SUM(a.nums * a.s_price) AS spsums,SUM(a.nums * a.j_cost) AS jhsums,MAX(a.comment) AS comment,
	   f.name AS brand_name,c.st_year,c.st_month,c.st_dl,c.st_xl,c.st_cloth,c.st_xz,c.st_type,
	   c.st_sex,c.st_pitch,c.st_patern,c.st_bd,c.st_selltype,c.st_form,c.st_stylist,
	   c.rptsizegrp_id,c.st_price,c.unit,c.comment AS style_comment
INTO @@temptable
FROM dbo.u_indentsub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id,b.clothingid,c.styleid,c.helpid,c.s_name,c.image_url,d.colorid,d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
         f.name,c.st_year,c.st_month,c.st_dl,c.st_xl,c.st_cloth,c.st_xz,c.st_type,c.st_sex,c.st_pitch,c.st_patern,
         c.st_bd,c.st_selltype,c.st_form,c.st_stylist,c.rptsizegrp_id,c.st_price,c.unit,c.comment
ORDER BY c.styleid,d.colorid,MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 获取报价单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetQuotaSub(DbBase db, string id)
        {
            // Grouped listing of u_quotasub lines. discount is MAX(a.discount), not a weighted
            // value: lines at discount 0.8 and 0.9 show 0.9 even if most pieces were at 0.8.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_quotasub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
         f.[name], c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 获取销售单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetSellSub(DbBase db, string id)
        {
            // Lists u_sellsub lines in two steps, like GetMakeSub. The grouped rows, with a
            // running number system_xuhao, go into #temp_data, and a shared second statement adds
            // supplier_name into @@temptable. filter_input_order picks the first statement; the
            // second is the same for both.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // The box-aware branch orders and numbers rows by box first but does not group by box,
            // unlike GetIndepotSub.
            if (filter_input_order)
            {
                // MAX(t1.boxid) gives each clothing_id one box: if its lines sit in boxes 3 and 5,
                // the row shows 5 and sorts with box 5. The join to u_sellstyle also requires
                // t1.code to be in @id, so a style_code pointing at another document's style row
                // yields a NULL box. ROW_NUMBER uses the same ordering as ORDER BY, so
                // system_xuhao runs 1, 2, 3 in listing order.
                sbuilder.Sql.AppendLine(@"
IF OBJECT_ID('tempdb..#temp_data') <> 0 DROP TABLE #temp_data;
SELECT ROW_NUMBER() OVER (ORDER BY MAX(t1.boxid), c.styleid,c.helpid, d.colorid, MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + @") AS system_xuhao,
	   MAX(t1.boxid) AS show_boxid, a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url,d.colorid, d.colorname, 
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
       SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price,
       MAX(a.j_cost) AS j_cost, MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount,
       0 AS stock_nums, 0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums,
       MAX(a.comment) AS comment, f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl],
       c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype],
       c.[st_form], c.[st_stylist], c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment,
       MAX(c.supplier_id) AS style_supplier_id
INTO #temp_data
FROM dbo.u_sellsub AS a
LEFT JOIN dbo.b_clothing AS b (NOLOCK) ON a.clothing_id = b.id
LEFT JOIN dbo.b_style AS c (NOLOCK) ON b.style_id = c.id
LEFT JOIN dbo.b_color AS d (NOLOCK) ON b.color_id = d.id
LEFT JOIN dbo.b_size AS e (NOLOCK) ON b.size_id = e.id
LEFT JOIN dbo.b_looksub AS f (NOLOCK) ON c.brand_id = f.id
LEFT JOIN dbo.u_sellstyle AS t1 (NOLOCK) ON t1.code IN ( SELECT value FROM @id ) AND t1.id = a.style_code
WHERE a.code IN (SELECT value FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY MAX(t1.boxid), c.styleid,c.helpid, d.colorid, MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + @";");
            }
            else
            {
                // Plain branch: INNER JOINs, no box column, and system_xuhao numbered by style,
                // colour, showorder and size. The two branches give #temp_data different columns,
                // and the a.* copy passes that difference into the result table.
                sbuilder.Sql.AppendLine(@"
IF OBJECT_ID('tempdb..#temp_data') <> 0 DROP TABLE #temp_data;
SELECT ROW_NUMBER() OVER (ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + @") AS system_xuhao, a.clothing_id,
	   b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname, 
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment, MAX(c.supplier_id) AS style_supplier_id
INTO #temp_data
FROM dbo.u_sellsub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, " + (filter_size_name ? "e.sizename" : "e.sizeid") + @", f.[name],
				 c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
				 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
				 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + @";");
            }
            // Runs after either branch and copies every #temp_data column plus supplier_name. The
            // LEFT JOIN keeps rows without a supplier, with a NULL name. This statement sets no
            // order of its own, so system_xuhao is the column that carries the listing order into
            // the result table.
            sbuilder.Sql.AppendLine(@"
SELECT a.*, c.s_name AS supplier_name
INTO @@temptable
FROM #temp_data AS a
LEFT JOIN b_supplier AS c ON a.style_supplier_id = c.id;
--ORDER BY a.system_xuhao");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            // In the box branch the same @id list is read twice, by the WHERE filter and by the
            // u_sellstyle join, so id_table restricts both.
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 门店调拔单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetMovePlanSub(DbBase db, string id)
        {
            // Standard grouped listing over u_moveplansub.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // Unlike GetMoveSub, this output has no st_weight column, though both read documents
            // with the same column layout otherwise.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_moveplansub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @", 
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 门店调拔单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetMoveSub(DbBase db, string id)
        {
            // Reads u_movesub and adds c.[st_weight] to both SELECT and GROUP BY. A column added
            // to SELECT here without also being added to GROUP BY would make SQL Server reject the
            // batch.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[st_weight], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_movesub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @", 
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[st_weight], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 门店领料单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetMSellSubPrice(DbBase db, string id)
        {
            // Reads u_msellsub and returns both price sets. s_price and discount come from the
            // base columns, get_s_price and get_discount from the get_ ones, and spsums and
            // getspsums are computed from each.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // Example: lines of 2 at s_price 100 / get_s_price 90 and 1 at 100 / 95 give spsums
            // 300 and getspsums 2*90+95 = 275, while get_s_price shows 95.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
       SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.get_s_price) AS get_s_price,
	   MAX(a.get_discount) AS get_discount, MAX(a.discount) AS discount, 0 AS stock_nums, 0 AS cy_nums,
	   SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.get_s_price) AS getspsums, SUM(a.nums * a.j_cost) AS jhsums,
	   MAX(a.comment) AS comment, f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl],
	   c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype],
	   c.[st_form], c.[st_stylist], c.rptsizegrp_id, c.[st_price], c.[unit], c.[st_weight],
	   c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_msellsub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[st_weight], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 门店领料单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetMSellSub(DbBase db, string id)
        {
            // Reads u_msellsub with base prices only, plus st_weight. GetMSellSubGet and
            // GetMSellSubPrice read the same table with other price columns.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[st_weight], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_msellsub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[st_weight], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 委外要货申请序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetOutIndentsqSub(DbBase db, string id)
        {
            // Standard grouped listing over u_outindentsqsub.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // A NULL nums or s_price on a line makes that line's product NULL, which SUM skips, so
            // the row's spsums counts only the other lines.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_outindentsqsub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @", 
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 委外验收单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetOutIndentchkSub(DbBase db, string id)
        {
            // Standard grouped listing over u_outindentchksub.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // Because @id is a table-valued list, the IN test covers one code or many without any
            // change to this text.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_outindentchksub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 委外要货申请序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetOutIndentsetSub(DbBase db, string id)
        {
            // Standard grouped listing over u_outindentsetsub.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // Prices and discount are MAX values per clothing_id, so multiplying them back by nums
            // does not reproduce spsums when lines differ in price.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_outindentsetsub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 委外发料单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetOutIndentSub(DbBase db, string id)
        {
            // Standard grouped listing over u_outindentsub.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // cznums and nums hold the same SUM; both columns are present, matching the other
            // listings' column set.
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_outindentsub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
		 f.[name],c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }

        /// <summary>
        /// 查看库存是否可以自动生成货位实体
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public string check_isbuildcy(DbBase db, string id)
        {
            // Returns the text "true" or "false", not a bool. The first query finds a match when
            // any u_inventory row with this id has d_type 3, 4 or 5, since BETWEEN includes both
            // ends. The cyref = 1 test runs only when that first query finds nothing.
            if (!db.ExistsSql(@"SELECT top 1 1 FROM u_inventory WHERE id=@id AND d_type between 3 and 5;", new { id = id }))
            {
                // Example: a row with d_type 7 and cyref 1 still gives "true", and a row with
                // d_type 2 and cyref 0 gives "false".
                if (!db.ExistsSql(@"SELECT top 1 1 FROM u_inventory WHERE id=@id AND cyref=1", new { id = id }))
                {
                    return "false";
                }
            }

            // Reached when either query found a row.
            return "true";
        }

        /// <summary>
        /// 获取库存盘点单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetInventorySub(DbBase db, string id)
        {
            // Stock-count listing. @id is bound as one code, not as a key list,
            // so filter_view_selform and id_table have no effect here.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            // The CTE sums u_inventorysub per clothing_id for the one document code; the comma
            // join with the WHERE test acts as an inner join. stock_nums comes from k_num and
            // cy_nums from dnums, and cyprice is SUM(dnums) times MAX(x_price). Example: dnums of
            // -1 and -2 with x_price 50 give cy_nums -3 and cyprice -150. st_wl becomes one of two
            // fixed text labels, the first when st_wl is NULL or 0.
            sbuilder.AppendLine(@"
WITH sub AS 
(
	 SELECT a.clothing_id, 
	        b.clothingid, 
	        b.style_id, 
	        b.color_id, 
	        b.size_id, 
	        SUM(a.nums) AS nums,
	 		SUM(a.k_num) AS stock_nums,
	 		--SUM(ISNULL(a.nums,0) - ISNULL(a.dnums,0)) AS stock_nums,
	 		SUM(a.dnums) AS cy_nums, 
			(SUM(a.dnums) * MAX(a.x_price)) AS cyprice, 
			MAX(a.j_price) AS j_price,
	 		MAX(a.j_cost) AS j_cost,
			MAX(a.x_price) AS x_price,
			MAX(a.s_price) AS s_price, 
			MAX(a.discount) AS discount,
	 		SUM(a.nums * a.s_price) AS spsums, 
			SUM(a.nums * a.j_cost) AS jhsums,
			MAX(a.comment) AS comment
	 FROM u_inventorysub a, dbo.b_clothing b
	 WHERE a.clothing_id = b.id AND a.code = @id
	 GROUP BY a.clothing_id, b.clothingid, b.style_id, b.color_id, b.size_id
)
SELECT a.clothing_id, a.clothingid, c.styleid,c.helpid, c.s_name AS style_name, 
	   CASE WHEN ISNULL(c.st_wl, 0) = 0 THEN '否' ELSE '是' END AS st_wl, 
	   image_url, d.colorid, d.colorname, " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid, a.nums, a.stock_nums, a.cy_nums, a.cyprice,");
            // This text continues the column list begun by the previous AppendLine, which ends
            // with a comma, so the two calls must stay in this order. cyk_nums keeps cy_nums only
            // when it is negative, and cyy_nums only when it is zero or positive; the other is
            // NULL. cyh_nums and cyhprice are absolute values, so -3 and -150 become 3 and 150.
            // The WHERE drops items whose nums, stock_nums and cy_nums are all zero or NULL.
            // e.showorder needs no MAX because the outer query does not group.
            sbuilder.AppendLine(@"a.j_price, a.j_cost, a.x_price, a.s_price, a.discount,a.spsums, jhsums, a.comment, 
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl],
	   c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], 
	   c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id, c.[st_price], c.[unit], 
	   c.[comment] AS style_comment, CASE WHEN a.cy_nums < 0 THEN a.cy_nums END cyk_nums,
	   CASE WHEN a.cy_nums >= 0 THEN a.cy_nums END cyy_nums,
	   ABS(a.cy_nums) cyh_nums, 
	   ABS(a.cyprice) cyhprice
INTO @@temptable
FROM sub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE (ISNULL(a.nums, 0) != 0 OR ISNULL(a.stock_nums, 0) != 0 OR ISNULL(a.cy_nums, 0) != 0)
ORDER BY c.styleid, d.colorid, e.showorder, " + (filter_size_name ? "e.sizename" : "e.sizeid") + @";");
            // The id is passed as one value and compared with a.code = @id; this method does not
            // call ClearParameters first.
            sbuilder.Execute(new { id = id });
            return sbuilder.TableName;
        }

        /// <summary>
        /// 获取汇总明细序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetInventoryStockSub(DbBase db, string id)
        {
            // Grouped listing of one stock-count document's u_inventorysub lines, bound to a
            // single code like GetInventorySub. Unlike that method, it keeps items with zero
            // quantities and sets stock_nums and cy_nums to 0 instead of summing k_num and dnums.
            SqlBuilderEntity tsqlbuilder = new SqlBuilderEntity(db);
            // There is no cznums column here, while GetStockCheckSub has cznums but no jhsums;
            // otherwise the two read the same rows.
            tsqlbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost, MAX(a.x_price) AS x_price,
	   MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums, 0 AS cy_nums,
	   SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_inventorysub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code = @id
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
		 f.[name], c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            // The anonymous object supplies @id as one value; filter_view_selform and id_table are
            // not read.
            tsqlbuilder.Execute(new { id = id });
            return tsqlbuilder.TableName;
        }

        /// <summary>
        /// 获取汇总明细序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetStockCheckSub(DbBase db, string id)
        {
            // Same source and filter as GetInventoryStockSub, with a slightly different column
            // set.
            SqlBuilderEntity tsqlbuilder = new SqlBuilderEntity(db);
            // spsums is SUM(nums * s_price); with no jhsums column, cost totals are not in this
            // table.
            tsqlbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, MAX(a.comment) AS comment, f.[name] AS brand_name, c.[st_year],
	   c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex], c.[st_pitch],
	   c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id, c.[st_price], c.[unit],
	   c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_inventorysub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code = @id
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname,
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
		 f.[name], c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder), " + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            tsqlbuilder.Execute(new { id = id });
            return tsqlbuilder.TableName;
        }

        /// <summary>
        /// 获取零售单序时簿
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetRetailSub(DbBase db, string id)
        {
            // Standard key-list listing over u_retailsub, the same shape as GetPlanSub, so several
            // codes from id_table merge into one row per item.
            SqlBuilderEntity sbuilder = new SqlBuilderEntity(db);
            sbuilder.Sql.AppendLine(@"
SELECT a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name AS style_name, image_url, d.colorid, d.colorname,
       " + (filter_size_name ? "e.sizename" : "e.sizeid") + @" AS sizeid,
	   SUM(a.nums) AS cznums, SUM(a.nums) AS nums, MAX(a.j_price) AS j_price, MAX(a.j_cost) AS j_cost,
	   MAX(a.x_price) AS x_price, MAX(a.s_price) AS s_price, MAX(a.discount) AS discount, 0 AS stock_nums,
	   0 AS cy_nums, SUM(a.nums * a.s_price) AS spsums, SUM(a.nums * a.j_cost) AS jhsums, MAX(a.comment) AS comment,
	   f.[name] AS brand_name, c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type],
	   c.[st_sex], c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist],
	   c.rptsizegrp_id, c.[st_price], c.[unit], c.[comment] AS style_comment
INTO @@temptable
FROM dbo.u_retailsub AS a
INNER JOIN dbo.b_clothing AS b ON a.clothing_id = b.id
INNER JOIN dbo.b_style AS c ON b.style_id = c.id
INNER JOIN dbo.b_color AS d ON b.color_id = d.id
INNER JOIN dbo.b_size AS e ON b.size_id = e.id
INNER JOIN dbo.b_looksub AS f ON c.brand_id = f.id
WHERE a.code IN (SELECT [value] FROM @id)
GROUP BY a.clothing_id, b.clothingid, c.styleid,c.helpid, c.s_name, image_url, d.colorid, d.colorname, 
         " + (filter_size_name ? "e.sizename" : "e.sizeid") + @",
		 f.[name], c.[st_year], c.[st_month], c.[st_dl], c.[st_xl], c.[st_cloth], c.[st_xz], c.[st_type], c.[st_sex],
		 c.[st_pitch], c.[st_patern], c.[st_bd], c.[st_selltype], c.[st_form], c.[st_stylist], c.rptsizegrp_id,
		 c.[st_price], c.[unit], c.[comment]
ORDER BY c.styleid, d.colorid, MAX(e.showorder)," + (filter_size_name ? "e.sizename" : "e.sizeid") + ";");
            DataTable tmp_id = sfDataTableHelper.CreateTypeKeylistTable();
            sfDataTableHelper.AddTypeKeylistRow(tmp_id, id);
            // With filter_view_selform set, the id argument plays no part in the result; only the
            // codes in id_table select u_retailsub lines.
            if (filter_view_selform)
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", id_table);
            }
            else
            {
                db.ClearParameters();
                db.AddParameterKeyList("@id", tmp_id);
            }
            sbuilder.Execute();
            return sbuilder.TableName;
        }
    }
}
