/*
 * Exposes style lookups as API calls. Each method reads its parameters through self, opens a
 * database connection in a using block, asks DAQueryStyle for rows and serializes them into the
 * CloudDataEntity's Data. The two size-group methods reshape row/column rows into a keyed grid and
 * also return its maximum row and column numbers, so a client can lay out sizes without the raw
 * list. Image lookups work differently: they read a Redis cache first, fall back to a direct
 * b_style or b_stylesubc query, and write found URLs back to the cache.
 */
using System;
using System.Linq;
using System.Text;
using Cloud.Public.Entity;
using Cloud.Public;
using CALDATIX.System.DataAccess.query;
using System.Data.SqlClient;
using Cloud.DataService.BusinessLogic;
using Cloud.Public.Domain.Core;
using Cloud.Public.Domain;

namespace CALDATIX.System.BusinessLogic.query
{
    [ApiAttr("系统管理-款式查询-业务查询")]
    public class BLStyle : BaseBusiness
    {
        /// <summary>
        /// 获取款式颜色资料属性
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.stylesubc.att.get", "获取款式颜色资料属性")]
        public CloudDataEntity GetStyleSubcAttList()
        {
            var result = new CloudDataEntity();

            string style_id = self.Get("style_id").Value;

            // The required flag makes an empty style_id fail here, before any connection is
            // opened.
            self.CheckStringParams("款式编码", style_id, true, RuleEnum.StyleCode);

            using (var _db = self.GetDbBase())
            {
                DAQueryStyle da = new DAQueryStyle();
                result.Data = JsonHelper.ModelToJson(da.getStylesubc(_db, style_id));
            }

            return result;
        }

        [ApiAttr("system.query.style.attr.get", "获取款式资料属性")]
        public CloudDataEntity GetStyleAttList()
        {
            var result = new CloudDataEntity();

            string style_id = self.Get("style_id").Value;

            self.CheckStringParams("款式编号", style_id, true, RuleEnum.StyleCode);

            using (var _db = self.GetDbBase())
            {
                DAQueryStyle da = new DAQueryStyle();
                result.Data = JsonHelper.ModelToJson(da.getItem(_db, style_id));
            }

            return result;
        }

        /// <summary>
        /// 获取款式的颜色尺码
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.style.colorsize.get", "获取款式的颜色尺码")]
        public CloudDataEntity GetStyleColorandSize()
        {
            var result = new CloudDataEntity();

            // Unlike the other style methods, this id parameter goes to the data layer without a
            // CheckStringParams call.
            string id = self.Get("id").Value;

            using (var _db = self.GetDbBase())
            {
                DAQueryStyle da = new DAQueryStyle();

                DbObject dbo = new DbObject();
                // Both lists are serialized to JSON before being added, and the wrapper object is
                // serialized again below, so style_color and style_size arrive as nested JSON
                // values in one response.
                dbo.Add("style_color", JsonHelper.ModelToJson(da.getStylesubc(_db, id)));
                dbo.Add("style_size", JsonHelper.ModelToJson(da.getStyleSize(_db, id)));

                result.Data = JsonHelper.ModelToJson(dbo);
            }

            return result;
        }
        /// <summary>
        /// 查询选定款式的尺码组
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.style.sizegrp.sel", "查询选定款式的尺码组")]
        public CloudDataEntity GetSelStyleSizeGroup()
        {
            var result = new CloudDataEntity();
            using (var _db = self.GetDbBase())
            {
                DAQueryStyle da = new DAQueryStyle();
                // The whole request parameter set goes to the data layer, which picks out its
                // selection filters itself.
                var list = da.getSelStyleSizegroupList(_db, self.Params);
                DbObject dbo = new DbObject();
                // The largest col_no and row_no give the grid width and height the client needs to
                // size its table.
                int size_col_max = list.Max(s => s.GetInt32("col_no"));
                dbo.Add("size_col_max", size_col_max);
                dbo.Add("size_row_max", list.Max(s => s.GetInt32("row_no")));

                DbObject size_data = new DbObject();
                foreach (var item in list)
                {
                    // Each size is keyed by its grid cell, so a row with row_no 2, col_no 3 and
                    // sizeid M becomes the entry R2C3 = M.
                    size_data.Add("R" + item.GetString("row_no") + "C" + item.GetString("col_no"), item.GetString("sizeid"));
                }
                dbo.Add("size_data", JsonHelper.ModelToJson(size_data));

                result.Data = JsonHelper.ModelToJson(dbo);
            }

            return result;


        }

