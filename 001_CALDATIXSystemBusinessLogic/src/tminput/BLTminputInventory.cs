/*
 * Helpers for scanning goods into a stocktake bill, called with a connection the caller already
 * holds; none of them opens or disposes it. addSub is the main path: it resolves the item's style,
 * reuses that style's line on the bill or creates one, and adds the item row under it. It then
 * refreshes the stocktake's stock copy through BLRefreshSummary. Query and EditNums forward
 * directly to DATminputInventory.
 */
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess.tminput;
using Cloud.Public.BusinessLogic.domain;

namespace CALDATIX.System.BusinessLogic.tminput
{
    /// <summary>
    /// 系统管理-盘点单条码扫描-业务
    /// </summary>
    [ApiAttrAttribute("系统管理-盘点单条码扫描-业务")]
    public class BLTminputInventory:BaseBusiness
    {
        /// <summary>
        /// 按单据编号查询明细
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public string Query(DbFactory db, string id)
        {
            CALDATIX.System.DataAccess.tminput.DATminputInventory DA = new DATminputInventory();
            return DA.QuerySub(db, id);
        }
        /// <summary>
        /// 按款式修正数量
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="id"></param>
        /// <param name="clothing_id"></param>
        /// <param name="style_id"></param>
        public void EditNums(DbFactory db, object data, string id, string clothing_id, string style_id)
        {
            CALDATIX.System.DataAccess.tminput.DATminputInventory DA = new DATminputInventory();
            DA.editNums(db, data, id, clothing_id);
        }
        /// <summary>
        /// 新增盘点商品款式
        /// </summary>
        /// <param name="db"></param>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        public void addSub(DbBase db, DbObject obj, string id)
        {
            CALDATIX.System.DataAccess.tminput.DATminputInventory DA = new DATminputInventory();
            //先修正预设的款式ID
            if (string.IsNullOrEmpty(obj.GetString("style_id")))
            {
                // When the posted object has no style_id, it is looked up from clothing_id and
                // written back into obj. The caller's object is therefore changed, and getStyle
                // below sees the filled value.
                DbObject iobj = DA.GetStyleIdByCltothing(db, obj.GetString("clothing_id"));
                obj.Set("style_id", iobj.GetString("style_id"));
            }

            //检查是否有款式....没显示的款式也会重复输入问题
            DbObject style = DA.getStyle(db, obj.GetString("style_id"), id);
            // getStyle is scoped by bill id, so a non-empty result means this bill already has a
            // line for the style.
            if (style.Count != 0)
            {
                //新增商品明细                
                var sub = new
                {
                    id = self.NewId,
                    code = id,
                    style_code = style.GetString("id"),
                    clothing_id = obj.GetString("clothing_id"),  //输入的规则码需要转换为清池码
                    nums = obj.GetInt32("nums"),
                    k_nums = 0,
                    j_cost = style.GetValue("j_cost"),
                    j_price = style.GetDecimal("j_price"),
                    x_price = style.GetDecimal("x_price"),
                    s_price = style.GetDecimal("s_price"),
                    discount = style.GetDecimal("discount"),
                    comment = style.GetString("comment")
                };

                // In this branch the item row links to the existing line's id and copies that
                // line's cost, prices, discount and comment rather than the posted ones. k_nums
                // starts at 0.
                DA.addSub(db, sub);
            }
            else
            {
                //新增款式定义，这里注意，款式ID要采用新的2，因为sub1里的id还有使用
                var styleItem = new
                {
                    id = self.NewId,
                    code = id,
                    boxid = "AV0001",
                    style_id = obj.GetString("style_id"),
                    nums = obj.GetInt32("nums"),
                    j_cost = obj.GetValue("j_cost"),
                    j_price = obj.GetDecimal("j_price"),
                    x_price = obj.GetDecimal("x_price"),
                    s_price = obj.GetDecimal("s_price"),
                    discount = obj.GetDecimal("discount")
                };

                // The new style line is inserted before the item row, because the item's
                // style_code is styleItem.id.
                DA.addStyle(db, styleItem);

                //新增商品明细
                var sub = new
                {
                    id = self.NewId,
                    code = id,
                    style_code = styleItem.id,
                    clothing_id = obj.GetString("clothing_id"),  //输入的规则码需要转换为清池码
                    nums = obj.GetInt32("nums"),
                    j_cost = obj.GetValue("j_cost"),
                    j_price = obj.GetDecimal("j_price"),
                    x_price = obj.GetDecimal("x_price"),
                    s_price = obj.GetDecimal("s_price"),
                    discount = obj.GetDecimal("discount")
                };

                // In this branch cost and prices come from the posted object, and no k_nums or
                // comment is set.
                DA.addSub(db, sub);
            }

            // 更新盘点的库存副本 
            var blo = new BLRefreshSummary();
            // Both branches end here, so the stock copy for stocktake id is refreshed on the same
            // connection after every line that is added.
            blo.RefreshInventory(db, id);
        }
        
    }
}
