/*
 * Exposes API handlers that maintain report definitions, their query scripts, their input
 * parameters and role grants, and that build and run a report for a caller. Each handler reads its
 * input from the request data supplied by this.self and opens a connection in a using block, so
 * the connection is disposed when the handler returns. Database checks and writes go through a new
 * DAReportTools instance; where a check method exists, it is called before the matching write.
 * InitReport turns stored parameter rows into input-control definitions for the client.
 * QueryReport runs the stored SQL on a report connection and builds column metadata from temporary
 * tables, returning it alongside the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Cloud.Public;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess;

namespace CALDATIX.System.BusinessLogic
{
    [ApiAttr("系统管理-报表工具-业务处理")]
    public class BLReportTools : BaseBusiness
    {
        #region M0A010622-报表目录新增

        /// <summary>
        /// Creates a report definition from the request object. The creating user name and the
        /// server date are stamped from the session, not taken from the request.
        /// </summary>
        [ApiAttr("business.system.reprottools.item.add", "新增报表")]
        public void Add()
        {
            using (DbBase m_db = this.self.GetDbBase())
            {

                DbObject m_Item = this.self.GetDbObject;

                //报表参数
                var m_item_p = new
                {
                    id = m_Item.GetValue("id"),
                    states = m_Item.GetValue("states"),//状态
                    code =m_Item.GetValue("code"),//编码
                    name = m_Item.GetValue("name"),//名称
                    comment = m_Item.GetValue("comment"),//描述
                    sel_supp = m_Item.GetValue("sel_supp"),//供应商
                    sel_jms = m_Item.GetValue("sel_jms"),//加盟商
                    sel_sty = m_Item.GetValue("sel_sty"),//业态
                    sel_setdpt = m_Item.GetValue("sel_setdpt"),//建档门店
                    sel_getdpt = m_Item.GetValue("sel_getdpt"),//发货门店
                    sel_dpt = m_Item.GetValue("sel_dpt"),//仅使用门店
                    sel_cstmer = m_Item.GetValue("sel_cstmer"),//客户
                    gtext=m_Item.GetValue("gtext"),
                    userid=this.self.UserName,
                    time=this.self.GetDate,
                    report_text=m_Item.GetValue("report_text")
                };

                //执行新增
                DAReportTools m_DAReportTools = new DAReportTools();
                // The same anonymous object goes to checkAdd and then to add, so the values that
                // are checked are exactly the values that get inserted.
                m_DAReportTools.checkAdd(m_db, m_item_p);

                //添加记录
                m_DAReportTools.add(m_db, m_item_p);

            }
        }

        #endregion

        #region M0A010623-报表目录修改

        /// <summary>
        /// Updates a report definition. The update values omit id, so the record's id is never
        /// changed; id is used only to pick the row and for the rule check.
        /// </summary>
        [ApiAttr("business.system.reprottools.item.edit", "保存报表")]
        public void Edit()
        {
            using (DbBase m_db = this.self.GetDbBase())
            {

                DbObject m_Item = this.self.GetDbObject;

                //报表参数
                var m_item_p = new
                {
                    states = m_Item.GetValue("states"),//状态
                    code = m_Item.GetValue("code"),//编码
                    name = m_Item.GetValue("name"),//名称
                    comment = m_Item.GetValue("comment"),//描述
                    sel_supp = m_Item.GetValue("sel_supp"),//供应商
                    sel_jms = m_Item.GetValue("sel_jms"),//加盟商
                    sel_sty = m_Item.GetValue("sel_sty"),//业态
                    sel_setdpt = m_Item.GetValue("sel_setdpt"),//建档门店
                    sel_getdpt = m_Item.GetValue("sel_getdpt"),//发货门店
                    sel_dpt = m_Item.GetValue("sel_dpt"),//仅使用门店
                    sel_cstmer = m_Item.GetValue("sel_cstmer"),//客户
                    gtext = m_Item.GetValue("gtext"),
                    userid = this.self.UserName,
                    time = this.self.GetDate,
                    report_text = m_Item.GetValue("report_text")
                };

                //执行修改
                DAReportTools m_DAReportTools = new DAReportTools();

                //规则检查
                var m_checkupdate_q = new
                {
                    id=m_Item.GetValue("id"),
                    code=m_Item.GetValue("code"),
                    name=m_Item.GetValue("name")
                };
                // The check gets only id, code and name, which are the fields it compares against
                // other rows, separate from the full set of values to write.
                m_DAReportTools.checkEdit(m_db, m_checkupdate_q);

                // The first object holds the columns to set and the second selects the row; id is
                // read with GetString here, while the check received it through GetValue.
                m_DAReportTools.edit(m_db, m_item_p, new
                {
                    id=m_Item.GetString("id")
                });

            }
        }

        #endregion

        #region M0A010624-报表目录删除

        /// <summary>
        /// Removes a report and its parameters by the request id, with no existence or rule check
        /// first.
        /// </summary>
        [ApiAttr("business.system.reprottools.item.del", "删除报表")]
        public void Del()
        {
            using (DbBase m_db = this.self.GetDbBase())
            {

                DbObject m_Item = this.self.GetDbObject;

                string main_id = m_Item.GetString("id");

                //删除s_report
                m_db.Delete("s_report", new { id = main_id });

                //更新-删除关联的报表参数
                m_db.Delete("s_report_params", new
                {
                    code = main_id
                });


            }
        }

        #endregion

        #region M0A010625-报表目录保存脚本

        /// <summary>
        /// Stores the field script and query script of an existing report, stamping the edit user
        /// and edit date in the edt_userid and edt_date columns.
        /// </summary>
        [ApiAttr("business.system.reporttools.sql.edit", "保存报表脚本")]
        public void AddSql()
        {
            using (DbBase m_db = this.self.GetDbBase())
            {

                DbObject m_Item = this.self.GetDbObject;

                string main_id = m_Item.GetString("id");

                //执行校验
                if (!m_db.ExistsSql("select id from s_report where id = @id", new
                {
                    id = main_id
                }))
                {
                    // Reached when no s_report row has this id, for example when another session
                    // has deleted the report since the client loaded it.
                    this.self.ShowRaiseMessage("报表已删除，请重新获取数据！");
                }

                DAReportTools m_DAReportTools = new DAReportTools();

                //更新
                m_DAReportTools.edit(m_db, new
                {
                    sql_fields = m_Item.GetValue("sql_fields"),
                    sql_query = m_Item.GetValue("sql_query"),
                    edt_userid = this.self.UserName,
                    edt_date = this.self.GetDate
                }, new
                {
                    id = main_id
                });
            }
        }

        #endregion

        #region M0A010636-报表参数新增

        /// <summary>
        /// Adds one parameter row; code carries the id of the report the parameter belongs to, as
        /// Del relies on.
        /// </summary>
        [ApiAttr("business.system.reprottools.params.add", "新增报表参数")]
        public void AddParams()
        {
            using (DbBase m_db = this.self.GetDbBase())
            {

                DbObject m_Item = this.self.GetDbObject;

                var m_item_p = new
                {
                    id = m_Item.GetValue("id"),
                    code=m_Item.GetValue("code"),
                    p_xuhao=m_Item.GetValue("p_xuhao"),
                    p_name=m_Item.GetValue("p_name"),
                    p_text=m_Item.GetValue("p_text"),
                    p_type=m_Item.GetValue("p_type"),
                    p_default=m_Item.GetValue("p_default"),
                    p_listdata=m_Item.GetValue("p_listdata"),
                    comment=m_Item.GetValue("comment")
                };

                //新增参数
                DAReportTools m_DAReportTools = new DAReportTools();
                // checkParamAdd runs on the same object that addParam then inserts.
                m_DAReportTools.checkParamAdd(m_db, m_item_p);
                m_DAReportTools.addParam(m_db, m_item_p);

            }
        }

        #endregion

        #region M0A010637-报表参数修改

        /// <summary>
        /// Updates a parameter row selected by id. code is left out of the update values, so a
        /// parameter stays attached to its report.
        /// </summary>
        [ApiAttr("business.system.reprottools.params.edit", "保存报表参数")]
        public void EditParams()
        {
            using (DbBase m_db = this.self.GetDbBase())
            {

                DbObject m_Item = this.self.GetDbObject;

                var m_item_p = new
                {
                    p_xuhao = m_Item.GetValue("p_xuhao"),
                    p_name = m_Item.GetValue("p_name"),
                    p_text = m_Item.GetValue("p_text"),
                    p_type = m_Item.GetValue("p_type"),
                    p_default = m_Item.GetValue("p_default"),
                    p_listdata = m_Item.GetValue("p_listdata"),
                    comment = m_Item.GetValue("comment")
                };

                DAReportTools m_DAReportTools = new DAReportTools();

                //检查
                var m_checkupdate_q = new
                {
                    id=m_Item.GetValue("id"),
                    code=m_Item.GetValue("code"),
                    p_xuhao=m_Item.GetValue("p_xuhao"),
                    p_name=m_Item.GetValue("p_name")
                };
                // Besides id and code, the check is given p_xuhao and p_name, the parameter fields
                // it compares.
                m_DAReportTools.checkParamEdit(m_db, m_checkupdate_q);

                //更新
                m_DAReportTools.editParam(m_db, m_item_p, new
                {
                    id = m_Item.GetString("id")
                });
            }
        }

        #endregion
        
        #region M0A010638-报表参数删除

        /// <summary>
        /// Deletes one parameter row by its id through delParam.
        /// </summary>
        [ApiAttr("business.system.reprottools.params.del", "删除报表参数")]
        public void DelParams()
        {
            using (DbBase m_db = this.self.GetDbBase())
            {

                DbObject m_Item = this.self.GetDbObject;

                string main_id = m_Item.GetString("id");

                DAReportTools m_DAReportTools = new DAReportTools();

                //删除参数
                m_DAReportTools.delParam(m_db, new
                    {
                        id = main_id
                    }
                );

            }
        }

        #endregion

        #region M0A010639-初始化报表

        /// <summary>
        /// Builds the input form for a report. MessageInfo carries a JSON list of
        /// DefineReportParam, one per stored parameter of a known type, and Data carries a flag
        /// object.
        /// </summary>
        [ApiAttr("business.system.reprottools.report.init", "报表初始化")]
        public CloudDataEntity InitReport()
        {
            var m_result=new CloudDataEntity();

            // The report id comes from the request parameter "id", not from the posted object.
            string main_id = this.self.Get("id").Value;

            using(DbBase m_db=this.self.GetDbBase())
            {
                DbObject m_data = new DbObject();

                DAReportTools m_DAReportTools = new DAReportTools();

                //获取参数

                DbArray m_params=m_DAReportTools.getParams(m_db, main_id);

                // With no parameters, Data becomes {"noparam": true} and MessageInfo is not set.
                // Otherwise Data serializes an empty object.
                if (m_params.IsEmpty())
                {
                    m_data.Add("noparam", true);
                }
                else
                {
                    List<DefineReportParam> some_params=new List<DefineReportParam>();
                    foreach (DbObject m_item in m_params)
                    {
                        // A missing or empty default is normalised to "" before it is passed to
                        // the text and list controls.
                        string m_item_p_default = m_item.GetString("p_default");
                        if (string.IsNullOrEmpty(m_item_p_default))
                        {
                            m_item_p_default = "";
                        }

                        // Each p_type value picks one control kind; a type other than 1 to 5 adds
                        // nothing, so that parameter does not appear on the form.
                        if (m_item.GetInt32("p_type")==1)
                        {
                            //自定义文本框
                            some_params.Add(new DefineReportParam(EnumDefineParam.DefineName,
                                m_item.GetString("p_name"),
                                m_item.GetString("p_text"),
                                "查询条件",
                                m_item_p_default));
                        }

                        // The date control always starts at today's server date in yyyy-MM-dd
                        // form, and p_default is not used.
                        if (m_item.GetInt32("p_type") == 2)
                        {
                            //当前日期
                            some_params.Add(new DefineReportParam(EnumDefineParam.DateSelecter,
                                m_item.GetString("p_name"),
                                m_item.GetString("p_text"),
                                "查询条件",
                                DateTime.Now.ToString("yyyy-MM-dd")));
                        }

                        // A switch starts on only when p_default is exactly "1"; "0", "true" or an
                        // empty default all start it off.
                        if (m_item.GetInt32("p_type") == 3)
                        {
                            //check
                            if (m_item.GetString("p_default") == "1")
                            {
                                some_params.Add(new DefineReportParam(EnumDefineParam.Switch,
                                    m_item.GetString("p_name"),
                                    m_item.GetString("p_text"),
                                    "查询条件",
                                    true));
                            }
                            else
                            {
                                some_params.Add(new DefineReportParam(EnumDefineParam.Switch,
                                    m_item.GetString("p_name"),
                                    m_item.GetString("p_text"),
                                    "查询条件",
                                    false));
                            }
                        }

                        // Fixed choice list: p_listdata is split on CRLF only, so "A\r\nB" gives
                        // two options with the values "A" and "B", while text separated only by
                        // "\n" stays one option, and an empty string gives one empty option.
                        if (m_item.GetInt32("p_type") == 4)
                        {
                            //自定义单选
                            string[] m_item_p_listdata = m_item.GetString("p_listdata").Split(new string[] { "\r\n" }, StringSplitOptions.None);
                            DbArray m_item_p_list = new DbArray();
                            // Each line is wrapped as an object with a single "value" key, the
                            // shape the selecter control receives.
                            foreach (string m_item_p_listdata_item in m_item_p_listdata)
                            {
                                m_item_p_list.Add(new DbObject(
                                    "value",m_item_p_listdata_item
                                ));
                            }
                            some_params.Add(new DefineReportParam(EnumDefineParam.SelecterDefine,
                                m_item.GetString("p_name"),
                                m_item.GetString("p_text"),
                                "查询条件",
                                m_item_p_default,
                                m_item_p_list));
                        }

                        // Choice list from SQL: p_listdata holds a query whose rows, from
                        // queryValue, become the options; a blank query leaves the list empty
                        // instead of running anything.
                        if (m_item.GetInt32("p_type") == 5)
                        {
                            //SQL单选
                            string m_item_p_listdata = m_item.GetString("p_listdata");
                            DbArray m_item_p_list = new DbArray();
                            if (!string.IsNullOrWhiteSpace(m_item_p_listdata))
                            {
                                m_item_p_list = m_DAReportTools.queryValue(m_db, m_item_p_listdata);
                            }
                            some_params.Add(new DefineReportParam(EnumDefineParam.SelecterDefine,
                                m_item.GetString("p_name"),
                                m_item.GetString("p_text"),
                                "查询条件",
                                m_item_p_default,
                                m_item_p_list));
                        }

                    }
                    m_result.MessageInfo = JsonHelper.ModelToJson(some_params);
                }

                m_result.Data = JsonHelper.ModelToJson(m_data);
            }
            return m_result;
        }

        #endregion

        #region M0A010640-报表查询

        /// <summary>
        /// Runs a report and returns its rows in Data and its column definitions as JSON in
        /// MessageInfo.
        /// </summary>
        [ApiAttr("business.system.reprottools.report.query", "查询报表")]
        public CloudDataEntity QueryReport()
        {
            var m_result = new CloudDataEntity();

            string main_id = this.self.Get("id").Value;

            DbObject m_Item = this.self.GetDbObject;
            // With no posted object, an empty one is used so the defaults below can still be
            // added.
            if (m_Item == null)
            {
                m_Item = new DbObject();
            }

            //初始化DB
            using(DbReport m_db=this.self.GetDbReport())
            {
                //获取SQL
                DAReportTools m_DAReportTools = new DAReportTools();
                // getSql loads the stored scripts for the report id, and an empty result means the
                // report row was not found.
                DbObject m_sql = m_DAReportTools.getSql(m_db, main_id);
                if (m_sql.IsEmpty())
                {
                    this.self.ShowRaiseMessage("报表已删除！");
                }

                //报表列信息
                List<CloudFieldEntity> columns=new List<CloudFieldEntity>();

                // Both temporary table names come from the session; execFields receives both, and
                // execReport then receives only temp_table.
                string temp_table = this.self.GetTempTable;
                string temp_table_fields = this.self.GetTempTable;
                //参数空处理
                if (!m_Item.ExistsIgnoreCase("depotid"))
                {
                    m_Item.Add("depotid", this.self.UserInfo.GetString("depotid"));
                }
                if (!m_Item.ExistsIgnoreCase("userid"))
                {
                    m_Item.Add("userid", this.self.UserId);
                }
                //拼存储过程
                m_DAReportTools.execFields(m_db, m_sql,m_Item, this.self.Params,
                    temp_table, temp_table_fields);
                // execFields runs first with both table names; execReport's return value becomes
                // the report data, and the reads that follow expect temp_table to hold one row per
                // output column.
                m_result.Data = m_DAReportTools.execReport(m_db, m_sql, m_Item, this.self.Params, temp_table);

                //获取字段
                DbArray m_fields = m_db.Query(string.Format("select * from {0}", temp_table));
                // The second table is read only to find each field's summary type, keyed by
                // field_name.
                DbArray m_fields_defined = m_db.Query(string.Format("select * from {0}", temp_table_fields));
                DbObject m_fields_defined_item=new DbObject();
                foreach (DbObject m_fields_defined_item_item in m_fields_defined)
                {
                    // Rows whose field_type is an empty string are skipped, so those fields get no
                    // summary type; stored types are upper-cased, so "sum" matches "SUM" below.
                    if (m_fields_defined_item_item.GetString("field_type")!="")
                    {
                        m_fields_defined_item.Add(m_fields_defined_item_item.GetString("field_name"),m_fields_defined_item_item.GetString("field_type").ToUpper());
                    }
                }

                //拼接字段信息
                int m_fields_id = 1000;
                // FieldId is pre-incremented, so the first column gets 1001, the second 1002,
                // following the row order of temp_table.
                string m_f_type = "";
                foreach (DbObject m_field in m_fields)
                {
                    CloudFieldEntity m_CloudField = new CloudFieldEntity()
                    {
                        FieldId = ++m_fields_id,
                        FieldName = m_field.GetString("field_name"),
                        FieldLabel = m_field.GetString("field_label"),
                        FieldWidth = m_field.GetInt32("field_width")
                    };

                    //汇总方式
                    m_f_type = m_fields_defined_item.GetString(m_CloudField.FieldName);
                    // Only SUM, MIN, MAX, COUNT and AVG set SumType; any other value, such as
                    // "MEDIAN", or a field with no defined type leaves SumType at its default.
                    if (m_f_type == "SUM")
                    {
                        m_CloudField.SumType = "SUM";
                    }
                    if (m_f_type == "MIN")
                    {
                        m_CloudField.SumType = "MIN";
                    }
                    if (m_f_type == "MAX")
                    {
                        m_CloudField.SumType = "MAX";
                    }
                    if (m_f_type == "COUNT")
                    {
                        m_CloudField.SumType = "COUNT";
                    }
                    if (m_f_type == "AVG")
                    {
                        m_CloudField.SumType = "AVG";
                    }

                    columns.Add(m_CloudField);
                }

                // temp_table is dropped explicitly, after its column rows have been read.
                m_db.Execute("drop table " + temp_table);

                m_result.MessageInfo = JsonHelper.ModelToJson(columns);
            }

            return m_result;
        }

        #endregion

        #region M0A010652-角色单据权限

       
        /// <summary>
        /// Grants or revokes report-tool access for one role. The role id comes from the request's
        /// "id", and the report ids come from the rows of the posted array.
        /// </summary>
        [ApiAttr("business.system.reporttools.role.add", "角色权限处理")]
        public void AddRole() {
            
            string role_id = this.self.Get("id").Value;
            DbArray m_Row = this.self.GetDbArray;

            using (DbBase m_db = this.self.GetDbBase()) {
                DAReportTools m_DAReportTools = new DAReportTools();
                

                //批量处理
                foreach (DbObject m_Row_item in m_Row){
                    //判断类型
                    if (this.self.Params.CheckParameter("add")){
                        //添加
                        m_DAReportTools.addRole(m_db, new {
                            role_type=Cloud.Public.Entity.enum_role_type.报表工具,
                            data_id = m_Row_item.GetString("id"),
                            role_id=role_id
                        });
                    }else{
                        //删除
                        m_DAReportTools.delRole(m_db, new {
                            role_type = Cloud.Public.Entity.enum_role_type.报表工具,
                            data_id = m_Row_item.GetString("id"),
                            role_id = role_id
                        });

                    }
                }
            }
        }

        #endregion
    }
}
