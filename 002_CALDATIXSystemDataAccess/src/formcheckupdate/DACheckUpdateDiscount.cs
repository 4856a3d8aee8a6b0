/*
 * Keeps line prices, discounts and header totals consistent for many document types, each with a
 * sub and a style table of lines and, for most, a header table. A discount update sets discount
 * and recomputes s_price as discount times x_price. A price update sets s_price and derives
 * discount from it. Both touch every sub and style row whose code matches. Most types also sum
 * nums times s_price over their sub rows, and a Back method writes that sum to money on the header
 * row whose id equals the same code. The class holds no state, so the caller must run a Back
 * method after the updates it should reflect.
 */
using System.Linq;
using Cloud.Public;
using Cloud.Public.Domain;
using System.Data;

namespace CALDATIX.System.DataAccess.formcheckupdate
{
    /// <summary>
    /// 单据折扣修改
    /// </summary>
    public class DACheckUpdateDiscount
    {
        #region 委外订单
        /// <summary>
        /// 更新委外订单折扣
        /// </summary>
        public void UpdateOutIndentSqDiscount(DbBase db, string id, string discount)
        {
            // The batch runs two statements that share one parameter set: sub rows first, then
            // style rows, each matched on code. Example: discount 0.8 with x_price 120 gives
            // s_price 96, and a discount of 1 sets s_price back to x_price.
            const string _sql = @"
UPDATE dbo.u_outindentsqsub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_outindentsqstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // discount arrives as a string, and SQL Server converts it to a number for the
            // multiplication. Text that cannot be converted raises a conversion error.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新委外订单价格
        /// </summary>
        public void UpdateOutIndentSqPrice(DbBase db, string id, string s_price)
        {
            // Works in the opposite direction to the discount update. s_price is stored as given,
            // and discount becomes s_price over x_price, cast to six decimals. Adding 0.00 keeps
            // the division decimal even if x_price is an integer column. Example: 75 over 120
            // gives 0.625000. When x_price is 0 or NULL the CASE sets discount to 1 and no
            // division happens.
            const string _sql = @"
UPDATE dbo.u_outindentsqsub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_outindentsqstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // The property names s_price and id are the names the SQL placeholders use.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 委外订单合计
        /// </summary>
        public DataTable GetOutIndentSqSummany(DbBase db, string code)
        {
            // Sums over the sub rows only, so style rows add nothing to the total. A row whose
            // nums or s_price is NULL drops out of the sum. Example: (nums 2, s_price 96) and
            // (nums 1, s_price 50) give 242.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_outindentsqsub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到委外订单
        /// </summary>
        public void BackOutIndentSq(DbBase db, string code)
        {
            // Reads the stored line prices, so any discount or price update must run before this
            // call for the new total to include it.
            DataTable dt = GetOutIndentSqSummany(db, code);
            // An aggregate without GROUP BY returns exactly one row, so Rows[0] is present even
            // when no sub rows match. In that case spsums is NULL and arrives here as DBNull.
            var model = new { money = dt.Rows[0]["spsums"] };
            // The header row is matched on its id, the value the line updates match on as code.
            db.Update("u_outindentsq", model, new { id = code });
        }

        #endregion

        #region 委外验货单

        /// <summary>
        /// 更新委外验货单折扣
        /// </summary>
        public void UpdateOutIndentChkDiscount(DbBase db, string id, string discount)
        {
            // Same rule for the chk tables: s_price = discount × x_price, so 0.9 with x_price 50
            // gives 45 on every matching sub and style row.
            const string _sql = @"UPDATE dbo.u_outindentchksub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_outindentchkstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // The id value is compared with the code column of both tables.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新委外验货单价格
        /// </summary>
        public void UpdateOutIndentChkPrice(DbBase db, string id, string s_price)
        {
            // Price update for the chk tables. The CASE returns 1 when x_price is zero or NULL.
            // Otherwise it returns s_price/x_price rounded to six decimals, e.g. 40 over 60 gives
            // 0.666667. A ratio too large for NUMERIC(18,6) raises an arithmetic overflow.
            const string _sql = @"
UPDATE dbo.u_outindentchksub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_outindentchkstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Both chk tables get the same s_price, whatever each row's x_price is. Only the
            // derived discount differs per row.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 委外验货单合计
        /// </summary>
        public DataTable GetOutIndentChkSummany(DbBase db, string code)
        {
            // The total for one chk document, taken from u_outindentchksub. Its single column is
            // named spsums.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_outindentchksub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到委外验货单
        /// </summary>
        public void BackOutIndentChk(DbBase db, string code)
        {
            // Recomputes the total from the stored chk sub rows, so it reflects only updates
            // already executed.
            DataTable dt = GetOutIndentChkSummany(db, code);
            // The value is copied as it comes from the table. A document without sub rows yields
            // DBNull.
            var model = new { money = dt.Rows[0]["spsums"] };
            // The header is located by its id, using the value the line tables hold as code.
            db.Update("u_outindentchk", model, new { id = code });
        }
        #endregion

        #region 外协计划单

        /// <summary>
        /// 更新外协计划单折扣
        /// </summary>
        public void UpdateOutIndentSetDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the set tables. Example: discount 0.75 with x_price 80 gives
            // s_price 60.
            const string _sql = @"UPDATE dbo.u_outindentsetsub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_outindentsetstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // A code that matches no rows updates nothing and raises no error.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新外协计划单价格
        /// </summary>
        public void UpdateOutIndentSetPrice(DbBase db, string id, string s_price)
        {
            // The price is stored unchanged and the discount is recomputed per row from that row's
            // own x_price. Rows with different x_price therefore end up with different discounts
            // for the same s_price.
            const string _sql = @"
UPDATE dbo.u_outindentsetsub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_outindentsetstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Runs both statements in one Execute call.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 反写合计到外协计划单
        /// </summary>
        public void BackOutIndentSet(DbBase db, string code)
        {
            // Calls the summary defined below it. Order within the class does not matter, but the
            // line updates must already have run.
            DataTable dt = GetOutIndentSetSummany(db, code);
            // Only the spsums column of the single result row is read.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Writes money on the u_outindentset row whose id equals code.
            db.Update("u_outindentset", model, new { id = code });
        }

        /// <summary>
        /// 外协计划单合计
        /// </summary>
        public DataTable GetOutIndentSetSummany(DbBase db, string code)
        {
            // Sums nums × s_price over u_outindentsetsub. For example, nums 10 at 12.5 plus nums 4
            // at 20 gives 205.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_outindentsetsub where code=@code", new { code });
        }
        #endregion

        #region 外协任务单
        /// <summary>
        /// 更新外协任务单折扣
        /// </summary>
        public void UpdateOutIndentDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the u_outindent line tables. discount 0.5 with x_price 36 stores
            // s_price 18.
            const string _sql = @"UPDATE dbo.u_outindentsub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_outindentstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Same binding as the other discount updates: discount and id by property name.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新外协任务单价格
        /// </summary>
        public void UpdateOutIndentPrice(DbBase db, string id, string s_price)
        {
            // Price update for the u_outindent line tables. s_price 18 with x_price 36 stores
            // discount 0.500000. x_price 0 or NULL stores 1.
            const string _sql = @"
UPDATE dbo.u_outindentsub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_outindentstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Executes the batch. Nothing is returned, so a caller cannot tell from this call how
            // many rows changed.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 外协任务单合计
        /// </summary>
        public DataTable GetOutIndentSummany(DbBase db, string code)
        {
            // Totals u_outindentsub lines for one code. With no rows the single result is NULL.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_outindentsub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到外协任务单
        /// </summary>
        public void BackOutIndent(DbBase db, string code)
        {
            // Must follow the line updates so the sum includes their new s_price values.
            DataTable dt = GetOutIndentSummany(db, code);
            // The header column written is money, filled from spsums.
            var model = new { money = dt.Rows[0]["spsums"] };
            // The header table is u_outindent, keyed by id.
            db.Update("u_outindent", model, new { id = code });
        }
        #endregion

        #region 采购计划单

        /// <summary>
        /// 更新采购计划单折扣
        /// </summary>
        public void UpdateMovePlanDiscount(DbBase db, string id, string discount)
        {
            // Updates the first price side of the moveplan lines: discount, s_price and x_price.
            // The get_ columns are left untouched.
            const string _sql = @"UPDATE dbo.u_moveplansub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_moveplanstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // discount is converted by SQL Server from the string parameter.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新采购计划单价格
        /// </summary>
        public void UpdateMovePlanPrice(DbBase db, string id, string s_price)
        {
            // Derives discount from s_price over x_price for both moveplan line tables. It falls
            // back to 1 when x_price is zero or NULL.
            const string _sql = @"
UPDATE dbo.u_moveplansub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_moveplanstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Only s_price and discount change. The get_ side keeps its values.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 采购计划单合计
        /// </summary>
        public DataTable GetMovePlanSummany(DbBase db, string code)
        {
            // Returns both totals in one row. spsums is built from s_price and getspsums from
            // get_s_price. Each Back method for this type reads one of them, so refreshing one
            // side leaves the other header total as it was.
            return db.QueryTable("select sum(nums*s_price) as spsums,sum(nums*get_s_price) as getspsums from u_moveplansub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到采购计划单(发货方)
        /// </summary>
        public void BackMovePlan(DbBase db, string code)
        {
            // Uses the shared summary, although only the first of its two columns is used here.
            DataTable dt = GetMovePlanSummany(db, code);
            // spsums goes to money. getspsums is ignored by this method.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Updates the u_moveplan header whose id equals code.
            db.Update("u_moveplan", model, new { id = code });
        }

        /// <summary>
        /// 更新采购计划单折扣(收货方)
        /// </summary>
        public void UpdateMovePlanDiscountGet(DbBase db, string id, string discount)
        {
            // Same arithmetic as the discount update but on the get_ columns: get_s_price =
            // discount × get_x_price. Example: 0.95 with get_x_price 200 gives 190. discount,
            // s_price and x_price stay as they are.
            const string _sql = @"UPDATE dbo.u_moveplansub SET get_discount=@discount,get_s_price=@discount*get_x_price WHERE code=@id
UPDATE dbo.u_moveplanstyle SET get_discount=@discount,get_s_price=@discount*get_x_price WHERE code=@id";
            // The parameter is bound as @discount even though the column written is get_discount.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新采购计划单价格(收货方)
        /// </summary>
        public void UpdateMovePlanPriceGet(DbBase db, string id, string s_price)
        {
            // The value passed as s_price is written to get_s_price. get_discount becomes
            // get_s_price over get_x_price, e.g. 150 over 200 gives 0.750000, or 1 when
            // get_x_price is zero or NULL.
            const string _sql = @"
UPDATE dbo.u_moveplansub SET get_discount=(CASE WHEN ISNULL(get_x_price,0)!=0 THEN CAST(@s_price/(get_x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),get_s_price=@s_price WHERE code=@id
UPDATE dbo.u_moveplanstyle SET get_discount=(CASE WHEN ISNULL(get_x_price,0)!=0 THEN CAST(@s_price/(get_x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),get_s_price=@s_price WHERE code=@id";
            // Executes both get_ updates with the same s_price and id.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 反写合计到采购计划单(收货方)
        /// </summary>
        public void BackMovePlanGet(DbBase db, string code)
        {
            // Reuses the two-column summary and takes the get side from it.
            DataTable dt = GetMovePlanSummany(db, code);
            // getspsums is written to get_money, so money on the header is not part of this call's
            // model.
            var model = new { get_money = dt.Rows[0]["getspsums"] };
            // Same header row as BackMovePlan, matched on id = code.
            db.Update("u_moveplan", model, new { id = code });
        }
        #endregion

        #region 采购单

        /// <summary>
        /// 更新采购单折扣
        /// </summary>
        public void UpdateMoveDiscount(DbBase db, string id, string discount)
        {
            // Discount update for u_movesub and u_movestyle. Example: 0.85 with x_price 40 gives
            // s_price 34.
            const string _sql = @"UPDATE dbo.u_movesub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_movestyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Binds discount and id for both statements.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新采购单价格
        /// </summary>
        public void UpdateMovePrice(DbBase db, string id, string s_price)
        {
            // Price update for the move line tables. The CASE guards against zero or NULL x_price
            // by storing discount 1.
            const string _sql = @"
UPDATE dbo.u_movesub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_movestyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Both statements receive the same s_price.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 采购单合计
        /// </summary>
        public DataTable GetMoveSummany(DbBase db, string code)
        {
            // Sums u_movesub only. For example, nums 5 at 34 gives 170.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_movesub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到采购单
        /// </summary>
        public void BackMove(DbBase db, string code)
        {
            // Totals come from the stored lines, so the line updates must already have executed.
            DataTable dt = GetMoveSummany(db, code);
            // A document with no sub rows gives DBNull here.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Writes money on the u_move header whose id equals code.
            db.Update("u_move", model, new { id = code });
        }
        #endregion

        #region 采购入库单

        /// <summary>
        /// 更新采购人库单折扣
        /// </summary>
        public void UpdateMSellDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the msell line tables on the s_price side. The get_ columns are
            // updated by the Get variant below.
            const string _sql = @"UPDATE dbo.u_msellsub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_msellstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // discount is a string that SQL Server converts for the multiplication.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新采购人库单价格
        /// </summary>
        public void UpdateMSellPrice(DbBase db, string id, string s_price)
        {
            // Stores s_price as given and derives discount per row, six decimals, 1 when x_price
            // is zero or NULL.
            const string _sql = @"
UPDATE dbo.u_msellsub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_msellstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Runs the sub and style updates together.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 挂账入库合计
        /// </summary>
        public DataTable GetMSellSummany(DbBase db, string code)
        {
            // Like the moveplan summary, returns spsums and getspsums together. BackMSell reads
            // the first and BackMSellGet the second.
            return db.QueryTable("select sum(nums*s_price) as spsums,sum(nums*get_s_price) as getspsums from u_msellsub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到采购入库单
        /// </summary>
        public void BackMSell(DbBase db, string code)
        {
            // Needs the msell line updates to have run first.
            DataTable dt = GetMSellSummany(db, code);
            // Only spsums is used. It becomes money.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Writes to the u_msell header row with id equal to code.
            db.Update("u_msell", model, new { id = code });
        }

        /// <summary>
        /// 更新采购入库单折扣
        /// </summary>
        public void UpdateMSellDiscountGet(DbBase db, string id, string discount)
        {
            // Get-side discount for msell lines: get_s_price = discount × get_x_price. Example:
            // 0.6 with get_x_price 25 gives 15.
            const string _sql = @"UPDATE dbo.u_msellsub SET get_discount=@discount,get_s_price=@discount*get_x_price WHERE code=@id
UPDATE dbo.u_msellstyle SET get_discount=@discount,get_s_price=@discount*get_x_price WHERE code=@id";
            // @discount here feeds get_discount, not discount.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新采购人库单价格
        /// </summary>
        public void UpdateMSellPriceGet(DbBase db, string id, string s_price)
        {
            // The s_price argument is written to get_s_price. get_discount is derived from
            // get_x_price and falls back to 1 when get_x_price is zero or NULL.
            const string _sql = @"
UPDATE dbo.u_msellsub SET get_discount=(CASE WHEN ISNULL(get_x_price,0)!=0 THEN CAST(@s_price/(get_x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),get_s_price=@s_price WHERE code=@id
UPDATE dbo.u_msellstyle SET get_discount=(CASE WHEN ISNULL(get_x_price,0)!=0 THEN CAST(@s_price/(get_x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),get_s_price=@s_price WHERE code=@id";
            // Both get_ statements share one parameter set.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 反写合计到采购入库单(收货方)
        /// </summary>
        public void BackMSellGet(DbBase db, string code)
        {
            // Reads its total from the getspsums column and writes it to get_money on the u_msell
            // row whose id matches.
            DataTable dt = GetMSellSummany(db, code);
            var model = new { get_money = dt.Rows[0]["getspsums"] };
            db.Update("u_msell", model, new { id = code });
        }
        #endregion

        #region 预订单

        /// <summary>
        /// 更新预订单折扣
        /// </summary>
        public void UpdateIndentDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the indent line tables. Example: 0.7 with x_price 300 gives
            // s_price 210.
            const string _sql = @"UPDATE dbo.u_indentsub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_indentstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Matches both tables on code = id.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新预订单价格
        /// </summary>
        public void UpdateIndentPrice(DbBase db, string id, string s_price)
        {
            // Price update for the indent lines. For example, s_price 210 with x_price 300 gives
            // discount 0.700000.
            const string _sql = @"
UPDATE dbo.u_indentsub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_indentstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Executes the two-statement batch.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 预订单合计
        /// </summary>
        public DataTable GetIndentSummany(DbBase db, string code)
        {
            // Sums u_indentsub lines only. NULL when there are none.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_indentsub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到预订单
        /// </summary>
        public void BackIndent(DbBase db, string code)
        {
            // Reads the total after the line updates.
            DataTable dt = GetIndentSummany(db, code);
            // spsums becomes money. It may be DBNull for an empty document.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Updates the u_indent header by id.
            db.Update("u_indent", model, new { id = code });
        }
        #endregion

        #region 销售报价单

        /// <summary>
        /// 更新销售报价单折扣
        /// </summary>
        public void UpdateQuotaDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the quota line tables: s_price = discount × x_price, e.g. 0.88 ×
            // 50 = 44.
            const string _sql = @"UPDATE dbo.u_quotasub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_quotastyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Both quota statements use the same discount and id.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新销售报价单价格
        /// </summary>
        public void UpdateQuotaPrice(DbBase db, string id, string s_price)
        {
            // Price update for the quota lines. The CASE returns 1 for zero or NULL x_price,
            // otherwise the ratio to six decimals.
            const string _sql = @"
UPDATE dbo.u_quotasub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_quotastyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Binds s_price and id.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 销售报价单合计
        /// </summary>
        public DataTable GetQuotaSummany(DbBase db, string code)
        {
            // Total of u_quotasub lines for the given code.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_quotasub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到销售报价单
        /// </summary>
        public void BackQuota(DbBase db, string code)
        {
            // Must run after the line updates so the sum uses their new prices.
            DataTable dt = GetQuotaSummany(db, code);
            // Only money is set from the summary.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Writes to the u_quota header whose id equals code.
            db.Update("u_quota", model, new { id = code });
        }
        #endregion

        #region 零售单
        /// <summary>
        /// 更新零售单折扣
        /// </summary>
        public void UpdateSellDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the sell line tables, e.g. 0.9 × 90 = 81.
            const string _sql = @"UPDATE dbo.u_sellsub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_sellstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // No result is returned.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新零售单价格
        /// </summary>
        public void UpdateSellPrice(DbBase db, string id, string s_price)
        {
            // Price update for the sell lines. The discount is derived from each row's own
            // x_price.
            const string _sql = @"
UPDATE dbo.u_sellsub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_sellstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Both sell tables get the same s_price.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 零售单合计
        /// </summary>
        public DataTable GetSellSummany(DbBase db, string code)
        {
            // Sums u_sellsub for one code.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_sellsub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到零售单
        /// </summary>
        public void BackSell(DbBase db, string code)
        {
            // Relies on the sell line updates already being stored.
            DataTable dt = GetSellSummany(db, code);
            // An empty document gives DBNull.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Updates the u_sell header by id.
            db.Update("u_sell", model, new { id = code });
        }
        #endregion

        #region 销售计划单
        /// <summary>
        /// 更新销售计划单折扣
        /// </summary>
        public void UpdatePlanDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the plan line tables. Example: 0.5 × 10 = 5.
            const string _sql = @"UPDATE dbo.u_plansub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_planstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Shares the discount value across both statements.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新销售计划单价格
        /// </summary>
        public void UpdatePlanPrice(DbBase db, string id, string s_price)
        {
            // Price update for the plan lines, with discount 1 when x_price is zero or NULL.
            const string _sql = @"
UPDATE dbo.u_plansub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_planstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Binds s_price and id.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 销售计划单合计
        /// </summary>
        public DataTable GetPlanSummany(DbBase db, string code)
        {
            // Sums u_plansub, e.g. nums 8 at 5 gives 40.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_plansub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到销售计划单
        /// </summary>
        public void BackPlan(DbBase db, string code)
        {
            // Reads the plan total after the line updates.
            DataTable dt = GetPlanSummany(db, code);
            // spsums goes into money.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Writes to the u_plan row whose id equals code.
            db.Update("u_plan", model, new { id = code });
        }
        #endregion

        #region 生产任务单
        /// <summary>
        /// 更新生产任务单折扣
        /// </summary>
        public void UpdateMakeDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the make line tables: s_price = discount × x_price.
            const string _sql = @"UPDATE dbo.u_makesub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_makestyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Binds discount and id.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新生产任务单价格
        /// </summary>
        public void UpdateMakePrice(DbBase db, string id, string s_price)
        {
            // Price update for the make lines, deriving discount to six decimals.
            const string _sql = @"
UPDATE dbo.u_makesub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_makestyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Runs both make statements together.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 生产任务单合计
        /// </summary>
        public DataTable GetMakeSummany(DbBase db, string code)
        {
            // Total over u_makesub only.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_makesub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到生产任务单
        /// </summary>
        public void BackMake(DbBase db, string code)
        {
            // Must follow any make line update it should include.
            DataTable dt = GetMakeSummany(db, code);
            // The model carries only money.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Updates the u_make header by id.
            db.Update("u_make", model, new { id = code });
        }
        #endregion

        #region 批生产计划单
        /// <summary>
        /// 更新批生产计划单折扣
        /// </summary>
        public void UpdatePlanSkedDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the plansked line tables, e.g. 0.65 × 40 = 26.
            const string _sql = @"UPDATE dbo.u_planskedsub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_planskedstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Matches rows on code = id.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新批生产计划单价格
        /// </summary>
        public void UpdatePlanSkedPrice(DbBase db, string id, string s_price)
        {
            // Price update for the plansked lines. For example, s_price 26 with x_price 40 gives
            // 0.650000.
            const string _sql = @"
UPDATE dbo.u_planskedsub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_planskedstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Both statements receive the same s_price.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 批生产计划单合计
        /// </summary>
        public DataTable GetPlanSkedSummany(DbBase db, string code)
        {
            // Sums u_planskedsub lines.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_planskedsub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到批生产计划单
        /// </summary>
        public void BackPlanSked(DbBase db, string code)
        {
            // Recomputes from stored lines, so line updates come first.
            DataTable dt = GetPlanSkedSummany(db, code);
            // DBNull when the document has no sub rows.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Updates the u_plansked header by id.
            db.Update("u_plansked", model, new { id = code });
        }
        #endregion

        #region 入库计划单

        /// <summary>
        /// 更新入库计划单折扣
        /// </summary>
        public void UpdateIndepotPlanDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the indepotplan line tables.
            const string _sql = @"UPDATE dbo.u_indepotplansub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_indepotplanstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Binds discount and id.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新入库计划价格
        /// </summary>
        public void UpdateIndepotPlanPrice(DbBase db, string id, string s_price)
        {
            // Price update for the indepotplan lines, with discount 1 for zero or NULL x_price.
            const string _sql = @"
UPDATE dbo.u_indepotplansub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_indepotplanstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Executes both statements.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 入库计划单合计
        /// </summary>
        public DataTable GetIndepotPlanSummany(DbBase db, string code)
        {
            // Sums u_indepotplansub lines for one code.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_indepotplansub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到入库计划单
        /// </summary>
        public void BackIndepotPlan(DbBase db, string code)
        {
            // Runs after the indepotplan line updates.
            DataTable dt = GetIndepotPlanSummany(db, code);
            // spsums becomes money.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Writes to the u_indepotplan header by id.
            db.Update("u_indepotplan", model, new { id = code });
        }
        #endregion

        #region 入库单

        /// <summary>
        /// 更新入库单折扣
        /// </summary>
        public void UpdateIndepotDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the indepot line tables, e.g. 0.95 × 60 = 57.
            const string _sql = @"UPDATE dbo.u_indepotsub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_indepotstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Same parameters for both statements.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新入库单价格
        /// </summary>
        public void UpdateIndepotPrice(DbBase db, string id, string s_price)
        {
            // Price update for the indepot lines, discount rounded to six decimals.
            const string _sql = @"
UPDATE dbo.u_indepotsub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_indepotstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Binds s_price and id.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 入库单合计
        /// </summary>
        public DataTable GetIndepotSummany(DbBase db, string code)
        {
            // Total over u_indepotsub only.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_indepotsub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到入库单
        /// </summary>
        public void BackIndepot(DbBase db, string code)
        {
            // Needs the line updates to be stored first.
            DataTable dt = GetIndepotSummany(db, code);
            // The value may be DBNull for an empty document.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Updates the u_indepot header by id.
            db.Update("u_indepot", model, new { id = code });
        }
        #endregion

        #region 出库计划单

        /// <summary>
        /// 更新出库计划单折扣
        /// </summary>
        public void UpdateOutdepotPlanDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the outdepotplan line tables.
            const string _sql = @"UPDATE dbo.u_outdepotplansub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_outdepotplanstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Matches both tables on code.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新出库计划单价格
        /// </summary>
        public void UpdateOutdepotPlanPrice(DbBase db, string id, string s_price)
        {
            // Price update for the outdepotplan lines, using the same CASE fallback of 1.
            const string _sql = @"
UPDATE dbo.u_outdepotplansub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_outdepotplanstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Executes both statements.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 出库计划单合计
        /// </summary>
        public DataTable GetOutdepotPlanSummany(DbBase db, string code)
        {
            // Sums u_outdepotplansub lines.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_outdepotplansub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到出库计划单
        /// </summary>
        public void BackOutdepotPlan(DbBase db, string code)
        {
            // Reads the total after the line updates.
            DataTable dt = GetOutdepotPlanSummany(db, code);
            // spsums goes into money.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Writes to the u_outdepotplan header by id.
            db.Update("u_outdepotplan", model, new { id = code });
        }
        #endregion

        #region 出库单

        /// <summary>
        /// 更新出库单折扣
        /// </summary>
        public void UpdateOutdepotDiscount(DbBase db, string id, string discount)
        {
            // Discount update for the outdepot line tables, e.g. 0.8 × 45 = 36.
            const string _sql = @"UPDATE dbo.u_outdepotsub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_outdepotstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Binds discount and id.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 更新出库单价格
        /// </summary>
        public void UpdateOutdepotPrice(DbBase db, string id, string s_price)
        {
            // Price update for the outdepot lines.
            const string _sql = @"
UPDATE dbo.u_outdepotsub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_outdepotstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Both outdepot tables get the same s_price.
            db.Execute(_sql, new { s_price, id });
        }

        /// <summary>
        /// 出库单合计
        /// </summary>
        public DataTable GetOutdepotSummany(DbBase db, string code)
        {
            // Sums u_outdepotsub for one code.
            return db.QueryTable("select sum(nums*s_price) as spsums from u_outdepotsub where code=@code", new { code });
        }

        /// <summary>
        /// 反写合计到出库单
        /// </summary>
        public void BackOutdepot(DbBase db, string code)
        {
            // Must follow the outdepot line updates.
            DataTable dt = GetOutdepotSummany(db, code);
            // Only money is set.
            var model = new { money = dt.Rows[0]["spsums"] };
            // Updates the u_outdepot header by id.
            db.Update("u_outdepot", model, new { id = code });
        }
        #endregion

        #region 零售单

        /// <summary>
        /// 零售单更新折扣
        /// </summary>
        public void UpdateRetailDiscount(DbBase db, string id, string discount)
        {
            // Besides discount and s_price, the retail sub rows get fcalcprice set to the same net
            // price and fcalcsums to that price times nums. Example: 0.8 × 150 gives 120, and with
            // nums 3 fcalcsums is 360. The style rows get only discount and s_price.
            const string _sql = @"UPDATE dbo.u_retailsub SET discount=@discount,s_price=@discount*x_price,
    fcalcprice = @discount*x_price,
    fcalcsums = @discount*x_price * nums
WHERE code=@id
UPDATE dbo.u_retailstyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Retail has no summary or Back method in this class, so this update writes no header
            // total.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 零售单更新单价
        /// </summary>
        public void UpdateRetailPrice(DbBase db, string id, string s_price)
        {
            // On the sub rows, fcalcprice takes the given price and fcalcsums is price × nums.
            // discount is derived from x_price as in the other price updates. The style rows get
            // only discount and s_price.
            const string _sql = @"
UPDATE dbo.u_retailsub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),
    s_price=@s_price,
    fcalcprice = @s_price,
    fcalcsums = @s_price * nums
WHERE code=@id
UPDATE dbo.u_retailstyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Binds s_price and id. nums is read from each sub row for fcalcsums.
            db.Execute(_sql, new { s_price, id });
        }
        #endregion

        #region 盘点单
        /// <summary>
        /// 更新盘点单折扣
        /// </summary>
        public void UpdateInventoryDiscount(DbBase db, string id, string discount)
        {
            // Inventory uses the same discount rule as the other types. No summary or Back method
            // exists for it here.
            const string _sql = @"UPDATE dbo.u_inventorysub SET discount=@discount,s_price=@discount*x_price WHERE code=@id
UPDATE dbo.u_inventorystyle SET discount=@discount,s_price=@discount*x_price WHERE code=@id";
            // Binds discount and id for both inventory tables.
            db.Execute(_sql, new { discount, id });
        }

        /// <summary>
        /// 盘点单更新单价
        /// </summary>
        public void UpdateInventoryPrice(DbBase db, string id, string s_price)
        {
            // Price update for the inventory lines: s_price as given, discount derived per row, 1
            // when x_price is zero or NULL.
            const string _sql = @"
UPDATE dbo.u_inventorysub SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id
UPDATE dbo.u_inventorystyle SET discount=(CASE WHEN ISNULL(x_price,0)!=0 THEN CAST(@s_price/(x_price+0.00) AS NUMERIC(18,6)) ELSE 1 END),s_price=@s_price WHERE code=@id";
            // Executes both inventory statements with the same s_price.
            db.Execute(_sql, new { s_price, id });
        }
        #endregion
    }
}