        /// <summary>
        /// 批量获取款式尺码组
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.style.sizegrplist.get", "批量获取款式尺码组")]
        public CloudDataEntity GetSizeGroup()
        {
            var result = new CloudDataEntity();
            using (var _db = self.GetDbBase())
            {
                var dataArray = self.GetDbArray;
                // The ids come from the request's array body rather than from a single named
                // parameter.
                string[] sizegrlistid = dataArray.AsArray<string>("sys_rptsizegrp_id");
                // Builds a literal IN list: null ids become empty strings, each single quote is
                // doubled and every id is wrapped in quotes, so the ids A and B'C give 'A','B''C'.
                string inStr = "'" + string.Join("','", sizegrlistid.Select(s => (s ?? "").Replace("'", "''"))) + "'";

                DAQueryStyle da = new DAQueryStyle();

                DbArray list = da.getSizeGroup(_db, inStr);

                DbObject dbo = new DbObject();
                int size_col_max = list.Max(s => s.GetInt32("col_no"));
                dbo.Add("size_col_max", size_col_max);
                dbo.Add("size_row_max", list.Max(s => s.GetInt32("row_no")));

                DbObject size_data = new DbObject();
                foreach (var item in list)
                {
                    size_data.Add("R" + item.GetString("row_no") + "C" + item.GetString("col_no"), item.GetString("sizeid"));
                    // The report size id is stored under a parallel key next to the size code, so
                    // the cell at row 2, column 3 yields both R2C3 and S2B3.
                    size_data.Add("S" + item.GetString("row_no") + "B" + item.GetString("col_no"), item.GetString("rptsize_id"));
                }
                dbo.Add("size_data", JsonHelper.ModelToJson(size_data));

                result.Data = JsonHelper.ModelToJson(dbo);
            }

            return result;
        }

        [ApiAttr("system.query.style.size.get", "获取指定款式的有效尺码")]
        public CloudDataEntity GetStyleSize()
        {
            var result = new CloudDataEntity();

            // Accepts either parameter name: style_id is used when it has non-blank text,
            // otherwise styleid is used.
            string id = string.IsNullOrWhiteSpace(self.Get("style_id").Value) ? self.Get("styleid").Value : self.Get("style_id").Value;
            using (var _db = self.GetDbBase())
            {
                DAQueryStyle da = new DAQueryStyle();
                result.Data = JsonHelper.ModelToJson(da.getStyleSize(_db, id));
            }
            return result;
        }

