// Stand-in for the maker's platform (Cloud.Public): the base of every BL class and its request
// context `self`, which the gateway fills before it invokes an API method.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Cloud.Public.Entity;
using Cloud.Public.Domain;

namespace Cloud.Public
{
    /// <summary>
    /// The base of every business class: `self` (also `Self`) is the call's context.
    /// </summary>
    public abstract partial class BaseBusiness
    {
        /// <summary>The call's context (a class created inside a call takes the call's own).</summary>
        public BusinessContext self { get { return ownContext ?? BusinessContext.Current; } set { ownContext = value; BusinessContext.Current = value; } }

        /// <summary>The call's context.</summary>
        public BusinessContext Self { get { return self; } }

        /// <summary>The menu (screen) the call comes from.</summary>
        public int MenuId { get { return self.MenuId; } }
    }

    /// <summary>
    /// One call's context: its request, user, system parameters and databases.
    /// </summary>
    public partial class BusinessContext
    {
        public BusinessContext(CloudParamEntity param)
        {
            Params = param;
            if (Params.SystemParams == null || Params.SystemParams.Count == 0)
            {
                // The system parameters are rows of sys_params (code, value).
                var all = new DbObject();
                using (var db = GetDbBase())
                {
                    foreach (var row in db.Query("SELECT code, value FROM sys_params")) all[row.GetString("code")] = row.GetValue("value");
                }
                Params.SystemParams = all;
            }
        }

        /// <summary>The request.</summary>
        public CloudParamEntity Params { get; set; }

        /// <summary>A named param of the request.</summary>
        public DbValue Get(string name) { return Params.Get(name); }

        /// <summary>The system parameters by code.</summary>
        public DbObject SystemParams { get { return Params.SystemParams; } }

        public int MenuId { get { return Params.MenuId; } }
        public DbObject UserInfo { get { return Params.UserInfo; } }
        public string UserId { get { return Params.User_Id; } }
        public string UserName { get { return Params.UserInfo.GetString("name"); } }
        public EnumUserType UserType { get { return Params.UserType; } }
        public string Depot_Id { get { return Params.Depot_Id; } }

        /// <summary>A new id for a row.</summary>
        public string NewId { get { return Guid.NewGuid().ToString("N").ToUpper(); } }

        /// <summary>The time now.</summary>
        public DateTime GetDate { get { return DateTime.Now; } }

        /// <summary>A new temp table name for this call.</summary>
        public string GetTempTable { get { return "##tmp_" + Guid.NewGuid().ToString("N"); } }

        /// <summary>The posted data as JSON text.</summary>
        public string Data { get { return Params.Data == null ? "" : Params.Data.ToString(Newtonsoft.Json.Formatting.None); } }

        /// <summary>The posted data as one object.</summary>
        public DbObject GetDbObject { get { return JsonHelper.JsonToDbObject(Data); } }

        /// <summary>The posted data as a list of objects.</summary>
        public DbArray GetDbArray { get { return JsonHelper.JsonToDbArray(Data); } }

        /// <summary>The posted rows.</summary>
        public DbArray GetValues { get { return GetDbArray; } }

        /// <summary>The posted values of a queued message.</summary>
        public List<DbValue> Items { get { return Params.Items.Select(x => new DbValue(x)).ToList(); } }

        public DbBase GetDbBase() { return new DbBase(); }
        public DbLog GetDbLog() { return new DbLog(); }
        public DbReport GetDbReport() { return new DbReport(); }
        public DbStock GetDbStock() { return new DbStock(); }
        public DbLabel GetDbLabel() { return new DbLabel(); }
        public DbTemp GetDbTemp() { return new DbTemp(); }

        /// <summary>Stops the call with a message for the caller.</summary>
        public void ShowRaiseMessage(string message) { throw new ResultException(message); }

        /// <summary>Stops the call when the value is blank.</summary>
        public void VarIsEmpty(string label, string value)
        {
            if (string.IsNullOrWhiteSpace(value)) ShowRaiseMessage(label + "不能为空！");
        }

        /// <summary>
        /// Stops the call when a required value is blank, or when the value breaks the rule:
        /// a code is letters, digits and - _ . / # only, at most as long as the rule allows.
        /// </summary>
        public void CheckStringParams(string label, string value, bool required, int rule)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                if (required) ShowRaiseMessage(label + "不能为空！");
                return;
            }
            int max = rule == (int)RuleEnum.StyleCode ? 50 : 100;
            if (value.Length > max || !Regex.IsMatch(value, @"^[\w\-./#]+$")) ShowRaiseMessage(label + "格式不正确！");
        }

        /// <summary>Stops the call when the value is blank or is not a well-formed code.</summary>
        public void CheckStringParams(string label, string value)
        {
            CheckStringParams(label, value, true, (int)RuleEnum.Code);
        }

        /// <summary>Stops the call when a required value is blank or breaks the rule.</summary>
        public void CheckStringParams(string label, string value, bool required, RuleEnum rule)
        {
            CheckStringParams(label, value, required, (int)rule);
        }

        /// <summary>Inserts one row into the table.</summary>
        public void TableInsert(DbFactory db, string table, object row) { db.Insert(table, row); }
    }

    /// <summary>
    /// The rules CheckStringParams checks a value by.
    /// </summary>
    public enum RuleEnum
    {
        /// <summary>A bill or record code.</summary>
        Code = 301,
        /// <summary>A style (or card) code.</summary>
        StyleCode = 302
    }
}

namespace Cloud.Public.Entity
{
    /// <summary>
    /// The kind of the calling user (request user.type). The code names each kind by several
    /// aliases; an alias shares the number of the kind the code treats it as:
    /// 1 headquarters (sees all data), 2 distributor / agent (经销), 3 franchisee / merchant
    /// (加盟, a customer of the headquarters), 4 a depot or store user (its own depot),
    /// 5 a supplier.
    /// </summary>
    public enum EnumUserType
    {
        HQ = 1,
        Headquarters = 1,
        总部 = 1,
        Boss = 1,
        FX = 2,
        Agent = 2,
        分公司 = 2,
        Company = 2,
        Area = 2,
        AGENTMERCHANT = 2,
        PROXY = 2,
        DEALER = 2,
        SUPPLIER = 2,
        JM = 3,
        Merchant = 3,
        客户 = 3,
        CUSTOMER = 3,
        MERCHANT = 3,
        AGENTJOINT = 3,
        User_Merchant = 3,
        Org = 3,
        Shop = 3,
        CLOUD = 3,
        Depot = 4,
        Store = 4,
        STORE = 4,
        SHOP = 4,
        专卖店 = 4,
        Zhongduan = 4,
        Department = 4,
        EMPLOYEES = 4,
        Supplier = 5,
    }
}
