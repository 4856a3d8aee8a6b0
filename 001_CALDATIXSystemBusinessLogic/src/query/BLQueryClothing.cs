/*
 * Looks up clothing records by code or by scanned barcode, reading Redis first and falling back to
 * the base database. Cache keys join the prefix cloudstore.system.clothing:, the base database
 * name from CloudHelper.BaseDB, a section name and the input code, so entries are kept apart per
 * base database. A database hit is written back to Redis. A miss is not cached, so the next call
 * for the same code queries the database again.
 */
using System.Text;
using Cloud.Public;
using Cloud.Public.Entity;
using Cloud.Public.BusinessLogic;
using Cloud.Public.BusinessLogic.system;
using CALDATIX.System.DataAccess.query;
using Cloud.DataService.BusinessLogic;

namespace CALDATIX.System.BusinessLogic.query
{
    /// <summary>
    /// 款式查询
    /// </summary>
    [ApiAttr("系统管理-款号查询-业务查询")]
    public class BLQueryClothing : BaseBusiness
    {
        [ApiAttr("system.query.clothing.tminput.get", "按条码获取款式资料")]
        public CloudDataEntity GetClothing()
        {
            CloudDataEntity result = new CloudDataEntity();
            var code = self.Get("clothing").Value;

            //读缓存
            //店铺产品条码本地化 自己不会更新
            var sn = "cloudstore.system.clothing:" 
                + CloudHelper.BaseDB() 
                + ".clothinfo."
                + code;
            // For example, code ABC in base database X gives the key
            // cloudstore.system.clothing:X.clothinfo.ABC.
            using (var rds = new RedisHelper())
            {
                // A cache hit returns the stored JSON string as it is, without opening the
                // database.
                if (rds.ExistsKey(sn) == true)
                {
                    result.Data = rds.GetString(sn);
                    return result;
                }
            }
            using (var Data = self.GetDbBase())
            {
                DAQueryClothing dal = new DAQueryClothing();
                var _dbo = dal.getClothingId(Data, code);
                // Tag -1 marks a code that does not exist. In that case Data stays unset and
                // nothing is cached.
                if (_dbo.Count == 0)//系统中不存在
                {
                    result.Tag = -1;
                }
                else
                {
                    result.Data= JsonHelper.ModelToJson(_dbo);
                    // Only a non-blank JSON string is written to the cache.
                    if (!string.IsNullOrWhiteSpace(result.Data))
                    {
                        using (var rds = new RedisHelper())
                        {
                            rds.Set(sn, result.Data);
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 扫描获取条码
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.clothing.tmid.get", "扫描获取条码")]
        public CloudDataEntity GetClothingId()
        {
            CloudDataEntity result = new CloudDataEntity();
            // The tminfo section keeps barcode entries apart from the clothinfo entries written by
            // GetClothing.
            var _tmid = this.self.Get("tmid").Value;//扫描条码
            var sn = "cloudstore.system.clothing:"
                + CloudHelper.BaseDB()
                + ".tminfo."
                + _tmid;
            using (var rds = new RedisHelper())
            {
                if (rds.ExistsKey(sn) == true)
                {
                    var _dbo = JsonHelper.JsonToDbObject(rds.GetString(sn));
                    // A cached record with a blank styleid counts as a miss. _dbo is cleared so
                    // that the database is queried and the cache entry overwritten.
                    if (_dbo != null && _dbo.Count > 0)
                    {
                        if (string.IsNullOrWhiteSpace(_dbo.GetString("styleid"))) {
                            _dbo = null;
                        }
                    }
                    if (_dbo != null && _dbo.Count > 0)
                    {
                        // On success, clothingid goes in Data, code goes in MessageInfo and
                        // styleid goes in Value.
                        result.Data = _dbo.GetString("clothingid");
                        result.MessageInfo = _dbo.GetString("code");
                        result.Value = _dbo.GetString("styleid");
                    }
                    else
                    {
                        using (var Data = self.GetDbBase())
                        {
                            DAQueryClothing dal = new DAQueryClothing();
                            // getClothingInfo also takes the current user's id from UserInfo, in
                            // addition to the scanned barcode.
                            var dbo = dal.getClothingInfo(Data,_tmid,self.UserInfo.GetString("id"));
                            if (dbo.Count > 0) {
                                result.Data = dbo.GetString("clothingid");
                                result.Value = dbo.GetString("styleid");
                                result.MessageInfo = dbo.GetString("code");
                                // The refreshed record is cached with 1800 passed as its expiry,
                                // unlike the entries written by GetClothing.
                                rds.Set(sn, JsonHelper.ModelToJson(dbo),1800);
                            } else {
                                // No match yields an empty Data string, and nothing is written to
                                // Redis.
                                result.Data = "";
                            }
                        }
                    }
                }
                else
                {
                    // This key-absent path repeats the database lookup of the stale-cache path
                    // above, so a change to one should be mirrored in the other.
                    using (var Data = self.GetDbBase())
                    {
                        DAQueryClothing dal = new DAQueryClothing();
                        var dbo = dal.getClothingInfo(Data, _tmid, self.UserInfo.GetString("id"));
                        if (dbo.Count > 0)
                        {
                            result.Data = dbo.GetString("clothingid");
                            result.MessageInfo = dbo.GetString("code");
                            result.Value = dbo.GetString("styleid");
                            rds.Set(sn, JsonHelper.ModelToJson(dbo),1800);
                        }
                        else
                        {
                            result.Data = "";
                        }
                    }
                }
                return result;
            }
        }
    }
}