        /// <summary>
        /// 获取指定款式或款色的图片url
        /// </summary>
        /// <returns></returns>
        [ApiAttr("system.query.style.imageurl.get", "获取指定款式或款色的图片url")]
        public CloudDataEntity GetStyleColorImage()
        {
            var result = new CloudDataEntity();

            string style_field_name = self.Get("style_field_name").AsString;
            string color_field_name = self.Get("color_field_name").AsString;

            // Without a style there is nothing to look up, so an empty Data is returned before the
            // Redis connection is opened.
            if (string.IsNullOrWhiteSpace(style_field_name))
            {
                result.Data = "";
                return result;
            }

            using (RedisHelper r = new RedisHelper())
            {
                //获取款式图片
                if (string.IsNullOrWhiteSpace(color_field_name))
                {
                    // The cache key includes the base database name, so entries for different base
                    // databases stay apart.
                    string ckey = "cloudstore.system.params:database." + CloudHelper.BaseDB_Name + ".style:style_image_" + style_field_name;
                    if (r.ExistsKey(ckey))
                    {
                        result.Data = r.GetString(ckey);
                    }
                    else
                    {
                        //从bserver数据库查询

                        using (DbBase _db_base = self.GetDbBase())
                        {
                            var result_joinTableSql = _db_base.QueryItem(@"select image_url from b_style 
where styleid = @styleid;", new
                                   {
                                       styleid = style_field_name
                                   });

                            // A blank URL is returned as an empty string and is not cached, so the
                            // next call queries the database again.
                            if (string.IsNullOrWhiteSpace(result_joinTableSql.GetString("image_url")))
                            {
                                result.Data = "";
                            }
                            else
                            {
                                result.Data = result_joinTableSql.GetString("image_url");
                                // Only a non-blank style URL is cached, with a lifetime of 2592000
                                // seconds.
                                r.Set<string>(ckey, result.Data, 2592000);//30*24*3600=2592000
                            }
                        }

                    }
                }
                else
                {

                    //获取件款色图片
                    string ckey = "cloudstore.system.params:database." + CloudHelper.BaseDB_Name + ".style:style_color_image_" + style_field_name + "_" + color_field_name;
                    if (r.ExistsKey(ckey))
                    {
                        result.Data = r.GetString(ckey);
                        // The color entry can hold an empty string, because the fill step below
                        // caches the color's own URL even when it is blank. In that case the
                        // style-level entry is read instead.
                        if (string.IsNullOrWhiteSpace(result.Data))
                        {
                            string ckey1 = "cloudstore.system.params:database." + CloudHelper.BaseDB_Name + ".style:style_image_" + style_field_name;
                            result.Data = r.GetString(ckey1);
                        }
                    }
                    else
                    {
                        //从bserver数据库查询
                        using (DbBase _db_base = self.GetDbBase())
                        {
                            // Joins style, style-color and color on their internal ids while
                            // filtering by the external codes. The CASE picks the color's own
                            // image and falls back to the style image when the color has none.
                            var result_joinTableSql = _db_base.QueryItem(@"select 
    isnull(a.image_url,'') as style_color_image_url,
    isnull(b.image_url,'') as style_image_url,
    case when isnull(a.image_url,'') = '' then b.image_url else a.image_url end as image_url   
FROM dbo.b_stylesubc  a,b_style b,dbo.b_color c
WHERE a.style_id = b.id 
    AND a.color_id = c.id 
	AND b.styleid = @styleid 
    AND c.colorid = @colorid", new
                                {
                                    styleid = style_field_name,
                                    colorid = color_field_name
                                });

                            // A blank value here means neither the color nor the style has an
                            // image, so nothing is cached and the next call queries again.
                            if (string.IsNullOrWhiteSpace(result_joinTableSql.GetString("image_url")))
                            {
                                result.Data = "";
                            }
                            else
                            {
                                result.Data = result_joinTableSql.GetString("image_url");
                                // Caches the color's own URL, which may be empty, rather than the
                                // resolved image_url; the cache-hit branch above relies on this to
                                // fall back to the style entry. These writes pass no lifetime
                                // argument, unlike the style-only branch.
                                r.Set<string>(ckey,result_joinTableSql.GetString("style_color_image_url"));


                                string ckey1 = "cloudstore.system.params:database." + CloudHelper.BaseDB_Name + ".style:style_image_" + style_field_name;
                                // Also refreshes the style-level entry from the same row, so a
                                // later style-only request can be served from the cache.
                                r.Set<string>(ckey1, result_joinTableSql.GetString("style_image_url"));

                            }
                        }
                    }

                }
                // Returning inside the using block still disposes the RedisHelper.
                return result;
            }
        }
    }
}
