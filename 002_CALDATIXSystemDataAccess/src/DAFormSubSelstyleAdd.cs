/*
 * Copies every active style that the caller may see from b_style into a per-document detail table,
 * marked with the given code. Each method targets its own u_*style table through one MERGE with
 * only a WHEN NOT MATCHED INSERT. Only styles not yet present for that code are added, so calling
 * again adds nothing twice and leaves existing rows as they were. New rows get box 'AV0001',
 * discount 1 and a sale price equal to x_price. Only the inventory method adds an extra filter.
 */
using Cloud.Public;
using Cloud.Public.Entity;
namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// Holds no state; every method receives the connection, the document code and the parameters
    /// it needs.
    /// </summary>
    public class DAFormSubSelstyleAdd
    {
        /// <summary>
        /// 库存异动信息界面款号选择添加信息
        /// </summary>
        /// <param name="id">临时表存储id</param>
        /// <param name="p">参数实体</param>
        public  void AddInventorySub(DbBase db, string id, CloudParamEntity p)
        {
            // The filter type is read from the request parameters and only matters for merchant
            // users.
            var filter_inputstyle_type = p.Get("filter_inputstyle_type").AsInt32;
            var tempsql = "";
            // tempsql stays empty unless a merchant user asks for filter type 2. In that case only
            // styles with st_wl = 1 are offered, and a null st_wl counts as 0, so those styles are
            // excluded.
            if (p.UserType == EnumUserType.Merchant)
            {
                if (filter_inputstyle_type == 2)
                {
                    tempsql = " and isnull(a.st_wl,0) = 1";
                }
            }

            // bb is the set of active styles passing the p.GetStyle permission subquery and the
            // optional st_wl clause. A style is inserted only when u_inventorystyle has no row
            // with code = @id and that style_id. Example: a style with j_cost 80, j_price 120 and
            // x_price 199 becomes a row with box 'AV0001', discount 1 and s_price 199; a second
            // call finds it matched and skips it. SQL Server needs the closing semicolon after a
            // MERGE.
            string sql = string.Format(@"MERGE u_inventorystyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1 {1}
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"), tempsql);
            // Only @id is a parameter; the filters were put into the text by string.Format.
            db.Execute(sql,new  { id = id });
        }

        /// <summary>
        /// Same copy into u_planstyle, but without the st_wl clause, so all user types get every
        /// permitted active style.
        /// </summary>
        public  void AddPlanSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_planstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            // Rows already present for this code keep their prices, because the MERGE has no WHEN
            // MATCHED branch.
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Fills u_makestyle for the document code, adding only the styles it does not yet hold.
        /// </summary>
        public  void AddMakeSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_makestyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            // When no style passes the filters, the MERGE inserts nothing and the call still
            // completes.
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Target is u_planskedstyle; the inserted values repeat those of the other methods, so a
        /// change to the starting box or price has to be made in each.
        /// </summary>
        public  void AddPlanSkedSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_planskedstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_indepotplanstyle, matched on code and style_id.
        /// </summary>
        public  void AddIndepotPlanSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_indepotplanstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_indepotstyle; rows of other codes in that table are not touched.
        /// </summary>
        public  void AddIndepotSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_indepotstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_outdepotplanstyle; each new row gets its id from dbo.func_newid().
        /// </summary>
        public  void AddOutdepotPlanSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_outdepotplanstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_outdepotstyle, with s_price starting at x_price because the discount
        /// starts at 1.
        /// </summary>
        public  void AddOutdepotSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_outdepotstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_quotastyle.
        /// </summary>
        public  void AddQuotaSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_quotastyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_sellstyle; j_cost and j_price are taken from the style as they are at
        /// the time of the call.
        /// </summary>
        public  void AddSellSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_sellstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_moveplanstyle.
        /// </summary>
        public  void AddMovePlanSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_moveplanstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_movestyle.
        /// </summary>
        public  void AddMoveSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_movestyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_msellstyle.
        /// </summary>
        public  void AddMSellSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_msellstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_outindentsqstyle.
        /// </summary>
        public  void AddOutindentSqSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_outindentsqstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_outindentchkstyle.
        /// </summary>
        public  void AddOutindentChkSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_outindentchkstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_outindentsetstyle.
        /// </summary>
        public  void AddOutindentSetSub(DbBase db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_outindentsetstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            db.Execute(sql, new { id = id });
        }
        /// <summary>
        /// Same copy into u_indentstyle, but run through a DbFactory instead of a DbBase.
        /// </summary>
        public  void AddIndent(DbFactory db, string id, CloudParamEntity p)
        {
            string sql = string.Format(@"MERGE u_indentstyle AS aa
USING
(
	SELECT a.id,a.j_cost,a.j_price,a.x_price
	FROM dbo.b_style a
    WHERE EXISTS({0}) and a.states = 1
	) AS bb ON aa.code=@id AND aa.style_id=bb.id 
WHEN NOT MATCHED THEN
INSERT(id,code,boxid,style_id,j_cost,x_price,discount,s_price,j_price)
VALUES(dbo.func_newid(),@id,'AV0001',bb.id,bb.j_cost,bb.x_price,1,bb.x_price,bb.j_price);", p.GetStyle(1, "a.id"));
            // As in the other methods, @id is the only value bound at execution.
            db.Execute(sql, new { id = id });
        }
    }
}
