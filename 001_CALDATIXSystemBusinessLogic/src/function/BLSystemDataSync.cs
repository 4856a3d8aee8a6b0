/*
 * Pushes local master and transaction data to two remote HTTP clients, VSetModel and NextModel,
 * and records the calls through AddLog as API_LogMsg rows. A typical method reads its endpoint URL
 * from self.SystemParams, plus a key for VSetModel, and throws ResultException when the setting is
 * blank. It then loads rows through DASystemDataSync, maps each row onto an en_* or next_en_*
 * model, serialises to JSON and sends. The response payload and outcome go into the log entry.
 * Bulk methods cut the list into fixed-size batches and log a plan, each batch, and the success
 * and failure counts. Some entry points only queue work through ProducterHelper.SendRabbitMQ,
 * while the RabbitMQ* methods take an ids parameter and do the upload.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess;
using VSetSDK;
using Cloud.Public;
using Cloud.Plat.DataAccess;
using Cloud.Public.DataAccess.system;
using Cloud.Public.BusinessLogic.domain;
using System.Linq;
using Cloud.DataService.BusinessLogic;
using Cloud.Public.BusinessLogic.system;
using F100NextSDK;
using Cloud.Domain.BusinessLogic;
using Cloud.Public.Domain;
using System.Threading;
using Cloud.Public.BusinessLogic.RabbitMQ;


namespace CALDATIX.System.BusinessLogic.function
{
    /// <summary>
    /// Exposes its public methods under ApiAttr keys and declares no fields of its own. Request
    /// values, SystemParams, NewId, GetDate and database handles mostly come through the inherited
    /// self. The void methods report failure by throwing. The other methods return a
    /// CloudDataEntity whose Success and MessageInfo carry the outcome.
    /// </summary>
    [ApiAttr("系统管理-数据同步-业务处理")]
    public class BLSystemDataSync : BaseBusiness
    {

        /// <summary>
        /// Sends one aggregated row from getNotBIStyInfo, queried with by_notbi_sync = 1, to
        /// VSetModel.changegoodnosflag. The row's stylist text goes into goodsnos with showflag 0
        /// in a single request. The method reads its own URL/key pair, P1001023 and P1001024,
        /// instead of the P1001019/P1001020 pair the other VSetModel uploads use. A null row or an
        /// empty stylist is logged with status 0 and the method returns normally. A rejected call
        /// or any exception ends with status -1 and a thrown ResultException.
        /// </summary>
        [ApiAttr("business.system.datasync.stymaterial.set", "排除参与BI数据统的款式同步")]
        public void SyncStyMaterial()
        {
            // status starts at 0. The code treats a value below zero as failure and 1 as success,
            // and leaves 0 for skipped runs, which are logged but not rethrown by the finally
            // block.
            API_LogMsg apilog = new API_LogMsg("F100取消参与BI统计款式同步", 0, "", "");

            try
            {
                // The ternary only maps a null parameter to an empty string, so the IsNullOrEmpty
                // checks below see one value for both missing and blank settings.
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001023")) ? "" : self.SystemParams.GetString("P1001023");
                string key = string.IsNullOrEmpty(self.SystemParams.GetString("P1001024")) ? "" : self.SystemParams.GetString("P1001024");

                // These throws land in this method's own catch. A missing URL or key is therefore
                // logged with status -1 and then resurfaces from finally as a ResultException,
                // with the catch's fixed prefix in front of the text.
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001023 F100调用V+BI接口地址】是否设置！");

                }
                if (string.IsNullOrEmpty(key))
                {
                    throw new ResultException("请检查【系统参数】【P1001024 F100调用V+BI接口key】是否设置！");

                }
                // The using block spans both the query and the HTTP call, so the connection stays
                // open until the remote response arrives or the call throws.
                using (DbBase dbBase = self.GetDbBase())
                {
                    DASystemDataSync da = new DASystemDataSync();
                    DbObject styinfo = da.getNotBIStyInfo(dbBase, new { by_notbi_sync = 1 });
                    if (styinfo != null)
                    {
                        en_bi_style _style = new en_bi_style();
                        // showflag 0 applies to every style named in goodsnos, because the whole
                        // list travels as one string in one request.
                        _style.showflag = 0;
                        if (!string.IsNullOrEmpty(styinfo.GetString("stylist")))
                        {
                            _style.goodsnos = styinfo.GetString("stylist");

                            VSetModel v = new VSetModel(url, key);
                            changegoodnosflagRequest req = new changegoodnosflagRequest();
                            // Line breaks and paired spaces are stripped to compact the JSON.
                            // Replace works on non-overlapping pairs, so three spaces inside a
                            // value shrink to one and four spaces vanish.
                            req.Data = JsonHelper.ModelToJson<en_bi_style>(_style).Replace("\r\n", "").Replace("  ", "");
                            changegoodnosflagResponse res = v.changegoodnosflag(req);
                            // postValues goes into ApiParam before the outcome is checked, so the
                            // log shows what was sent whether or not the remote side accepted it.
                            apilog.ApiParam = res.postValues;
                            string requestInfo = "";
                            // Only a code of exactly "0" counts as success. Any other value,
                            // including an empty code, takes the failure branch.
                            if (res.code != "0")
                            {
                                // string.Format with no arguments just returns the message
                                // constant. The remote error text from GetErrMsg is appended with
                                // no separator.
                                requestInfo = string.Format(MsgConst.Msg004);

                                requestInfo += res.GetErrMsg();
                                apilog.status = -1;
                                apilog.ApiResult = requestInfo;
                            }
                            else
                            {
                                apilog.status = 1;
                                apilog.ApiResult = "同步成功";
                            }
                        }
                        else
                        {
                            // A row was found but its stylist is empty, so status stays 0 and the
                            // run is recorded as a skip rather than an error.
                            apilog.ApiResult = "暂无数据,无需同步";
                        }
                    }
                    else
                    {
                        apilog.ApiResult = "暂无数据,无需同步";
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception ends here, whether from the parameter checks, the query,
                // serialisation or the HTTP call. It becomes status -1 with the exception message
                // appended to a fixed prefix.
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            finally
            {
                // The log is written before the rethrow so that failures get recorded. If AddLog
                // itself throws, its ResultException propagates instead and the one below is never
                // raised.
                this.AddLog(apilog);
                if (apilog.status < 0)
                {
                    // The thrown message joins the result text and the sent payload with eight
                    // spaces between them, so callers see both.
                    string message = apilog.ApiResult + "        " + apilog.ApiParam;
                    throw new ResultException(message);
                }
            }
        }

        /// <summary>
        /// Uploads the single style carried by the request (self.GetDbObject) to
        /// VSetModel.uploadgoods when the row's st_ec2 flag reads true; otherwise it logs a skip
        /// with status 0. Logging and the rethrow sit after the try/catch rather than in a finally
        /// block. Because the catch absorbs every exception, control still reaches them on each
        /// path.
        /// </summary>
        [ApiAttr("business.system.datasync.styleitem.set", "F100同步款式档案至V+")]
        public void SyncStyleItem()
        {
            API_LogMsg apilog = new API_LogMsg("F100同步款式档案至V+", 0, "", "");
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001019")) ? "" : self.SystemParams.GetString("P1001019");
                string key = string.IsNullOrEmpty(self.SystemParams.GetString("P1001020")) ? "" : self.SystemParams.GetString("P1001020");
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001019 F100调用V+档案资料接口地址】是否设置！");

                }
                if (string.IsNullOrEmpty(key))
                {
                    throw new ResultException("请检查【系统参数】【P1001020 F100调用V+档案资料接口key】是否设置！");

                }


                // The style fields are read from what the caller posts, not reloaded from the
                // database. Names such as st_dl, st_xl and image_url therefore refer to keys of
                // the request row.
                DbObject data = self.GetDbObject;
                if (data != null && data.GetBoolean("st_ec2"))
                {
                    // A one-element list is sent because uploadgoods receives a JSON array, the
                    // same shape the bulk upload fills with up to 500 styles.
                    List<en_style> list = new List<en_style>();
                    en_style v_style = new en_style();
                    v_style.code = data.GetString("styleid");
                    v_style.goodstypeid = data.GetString("st_dl");
                    v_style.goodssubtypeid = data.GetString("st_xl");
                    v_style.goodname = data.GetString("s_name");
                    v_style.initialprice = data.GetString("j_price");
                    v_style.price = data.GetString("x_price");
                    // The values from postage through inputstoreflag are fixed constants, the same
                    // set SyncStyleVsetAll sends. Only the code, categories, name, prices, onsell
                    // and image vary per style.
                    v_style.postage = "10";
                    v_style.nouseticket = "0";
                    v_style.nodiscount = "0";
                    v_style.paybypoint = "0";
                    v_style.integral = "10000";
                    v_style.nousepoint = "0";
                    v_style.inputstoreflag = "1";
                    // onsell re-reads st_ec2 as an integer: 1 sends "1" and any other value sends
                    // "0".
                    v_style.onsell = data.GetInt32("st_ec2") == 1 ? "1" : "0";
                    v_style.imgpath = data.GetString("image_url");
                    list.Add(v_style);


                    VSetModel v = new VSetModel(url, key);
                    uploadgoodsReques req = new uploadgoodsReques();
                    req.Data = JsonHelper.ModelToJson<List<en_style>>(list).Replace("\r\n", "").Replace("  ", "");
                    uploadgoodsResponse res = v.uploadgoods(req);
                    apilog.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (res.code != "0")
                    {
                        requestInfo = string.Format(MsgConst.Msg003);

                        requestInfo += res.GetErrMsg();
                        apilog.status = -1;
                        apilog.ApiResult = requestInfo;
                    }
                    else
                    {
                        apilog.status = 1;
                        apilog.ApiResult = "同步成功";
                    }
                }
                else
                {
                    // With no request row, or st_ec2 reading false, status stays 0. The code below
                    // logs the skip and returns without throwing.
                    apilog.ApiResult = "无需同步";
                }


            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            // Reached after both the normal path and the catch. A status below zero turns into a
            // thrown ResultException once the entry is logged.
            this.AddLog(apilog);
            if (apilog.status < 0)
            {
                string message = apilog.ApiResult + "        " + apilog.ApiParam;
                throw new ResultException(message);
            }
        }


        /// <summary>
        /// Uploads every row from GetVsetStyleList to VSetModel.uploadgoods in batches of 500,
        /// mapping fields exactly as SyncStyleItem does. It returns a CloudDataEntity instead of
        /// throwing. Success is false only when an exception ends the run, because the summary
        /// status is set to 1 after the loop whatever the batches returned. Batch failures show in
        /// the failure count in MessageInfo and in the per-batch log entries.
        /// </summary>
        [ApiAttr("business.system.datasync.stylevsetall.set", "F100同步全部标记的款至V+")]
        public CloudDataEntity SyncStyleVsetAll()
        {
            API_LogMsg apilog = new API_LogMsg("F100同步全部标记的款至V+", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001019")) ? "" : self.SystemParams.GetString("P1001019");
                string key = string.IsNullOrEmpty(self.SystemParams.GetString("P1001020")) ? "" : self.SystemParams.GetString("P1001020");
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001019 F100调用V+档案资料接口地址】是否设置！");

                }
                if (string.IsNullOrEmpty(key))
                {
                    throw new ResultException("请检查【系统参数】【P1001020 F100调用V+档案资料接口key】是否设置！");

                }

                // The connection stays open across all batch uploads, since the loop runs inside
                // this using block.
                using (var dbbase = self.GetDbBase())
                {

                    DbArray list = da.GetVsetStyleList(dbbase);

                    // A null or empty result skips the batch section and reports no data. Status
                    // stays 0, so the returned Success is true.
                    if (list != null && list.Count > 0)
                    {
                        List<en_style> listall = new List<en_style>();
                        // Each database row becomes one en_style, and the whole list is built in
                        // memory before the first batch is sent.
                        foreach (var data in list)
                        {
                            en_style v_style = new en_style();
                            v_style.code = data.GetString("styleid");
                            v_style.goodstypeid = data.GetString("st_dl");
                            v_style.goodssubtypeid = data.GetString("st_xl");
                            v_style.goodname = data.GetString("s_name");
                            v_style.initialprice = data.GetString("j_price");
                            v_style.price = data.GetString("x_price");
                            v_style.postage = "10";
                            v_style.nouseticket = "0";
                            v_style.nodiscount = "0";
                            v_style.paybypoint = "0";
                            v_style.integral = "10000";
                            v_style.nousepoint = "0";
                            v_style.inputstoreflag = "1";
                            v_style.onsell = data.GetInt32("st_ec2") == 1 ? "1" : "0";
                            v_style.imgpath = data.GetString("image_url");
                            listall.Add(v_style);
                        }

                        //每次处理500
                        int rows = 500;
                        int pagecount = 0;
                        // The page count is a ceiling division done through a double. 1200 rows
                        // give 2.4, whose text fails IsNumeric's integer pattern, so pagecount = 2
                        // + 1 = 3. 1000 rows give 2.0, which prints as "2" and passes, giving 2.
                        // 300 rows give 0.6, and the first branch sets 1.
                        double pagenum = listall.Count * 1.0 / rows;
                        if (pagenum < 1)
                        {
                            pagecount = 1;
                        }
                        else if (IsNumeric(pagenum.ToString(), 1))
                        {
                            pagecount = Convert.ToInt32(pagenum);
                        }
                        else
                        {
                            pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                        }
                        // ApiParam becomes a readable plan: rows fetched, batch size and batch
                        // count. The header entry and the final MessageInfo both reuse it.
                        apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                        // The header entry is logged with status 1 before any batch is sent, so
                        // the plan is on record even if a later batch throws.
                        API_LogMsg apiloginfo = new API_LogMsg("F100同步全部标记的款至V+", 1, "", "");
                        apiloginfo.ApiParam = apilog.ApiParam;
                        apiloginfo.ApiResult = "开始分批次推送";
                        // Each AddLog call is a separate write. A logging failure throws
                        // ResultException, which the catch below turns into a failed run.
                        AddLog(apiloginfo);

                        int successnum = 0;
                        int failnum = 0;
                        for (int i = 1; i <= pagecount; i++)
                        {
                            // Each batch gets its own log entry. The batch number i is passed as a
                            // string to the five-argument constructor, which tells the entries
                            // apart.
                            API_LogMsg loginfo = new API_LogMsg("F100同步全部标记的款至V+", 0, i.ToString(), "", "");
                            // Batch i skips (i - 1) * rows items. With 1200 styles and 500 per
                            // batch, batch 3 skips 1000 and takes the remaining 200.
                            var send = listall.Skip((i - 1) * rows).Take(rows);

                            VSetModel v = new VSetModel(url, key);
                            uploadgoodsReques req = new uploadgoodsReques();
                            // Batch payloads are sent as serialised, without the line-break and
                            // double-space stripping that the single-style upload applies.
                            req.Data = JsonHelper.ModelToJson<IEnumerable<en_style>>(send);
                            uploadgoodsResponse res = v.uploadgoods(req);
                            loginfo.ApiParam = res.postValues;

                            string requestInfo = "";
                            // A failed batch is counted and logged, but the loop goes on and later
                            // batches are still sent.
                            if (res.code != "0")
                            {
                                requestInfo = string.Format(MsgConst.Msg003);

                                requestInfo += res.GetErrMsg();
                                failnum++;
                                loginfo.status = -1;
                                loginfo.ApiResult = requestInfo;
                            }
                            else
                            {
                                successnum++;
                                loginfo.status = 1;
                                loginfo.ApiResult = "同步成功";
                            }

                            // Per-batch entries are written as each batch finishes, so batches
                            // completed before an exception stay on record.
                            AddLog(loginfo);
                        }
                        // status 1 is set regardless of failnum, so the returned Success stays
                        // true even if every batch failed. Only the counts in ApiResult reveal
                        // failures.
                        apilog.status = 1;
                        apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                    }
                    else
                    {
                        apilog.ApiResult = "未获取有效数据，无需同步";
                    }
                }


            }
            catch (Exception ex)
            {
                // An exception here stops the remaining batches, including one thrown by AddLog
                // inside the loop. Batches already sent are not undone.
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            finally
            {
                // finally logs the summary and fills the result. MessageInfo joins the plan text,
                // a blank line and the outcome text.
                this.AddLog(apilog);
                // Success is false only for a negative status, so the no-data path (status 0)
                // reports success.
                result.Success = apilog.status < 0 ? false : true;
                result.MessageInfo = apilog.ApiParam + "\r\n\r\n" + apilog.ApiResult;
            }
            return result;
        }

        /// <summary>
        /// Uploads one depot from the request row to VSetModel.uploaddepartment when ec_vs_set
        /// reads true. Most fields come from the request. depttype comes from the row getDepotInfo
        /// returns, looked up by the request's depotid and id. stopflag is false only when
        /// ec_vs_set equals 1.
        /// </summary>
        [ApiAttr("business.system.datasync.depotitem.set", "F100同步店铺档案至V+")]
        public void SyncDepotItem()
        {
            API_LogMsg apilog = new API_LogMsg("F100同步店铺档案至V+", 0, "", "");
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001019")) ? "" : self.SystemParams.GetString("P1001019");
                string key = string.IsNullOrEmpty(self.SystemParams.GetString("P1001020")) ? "" : self.SystemParams.GetString("P1001020");
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001019 F100调用V+档案资料接口地址】是否设置！");

                }
                if (string.IsNullOrEmpty(key))
                {
                    throw new ResultException("请检查【系统参数】【P1001020 F100调用V+档案资料接口key】是否设置！");

                }

                DbObject data = self.GetDbObject;
                if (data != null && data.GetBoolean("ec_vs_set"))
                {
                    using (var dbbase = self.GetDbBase())
                    {
                        DASystemDataSync da = new DASystemDataSync();
                        // typename is read from info with no null test, so the lookup is expected
                        // to find the depot. If it doesn't, the resulting exception is logged as a
                        // failure by the catch.
                        DbObject info = da.getDepotInfo(dbbase, new { depotid = data.GetString("depotid"), id = data.GetString("id") });


                        List<en_depot> list = new List<en_depot>();
                        en_depot v_depot = new en_depot();
                        v_depot.code = data.GetString("depotid");
                        v_depot.department = data.GetString("s_name");
                        v_depot.depttype = info.GetString("typename");
                        v_depot.districtid = data.GetString("st_area");
                        v_depot.province = data.GetString("st_province");
                        v_depot.city = data.GetString("st_city");
                        v_depot.county = data.GetString("st_district");
                        v_depot.addr = data.GetString("st_add");
                        v_depot.contact = data.GetString("st_lx_name");
                        // For the phone number, st_phone is used when non-empty; otherwise st_tel
                        // is used, which may itself be empty.
                        v_depot.tel = !string.IsNullOrEmpty(data.GetString("st_phone")) ? data.GetString("st_phone") : data.GetString("st_tel");
                        v_depot.location_x = data.GetString("st_longitude");
                        v_depot.location_y = data.GetString("st_latitude");
                        // ec_vs_set 1 sends stopflag false, and any other value sends stopflag
                        // true.
                        v_depot.stopflag = data.GetInt32("ec_vs_set") == 1 ? false : true;
                        list.Add(v_depot);

                        VSetModel v = new VSetModel(url, key);
                        uploaddepartmentRequest req = new uploaddepartmentRequest();
                        req.Data = JsonHelper.ModelToJson<List<en_depot>>(list).Replace("\r\n", "").Replace("  ", "");
                        uploaddepartmentResponse res = v.uploaddepartment(req);
                        apilog.ApiParam = res.postValues;

                        string requestInfo = "";
                        if (res.code != "0")
                        {
                            requestInfo = string.Format(MsgConst.Msg001);

                            requestInfo += res.GetErrMsg();
                            apilog.status = -1;
                            apilog.ApiResult = requestInfo;
                        }
                        else
                        {
                            apilog.status = 1;
                            apilog.ApiResult = "同步成功";
                        }
                    }
                }
                else
                {
                    apilog.ApiResult = "无需同步";
                }


            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            this.AddLog(apilog);
            if (apilog.status < 0)
            {
                string message = apilog.ApiResult + "        " + apilog.ApiParam;
                throw new ResultException(message);
            }
        }

        /// <summary>
        /// Batch counterpart of SyncDepotItem: every row from GetVsetDepotList is mapped and sent
        /// to uploaddepartment 50 at a time. typename is read straight from each list row, so no
        /// per-depot lookup is needed. Outcome reporting follows SyncStyleVsetAll: batch failures
        /// are counted, but Success is false only when an exception interrupts the run.
        /// </summary>
        [ApiAttr("business.system.datasync.depotvsetall.set", "F100同步全部标记的店铺至V+")]
        public CloudDataEntity SyncDepotVsetAll()
        {
            API_LogMsg apilog = new API_LogMsg("F100同步全部标记的店铺至V+", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001019")) ? "" : self.SystemParams.GetString("P1001019");
                string key = string.IsNullOrEmpty(self.SystemParams.GetString("P1001020")) ? "" : self.SystemParams.GetString("P1001020");
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001019 F100调用V+档案资料接口地址】是否设置！");

                }
                if (string.IsNullOrEmpty(key))
                {
                    throw new ResultException("请检查【系统参数】【P1001020 F100调用V+档案资料接口key】是否设置！");

                }
                using (var dbbase = self.GetDbBase())
                {

                    DbArray list = da.GetVsetDepotList(dbbase);

                    if (list != null && list.Count > 0)
                    {
                        List<en_depot> listall = new List<en_depot>();
                        foreach (var data in list)
                        {
                            en_depot v_depot = new en_depot();
                            v_depot.code = data.GetString("depotid");
                            v_depot.department = data.GetString("s_name");
                            // Here typename is part of the list query's row, unlike the
                            // single-depot path, which needs getDepotInfo to get it.
                            v_depot.depttype = data.GetString("typename");
                            v_depot.districtid = data.GetString("st_area");
                            v_depot.province = data.GetString("st_province");
                            v_depot.city = data.GetString("st_city");
                            v_depot.county = data.GetString("st_district");
                            v_depot.addr = data.GetString("st_add");
                            v_depot.contact = data.GetString("st_lx_name");
                            v_depot.tel = !string.IsNullOrEmpty(data.GetString("st_phone")) ? data.GetString("st_phone") : data.GetString("st_tel");
                            v_depot.location_x = data.GetString("st_longitude");
                            v_depot.location_y = data.GetString("st_latitude");
                            // The same stopflag rule as the single upload applies: only ec_vs_set
                            // 1 sends false.
                            v_depot.stopflag = data.GetInt32("ec_vs_set") == 1 ? false : true;
                            listall.Add(v_depot);
                        }

                        //每次处理50条
                        int rows = 50;
                        int pagecount = 0;
                        // With 50 per batch, 120 depots give 2.4, so three batches of 50, 50 and
                        // 20. Exactly 100 depots give 2.0 and two batches.
                        double pagenum = listall.Count * 1.0 / rows;
                        if (pagenum < 1)
                        {
                            pagecount = 1;
                        }
                        else if (IsNumeric(pagenum.ToString(), 1))
                        {
                            pagecount = Convert.ToInt32(pagenum);
                        }
                        else
                        {
                            pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                        }
                        apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                        API_LogMsg apiloginfo = new API_LogMsg("F100同步全部标记的店铺至V+", 1, "", "");
                        apiloginfo.ApiParam = apilog.ApiParam;
                        apiloginfo.ApiResult = "开始分批次推送";
                        AddLog(apiloginfo);

                        int successnum = 0;
                        int failnum = 0;
                        // Batch i covers list positions (i - 1) * 50 to i * 50 - 1, and the last
                        // batch may be shorter.
                        for (int i = 1; i <= pagecount; i++)
                        {
                            API_LogMsg loginfo = new API_LogMsg("F100同步全部标记的店铺至V+", 0, i.ToString(), "", "");
                            var send = listall.Skip((i - 1) * rows).Take(rows);

                            VSetModel v = new VSetModel(url, key);
                            uploaddepartmentRequest req = new uploaddepartmentRequest();
                            req.Data = JsonHelper.ModelToJson<IEnumerable<en_depot>>(send);
                            uploaddepartmentResponse res = v.uploaddepartment(req);
                            loginfo.ApiParam = res.postValues;

                            string requestInfo = "";
                            if (res.code != "0")
                            {
                                requestInfo = string.Format(MsgConst.Msg001);

                                requestInfo += res.GetErrMsg();
                                failnum++;
                                loginfo.status = -1;
                                loginfo.ApiResult = requestInfo;
                            }
                            else
                            {
                                successnum++;
                                loginfo.status = 1;
                                loginfo.ApiResult = "同步成功";
                            }

                            AddLog(loginfo);
                        }
                        apilog.status = 1;
                        apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                    }
                    else
                    {
                        apilog.ApiResult = "未获取有效数据，无需同步";
                    }
                }


            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            finally
            {
                this.AddLog(apilog);
                result.Success = apilog.status < 0 ? false : true;
                result.MessageInfo = apilog.ApiParam + "\r\n\r\n" + apilog.ApiResult;
            }
            return result;
        }

        /// <summary>
        /// Uploads one employee from the request row to VSetModel.uploademployee when ec_vs_set
        /// reads true. The department code is not taken from the request. depot_id is used to look
        /// up the depot row, and that row's depotid becomes departmentid. Logging and the rethrow
        /// on a negative status sit in finally, as in SyncStyMaterial.
        /// </summary>
        [ApiAttr("business.system.datasync.empitem.set", "F100同步营业员档案至V+")]
        public void SyncEmpItem()
        {
            API_LogMsg apilog = new API_LogMsg("F100同步营业员档案至V+", 0, "", "");
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001019")) ? "" : self.SystemParams.GetString("P1001019");
                string key = string.IsNullOrEmpty(self.SystemParams.GetString("P1001020")) ? "" : self.SystemParams.GetString("P1001020");
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001019 F100调用V+档案资料接口地址】是否设置！");

                }
                if (string.IsNullOrEmpty(key))
                {
                    throw new ResultException("请检查【系统参数】【P1001020 F100调用V+档案资料接口key】是否设置！");

                }
                DbObject data = self.GetDbObject;
                if (data != null && data.GetBoolean("ec_vs_set"))
                {
                    using (var dbbase = self.GetDbBase())
                    {
                        DASystemDataSync da = new DASystemDataSync();
                        // depot_id fills both the depotid and id arguments of getDepotInfo. info
                        // is read with no null test, so an unmatched depot ends in the catch as a
                        // failure.
                        DbObject info = da.getDepotInfo(dbbase, new { depotid = data.GetString("depot_id"), id = data.GetString("depot_id") });

                        List<en_employee> list = new List<en_employee>();
                        en_employee v_emp = new en_employee();
                        v_emp.code = data.GetString("code");
                        v_emp.name = data.GetString("name");
                        v_emp.mobilphone = data.GetString("st_phone");
                        // departmentid is the looked-up depot's depotid, not the request's
                        // depot_id value.
                        v_emp.departmentid = info.GetString("depotid");
                        v_emp.zw = data.GetString("st_dut");
                        // states -1 or -3 sends stopflag true, and any other states value sends
                        // false.
                        v_emp.stopflag = (data.GetInt32("states") == -1 || data.GetInt32("states") == -3) ? true : false;
                        list.Add(v_emp);

                        VSetModel v = new VSetModel(url, key);
                        uploademployeeRequest req = new uploademployeeRequest();
                        req.Data = JsonHelper.ModelToJson<List<en_employee>>(list).Replace("\r\n", "").Replace("  ", "");
                        uploademployeeResponse res = v.uploademployee(req);
                        apilog.ApiParam = res.postValues;

                        string requestInfo = "";
                        if (res.code != "0")
                        {
                            requestInfo = string.Format(MsgConst.Msg002);

                            requestInfo += res.GetErrMsg();
                            apilog.status = -1;
                            apilog.ApiResult = requestInfo;
                        }
                        else
                        {
                            apilog.status = 1;
                            apilog.ApiResult = "同步成功";
                        }
                    }
                }
                else
                {
                    apilog.ApiResult = "无需同步";
                }


            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            finally
            {
                this.AddLog(apilog);
                if (apilog.status < 0)
                {
                    string message = apilog.ApiResult + "        " + apilog.ApiParam;
                    throw new ResultException(message);
                }
            }
        }

        /// <summary>
        /// Bulk employee upload whose rows come from the request body (self.Data parsed into a
        /// DbArray), not from a database query. While mapping, each row whose ec_vs_set isn't "1"
        /// is marked through edit_ec_vs_set. Those writes happen before any batch is sent and are
        /// not reversed if the uploads fail. Batches hold 50 employees, and outcome reporting
        /// matches the other bulk methods.
        /// </summary>
        [ApiAttr("business.system.datasync.depotempvsetall.set", "F100同步全部标记的营业员档案至V+")]
        public CloudDataEntity SyncDepotEmpVsetAll()
        {
            API_LogMsg apilog = new API_LogMsg("F100同步全部标记的营业员档案至V+", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001019")) ? "" : self.SystemParams.GetString("P1001019");
                string key = string.IsNullOrEmpty(self.SystemParams.GetString("P1001020")) ? "" : self.SystemParams.GetString("P1001020");
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001019 F100调用V+档案资料接口地址】是否设置！");

                }
                if (string.IsNullOrEmpty(key))
                {
                    throw new ResultException("请检查【系统参数】【P1001020 F100调用V+档案资料接口key】是否设置！");

                }

                var datalist = JsonHelper.JsonToDbArray(self.Data);

                // A null or empty parsed array takes the no-data branch with status 0 and Success
                // true.
                if (datalist != null && datalist.Count > 0)
                {

                    List<en_employee> listall = new List<en_employee>();
                    // This connection serves only the edit_ec_vs_set writes and closes before the
                    // first HTTP call.
                    using (var dbbase = self.GetDbBase()) {
                        foreach (var data in datalist)
                        {
                            en_employee v_emp = new en_employee();
                            v_emp.code = data.GetString("code");
                            v_emp.name = data.GetString("name");
                            v_emp.mobilphone = data.GetString("st_phone");
                            // Unlike SyncEmpItem, departmentid is the row's own depotid field,
                            // with no depot lookup.
                            v_emp.departmentid = data.GetString("depotid");
                            v_emp.zw = data.GetString("st_dut");
                            v_emp.stopflag = (data.GetInt32("states") == -1 || data.GetInt32("states") == -3) ? true : false;
                            listall.Add(v_emp);
                            // Trim lets a padded "1 " count as already marked. edit_ec_vs_set
                            // receives the row's id.
                            if(data.GetString("ec_vs_set").Trim()!="1")
                            {
                                da.edit_ec_vs_set(dbbase, data.GetString("id"));
                            }
                        }
                    }

                    //每次处理50条
                    int rows = 50;
                    int pagecount = 0;
                    // For example, 130 posted employees give 2.6, so three batches of 50, 50 and
                    // 30.
                    double pagenum = listall.Count * 1.0 / rows;
                    if (pagenum < 1)
                    {
                        pagecount = 1;
                    }
                    else if (IsNumeric(pagenum.ToString(), 1))
                    {
                        pagecount = Convert.ToInt32(pagenum);
                    }
                    else
                    {
                        pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                    }
                    apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                    API_LogMsg apiloginfo = new API_LogMsg("F100同步全部标记的营业员档案至V+", 1, "", "");
                    apiloginfo.ApiParam = apilog.ApiParam;
                    apiloginfo.ApiResult = "开始分批次推送";
                    AddLog(apiloginfo);

                    int successnum = 0;
                    int failnum = 0;
                    for (int i = 1; i <= pagecount; i++)
                    {
                        API_LogMsg loginfo = new API_LogMsg("F100同步全部标记的营业员档案至V+", 0, i.ToString(), "", "");
                        var send = listall.Skip((i - 1) * rows).Take(rows);

                        VSetModel v = new VSetModel(url, key);
                        uploademployeeRequest req = new uploademployeeRequest();
                        req.Data = JsonHelper.ModelToJson<IEnumerable<en_employee>>(send);
                        uploademployeeResponse res = v.uploademployee(req);
                        loginfo.ApiParam = res.postValues;

                        string requestInfo = "";
                        if (res.code != "0")
                        {
                            requestInfo = string.Format(MsgConst.Msg002);

                            requestInfo += res.GetErrMsg();
                            failnum++;
                            loginfo.status = -1;
                            loginfo.ApiResult = requestInfo;
                        }
                        else
                        {
                            successnum++;
                            loginfo.status = 1;
                            loginfo.ApiResult = "同步成功";
                        }

                        AddLog(loginfo);
                    }

                    // status is set to 1 after the loop, so Success stays true even when batches
                    // failed; the failure count in ApiResult is the signal.
                    apilog.status = 1;
                    apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                }
                else
                {
                    apilog.ApiResult = "未获取有效数据，无需同步";
                }


            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            finally
            {
                this.AddLog(apilog);
                result.Success = apilog.status < 0 ? false : true;
                result.MessageInfo = apilog.ApiParam + "\r\n\r\n" + apilog.ApiResult;
            }
            return result;
        }


        /// <summary>
        /// Reports shipment of a sell to VSetModel.sendorderf100. The sell id is the first request
        /// item, and the sell header and its lines are loaded. Only a sell whose d_type is "7" is
        /// sent. The payload carries the bill, express name and number, depot, confirmer name, and
        /// one line per style/colour/size with its quantity. Other sells are logged with status 0
        /// and return normally. A rejected call or any exception ends with status -1 and a thrown
        /// ResultException.
        /// </summary>
        [ApiAttr("business.system.datasync.sellsendstate.back", "F100回传V+订单发货状态")]
        public void SyncVSellSendState()
        {
            API_LogMsg apilog = new API_LogMsg("F100回传V+订单发货状态", 0, "", "");
            var da = new DASystemDataSync();
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001019")) ? "" : self.SystemParams.GetString("P1001019");
                string key = string.IsNullOrEmpty(self.SystemParams.GetString("P1001020")) ? "" : self.SystemParams.GetString("P1001020");
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001019 F100调用V+档案资料接口地址】是否设置！");

                }
                if (string.IsNullOrEmpty(key))
                {
                    throw new ResultException("请检查【系统参数】【P1001020 F100调用V+档案资料接口key】是否设置！");

                }
                // Items[0] must exist. An empty Items list throws here, inside the try, and is
                // logged as a failure.
                string sellid = self.Items[0].Value;
                if (sellid != null)
                {

                    using (var dbbase = self.GetDbBase())
                    {

                        DbObject sellinfo = da.Getsell(dbbase, sellid);
                        // ApiID and ApiCode take the sell's bill and code before the d_type test,
                        // so skipped sells can still be identified in the log.
                        apilog.ApiID = sellinfo.GetString("bill");
                        apilog.ApiCode = sellinfo.GetString("code");
                        if (sellinfo != null && sellinfo.GetString("d_type") == "7")
                        {
                            DbArray subinfo = da.Getsellsub(dbbase, sellid);

                            List<en_v_orderdtl> v_orderdtl = new List<en_v_orderdtl>();
                            foreach (var sub in subinfo)
                            {
                                // Each sell line becomes one detail entry keyed by style, colour
                                // and size ids, with nums read as an integer quantity.
                                v_orderdtl.Add(new en_v_orderdtl { goodsno = sub.GetString("styleid"), colorno = sub.GetString("colorid"), sizeno = sub.GetString("sizeid"), qty = sub.GetInt32("nums") });
                            }

                            en_v_order v_order = new en_v_order
                            {
                                orderno = sellinfo.GetString("bill"),
                                postname = sellinfo.GetString("exp_name"),
                                postno = sellinfo.GetString("exp_number"),
                                sendwarehouse = sellinfo.GetString("depotid"),
                                sendemployee = sellinfo.GetString("sure_name"),
                                orderdtl = v_orderdtl
                            };

                            VSetModel v = new VSetModel(url, key);
                            sendorderf100Request req = new sendorderf100Request();
                            // This payload is serialised as-is, without the whitespace stripping
                            // the single style and depot uploads use.
                            req.Data = JsonHelper.ModelToJson<en_v_order>(v_order);
                            sendorderf100Respone res = v.sendorderf100(req);
                            apilog.ApiParam = res.postValues;

                            string requestInfo = "";
                            if (res.code != "0")
                            {
                                requestInfo = string.Format(MsgConst.Msg005);

                                requestInfo += res.GetErrMsg();
                                apilog.status = -1;
                                apilog.ApiResult = requestInfo;
                            }
                            else
                            {
                                apilog.status = 1;
                                apilog.ApiResult = "同步成功";
                            }
                        }
                        else
                        {
                            // status 0 marks a deliberate skip: the sell is logged but not thrown
                            // by the finally block.
                            apilog.status = 0;
                            apilog.ApiResult = "不是原V+订单,不同步!";
                        }
                    }
                }
                else
                {
                    apilog.ApiResult = "无需同步";
                }


            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            finally
            {
                this.AddLog(apilog);
                if (apilog.status < 0)
                {
                    string message = apilog.ApiResult + "        " + apilog.ApiParam;
                    throw new ResultException(message);
                }
            }
        }


        /// <summary>
        /// Reports cancellation of a sell to VSetModel.cancelorderf100, sending only the bill as
        /// orderno. The sell comes from the first request item and is sent only when its d_type is
        /// "7"; other sells are logged with status 0. Failure handling matches SyncVSellSendState.
        /// </summary>
        [ApiAttr("business.system.datasync.sellcancelstate.back", "F100回传V+订单取消发货状态")]
        public void SyncVSellCancelState()
        {
            API_LogMsg apilog = new API_LogMsg("F100回传V+订单取消发货状态", 0, "", "");
            var da = new DASystemDataSync();
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001019")) ? "" : self.SystemParams.GetString("P1001019");
                string key = string.IsNullOrEmpty(self.SystemParams.GetString("P1001020")) ? "" : self.SystemParams.GetString("P1001020");
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001019 F100调用V+档案资料接口地址】是否设置！");

                }
                if (string.IsNullOrEmpty(key))
                {
                    throw new ResultException("请检查【系统参数】【P1001020 F100调用V+档案资料接口key】是否设置！");

                }
                string sellid = self.Items[0].Value;
                if (sellid != null)
                {
                    DbObject sellinfo;
                    // The connection closes right after the read, so the HTTP call below runs with
                    // no open database handle.
                    using (var dbbase = self.GetDbBase()) sellinfo = da.Getsell(dbbase, sellid);
                    apilog.ApiID = sellinfo.GetString("bill");
                    apilog.ApiCode = sellinfo.GetString("code");
                    if (sellinfo.GetString("d_type") == "7")
                    {
                        en_v_cancelorder v_cancelorder = new en_v_cancelorder { orderno = sellinfo.GetString("bill") };
                        VSetModel v = new VSetModel(url, key);
                        cancelorderf100Request req = new cancelorderf100Request();
                        req.Data = JsonHelper.ModelToJson<en_v_cancelorder>(v_cancelorder);
                        cancelorderf100Respone res = v.cancelorderf100(req);
                        apilog.ApiParam = res.postValues;

                        string requestInfo = "";
                        if (res.code != "0")
                        {
                            requestInfo = string.Format(MsgConst.Msg006);

                            requestInfo += res.GetErrMsg();
                            apilog.status = -1;
                            apilog.ApiResult = requestInfo;
                        }
                        else
                        {
                            apilog.status = 1;
                            apilog.ApiResult = "同步成功";
                        }
                    }
                    else
                    {
                        apilog.status = 0;
                        apilog.ApiResult = "不是原V+订单,不同步!";
                    }
                }
                else
                {
                    apilog.ApiResult = "无需同步";
                }


            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            finally
            {
                this.AddLog(apilog);
                if (apilog.status < 0)
                {
                    string message = apilog.ApiResult + "        " + apilog.ApiParam;
                    throw new ResultException(message);
                }
            }
        }


        /// <summary>
        /// Reports receipt of a sell to VSetModel.receiveorderf100. Besides d_type "7", the sell's
        /// getstates must be "2". A d_type "7" sell in any other getstates counts as a failure
        /// (status -1) and is thrown. A sell with another d_type is only skipped with status 0.
        /// </summary>
        [ApiAttr("business.system.datasync.sellreceivestate.back", "F100回传V+订单收货状态")]
        public void SyncVSellReceiveState()
        {
            API_LogMsg apilog = new API_LogMsg("F100回传V+订单收货状态", 0, "", "");
            var da = new DASystemDataSync();
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001019")) ? "" : self.SystemParams.GetString("P1001019");
                string key = string.IsNullOrEmpty(self.SystemParams.GetString("P1001020")) ? "" : self.SystemParams.GetString("P1001020");
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001019 F100调用V+档案资料接口地址】是否设置！");

                }
                if (string.IsNullOrEmpty(key))
                {
                    throw new ResultException("请检查【系统参数】【P1001020 F100调用V+档案资料接口key】是否设置！");

                }
                string sellid = self.Items[0].Value;
                if (sellid != null)
                {
                    DbObject sellinfo;
                    using (var dbbase = self.GetDbBase()) sellinfo = da.Getsell(dbbase, sellid);
                    apilog.ApiID = sellinfo.GetString("bill");
                    apilog.ApiCode = sellinfo.GetString("code");
                    if (sellinfo.GetString("d_type") == "7")
                    {
                        // For example, d_type "7" with getstates "1" reaches the else branch below
                        // and throws after logging, while d_type "5" never reaches this test.
                        if (sellinfo.GetString("getstates") == "2")
                        {
                            en_v_receiveorder v_receiveorder = new en_v_receiveorder { orderno = sellinfo.GetString("bill") };
                            VSetModel v = new VSetModel(url, key);
                            receiveorderf100Request req = new receiveorderf100Request();
                            req.Data = JsonHelper.ModelToJson<en_v_receiveorder>(v_receiveorder);
                            receiveorderf100Respone res = v.receiveorderf100(req);
                            apilog.ApiParam = res.postValues;

                            string requestInfo = "";
                            if (res.code != "0")
                            {
                                requestInfo = string.Format(MsgConst.Msg007);

                                requestInfo += res.GetErrMsg();
                                apilog.status = -1;
                                apilog.ApiResult = requestInfo;
                            }
                            else
                            {
                                apilog.status = 1;
                                apilog.ApiResult = "同步成功";
                            }
                        }
                        else
                        {
                            // An unconfirmed receipt counts as a failure, not a skip, so this path
                            // ends in a thrown ResultException after logging.
                            apilog.status = -1;
                            apilog.ApiResult = "发货单未进行收货确认!";
                        }
                    }
                    else
                    {
                        apilog.status = 0;
                        apilog.ApiResult = "不是原V+订单,不同步!";
                    }
                }
                else
                {
                    apilog.ApiResult = "无需同步";
                }


            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            finally
            {
                this.AddLog(apilog);
                if (apilog.status < 0)
                {
                    string message = apilog.ApiResult + "        " + apilog.ApiParam;
                    throw new ResultException(message);
                }
            }
        }



        /// <summary>
        /// Uploads one style, chosen by the request row's styleid, to NextModel.NextUploadgoods.
        /// Three attribute names come from P1001027, P1001028 and P1001029, falling back to fixed
        /// names when blank. Each is resolved through StyleAttributeFiled.QueryStyleAttribute. All
        /// three must resolve, and the first two must not share the same filed value.
        /// GetNextStyleList uses the resolved attributes and an image base URL built from the
        /// FileServerUrl setting, and its rows are sent in one request.
        /// </summary>
        [ApiAttr("business.system.datasync.styleitem.next", "F100同步款式档案至Next")]
        public void SyncStyleItemNext()
        {
            API_LogMsg apilog = new API_LogMsg("F100同步款式档案至Next", 0, "", "");
            DASystemDataSync dao = new DASystemDataSync();
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");//接口地址
                // When a parameter is blank, the fixed attribute name in the ternary is looked up
                // instead. An unset parameter therefore doesn't fail by itself; only a failed
                // lookup below does.
                string gdtype_tt = string.IsNullOrEmpty(self.SystemParams.GetString("P1001027")) ? "款式大类" : self.SystemParams.GetString("P1001027");//V+商品属性-每种商品类型对应NEXT商品大类
                string sgdtype_tt = string.IsNullOrEmpty(self.SystemParams.GetString("P1001028")) ? "款式小类" : self.SystemParams.GetString("P1001028");//V+商品属性-每种商品小类对应NEXT商品小类
                string styletype_tt = string.IsNullOrEmpty(self.SystemParams.GetString("P1001029")) ? "款式布种" : self.SystemParams.GetString("P1001029");//V+商品属性-款式布种对应NEXT商品小类
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

                }
                // Each lookup returns a DbObject. Its "filed" entry drives the duplicate check
                // below, and the whole objects are passed on to the style query.
                StyleAttributeFiled styleAttributeFiled = new StyleAttributeFiled();
                DbObject gdtype = styleAttributeFiled.QueryStyleAttribute(gdtype_tt);
                DbObject sgdtype = styleAttributeFiled.QueryStyleAttribute(sgdtype_tt);
                DbObject styletype = styleAttributeFiled.QueryStyleAttribute(styletype_tt);
                // A null or empty lookup result means the configured or default name matched
                // nothing. The run stops with a message naming the parameter.
                if (gdtype == null || gdtype.Count <= 0)
                {
                    throw new ResultException("请检查【系统参数】【P1001027 F100商品属性对应Next商品大类】是否设置！");

                }
                if (sgdtype == null || sgdtype.Count <= 0)
                {
                    throw new ResultException("请检查【系统参数】【P1001028 F100商品属性对应Next商品中类】是否设置！");

                }
                if (styletype == null || styletype.Count <= 0)
                {
                    throw new ResultException("请检查【系统参数】【P1001029 F100商品属性对应Next商品小类】是否设置！");

                }
                // Only gdtype and sgdtype are compared, so styletype may resolve to the same filed
                // as either of them.
                if (gdtype["filed"].ToString().Equals(sgdtype["filed"].ToString()))
                {
                    throw new ResultException("【系统参数】【P1001027 F100商品属性对应Next商品大类】和【P1001028 F100商品属性对应Next商品小类】设置重复！");

                }
                // FileServerUrl comes from the configuration file, not from SystemParams. Without
                // it the upload stops before any style query runs.
                string baseurl = Cloud.Public.ConfigHelper.GetValue("FileServerUrl");
                if (string.IsNullOrEmpty(baseurl))
                {
                    throw new ResultException("请检查配置文件中FileServerUrl款式图片路径是否设置！");
                }
                // For example, a FileServerUrl of "base" gives "base/UploadFiles/styleimage/", and
                // image_url "a.jpg" becomes "base/UploadFiles/styleimage/a.jpg". An empty
                // image_url sends an empty imgpath rather than the bare folder.
                baseurl += "/UploadFiles/styleimage/";

                // Only styleid is taken from the request row. Every other field is reread from the
                // database through GetNextStyleList.
                DbObject data = self.GetDbObject;
                using (var dbbase = self.GetDbBase()) {
                    // styletype fills both of the last two attribute arguments of
                    // GetNextStyleList.
                    DbArray list = dao.GetNextStyleList(dbbase, data.GetString("styleid"), gdtype, sgdtype, styletype, styletype);

                    if (list != null && list.Count > 0)
                    {
                        List<next_en_style> nextstylelist = new List<next_en_style>();
                        foreach (var sdata in list)
                        {
                            next_en_style v_style = new next_en_style();
                            v_style.code = sdata.GetString("styleid");
                            v_style.goodname = sdata.GetString("s_name");

                            v_style.goodstypecode = sdata.GetString("goodstypecode");
                            v_style.goodstype = sdata.GetString("goodstype");

                            v_style.subgoodstypecode = sdata.GetString("subgoodstypecode");
                            v_style.goodsyear = sdata.GetString("goodsyear");
                            v_style.goodsseason = sdata.GetString("goodsseason");
                            v_style.goodsseasonno = sdata.GetString("goodsseasonno");
                            // The show* fields are read as integers, and the remaining fields as
                            // strings, prices included.
                            v_style.showyear = sdata.GetInt32("showyear");
                            v_style.showseason = sdata.GetInt32("showseason");
                            v_style.showcolor = sdata.GetInt32("showcolor"); 
                            v_style.showsize = sdata.GetInt32("showsize");
                            v_style.showpattern = sdata.GetInt32("showpattern");
                            v_style.subgoodstype = sdata.GetString("subgoodstype");

                            v_style.initialprice = sdata.GetString("j_price");
                            v_style.price = sdata.GetString("x_price");
                            v_style.imgpath = string.IsNullOrEmpty(sdata.GetString("image_url"))?"": baseurl + sdata.GetString("image_url");
                            nextstylelist.Add(v_style);
                        }

                        // NextModel is built with an empty second argument. No key parameter is
                        // read for these endpoints; only the URL is configured.
                        NextModel v = new NextModel(url, "");
                        NextUploadgoodsReques req = new NextUploadgoodsReques();
                        req.data = JsonHelper.ModelToJson<List<next_en_style>>(nextstylelist).Replace("\r\n", "").Replace("  ", "");
                        NextUploadgoodsResponse res = v.NextUploadgoods(req);
                        apilog.ApiParam = res.postValues;

                        string requestInfo = "";
                        // Next responses are judged by their Success flag rather than by a code
                        // string.
                        if (!res.Success)
                        {
                            requestInfo = string.Format(NextMsgConst.Msg003);

                            requestInfo += res.GetErrMsg();
                            apilog.status = -1;
                            apilog.ApiResult = requestInfo;
                        }
                        else
                        {
                            apilog.status = 1;
                            apilog.ApiResult = "同步成功";
                        }
                    }
                    else
                    {
                        apilog.ApiResult = "无需同步";
                    }
                    
                }

            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            // As in SyncStyleItem, logging and the rethrow follow the try/catch instead of a
            // finally block.
            this.AddLog(apilog);
            if (apilog.status < 0)
            {
                string message = apilog.ApiResult + "        " + apilog.ApiParam;
                throw new ResultException(message);
            }
        }




        /// <summary>
        /// Bulk form of SyncStyleItemNext. It runs the same parameter checks and attribute lookups,
        /// then calls GetNextStyleList with an empty styleid. The mapped rows go to NextUploadgoods
        /// in batches of 500. The summary status is set to 1 after the loop whatever the batches
        /// returned, so Success is false only when an exception interrupts the run.
        /// </summary>
        [ApiAttr("business.system.datasync.stylenextall.set", "F100同步全部标记的款至next")]
        public CloudDataEntity SyncStyleNextAll()
        {
            API_LogMsg apilog = new API_LogMsg("F100同步全部标记的款至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");//接口地址
                string gdtype_tt = string.IsNullOrEmpty(self.SystemParams.GetString("P1001027")) ? "款式大类" : self.SystemParams.GetString("P1001027");//V+商品属性-每种商品类型对应NEXT商品大类
                string sgdtype_tt = string.IsNullOrEmpty(self.SystemParams.GetString("P1001028")) ? "款式小类" : self.SystemParams.GetString("P1001028");//V+商品属性-每种商品小类对应NEXT商品小类
                var styletype_tt = string.IsNullOrEmpty(self.SystemParams.GetString("P1001029")) ? "款式布种" : self.SystemParams.GetString("P1001029");//V+商品属性-款式布种对应NEXT商品小类
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

                }
                StyleAttributeFiled styleAttributeFiled = new StyleAttributeFiled();
                DbObject gdtype = styleAttributeFiled.QueryStyleAttribute(gdtype_tt);
                DbObject sgdtype = styleAttributeFiled.QueryStyleAttribute(sgdtype_tt);
                DbObject styletype = styleAttributeFiled.QueryStyleAttribute(styletype_tt);
                if (gdtype == null || gdtype.Count <= 0)
                {
                    throw new ResultException("请检查【系统参数】【P1001027 F100商品属性对应Next商品大类】是否设置！");

                }
                if (sgdtype == null || sgdtype.Count <= 0)
                {
                    throw new ResultException("请检查【系统参数】【P1001028 F100商品属性对应Next商品小类】是否设置！");

                }
                if (styletype == null || styletype.Count <= 0)
                {
                    throw new ResultException("请检查【系统参数】【P1001029 F100商品属性对应Next商品小类】是否设置！");

                }
                if (gdtype["filed"].ToString().Equals(sgdtype["filed"].ToString()))
                {
                    throw new ResultException("【系统参数】【P1001027 F100商品属性对应Next商品大类】和【P1001028 F100商品属性对应Next商品小类】设置重复！");

                }
                string baseurl = Cloud.Public.ConfigHelper.GetValue("FileServerUrl");
                if (string.IsNullOrEmpty(baseurl))
                {
                    throw new ResultException("请检查配置文件中FileServerUrl款式图片路径是否设置！");
                }
                baseurl += "/UploadFiles/styleimage/";
                using (var dbbase = self.GetDbBase())
                {
                    // An empty string is passed where SyncStyleItemNext passes the request's
                    // styleid.
                    DbArray list = da.GetNextStyleList(dbbase, "", gdtype, sgdtype, styletype, styletype);

                    if (list != null && list.Count > 0)
                    {
                        List<next_en_style> listall = new List<next_en_style>();
                        foreach (var data in list)
                        {
                            next_en_style v_style = new next_en_style();
                            v_style.code = data.GetString("styleid");
                            v_style.goodname = data.GetString("s_name");
                            v_style.goodstypecode = data.GetString("goodstypecode");
                            v_style.goodstype = data.GetString("goodstype");
                            v_style.subgoodstypecode = data.GetString("subgoodstypecode");
                            v_style.subgoodstype = data.GetString("subgoodstype");
                            v_style.initialprice = data.GetString("j_price");
                            v_style.price = data.GetString("x_price");
                            v_style.goodsyear = data.GetString("goodsyear");
                            v_style.goodsseason = data.GetString("goodsseason");
                            v_style.goodsseasonno = data.GetString("goodsseasonno");
                            v_style.showyear = data.GetInt32("showyear");
                            v_style.showseason = data.GetInt32("showseason");
                            v_style.showcolor = data.GetInt32("showcolor");
                            v_style.showsize = data.GetInt32("showsize");
                            v_style.showpattern = data.GetInt32("showpattern");

                            v_style.imgpath = string.IsNullOrEmpty(data.GetString("image_url"))?"": baseurl + data.GetString("image_url");
                            listall.Add(v_style);
                        }

                        //每次处理500
                        int rows = 500;
                        int pagecount = 0;
                        // The same ceiling rule applies with 500 per batch: 501 styles give 1.002,
                        // so two batches, the second holding one style.
                        double pagenum = listall.Count * 1.0 / rows;
                        if (pagenum < 1)
                        {
                            pagecount = 1;
                        }
                        else if (IsNumeric(pagenum.ToString(), 1))
                        {
                            pagecount = Convert.ToInt32(pagenum);
                        }
                        else
                        {
                            pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                        }
                        apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                        API_LogMsg apiloginfo = new API_LogMsg("F100同步全部标记的款至Next", 1, "", "");
                        apiloginfo.ApiParam = apilog.ApiParam;
                        apiloginfo.ApiResult = "开始分批次推送";
                        AddLog(apiloginfo);

                        int successnum = 0;
                        int failnum = 0;
                        for (int i = 1; i <= pagecount; i++)
                        {
                            API_LogMsg loginfo = new API_LogMsg("F100同步全部标记的款至Next", 0, i.ToString(), "", "");
                            var send = listall.Skip((i - 1) * rows).Take(rows);

                            NextModel v = new NextModel(url, "");
                            NextUploadgoodsReques req = new NextUploadgoodsReques();
                            // Style batches to Next are compacted by stripping line breaks and
                            // paired spaces, as in RabbitMQSyncStyleNext. The depot and employee
                            // batches are not.
                            req.data = JsonHelper.ModelToJson<IEnumerable<next_en_style>>(send).Replace("\r\n", "").Replace("  ", "");
                            NextUploadgoodsResponse res = v.NextUploadgoods(req);
                            loginfo.ApiParam = res.postValues;

                            string requestInfo = "";
                            if (!res.Success)
                            {
                                requestInfo = string.Format(NextMsgConst.Msg003);

                                requestInfo += res.GetErrMsg();
                                failnum++;
                                loginfo.status = -1;
                                loginfo.ApiResult = requestInfo;
                            }
                            else
                            {
                                successnum++;
                                loginfo.status = 1;
                                loginfo.ApiResult = "同步成功";
                            }

                            AddLog(loginfo);
                        }
                        apilog.status = 1;
                        apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                    }
                    else
                    {
                        apilog.ApiResult = "未获取有效数据，无需同步";
                    }

                }


            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            finally
            {
                this.AddLog(apilog);
                result.Success = apilog.status < 0 ? false : true;
                result.MessageInfo = apilog.ApiParam + "\r\n\r\n" + apilog.ApiResult;
            }
            return result;
        }

        /// <summary>
        /// Sends every row of GetNextDepotList to NextModel.NextUploaddepartment, 50 per batch.
        /// Compared with the VSetModel depot upload, it adds d_type as depttypeid and typename as
        /// departmenttype. It derives stopflag from ec_next_set instead of ec_vs_set. Reporting
        /// follows the other bulk methods: Success is false only when an exception stops the run.
        /// </summary>
        [ApiAttr("business.system.datasync.depotnextall.set", "F100同步全部标记的店铺至Next")]
        public CloudDataEntity SyncDepotNextAll()
        {
            API_LogMsg apilog = new API_LogMsg("F100同步全部标记的店铺至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

                }
                using (var dbbase = self.GetDbBase())
                {

                    DbArray list = da.GetNextDepotList(dbbase);

                    if (list != null && list.Count > 0)
                    {
                        List<next_en_depot> listall = new List<next_en_depot>();
                        foreach (var data in list)
                        {
                            next_en_depot v_depot = new next_en_depot();
                            v_depot.code = data.GetString("depotid");
                            v_depot.department = data.GetString("s_name");
                            v_depot.depttypeid = data.GetString("d_type");
                            v_depot.departmenttype = data.GetString("typename");
                            v_depot.province = data.GetString("st_province");
                            v_depot.city = data.GetString("st_city");
                            v_depot.county = data.GetString("st_district");
                            v_depot.addr = data.GetString("st_add");
                            v_depot.district = data.GetString("st_area");
                            v_depot.contact = data.GetString("st_lx_name");
                            v_depot.tel = !string.IsNullOrEmpty(data.GetString("st_phone")) ? data.GetString("st_phone") : data.GetString("st_tel");
                            v_depot.location_x = data.GetString("st_longitude");
                            v_depot.location_y = data.GetString("st_latitude");
                            // ec_next_set 1 sends stopflag false, and any other value sends true.
                            v_depot.stopflag = data.GetInt32("ec_next_set") == 1 ? false : true;
                            listall.Add(v_depot);
                        }

                        //每次处理50条
                        int rows = 50;
                        int pagecount = 0;
                        // With 50 per batch, exactly 50 depots give 1.0, which prints as "1", so
                        // one batch.
                        double pagenum = listall.Count * 1.0 / rows;
                        if (pagenum < 1)
                        {
                            pagecount = 1;
                        }
                        else if (IsNumeric(pagenum.ToString(), 1))
                        {
                            pagecount = Convert.ToInt32(pagenum);
                        }
                        else
                        {
                            pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                        }
                        apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                        API_LogMsg apiloginfo = new API_LogMsg("F100同步全部标记的店铺至Next", 1, "", "");
                        apiloginfo.ApiParam = apilog.ApiParam;
                        apiloginfo.ApiResult = "开始分批次推送";
                        AddLog(apiloginfo);

                        int successnum = 0;
                        int failnum = 0;
                        for (int i = 1; i <= pagecount; i++)
                        {
                            API_LogMsg loginfo = new API_LogMsg("F100同步全部标记的店铺至Next", 0, i.ToString(), "", "");
                            var send = listall.Skip((i - 1) * rows).Take(rows);

                            NextModel v = new NextModel(url, "");
                            NextUploaddepartmentRequest req = new NextUploaddepartmentRequest();
                            req.data = JsonHelper.ModelToJson<IEnumerable<next_en_depot>>(send);
                            NextUploaddepartmentResponse res = v.NextUploaddepartment(req);
                            loginfo.ApiParam = res.postValues;

                            string requestInfo = "";
                            if (!res.Success)
                            {
                                requestInfo = string.Format(NextMsgConst.Msg001);

                                requestInfo += res.GetErrMsg();
                                failnum++;
                                loginfo.status = -1;
                                loginfo.ApiResult = requestInfo;
                            }
                            else
                            {
                                successnum++;
                                loginfo.status = 1;
                                loginfo.ApiResult = "同步成功";
                            }

                            AddLog(loginfo);
                        }
                        apilog.status = 1;
                        apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                    }
                    else
                    {
                        apilog.ApiResult = "未获取有效数据，无需同步";
                    }
                }


            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            finally
            {
                this.AddLog(apilog);
                result.Success = apilog.status < 0 ? false : true;
                result.MessageInfo = apilog.ApiParam + "\r\n\r\n" + apilog.ApiResult;
            }
            return result;
        }

        /// <summary>
        /// Next counterpart of SyncDepotEmpVsetAll. Rows come from the request body, and rows whose
        /// ec_next_set isn't "1" are marked through edit_ec_next_set while mapping. The list goes
        /// to NextModel.NextUploademployee 50 at a time. The employee code and name travel as
        /// empcode and empname, the depot id travels as code, and sex is added.
        /// </summary>
        [ApiAttr("business.system.datasync.depotempnextall.set", "F100同步全部标记的营业员档案至Next")]
        public CloudDataEntity SyncDepotEmpNextAll()
        {
            API_LogMsg apilog = new API_LogMsg("F100同步全部标记的营业员档案至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            try
            {
                string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
                if (string.IsNullOrEmpty(url))
                {
                    throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

                }
                // Rows are taken from the request body. A null or empty array reports no data, and
                // Success stays true.
                var datalist = JsonHelper.JsonToDbArray(self.Data);

                if (datalist != null && datalist.Count > 0)
                {

                    List<next_en_employee> listall = new List<next_en_employee>();
                    using (var dbbase = self.GetDbBase())
                    {
                        foreach (var data in datalist)
                        {
                            next_en_employee v_emp = new next_en_employee();
                            v_emp.empcode = data.GetString("code");
                            v_emp.empname = data.GetString("name");
                            v_emp.mobilphone = data.GetString("st_phone");
                            // code carries the employee's depotid, while the employee's own code
                            // is in empcode.
                            v_emp.code = data.GetString("depotid");
                            v_emp.zw = data.GetString("st_dut");
                            v_emp.stopflag = (data.GetInt32("states") == -1 || data.GetInt32("states") == -3) ? true : false;
                            // sex is set here but not in the VSetModel employee mapping.
                            v_emp.sex = data.GetInt32("sex");
                            listall.Add(v_emp);
                            // Marking uses the row's id and happens before any batch is sent, so a
                            // failed upload still leaves the rows marked.
                            if (data.GetString("ec_next_set").Trim() != "1")
                            {
                                da.edit_ec_next_set(dbbase, data.GetString("id"));
                            }
                        }
                    }
                    {
                        //每次处理50条
                        int rows = 50;
                        // The bare block around this section only scopes its locals. For example,
                        // 70 employees give 1.4, so two batches of 50 and 20.
                        int pagecount = 0;
                        double pagenum = listall.Count * 1.0 / rows;
                        if (pagenum < 1)
                        {
                            pagecount = 1;
                        }
                        else if (IsNumeric(pagenum.ToString(), 1))
                        {
                            pagecount = Convert.ToInt32(pagenum);
                        }
                        else
                        {
                            pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                        }
                        apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                        API_LogMsg apiloginfo = new API_LogMsg("F100同步全部标记的营业员档案至Next", 1, "", "");
                        apiloginfo.ApiParam = apilog.ApiParam;
                        apiloginfo.ApiResult = "开始分批次推送";
                        AddLog(apiloginfo);

                        int successnum = 0;
                        int failnum = 0;
                        for (int i = 1; i <= pagecount; i++)
                        {
                            API_LogMsg loginfo = new API_LogMsg("F100同步全部标记的营业员档案至Next", 0, i.ToString(), "", "");
                            var send = listall.Skip((i - 1) * rows).Take(rows);

                            NextModel v = new NextModel(url, "");
                            NextUploademployeeRequest req = new NextUploademployeeRequest();
                            req.data = JsonHelper.ModelToJson<IEnumerable<next_en_employee>>(send);
                            NextUploademployeeResponse res = v.NextUploademployee(req);
                            loginfo.ApiParam = res.postValues;

                            string requestInfo = "";
                            if (!res.Success)
                            {
                                requestInfo = string.Format(NextMsgConst.Msg002);

                                requestInfo += res.GetErrMsg();
                                failnum++;
                                loginfo.status = -1;
                                loginfo.ApiResult = requestInfo;
                            }
                            else
                            {
                                successnum++;
                                loginfo.status = 1;
                                loginfo.ApiResult = "同步成功";
                            }

                            AddLog(loginfo);
                        }

                        apilog.status = 1;
                        apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                    }

                }
                else
                {
                    apilog.ApiResult = "未获取有效数据，无需同步";
                }


            }
            catch (Exception ex)
            {
                apilog.status = -1;
                apilog.ApiResult = "同步出错" + ex.Message;
            }
            finally
            {
                this.AddLog(apilog);
                result.Success = apilog.status < 0 ? false : true;
                result.MessageInfo = apilog.ApiParam + "\r\n\r\n" + apilog.ApiResult;
            }
            return result;
        }

        [ApiAttr("business.system.datasync.depotnext.set", "F100同步店铺库存至Next")]
        public CloudDataEntity SyncStockNextAll()
        {
            // Returns an empty CloudDataEntity after blocking the calling thread for 3000 ms. No
            // query, upload or log write takes place in this method.
            API_LogMsg apilog = new API_LogMsg("F100同步店铺库存至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();  //Next改为异步
            Thread.Sleep(3000);
            return result;
        }

        //门店VIP同步
        [ApiAttr("business.system.datasync.vipusernext.set", "F100同步店铺会员至Next")]
        public CloudDataEntity SyncVipuserNextAll()
        {
            // Queues the members of one depot instead of uploading them. After a one-second pause
            // it loads GetDepotVip rows for the request's depot_id. It hands them to
            // ProducterHelper.SendRabbitMQ with type RETAILTONEXT and "id" as the key field. The
            // returned CloudDataEntity is left as constructed.
            API_LogMsg apilog = new API_LogMsg("F100同步店铺会员至Next", 0, "", "");
            var dao = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();  //Next改为异步
            Thread.Sleep(1000);
            // 门店会员同步为生产队列消费者模式
            string depotid = self.Get("depot_id").Value;
            using (var dbbase = self.GetDbBase())
            {
                // The GetDepotVip rows go to the queue as loaded; nothing here maps or inspects
                // them.
                var items = dao.GetDepotVip(dbbase, depotid);
                // self.Params goes through a JSON round trip into a CloudParamEntity before
                // queuing. Every SendRabbitMQ call in this class follows that pattern.
                ProducterHelper.SendRabbitMQ(JsonHelper.JsonToModel<CloudParamEntity>(JsonHelper.ModelToJson<CloudParamEntity>(self.Params)), EnumProducterType.RETAILTONEXT, "", items, "id");//发送消费队列                
            }
            return result;
        }
        //会员类型同步
        [ApiAttr("business.system.datasync.viptypenext.set", "F100同步店铺会员类型至Next")]
        public CloudDataEntity SyncViptypeNextAll()
        {
            // Uploads every member type from GetViptype to NextModel.NextViptype in batches of
            // 1000, with validterm fixed at 1. There is no try/catch, so a missing URL or any
            // exception propagates to the caller. Only the plan header and the per-batch entries
            // are passed to AddLog. result is returned as constructed whatever the batches return.
            API_LogMsg apilog = new API_LogMsg("F100同步店铺会员类型至Next", 0, "", "");
            var dao = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();  
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }
            using (var dbbase = self.GetDbBase())
            {
                DbArray list = dao.GetViptype(dbbase);

                if (list != null && list.Count > 0)
                {
                    List<next_en_viptype> listall = new List<next_en_viptype>();
                    foreach (var data in list)
                    {
                        next_en_viptype v_emp = new next_en_viptype();
                        v_emp.code = data.GetString("code");
                        v_emp.name = data.GetString("name"); ;
                        // validterm is a constant 1 for every type, and only code and name come
                        // from the row.
                        v_emp.validterm = 1;
                        listall.Add(v_emp);
                    }

                    //每次处理1000条
                    int rows = 1000;
                    int pagecount = 0;
                    // With 1000 per batch, 2500 types give 2.5, so three batches of 1000, 1000 and
                    // 500.
                    double pagenum = listall.Count * 1.0 / rows;
                    if (pagenum < 1)
                    {
                        pagecount = 1;
                    }
                    else if (IsNumeric(pagenum.ToString(), 1))
                    {
                        pagecount = Convert.ToInt32(pagenum);
                    }
                    else
                    {
                        pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                    }
                    apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                    API_LogMsg apiloginfo = new API_LogMsg("F100同步店铺会员类型至Next", 1, "", "");
                    apiloginfo.ApiParam = apilog.ApiParam;
                    apiloginfo.ApiResult = "开始分批次推送";
                    AddLog(apiloginfo);

                    int successnum = 0;
                    int failnum = 0;
                    for (int i = 1; i <= pagecount; i++)
                    {
                        API_LogMsg loginfo = new API_LogMsg("F100同步店铺会员类型至Next", 0, i.ToString(), "", "");
                        var send = listall.Skip((i - 1) * rows).Take(rows);

                        NextModel v = new NextModel(url, "");
                        NextViptypeRequest req = new NextViptypeRequest();
                        req.data = JsonHelper.ModelToJson<IEnumerable<next_en_viptype>>(send);
                        NextViptypeResponse res = v.NextViptype(req);
                        loginfo.ApiParam = res.postValues;

                        string requestInfo = "";
                        if (!res.Success)
                        {
                            // The failure text here is a fixed literal rather than a NextMsgConst
                            // entry.
                            requestInfo = string.Format("会员类型同步失败");

                            requestInfo += res.GetErrMsg();
                            failnum++;
                            loginfo.status = -1;
                            loginfo.ApiResult = requestInfo;
                        }
                        else
                        {
                            successnum++;
                            loginfo.status = 1;
                            loginfo.ApiResult = "同步成功";
                        }

                        AddLog(loginfo);
                    }

                    apilog.status = 1;
                    apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                }
                else
                {
                    apilog.ApiResult = "未获取有效数据，无需同步";
                }
            }
            return result;
        }

        //颜色上传
        [ApiAttr("business.system.datasync.colorsize.post", "同步F100颜色尺码尺码组信息到NEXT")]
        public CloudDataEntity SyncColorSzieNextAll()
        {
            // Queues three sync jobs without uploading anything: colours and sizes first, then
            // size groups after a one-second pause. Each message carries null items and "id" as
            // the key field. The colour, size and size-group RabbitMQ methods below load their
            // full tables with no filter.
            CloudDataEntity result = new CloudDataEntity();  //Next改为异步
            ProducterHelper.SendRabbitMQ(JsonHelper.JsonToModel<CloudParamEntity>(JsonHelper.ModelToJson<CloudParamEntity>(self.Params)), EnumProducterType.COLOR, "", null, "id");//发送消费队列颜色
            ProducterHelper.SendRabbitMQ(JsonHelper.JsonToModel<CloudParamEntity>(JsonHelper.ModelToJson<CloudParamEntity>(self.Params)), EnumProducterType.SIZE, "", null, "id");//发送消费队列尺码
            Thread.Sleep(1000);
            ProducterHelper.SendRabbitMQ(JsonHelper.JsonToModel<CloudParamEntity>(JsonHelper.ModelToJson<CloudParamEntity>(self.Params)), EnumProducterType.SIZEGROUP, "", null, "id");//发送消费队列尺码组
            return result;
        }
        //颜色上传
        [ApiAttr("business.rabbitMQ.color.tonext.do", "接收RabbitMQ消息上传颜色信息到NEXT")]
        public CloudDataEntity RabbitMQSyncColorNext()
        {
            // Uploads the full colour table to NextModel.NextColor, 50 per batch, sending states,
            // colorid and colorname; GetColor takes no filter. There is no try/catch, so a missing
            // URL or any exception propagates. result keeps its constructed values unless a batch
            // fails. In that case Success becomes false and MessageInfo carries the summary.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的颜色至Next", 0, "", "");
            var dao = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }

            // The initial empty DbArray is replaced by the query result, and the null test below
            // covers a query that returns null.
            DbArray data = new DbArray();
            using (var dbbase = self.GetDbBase()) {
                data = dao.GetColor(dbbase);
            }
            // With an empty colour table nothing is sent, and result keeps its constructed values.
            if (data != null && data.Count > 0)
            {
                List<next_en_color> list = new List<next_en_color>();
                using (var dbbase = self.GetDbBase()) {
                    foreach (var info in data)
                    {
                        next_en_color emp = new next_en_color()
                        {
                            states = info.GetInt32("states"),
                            colorid = info.GetString("colorid"),
                            colorname = info.GetString("colorname"),
                        };
                        list.Add(emp);
                    }
                }
                //每次处理50条
                int rows = 50;
                int pagecount = 0;
                // For example, 75 colours give 1.5, so two batches of 50 and 25.
                double pagenum = list.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + list.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ颜色至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ颜色至Next", 0, i.ToString(), "", "");
                    var send = list.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextColorRequest req = new NextColorRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_color>>(send);
                    NextColorResponse res = v.NextColor(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format(NextMsgConst.Msg0011);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                // A single failed batch marks the whole result unsuccessful, even if every other
                // batch succeeded.
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }

            return result;
        }

        //尺码上传
        [ApiAttr("business.rabbitMQ.size.tonext.do", "接收RabbitMQ消息上传尺码信息到NEXT")]
        public CloudDataEntity RabbitMQSyncSizeNext()
        {
            // Same flow as RabbitMQSyncColorNext, applied to the full size table from GetSize. It
            // sends states, sizeid and sizename through NextModel.NextSize, 50 per batch, with
            // NextMsgConst.Msg0012 as the failure prefix.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的尺码至Next", 0, "", "");
            var dao = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }

            DbArray data = new DbArray();
            using (var dbbase = self.GetDbBase()) {
                data = dao.GetSize(dbbase);
            }
            if (data != null && data.Count > 0)
            {
                List<next_en_size> list = new List<next_en_size>();
                using (var dbbase = self.GetDbBase()) {
                    foreach (var info in data)
                    {
                        next_en_size emp = new next_en_size()
                        {
                            states = info.GetInt32("states"),
                            sizeid = info.GetString("sizeid"),
                            sizename = info.GetString("sizename"),
                        };
                        list.Add(emp);
                    }
                }
                //每次处理50条
                int rows = 50;
                int pagecount = 0;
                double pagenum = list.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + list.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ尺码至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ尺码至Next", 0, i.ToString(), "", "");
                    var send = list.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextSizeRequest req = new NextSizeRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_size>>(send);
                    NextSizeResponse res = v.NextSize(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format(NextMsgConst.Msg0012);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }

            return result;
        }

        //尺码组上传
        [ApiAttr("business.rabbitMQ.sizegroup.tonext.do", "接收RabbitMQ消息上传尺码组信息到NEXT")]
        public CloudDataEntity RabbitMQSyncSizeGroupNext()
        {
            // Uploads every size group from GetSizeGroup to NextModel.NextSizeGroup, 50 per batch.
            // Each group's member rows come from GetSizeGroupSubs by group id and are embedded as
            // a JSON string in subs. That means one extra query per group. Failure reporting
            // matches RabbitMQSyncColorNext.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的尺码组至Next", 0, "", "");
            var dao = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }

            DbArray data = new DbArray();
            using (var dbbase = self.GetDbBase()) {
                data = dao.GetSizeGroup(dbbase);
            }
            if (data != null && data.Count > 0)
            {
                List<next_en_sizegroup> list = new List<next_en_sizegroup>();
                using (var dbbase = self.GetDbBase()) {
                    foreach (var info in data)
                    {
                        // This runs one query per group, keyed by the group's id. The rows are
                        // serialised into a string field, so the payload carries JSON text nested
                        // inside JSON.
                        var sub = dao.GetSizeGroupSubs(dbbase, info.GetString("id"));
                        next_en_sizegroup emp = new next_en_sizegroup()
                        {
                            states = info.GetInt32("states"),
                            groupsizeno = info.GetString("groupsizeno"),
                            groupsizename = info.GetString("groupsizename"),
                            subs = JsonHelper.ModelToJson<DbArray>(sub),
                        };
                        list.Add(emp);
                    }
                }
                //每次处理50条
                int rows = 50;
                int pagecount = 0;
                // Each batch carries up to 50 groups together with all their member rows, so
                // payload size grows with group size.
                double pagenum = list.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + list.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ尺码组至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ尺码组至Next", 0, i.ToString(), "", "");
                    var send = list.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextSizeGroupRequest req = new NextSizeGroupRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_sizegroup>>(send);
                    NextSizeGroupResponse res = v.NextSizeGroup(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format(NextMsgConst.Msg0013);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }

            return result;
        }
        //门店上传
        [ApiAttr("business.rabbitMQ.depot.tonext.do", "接收RabbitMQ消息上传店铺信息到NEXT")]
        public CloudDataEntity RabbitMQSyncDepotNext()
        {
            // Uploads the depots whose ids arrive in the request's ids parameter to
            // NextModel.NextUploaddepartment, 50 per batch. Unlike SyncDepotNextAll, stopflag here
            // is false only when the depot's states is 1, and depot_level and mayor are sent too.
            // An empty ids leaves the list empty and ends in the no-data branch.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的店铺至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            // The URL is read directly. The IsNullOrEmpty check below handles both null and blank
            // values, so no ternary is needed.
            string url = self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }
            using (var dbbase = self.GetDbBase()) {
                DbArray list = new DbArray();
                string ids = self.Get("ids").Value;
                if (!string.IsNullOrEmpty(ids))
                {
                    // The ids text is wrapped in parentheses before being passed on, so "12,15"
                    // becomes "(12,15)". An empty ids never reaches the query.
                    list = da.GetNextDepotListByIds(dbbase, "(" + ids + ")");
                }

                if (list != null && list.Count > 0)
                {
                    List<next_en_depot> listall = new List<next_en_depot>();
                    foreach (var data in list)
                    {
                        next_en_depot v_depot = new next_en_depot();
                        v_depot.code = data.GetString("depotid");
                        v_depot.department = data.GetString("s_name");
                        v_depot.depttypeid = data.GetString("d_type");
                        v_depot.departmenttype = data.GetString("typename");
                        v_depot.province = data.GetString("st_province");
                        v_depot.city = data.GetString("st_city");
                        v_depot.county = data.GetString("st_district");
                        v_depot.addr = data.GetString("st_add");
                        v_depot.district = data.GetString("st_area");
                        v_depot.contact = data.GetString("st_lx_name");
                        v_depot.tel = !string.IsNullOrEmpty(data.GetString("st_phone")) ? data.GetString("st_phone") : data.GetString("st_tel");
                        v_depot.location_x = data.GetString("st_longitude");
                        v_depot.location_y = data.GetString("st_latitude");
                        // states 1 sends stopflag false, and any other states value sends true.
                        v_depot.stopflag = data.GetInt32("states") == 1 ? false : true;
                        // depot_level is read as an integer and mayor as a string;
                        // SyncDepotNextAll sends neither.
                        v_depot.depot_level = data.GetInt32("depot_level");
                        v_depot.mayor = data.GetString("mayor");
                        listall.Add(v_depot);
                    }

                    //每次处理50条
                    int rows = 50;
                    int pagecount = 0;
                    double pagenum = listall.Count * 1.0 / rows;
                    if (pagenum < 1)
                    {
                        pagecount = 1;
                    }
                    else if (IsNumeric(pagenum.ToString(), 1))
                    {
                        pagecount = Convert.ToInt32(pagenum);
                    }
                    else
                    {
                        pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                    }
                    apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                    API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ店铺至Next", 1, "", "");
                    apiloginfo.ApiParam = apilog.ApiParam;
                    apiloginfo.ApiResult = "开始分批次推送";
                    AddLog(apiloginfo);

                    int successnum = 0;
                    int failnum = 0;
                    for (int i = 1; i <= pagecount; i++)
                    {
                        API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ店铺至Next", 0, i.ToString(), "", "");
                        var send = listall.Skip((i - 1) * rows).Take(rows);

                        NextModel v = new NextModel(url, "");
                        NextUploaddepartmentRequest req = new NextUploaddepartmentRequest();
                        req.data = JsonHelper.ModelToJson<IEnumerable<next_en_depot>>(send);
                        NextUploaddepartmentResponse res = v.NextUploaddepartment(req);
                        loginfo.ApiParam = res.postValues;

                        string requestInfo = "";
                        if (!res.Success)
                        {
                            requestInfo = string.Format(NextMsgConst.Msg001);

                            requestInfo += res.GetErrMsg();
                            failnum++;
                            loginfo.status = -1;
                            loginfo.ApiResult = requestInfo;
                        }
                        else
                        {
                            successnum++;
                            loginfo.status = 1;
                            loginfo.ApiResult = "同步成功";
                        }

                        AddLog(loginfo);
                    }

                    apilog.status = 1;
                    apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                    if (failnum > 0)
                    {
                        result.Success = false;
                        result.MessageInfo = apilog.ApiResult.ToString();
                    }
                }
                else
                {
                    apilog.ApiResult = "未获取有效数据，无需同步";
                }
            }

            return result;
        }

        //款式上传
        [ApiAttr("business.rabbitMQ.style.tonext.do", "接收RabbitMQ消息上传商品信息到NEXT")]
        public CloudDataEntity RabbitMQSyncStyleNext()
        {
            // Uploads the styles whose ids arrive in ids to NextModel.NextUploadgoods, five per
            // batch. It first runs the same attribute and FileServerUrl checks as
            // SyncStyleItemNext. Two switches shape the payload: P1001041 true blanks the
            // sub-category and xl fields, and P1001043 true blanks imgpath. Each style also
            // carries its SKU rows and tmids rows, loaded per style and embedded as JSON strings.
            // Any failed batch sets Success false.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的商品至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");//接口地址
            string gdtype_tt = string.IsNullOrEmpty(self.SystemParams.GetString("P1001027")) ? "款式大类" : self.SystemParams.GetString("P1001027");//V+商品属性-每种商品类型对应NEXT商品大类
            string sgdtype_tt = string.IsNullOrEmpty(self.SystemParams.GetString("P1001028")) ? "款式小类" : self.SystemParams.GetString("P1001028");//V+商品属性-每种商品小类对应NEXT商品小类
            string styletype_tt = string.IsNullOrEmpty(self.SystemParams.GetString("P1001029")) ? "款式布种" : self.SystemParams.GetString("P1001029");//V+商品属性-款式布种对应NEXT商品小类
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }
            StyleAttributeFiled styleAttributeFiled = new StyleAttributeFiled();
            DbObject gdtype = styleAttributeFiled.QueryStyleAttribute(gdtype_tt);
            DbObject sgdtype = styleAttributeFiled.QueryStyleAttribute(sgdtype_tt);
            DbObject styletype = styleAttributeFiled.QueryStyleAttribute(styletype_tt);
            if (gdtype == null || gdtype.Count <= 0)
            {
                throw new ResultException("请检查【系统参数】【P1001027 F100商品属性对应Next商品大类】是否设置！");

            }
            if (sgdtype == null || sgdtype.Count <= 0)
            {
                throw new ResultException("请检查【系统参数】【P1001028 F100商品属性对应Next商品小类】是否设置！");

            }
            if (styletype == null || styletype.Count <= 0)
            {
                throw new ResultException("请检查【系统参数】【P1001029 F100商品属性对应Next商品小类】是否设置！");

            }
            if (gdtype["filed"].ToString().Equals(sgdtype["filed"].ToString()))
            {
                throw new ResultException("【系统参数】【P1001027 F100商品属性对应Next商品大类】和【P1001028 F100商品属性对应Next商品小类】设置重复！");

            }
            string baseurl = Cloud.Public.ConfigHelper.GetValue("FileServerUrl");
            if (string.IsNullOrEmpty(baseurl))
            {
                throw new ResultException("请检查配置文件中FileServerUrl款式图片路径是否设置！");
            }
            baseurl += "/UploadFiles/styleimage/";

            using (var dbbase = self.GetDbBase()) { 
                DbArray list = new DbArray();
                string ids = self.Get("ids").Value;
                if (!string.IsNullOrEmpty(ids))
                {
                    // styletype again fills both of the last two attribute arguments, and ids is
                    // wrapped in parentheses as in the other ids-based uploads.
                    list = da.GetNextStyleListByIds(dbbase, gdtype, sgdtype, styletype, styletype, "(" + ids + ")");
                }
                if (list != null && list.Count > 0)
                {
                    List<next_en_style> listall = new List<next_en_style>();
                    //是否开启原V+商品属性
                    bool opensubgoodstypecode = self.SystemParams.GetBoolean("P1001041");
                    //是否允许同步图片
                    bool sysnimage = self.SystemParams.GetBoolean("P1001043");
                    foreach (var data in list)
                    {
                        next_en_style v_style = new next_en_style();
                        v_style.code = data.GetString("styleid");
                        v_style.goodname = data.GetString("s_name");
                        v_style.goodstypecode = data.GetString("goodstypecode");
                        // goodstype falls back to the literal "其它" only when goodstype is empty
                        // and goodstypecode is already "其它". Otherwise the row's goodstype is sent
                        // as is, even if empty.
                        v_style.goodstype = (string.IsNullOrEmpty(data.GetString("goodstype")) && data.GetString("goodstypecode").Equals("其它")) ? "其它" : data.GetString("goodstype");
                        // When P1001041 reads true, subgoodstypecode, xlgoodstype, xlgoodstypecode
                        // and subgoodstype are all sent empty. When it reads false, they carry the
                        // row's values.
                        v_style.subgoodstypecode = opensubgoodstypecode ? "" : data.GetString("subgoodstypecode");
                        v_style.xlgoodstype = opensubgoodstypecode ? "" : data.GetString("xlgoodstype");
                        v_style.xlgoodstypecode = opensubgoodstypecode ? "" : data.GetString("xlgoodstypecode");
                        v_style.goodsyear = data.GetString("goodsyear");
                        v_style.goodsseason = data.GetString("goodsseason");
                        v_style.goodsseasonno = data.GetString("goodsseasonno");
                        v_style.showyear = data.GetInt32("showyear");
                        v_style.showseason = data.GetInt32("showseason");
                        v_style.showcolor = data.GetInt32("showcolor");
                        v_style.showsize = data.GetInt32("showsize");
                        v_style.showpattern = data.GetInt32("showpattern");
                        v_style.subgoodstype = opensubgoodstypecode ? "" : data.GetString("subgoodstype");

                        v_style.initialprice = data.GetString("j_price");
                        v_style.price = data.GetString("x_price");
                        // This upload adds purchaseprice from j_cost, the brand code and name, and
                        // groupsizeno, which the other Next style uploads don't send.
                        v_style.purchaseprice = data.GetString("j_cost");
                        v_style.brand_code = data.GetString("brand_code");
                        v_style.brand_name = data.GetString("brand_name");
                        v_style.groupsizeno = data.GetString("groupsizeno");
                        // P1001043 true sends an empty imgpath for every style. When it's false
                        // the usual rule applies: an empty image_url stays empty, and a non-empty
                        // one is appended to the base folder.
                        v_style.imgpath = sysnimage ? "" : string.IsNullOrEmpty(data.GetString("image_url")) ? "" : baseurl + data.GetString("image_url");
                        // SKU and tmids rows are looked up by style_id, a different column from
                        // the styleid sent as code. Each lookup is one query per style.
                        v_style.subs = JsonHelper.ModelToJson<DbArray>(da.GetStyleSKU(dbbase, data.GetString("style_id")));
                        v_style.tmids = JsonHelper.ModelToJson<DbArray>(da.GetStyleTMIDS(dbbase, data.GetString("style_id")));
                        listall.Add(v_style);
                    }

                    //每次处理5条
                    int rows = 5;
                    int pagecount = 0;
                    // With five per batch, 12 styles give 2.4, so three batches of 5, 5 and 2.
                    double pagenum = listall.Count * 1.0 / rows;
                    if (pagenum < 1)
                    {
                        pagecount = 1;
                    }
                    else if (IsNumeric(pagenum.ToString(), 1))
                    {
                        pagecount = Convert.ToInt32(pagenum);
                    }
                    else
                    {
                        pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                    }
                    apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                    API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ款至Next", 1, "", "");
                    apiloginfo.ApiParam = apilog.ApiParam;
                    apiloginfo.ApiResult = "开始分批次推送";
                    AddLog(apiloginfo);

                    int successnum = 0;
                    int failnum = 0;
                    for (int i = 1; i <= pagecount; i++)
                    {
                        API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ款至Next", 0, i.ToString(), "", "");
                        var send = listall.Skip((i - 1) * rows).Take(rows);

                        NextModel v = new NextModel(url, "");
                        NextUploadgoodsReques req = new NextUploadgoodsReques();
                        req.data = JsonHelper.ModelToJson<IEnumerable<next_en_style>>(send).Replace("\r\n", "").Replace("  ", "");
                        NextUploadgoodsResponse res = v.NextUploadgoods(req);
                        loginfo.ApiParam = res.postValues;

                        string requestInfo = "";
                        if (!res.Success)
                        {
                            requestInfo = string.Format(NextMsgConst.Msg003);

                            requestInfo += res.GetErrMsg();
                            failnum++;
                            loginfo.status = -1;
                            loginfo.ApiResult = requestInfo;
                        }
                        else
                        {
                            successnum++;
                            loginfo.status = 1;
                            loginfo.ApiResult = "同步成功";
                        }

                        AddLog(loginfo);
                    }

                    apilog.status = 1;
                    apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                    // Any failed batch flips Success to false. Batches that succeeded before or
                    // after it are not undone.
                    if (failnum > 0)
                    {
                        result.Success = false;
                        result.MessageInfo = apilog.ApiResult.ToString();
                    }

                }
                else
                {
                    apilog.ApiResult = "未获取有效数据，无需同步";
                }
            }

            return result;
        }

        //上传员工
        [ApiAttr("business.rabbitMQ.emp.tonext.do", "接收RabbitMQ消息上传导购信息到NEXT")]
        public CloudDataEntity RabbitMQSyncEmpNext()
        {
            // Uploads the employees named in ids (GetEmpByIds) to NextModel.NextUploademployee, 50
            // per batch. It uses the same field mapping as SyncDepotEmpNextAll but marks no rows.
            // With an empty ids the list stays empty and the no-data branch is taken.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的导购至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }
            DbArray list = new DbArray();
            using (var dbbase = self.GetDbBase()) {

                string ids = self.Get("ids").Value;
                if (!string.IsNullOrEmpty(ids))
                {
                    // ids is wrapped in parentheses, and the query runs only when ids is
                    // non-empty.
                    list = da.GetEmpByIds(dbbase, "(" + ids + ")");
                }
            }
            
            if (list != null && list.Count > 0)
            {
                List<next_en_employee> listall = new List<next_en_employee>();
                using (var dbbase = self.GetDbBase()) {
                    foreach (var data in list)
                    {
                        next_en_employee v_emp = new next_en_employee();
                        v_emp.empcode = data.GetString("code");
                        v_emp.empname = data.GetString("name");
                        v_emp.mobilphone = data.GetString("st_phone");
                        v_emp.code = data.GetString("depotid");
                        v_emp.zw = data.GetString("st_dut");
                        v_emp.stopflag = (data.GetInt32("states") == -1 || data.GetInt32("states") == -3) ? true : false;
                        v_emp.sex = data.GetInt32("sex");
                        listall.Add(v_emp);
                    }
                }

                //每次处理50条
                int rows = 50;
                int pagecount = 0;
                double pagenum = listall.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ营业员档案至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ营业员档案至Next", 0, i.ToString(), "", "");
                    var send = listall.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextUploademployeeRequest req = new NextUploademployeeRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_employee>>(send);
                    NextUploademployeeResponse res = v.NextUploademployee(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format(NextMsgConst.Msg002);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }
            return result;
        }

        //上传库存
        [ApiAttr("business.rabbitMQ.stock.tonext.do", "接收RabbitMQ消息上传库存信息到NEXT")]
        public CloudDataEntity RabbitMQSyncStockNext()
        {
            // Uploads stock rows for the request's depot_id and ids to NextModel.NextStore, 50 per
            // batch. Two settings pick the query. P1001108 true uses GetStockByIds2. Otherwise
            // P1001025 equal to "可配库存" uses GetStockByIdsByPnum, and any other value uses
            // GetStockByIds. P1001042 supplies store_type, defaulting to 1 when the key is absent.
            // With P1001108 on and P1001158 positive, total_quantity is zeroed whenever it falls
            // below P1001158.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的库存至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");
            }
            //开启n天取N天的零售数待售
            bool opennday = self.SystemParams.GetBoolean("P1001108");
            // nnum only matters when opennday is true and nnum is positive; otherwise
            // total_quantity passes through unchanged.
            int nnum = self.SystemParams.GetInt32("P1001158");
            //获取库存同步规则
            string ttsync = self.SystemParams.GetString("P1001025");
            DbArray list = new DbArray();
            using (var dbbase = self.GetDbBase()) {

                string depotid = self.Get("depot_id").Value;

                string ids = self.Get("ids").Value;
                if (!string.IsNullOrEmpty(ids))
                {
                    // ContainsKey separates an absent key, which yields 1M, from a present one,
                    // which is read through GetDecimal.
                    decimal store_type = self.SystemParams.ContainsKey("P1001042") ? self.SystemParams.GetDecimal("P1001042") : 1M;
                    if (opennday)
                    {
                        // opennday takes priority, so when it's on, P1001025 is not consulted at
                        // all.
                        list = da.GetStockByIds2(dbbase, store_type, depotid, "(" + ids + ")");
                    }
                    else
                    {
                        // ttsync is compared exactly, so only that literal selects the pnum-based
                        // query.
                        if (ttsync.Equals("可配库存"))
                        {
                            list = da.GetStockByIdsByPnum(dbbase, store_type, depotid, "(" + ids + ")");
                        }
                        else
                        {
                            list = da.GetStockByIds(dbbase, store_type, depotid, "(" + ids + ")");
                        }
                    }
                }
            }
            
            if (list != null && list.Count > 0)
            {
                List<next_en_store> listall = new List<next_en_store>();
                using (var dbbase = self.GetDbBase())
                {
                    foreach (var data in list)
                    {
                        // total_quantity is read as an integer, while the quantity fields below
                        // are read as decimals.
                        int total_quantity = data.GetInt32("total_quantity");
                        #region 条件判断
                        if (opennday && nnum > 0)
                        {
                            // For example, with nnum 5, a total_quantity of 3 is sent as 0. Values
                            // of 5 and 8 are sent unchanged, because the test is strictly greater
                            // than.
                            if (nnum > total_quantity)
                            {
                                total_quantity = 0;
                            }
                        }
                        #endregion
                        next_en_store v_style = new next_en_store();
                        v_style.departmentno = data.GetString("depotid");
                        v_style.goodsno = data.GetString("styleid");
                        v_style.colorno = data.GetString("colorid");
                        v_style.sizeno = data.GetString("sizeid");
                        // k_num, p_num and zt_num fill quantity, sendableqty and onlineqty. The
                        // adjusted total_quantity is the only value changed before sending.
                        v_style.price = data.GetDecimal("x_price");
                        v_style.quantity = data.GetDecimal("k_num");
                        v_style.sendableqty = data.GetDecimal("p_num");
                        v_style.onlineqty = data.GetDecimal("zt_num");
                        v_style.barcode = data.GetString("clothingid");
                        v_style.total_quantity = total_quantity;
                        listall.Add(v_style);
                    }
                }
                //每次处理50条
                int rows = 50;
                int pagecount = 0;
                double pagenum = listall.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ库存至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ库存至Next", 0, i.ToString(), "", "");
                    var send = listall.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextStoreRequest req = new NextStoreRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_store>>(send);
                    NextStoreResponse res = v.NextStore(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format(NextMsgConst.Msg0010);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }

            return result;
        }

        //上传会员
        [ApiAttr("business.rabbitMQ.vipuser.tonext.do", "接收RabbitMQ消息上传会员信息到NEXT")]
        public CloudDataEntity RabbitMQSyncVipuserNext()
        {
            // Uploads the members named in ids to NextModel.NextVip, 50 per batch. For each member
            // row, the tickets from GetVipUserTickets (by vipuser_id) are serialised and stored
            // back on the row as subs before mapping. That costs one extra query per member. The
            // other fields are copied one to one, and Success becomes false when any batch fails.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的会员至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }
            DbArray list = new DbArray();
            using (var dbbase = self.GetDbBase())
            {
                string ids = self.Get("ids").Value;
                if (!string.IsNullOrEmpty(ids))
                {
                    list = da.GetVipuserByIds(dbbase, "(" + ids + ")");
                    foreach (var d in list)
                    {
                        // Set writes into the loaded row, so the mapping loop below finds the
                        // tickets under subs without another lookup.
                        DbArray tickets = da.GetVipUserTickets(dbbase, d.GetString("vipuser_id"));
                        d.Set("subs", JsonHelper.ModelToJson<DbArray>(tickets));
                    }
                }
            }
            if (list != null && list.Count > 0)
            {
                List<next_en_vip> listall = new List<next_en_vip>();
                using (var dbbase = self.GetDbBase()) {
                    foreach (var data in list)
                    {
                        next_en_vip v_style = new next_en_vip();
                        v_style.code = data.GetString("code");
                        v_style.name = data.GetString("name");
                        v_style.viptypecode = data.GetString("viptypecode");
                        v_style.birthday = data.GetString("birthday");
                        v_style.cr_date = data.GetString("cr_date");
                        v_style.lastbuy_date = data.GetString("lastbuy_date");
                        v_style.lastbuy_depot = data.GetString("lastbuy_depot");
                        v_style.retail_cnt = data.GetInt32("retail_cnt");
                        v_style.retail_spsums = data.GetDecimal("retail_spsums");
                        v_style.retail_fcalcsums = data.GetDecimal("retail_fcalcsums");
                        v_style.mobile = data.GetString("mobile");
                        v_style.province = data.GetString("province");
                        v_style.city = data.GetString("city");
                        v_style.cr_departmentno = data.GetString("cr_departmentno");
                        v_style.cr_guideno = data.GetString("cr_guideno");
                        v_style.departmentno = data.GetString("departmentno");
                        v_style.guideno = data.GetString("guideno");
                        v_style.registtime = data.GetString("registtime");
                        // Money and point fields are read as decimals, counts and sex as integers,
                        // and dates as strings, so date formatting is whatever the query returns.
                        v_style.point = data.GetDecimal("point");
                        v_style.depositamount = data.GetDecimal("depositamount");
                        v_style.realamount = data.GetDecimal("realamount");
                        v_style.presentamount = data.GetDecimal("presentamount");
                        v_style.sex = data.GetInt32("sex");
                        // subs carries the ticket JSON attached to the row above.
                        v_style.subs = data.GetString("subs");
                        listall.Add(v_style);
                    }
                }
                //每次处理50条
                int rows = 50;
                int pagecount = 0;
                double pagenum = listall.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ会员至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ会员至Next", 0, i.ToString(), "", "");
                    var send = listall.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextVipRequest req = new NextVipRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_vip>>(send);
                    NextVipResponse res = v.NextVip(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format(NextMsgConst.Msg009);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }


            return result;
        }

        //上传会员类型
        [ApiAttr("business.rabbitMQ.viptype.tonext.do", "接收RabbitMQ消息上传会员类型信息到NEXT")]
        public CloudDataEntity RabbitMQSyncViptypeNext()
        {
            // Uploads the whole member-type table from GetViptype to NextModel.NextViptype, 50 per
            // batch, with validterm fixed at 1. It differs from SyncViptypeNextAll in batch size
            // and in failure reporting. Here a failed batch sets Success false and puts the
            // summary in MessageInfo.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的会员类型至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }
            DbArray list = new DbArray();
            using (var dbbase = self.GetDbBase()) {

                list = da.GetViptype(dbbase);
            }
            

            if (list != null && list.Count > 0)
            {
                List<next_en_viptype> listall = new List<next_en_viptype>();
                using (var dbbase = self.GetDbBase()) {
                    foreach (var data in list)
                    {
                        next_en_viptype v_emp = new next_en_viptype();
                        v_emp.code = data.GetString("code");
                        v_emp.name = data.GetString("name"); ;
                        v_emp.validterm = 1;
                        listall.Add(v_emp);
                    }
                }
                //每次处理50条
                int rows = 50;
                int pagecount = 0;
                double pagenum = listall.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ会员类型至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ会员类型至Next", 0, i.ToString(), "", "");
                    var send = listall.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextViptypeRequest req = new NextViptypeRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_viptype>>(send);
                    NextViptypeResponse res = v.NextViptype(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format(NextMsgConst.Msg009);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }
            return result;
        }

        //上传ticket
        [ApiAttr("business.rabbitMQ.vipticket.tonext.do", "接收RabbitMQ消息上传会员券使用到NEXT")]
        public CloudDataEntity RabbitMQSyncVipticketNext()
        {
            // Uploads ticket usage for the ticket ids in ids (GetTicket) to
            // NextModel.NextVipTickettype, 50 per batch. It sends the ticket code, use flag, use
            // date and validity dates, and uses a fixed literal as the failure prefix.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的会员券使用至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }
            DbArray list = new DbArray();
            using (var dbbase = self.GetDbBase()) {
                string ids = self.Get("ids").Value;
                if (!string.IsNullOrEmpty(ids))
                {
                    list = da.GetTicket(dbbase, "(" + ids + ")");
                }
            }
            

            if (list != null && list.Count > 0)
            {
                List<next_en_vipticket> listall = new List<next_en_vipticket>();
                using (var dbbase = self.GetDbBase()) {
                    foreach (var data in list)
                    {
                        next_en_vipticket v_emp = new next_en_vipticket();
                        v_emp.ticket_code = data.GetString("ticket_code");
                        v_emp.useflag = data.GetInt32("useflag");
                        v_emp.use_date = data.GetString("use_date");
                        v_emp.begdate = data.GetString("begdate");
                        v_emp.enddate = data.GetString("enddate");
                        listall.Add(v_emp);
                    }
                }
                //每次处理50条
                int rows = 50;
                int pagecount = 0;
                double pagenum = listall.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ会员券使用至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ会员券使用至Next", 0, i.ToString(), "", "");
                    var send = listall.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextVipTicketsRequest req = new NextVipTicketsRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_vipticket>>(send);
                    NextVipTicketsResponse res = v.NextVipTickettype(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format("F100同步RabbitMQ会员券使用失败");

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }


            return result;
        }


        //上传零售单--目前只上传手机APP的
        [ApiAttr("business.rabbitMQ.retail.tonext.do", "接收RabbitMQ消息上传零售单信息到NEXT")]
        public CloudDataEntity RabbitMQSyncRetailNext()
        {
            // Uploads the retail bills named in ids to NextModel.RetailToNext, one bill per
            // request. GetRetailMainInfoByIds also receives the P1022058 flag. For each bill, its
            // detail lines and guide rows are loaded by id and embedded as JSON strings under
            // sosaledtl and so_saleguide. useflag, pointrate, guidemanner and paytype are fixed
            // constants, and paystatus is derived from submitflag.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的零售单至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }
            
            DbArray list = new DbArray();
            using (var dbbase = self.GetDbBase())
            {
                string ids = self.Get("ids").Value;
                if (!string.IsNullOrEmpty(ids))
                {
                    list = da.GetRetailMainInfoByIds(dbbase, "(" + ids + ")", SystemParams.GetBoolean("P1022058"));
                    foreach (var d in list)
                    {
                        // This runs two extra queries per bill, both keyed by the bill's id, and
                        // their results ride along as JSON strings.
                        DbArray styles = da.GetRetailDetailInfoById(dbbase, d.GetString("id"));
                        DbArray emps = da.GetRetailEMPInfoById(dbbase, d.GetString("id"));
                        d.Set("sosaledtl", JsonHelper.ModelToJson<DbArray>(styles));
                        d.Set("so_saleguide", JsonHelper.ModelToJson<DbArray>(emps));
                    }
                }
            }
            if (list != null && list.Count > 0)
            {
                List<next_en_retail> listall = new List<next_en_retail>();
                using (var dbbase = self.GetDbBase())
                {
                    foreach (var data in list)
                    {
                        next_en_retail v_style = new next_en_retail();
                        v_style.billno = data.GetString("billno");
                        v_style.saledate = data.GetString("saledate");
                        v_style.kind = data.GetInt32("kind");
                        v_style.vipcode = data.GetString("vipcode");
                        v_style.deptcode = data.GetString("deptcode");
                        v_style.quantity = data.GetInt32("quantity");
                        v_style.baseamount = data.GetDecimal("baseamount");
                        v_style.purchaseamount = data.GetDecimal("purchaseamount");
                        v_style.totalamount = data.GetDecimal("totalamount"); 
                        v_style.salediscount = data.GetDecimal("salediscount");
                        v_style.totaldiscount = data.GetDecimal("totaldiscount");
                        v_style.discount = data.GetDecimal("discount");
                        v_style.deposit = data.GetDecimal("deposit");
                        v_style.credit = data.GetDecimal("credit");
                        v_style.present = data.GetDecimal("present");
                        v_style.pointmoney = data.GetDecimal("pointmoney");
                        v_style.ticketmoney = data.GetDecimal("ticketmoney");
                        v_style.account = data.GetDecimal("account");
                        v_style.point = data.GetInt32("point");
                        v_style.username = data.GetString("username");
                        v_style.source = data.GetString("source");
                        v_style.memo = data.GetString("memo");
                        v_style.createtime = data.GetString("createtime");
                        v_style.creator = data.GetString("creator");
                        v_style.modifytime = data.GetString("modifytime");
                        v_style.modifier = data.GetString("modifier");
                        // useflag 1, pointrate 1, guidemanner 2 and paytype 1 are the same for
                        // every bill sent.
                        v_style.useflag = 1;
                        v_style.minuspoint = data.GetInt32("minuspoint");
                        v_style.exchangepoint = data.GetInt32("exchangepoint");
                        v_style.pointrate = 1;
                        v_style.totalsaleamount = data.GetDecimal("totalsaleamount");
                        v_style.promotions = data.GetString("promotions");
                        v_style.guidemanner = 2;
                        // paystatus is 2 when submitflag is 2 and 0 for any other submitflag;
                        // submitflag itself is also sent.
                        v_style.paystatus = data.GetInt32("submitflag") == 2 ? 2 : 0;
                        v_style.paytype = 1;
                        v_style.paymoney = data.GetDecimal("paymoney");
                        v_style.submitname = data.GetString("submitname");
                        v_style.submittime = data.GetString("submittime");
                        v_style.submitflag = data.GetInt32("submitflag");
                        v_style.cashpay = data.GetDecimal("cashpay");
                        v_style.sosaledtl = data.GetString("sosaledtl");
                        v_style.so_saleguide = data.GetString("so_saleguide");
                        listall.Add(v_style);
                    }
                }
                //每次处理1条
                int rows = 1;
                int pagecount = 0;
                // With one bill per batch the ratio equals the bill count, which prints as a whole
                // number, so pagecount equals the number of bills.
                double pagenum = listall.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ零售单至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ零售单至Next", 0, i.ToString(), "", "");
                    var send = listall.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextRetailRequest req = new NextRetailRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_retail>>(send);
                    NextRetailResponse res = v.RetailToNext(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format(NextMsgConst.Msg0015);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }


            return result;
        }



        //上传批发订单状态
        [ApiAttr("business.rabbitMQ.customerorder.tonext.do", "接收RabbitMQ消息上传批发订单状态到NEXT")]
        public CloudDataEntity RabbitMQSyncCustomerOrderNext()
        {
            // Forwards an order state change to NextModel.CustomerOrderToNext without reading the
            // database. The raw ids value becomes bill, and the request's states value is sent
            // with it as a single one-item batch. An empty ids skips the upload and reports no
            // data.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的批发订单状态至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }
            string ids = self.Get("ids").Value;
            // states is converted with ToInt32 from the request parameter.
            int states = self.Get("states").ToInt32();
            if (!string.IsNullOrEmpty(ids))
            {
                List<next_en_customerorder> listall = new List<next_en_customerorder>();
                // ids is sent verbatim as bill, so several comma-separated values would travel as
                // one bill string.
                var order = new next_en_customerorder
                {
                    bill = ids,
                    states = states,
                };
                listall.Add(order);
                //每次处理1条
                int rows = 1;
                int pagecount = 0;
                double pagenum = listall.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ批发订单状态至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ批发订单状态至Next", 0, i.ToString(), "", "");
                    var send = listall.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextCustomerOrderRequest req = new NextCustomerOrderRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_customerorder>>(send);
                    NextCustomerOrderResponse res = v.CustomerOrderToNext(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        // This reuses NextMsgConst.Msg0015, the same failure prefix as the retail
                        // upload.
                        requestInfo = string.Format(NextMsgConst.Msg0015);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }


            return result;
        }

        //上传仓位
        [ApiAttr("business.rabbitMQ.seat.tonext.do", "接收RabbitMQ消息上传仓位信息到NEXT")]
        public CloudDataEntity RabbitMQSyncSeatNext()
        {
            // Uploads seat ids for depot/barcode pairs named in ids to NextModel.SeatToNext, 50
            // per batch. Rows from GetDepotStyleSeatByIds are reduced to distinct
            // depotid/clothingid pairs using Compare<T>. For each pair, every matching row's
            // seatid is collected into an areacodes JSON array.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的仓位至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }

            DbArray list = new DbArray();
            string ids;
            DbArray tlist;
            List<DbObject> styles;
            DbArray a;

            using (var dbbase = self.GetDbBase())
            {
                ids = self.Get("ids").Value;
                if (!string.IsNullOrEmpty(ids))
                {
                    tlist = da.GetDepotStyleSeatByIds(dbbase, "(" + ids + ")");
                    // Distinct keeps the first row of each depotid/clothingid pair, and the
                    // delegate treats a null row as unequal to anything. Distinct consults
                    // Compare.GetHashCode before calling the delegate.
                    styles = tlist.Distinct(new Compare<DbObject>((x, y) =>
                    {
                        return x != null && y != null && x.GetString("depotid") == y.GetString("depotid") && x.GetString("clothingid") == y.GetString("clothingid");
                    })).ToList();                 

                    foreach (var d in styles)
                    {
                        
                        var depotcode = d.GetString("depotid");
                        var barcode = d.GetString("clothingid");

                        a = new DbArray();
                        // For example, (depot, barcode, seat) rows (D1,B1,S1), (D1,B1,S2) and
                        // (D1,B2,S1) yield two entries. D1/B1 gets areacodes [S1,S2] and D1/B2
                        // gets [S1]. tlist is rescanned for every pair.
                        var todaysums = tlist.Where(p => p.GetString("depotid") == depotcode && p.GetString("clothingid") == barcode);
                        foreach (var ta in todaysums)
                        {
                            DbObject tdata = new DbObject();

                            tdata.Set("areacode", ta.GetString("seatid"));
                            a.Add(tdata);                                                
                        }
                        DbObject data = new DbObject();
                        data.Set("depotcode", depotcode);
                        data.Set("barcode", barcode);
                        // areacodes is stored as JSON text, so each seat entry carries a string
                        // holding an array of areacode objects.
                        data.Set("areacodes", JsonHelper.ModelToJson<DbArray>(a));
                        list.Add(data);

                    }                    
                }
            }
            if (list != null && list.Count > 0)
            {
                List<next_en_seat> listall = new List<next_en_seat>();
                using (var dbbase = self.GetDbBase())
                {
                    foreach (var data in list)
                    {
                        next_en_seat emp = new next_en_seat();
                        emp.deptcode = data.GetString("depotcode");
                        emp.barcode = data.GetString("barcode");
                        emp.areacodes = data.GetString("areacodes");                        
                        listall.Add(emp);
                    }
                }
                //每次处理50条
                int rows = 50;
                int pagecount = 0;
                double pagenum = listall.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ仓位至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ仓位至Next", 0, i.ToString(), "", "");
                    var send = listall.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextSeatRequest req = new NextSeatRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_seat>>(send);
                    NextSeatResponse res = v.SeatToNext(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format(NextMsgConst.Msg009);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }


            return result;
        }



        //上传原订单缺货订单 调用
        [ApiAttr("business.rabbitMQ.outstock.order.tonext.do", "接收RabbitMQ消息上传缺货订单信息到NEXT")]
        public CloudDataEntity RabbitMQSyncOutStockOrderNext()
        {
            // Handles an out-of-stock order for the original order id passed in ids. When no
            // out-of-stock record exists yet, it creates one in a single transaction. That covers
            // the header, lines copied from the original order, and a sell bill with its lines,
            // followed by inventory and price refreshes, confirmation and submission. It then
            // builds one payload from the out-of-stock record, the u_logistics row whose code
            // equals ids, and the record's lines. The payload is sent to
            // NextModel.OutStockOrderToNext.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的缺货订单至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }

            DbArray list = new DbArray();
            string ids = self.Get("ids").Value;
            string outstockorder_id = "";
            using (var dbbase = self.GetDbBase())
            {
                // These helpers are needed only when a new out-of-stock order is created.
                // DSInventory and BLStylePriceRefreshPublic take self.Params at construction.
                DASystemFormBill df = new DASystemFormBill();
                BLRefreshSummary ref_bl = new BLRefreshSummary();
                DSInventory ds = new DSInventory(self.Params);
                BLStylePriceRefreshPublic ref_price = new BLStylePriceRefreshPublic(self.Params);
                //先取原订单基本信息，查看是否存在n缺货订单， 如果订单存在 


                DbObject order = da.GetOrder(dbbase, ids);
                DbObject outstock = da.GetOutStockOrder(dbbase, ids);
                // A missing original order is reported through ShowRaiseMessage with the id that
                // was looked up.
                if (order.IsEmpty())
                {
                    this.self.ShowRaiseMessage("原订单不存在：" + ids);
                }

                outstockorder_id = outstock.GetString("id");
                var id = self.NewId;
                // An empty outstock is the only trigger for creation, so later messages for the
                // same order reuse the record the first one created.
                if (outstock.IsEmpty())
                {
                    //生成 新的缺货订单
                    //step1: 生成定销单
                    outstockorder_id = id;
                    // The header code comes from GetCode for u_orderoutstock. The sell code comes
                    // from GetID for the sales-bill form type, which also receives sell_id.
                    var code = df.GetCode(dbbase, "u_orderoutstock", self.UserId);



                    // The header records the original order id, the original order's depot and
                    // creator, and the current date from self.GetDate.
                    var udto = new { id = id, code = code, order_id = ids, depot_id = order.GetString("depot_id"), dt_ttsell_date = self.GetDate, cr_name = order.GetString("cr_name") };
                    var sell_id = self.NewId;
                    var sell_code = df.GetID(dbbase, EnumFormType.销售开单, this.self.UserId, sell_id);

                    //处理零售单

                    var selldto = new { id = sell_id, ttype = 0, code = sell_code, order_id = udto.order_id, memo = "缺货库存调整-自动", bill_type = 3, audit_state = 0, depot_id = order.GetString("depot_id"), merchant_id = order.GetString("merchant_id"), cr_date = self.GetDate, sell_date = self.GetDate, audit_flag = 0, chksure_flag = 0, chksure_date = self.GetDate, cr_name = order.GetString("cr_name") };

                    // Everything from the header insert to Sure runs in one transaction, committed
                    // at the end. The refresh, price and confirm steps all take sell_id, so they
                    // come after the sell header and lines are inserted.
                    dbbase.BeginTransaction();

                    //1 增加 U_OrderOutStock_0
                    da.Add(dbbase, udto);
                    //2 将缺货订单保存到 U_OrderOutStockSub_0
                    //要将缺货订单，有原订单，自动带出来
                    da.AddSub(dbbase, id, udto.order_id);

                    //3、生成缺货订单的零售单
                    da.AddInventory(dbbase, selldto);
                    // The sell lines are derived from the original order id, not from the
                    // out-of-stock lines added just before.
                    da.AddInventoryStySub(dbbase, sell_id, udto.order_id);
                    //变更平台库存
                    ref_bl.RefreshInventory(dbbase, sell_id);
                    //刷新零售价
                    ref_price.RefreshPricePublic(dbbase, sell_id, 1020114);

                    //确认
                    ds.Chksure(dbbase, sell_id, self.GetDate, "");
                    //提交
                    ds.Sure(dbbase, sell_id, self.GetDate, "");

                    dbbase.Commit();

                    // Reloading gives outstock the newly created record, whose id and depotid the
                    // payload below needs.
                    outstock = da.GetOutStockOrder(dbbase, ids);
                }

                #region 上传NEXT缺货订单
                // Recipient details come from u_logistics by matching its code to the original
                // order id, through a parameterised query.
                DbObject data = dbbase.QueryItem("select a.get_id,a.get_mobile,a.get_name,a.get_address from u_logistics a where a.code=@id", new { id = ids });
                DbObject result1 = new DbObject();

                result1.Set("deptcode", outstock.GetString("depotid"));
                result1.Set("get_id", data.GetString("get_id"));
                result1.Set("get_mobile", data.GetString("get_mobile"));
                result1.Set("get_name", data.GetString("get_name"));
                result1.Set("order_id", ids);
                result1.Set("outstockorder_id", outstock.GetString("id"));
                result1.Set("address", data.GetString("get_address"));


                // Line items are loaded by the out-of-stock record's id and embedded as JSON text
                // under subs.
                DbArray listinfo = da.QueryOutStockOrderSub(dbbase, result1.GetString("outstockorder_id"));
                result1.Set("subs", JsonHelper.ModelToJson<DbArray>(listinfo));

                // One payload is built per call, so the list holds one item when this point is
                // reached.
                list.Add(result1);
                #endregion

            }
            if (list != null && list.Count > 0)
            {
                List<next_en_outstockorder> listall = new List<next_en_outstockorder>();
                using (var dbbase = self.GetDbBase())
                {
                    foreach (var data in list)
                    {

                        next_en_outstockorder resultt1 = new next_en_outstockorder();
                        resultt1.deptcode = data.GetString("deptcode");
                        resultt1.order_id = data.GetString("order_id");

                        // get_id travels as address_id, and the other recipient fields map by
                        // name.
                        resultt1.address_id = data.GetString("get_id");
                        resultt1.outstockorder_id = data.GetString("outstockorder_id");
                        resultt1.address = data.GetString("address");
                        resultt1.get_mobile = data.GetString("get_mobile");
                        resultt1.get_name = data.GetString("get_name");
                        resultt1.subs = data.GetString("subs");


                        listall.Add(resultt1);
                    }
                }
                //每次处理50条
                int rows = 50;
                int pagecount = 0;
                double pagenum = listall.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ缺货订单至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ缺货订单至Next", 0, i.ToString(), "", "");
                    var send = listall.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextOutStockOrderRequest req = new NextOutStockOrderRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_outstockorder>>(send);
                    NextOutStockOrderResponse res = v.OutStockOrderToNext(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format(NextMsgConst.Msg009);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }


            return result;
        }


        //上传缺货发货状态
        [ApiAttr("business.outstock.orderedit.tonext.do", "接收RabbitMQ消息上传缺货订单发货单信息到NEXT")]
        public CloudDataEntity RabbitMQSyncEditOrderInfoNext()
        {
            // Sends a shipping edit for the next_sell_code in ids to NextModel.EditOrderToNext as
            // a one-item batch. edit_flag -1 sends a cancellation with date and comment. edit_flag
            // 1 also sends the express name and number. Any other edit_flag still adds an empty
            // DbObject, so a payload of default values is sent.
            API_LogMsg apilog = new API_LogMsg("F100同步RabbitMQ接收到的缺货订单发货单信息至Next", 0, "", "");
            var da = new DASystemDataSync();
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }

            DbArray list = new DbArray();
            string next_sell_code = self.Get("ids").Value;
            using (var dbbase = self.GetDbBase())
            {
                /* 修改单据
                 * edit_flag  1 修改发货物流  -1 取消发货
                 */
                DbObject editorder = new DbObject();

                // edit_flag is converted twice through ToInt32. Values other than -1 and 1 fall
                // through both branches.
                if (self.Get("edit_flag").ToInt32() == -1)
                {
                    editorder.Set("edit_flag", -1);
                    editorder.Set("next_sell_code", next_sell_code);
                    // set_date is parsed as a DateTime and reformatted as "yyyy-MM-dd HH:mm:ss"
                    // before sending.
                    editorder.Set("set_date", self.Get("set_date").ToDateTime().ToString("yyyy-MM-dd HH:mm:ss"));
                    editorder.Set("comment", self.Get("comment").Value);
                }
                else if (self.Get("edit_flag").ToInt32() == 1)
                {
                    editorder.Set("edit_flag", 1);
                    editorder.Set("next_sell_code", next_sell_code);
                    editorder.Set("set_date", self.Get("set_date").ToDateTime().ToString("yyyy-MM-dd HH:mm:ss"));
                    editorder.Set("exp_name", self.Get("exp_name").Value);
                    editorder.Set("exp_number", self.Get("exp_number").Value);
                    editorder.Set("comment", self.Get("comment").Value);
                }

                // The DbObject is added whether or not a branch filled it.
                list.Add(editorder);

            }
            if (list != null && list.Count > 0)
            {
                List<next_en_editorder> listall = new List<next_en_editorder>();
                using (var dbbase = self.GetDbBase())
                {
                    foreach (var data in list)
                    {
                        next_en_editorder emp = new next_en_editorder();
                        emp.edit_flag = data.GetInt32("edit_flag");
                        emp.next_sell_code = data.GetString("next_sell_code");
                        emp.set_date = data.GetString("set_date");
                        emp.exp_name = data.GetString("exp_name");
                        emp.exp_number = data.GetString("exp_number");
                        emp.comment = data.GetString("comment");
                        listall.Add(emp);
                    }
                }
                //每次处理50条
                int rows = 50;
                int pagecount = 0;
                double pagenum = listall.Count * 1.0 / rows;
                if (pagenum < 1)
                {
                    pagecount = 1;
                }
                else if (IsNumeric(pagenum.ToString(), 1))
                {
                    pagecount = Convert.ToInt32(pagenum);
                }
                else
                {
                    pagecount = Convert.ToInt32(Math.Truncate(pagenum)) + 1;
                }
                apilog.ApiParam = "本次共获取：" + listall.Count.ToString() + "条记录,系统设置每次" + rows.ToString() + "条,需要分：" + pagecount.ToString() + "次同步!";

                API_LogMsg apiloginfo = new API_LogMsg("F100同步RabbitMQ缺货订单发货单至Next", 1, "", "");
                apiloginfo.ApiParam = apilog.ApiParam;
                apiloginfo.ApiResult = "开始分批次推送";
                AddLog(apiloginfo);

                int successnum = 0;
                int failnum = 0;
                for (int i = 1; i <= pagecount; i++)
                {
                    API_LogMsg loginfo = new API_LogMsg("F100同步RabbitMQ缺货订单发货单至Next", 0, i.ToString(), "", "");
                    var send = listall.Skip((i - 1) * rows).Take(rows);

                    NextModel v = new NextModel(url, "");
                    NextEditOrderRequest req = new NextEditOrderRequest();
                    req.data = JsonHelper.ModelToJson<IEnumerable<next_en_editorder>>(send);
                    NextEditOrderResponse res = v.EditOrderToNext(req);
                    loginfo.ApiParam = res.postValues;

                    string requestInfo = "";
                    if (!res.Success)
                    {
                        requestInfo = string.Format(NextMsgConst.Msg009);

                        requestInfo += res.GetErrMsg();
                        failnum++;
                        loginfo.status = -1;
                        loginfo.ApiResult = requestInfo;
                    }
                    else
                    {
                        successnum++;
                        loginfo.status = 1;
                        loginfo.ApiResult = "同步成功";
                    }

                    AddLog(loginfo);
                }

                apilog.status = 1;
                apilog.ApiResult = "接口地址：" + url + " 全部同步完成,成功" + successnum.ToString() + "次,失败" + failnum.ToString() + "次,详见日志库API_LogMsg表推送详情！";
                if (failnum > 0)
                {
                    result.Success = false;
                    result.MessageInfo = apilog.ApiResult.ToString();
                }
            }
            else
            {
                apilog.ApiResult = "未获取有效数据，无需同步";
            }


            return result;
        }

        /// <summary>
        /// Fetches a member's saved delivery addresses for an order. The member's mobtel is read
        /// through u_order and vip_user and sent to NextModel.GetVipInfoFromNext. Each entry of the
        /// returned adresslist is reshaped into get_* fields. A failed call leaves the returned
        /// Data as an empty JSON array.
        /// </summary>
        [ApiAttr("business.online.order.viplogistics.get", "获取订单VIP物流信息数据")]
        public CloudDataEntity QueryOnLineOrderLogisticsSub()
        {            
            CloudDataEntity result = new CloudDataEntity();
            string url = string.IsNullOrEmpty(self.SystemParams.GetString("P1001026")) ? "" : self.SystemParams.GetString("P1001026");
            if (string.IsNullOrEmpty(url))
            {
                throw new ResultException("请检查【系统参数】【P1001026 F100调用Next接口地址】是否设置！");

            }
            using (DbBase dbBase = self.GetDbBase()) 
            {
                string order_id = self.Get("order_id").Value;
                // CheckStringParams validates order_id before the query runs.
                self.CheckStringParams("订单编号", order_id);

                // A parameterised join finds the member's mobile number from the order's
                // vipuser_id.
                DbObject model = dbBase.QueryItem(@"select b.mobtel from u_order a inner join vip_user b on a.vipuser_id=b.id where a.id=@id",new { id=order_id});

                next_en_vipinfo req = new next_en_vipinfo() { 
                    mobile=model.GetString("mobtel")
                };

                NextModel v = new NextModel(url, "");
                NextVipInfoRequest nRequest = new NextVipInfoRequest();
                nRequest.data = JsonHelper.ModelToJson<next_en_vipinfo>(req);
                NextVipInfoResponse nResponse = v.GetVipInfoFromNext(nRequest);
                DbArray data = new DbArray();
                if (nResponse.Success)
                {
                    // A null or blank data payload is replaced by an empty DbObject before
                    // adresslist is read.
                    var viplogistics = nResponse.data == null|| string.IsNullOrWhiteSpace(nResponse.data.ToString())? new DbObject() : JsonHelper.JsonToDbObject(nResponse.data.ToString());
                    DbArray viplogisticsSub = viplogistics.GetArray("adresslist");
                    foreach (DbObject sub in viplogisticsSub)
                    {
                        DbObject rsub = new DbObject();
                        // region joins province, city and county with no separator, and
                        // get_address appends the street address the same way, so "P", "C" and "X"
                        // give "PCX".
                        string region =sub.GetString("province") + sub.GetString("city") + sub.GetString("county");
                        string get_address = region + sub.GetString("adress");
                        rsub.Set("states", sub.GetInt32("defaultflag"));
                        rsub.Set("get_id", sub.GetString("id"));
                        rsub.Set("get_name", sub.GetString("receiver"));
                        rsub.Set("get_mobile", sub.GetString("phone"));
                        rsub.Set("get_region", region);
                        rsub.Set("get_address", get_address);
                        data.Add(rsub);
                    }
                }
                // Data is serialised even when empty, so a normal return always carries a JSON
                // array.
                result.Data = JsonHelper.ModelToJson<DbArray>(data);  
            }                
            return result;
        }

        //上传零售单--从历史表上传
        [ApiAttr("business.rabbitMQ.retail.tonext.history" , "发送消息上传历史零售单信息到NEXT")]
        public void PostHistoryRetailToNext()
        {
            // Starts a background bulk export of historical retail bills between the request's
            // begdate and enddate. Runs are throttled: if the newest c_next_uploadretail_history
            // row is under an hour old, an exception is thrown. Otherwise a new history row is
            // inserted and a thread pages through the query 1000 rows at a time. Each page is
            // queued through ProducterHelper.SendRabbitMQ with type RETAILHISTORY. The method
            // returns once the thread starts.
            CloudDataEntity result = new CloudDataEntity();
            using(var dbbase = this.self.GetDbBase())
            {
                DbObject resultinfo = dbbase.QueryItem("SELECT TOP 1 * FROM c_next_uploadretail_history ORDER BY CR_DATE DESC");

                if (!resultinfo.IsEmpty())
                {
                    DateTime createdate = resultinfo.GetDateTime("cr_date");
                    // For example, a last run at 10:00 blocks calls until 11:00. At 10:59
                    // TotalHours is about 0.98 and the exception fires.
                    if((DateTime.Now - createdate).TotalHours< 1)
                    {
                        throw new Exception(string.Format("此操作会占用服务器大量资源，为保证服务器运行速度，距离上次同步时间【{0}】间隔不能小于1小时！",
                            createdate.ToString("yyyy-MM-dd HH:mm:ss")));
                    }
                }

                // The history row is inserted before the thread starts, so the throttle applies
                // from this moment even if the export later fails.
                dbbase.Insert("c_next_uploadretail_history", new
                {
                    id = this.self.NewId,
                    bdate = this.self.Get("begdate").Value,
                    edate = this.self.Get("enddate").Value,
                    cr_date = this.self.GetDate,
                    cr_name = this.self.UserName,
                });
            }
            // The thread reads begdate, enddate and Params through self on each page. It opens its
            // own connection, because the one above is disposed by then.
            Thread threadTask = new Thread(new ThreadStart(() =>
            {
                // Any exception inside the thread is caught and discarded, so a failed page or
                // queue call stops the export and leaves no trace from this code.
                try
                {
                    using(var dbbase = self.GetDbBase())
                    {
                        DASystemDataSync da = new DASystemDataSync();
                        //每次获取1000条
                        DbPageTable pagetable = new DbPageTable();
                        pagetable.PageIndex = 1;
                        pagetable.PageSize = 1000;

                        // The paged query receives self.Params and both dates. PageIndex starts at
                        // 1 and grows by one per loop.
                        DbPageTable list = da.query(dbbase, pagetable, this.self.Params, this.self.Get("begdate").Value, this.self.Get("enddate").Value);
                        ProducterHelper.SendRabbitMQ(JsonHelper.JsonToModel<CloudParamEntity>(JsonHelper.ModelToJson<CloudParamEntity>(this.self.Params)), EnumProducterType.RETAILHISTORY, "", list.Data, "id");

                        // The loop stops on the first page shorter than 1000 rows. 2500 rows give
                        // pages of 1000, 1000 and 500, all queued. Exactly 2000 rows give a third,
                        // empty page, which is queued too.
                        while(!(list.Data.Count< pagetable.PageSize))
                        {
                            pagetable.PageIndex = pagetable.PageIndex + 1;
                            list = da.query(dbbase, pagetable, this.self.Params, this.self.Get("begdate").Value, this.self.Get("enddate").Value);
                            ProducterHelper.SendRabbitMQ(JsonHelper.JsonToModel<CloudParamEntity>(JsonHelper.ModelToJson<CloudParamEntity>(this.self.Params)), EnumProducterType.RETAILHISTORY, "", list.Data, "id");
                        }
                    }
                }
                catch
                {

                }
            }));
            threadTask.Start();

        }

        [ApiAttr("business.rabbitMQ.retail.tonext.historyget", "获取上次上传历史零售单的点击信息")]
        public CloudDataEntity GetHistoryRetailToNext()
        {
            // Returns the newest c_next_uploadretail_history row as JSON in Data, the same row the
            // throttle in PostHistoryRetailToNext checks. With no history, Data stays unset.
            CloudDataEntity result = new CloudDataEntity();
            using (var dbbase = this.self.GetDbBase())
            {
                DbObject resultinfo = dbbase.QueryItem("SELECT TOP 1 * FROM c_next_uploadretail_history ORDER BY CR_DATE DESC");

                if (!resultinfo.IsEmpty())
                {
                    result.Data = JsonHelper.ModelToJson(resultinfo);
                }
            }
                return result;
        }

        /// <summary>
        /// Writes one API_LogMsg to the log database through DASystemDataSync.AddLog, copying
        /// typename, status, ApiID, ApiCode, payload and result. Any failure, including opening the
        /// log connection, is rethrown as a ResultException with a fixed prefix. A logging fault
        /// therefore aborts the calling method or lands in its catch.
        /// </summary>
        private void AddLog(API_LogMsg log)
        {
            try
            {
                using (DbLog dbLog = self.GetDbLog())
                {
                    DASystemDataSync da = new DASystemDataSync();

                    var v = new { Typename = log.typename, Status = log.status, ApiId = log.ApiID, ApiCode = log.ApiCode, ApiParam = (object)log.ApiParam, ApiResult = (object)log.ApiResult };

                    da.AddLog(dbLog, v);
                }
            }
            catch (Exception ex)
            {
                // The original exception's message is kept after the prefix, but its type and
                // stack are not carried into the new exception.
                throw new ResultException("接口日志记录出错:" + ex.Message);
            }

        }

        /// <param name="type">判断正整数为1，浮点数为2,判断负整数为3，浮点数4</param>
        private static bool IsNumeric(string str, int type)
        {

            // Only type 1 is used in this class, to decide whether a page ratio printed as text is
            // a whole number. Its pattern accepts digit strings only: "2" and "007" match, while
            // "2.4", "-1" and "" don't.
            if (type == 1)
            {
                global::System.Text.RegularExpressions.Regex rex =
new global::System.Text.RegularExpressions.Regex(@"^[0-9]\d*$");

                return rex.IsMatch(str);
            }
            else if (type == 2)
            {
                global::System.Text.RegularExpressions.Regex rex =
new global::System.Text.RegularExpressions.Regex(@"^\d+(.\d+)?$");
                return rex.IsMatch(str);
            }
            else if (type == 3)
            {
                // Type 3 allows an optional minus and rejects a leading zero, so "0" and "05" fail
                // while "-12" passes.
                global::System.Text.RegularExpressions.Regex rex =
new global::System.Text.RegularExpressions.Regex(@"^-?[1-9]\d*$");
                return rex.IsMatch(str);
            }
            else if (type == 4)
            {
                // Type 4 allows an optional minus and an optional dotted fraction, so "-0.5"
                // matches and ".5" doesn't.
                global::System.Text.RegularExpressions.Regex rex =
new global::System.Text.RegularExpressions.Regex(@"^(-?\d+)(\.\d+)?$");
                return rex.IsMatch(str);
            }
            else
            {
                // Any other type code returns false without testing str.
                return false;
            }
        }

        /// <summary>
        /// Adapts a CompareDelegate into an IEqualityComparer so LINQ Distinct can use a lambda, as
        /// the seat upload does. Equality comes from the delegate, and is false when none was
        /// given. The hash is the hash of obj.ToString(). Distinct only calls Equals for items
        /// whose hashes match, so both must agree for two items to merge.
        /// </summary>
        public class Compare<T> : IEqualityComparer<T>
        {
            private CompareDelegate<T> _compare;

            public Compare(CompareDelegate<T> d)
            {
                this._compare = d;
            }
            public bool Equals(T x, T y)
            {
                if (this._compare != null)
                    return this._compare(x, y);
                else
                    return false;
            }

            public int GetHashCode(T obj)
            {
                return obj.ToString().GetHashCode();
            }
        }

        /// <summary>
        /// Signature of the equality test Compare&lt;T&gt; wraps; it returns true when x and y
        /// count as the same item.
        /// </summary>
        public delegate Boolean CompareDelegate<T>(T x, T y);

    }
}
