// Stand-in for the maker's platform (Cloud.Public.Entity): a call's request and its result.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Cloud.Public.Entity
{
    /// <summary>
    /// What an API call returns to the gateway.
    /// </summary>
    public partial class CloudDataEntity
    {
        /// <summary>The result, as JSON text.</summary>
        public string Data { get; set; }
        public int RecordCount { get; set; }
        /// <summary>The check or state code the screen acts on (0: none).</summary>
        public int Tag { get; set; }
        public object Value { get; set; }
        public bool Success { get; set; } = true;
        public string MessageInfo { get; set; }
        /// <summary>The in-memory table's columns a screen builds for Data.</summary>
        public List<MemTableFieldEntity> Fields { get; set; } = new List<MemTableFieldEntity>();
    }

    /// <summary>
    /// One column a screen shows.
    /// </summary>
    public partial class CloudFieldEntity
    {
        public int FieldId { get; set; }
        public string FieldName { get; set; }
        public string FieldLabel { get; set; }
        public int FieldWidth { get; set; }
        /// <summary>The band the column stands under.</summary>
        public string FieldGroup { get; set; }
        /// <summary>What the total row shows: SUM, AVG, MIN, MAX, COUNT, or a label.</summary>
        public string SumType { get; set; }
        public bool Visible { get; set; }
        public bool ReadOnly { get; set; }
        public int Decimals { get; set; }

        public CloudFieldEntity() { }

        public CloudFieldEntity(int fieldId, string fieldName, string fieldLabel, int fieldWidth, string sumType, bool visible, bool readOnly, int decimals)
            : this(fieldId, fieldName, fieldLabel, fieldWidth, "", sumType, visible, readOnly, decimals) { }

        public CloudFieldEntity(int fieldId, string fieldName, string fieldLabel, int fieldWidth, string fieldGroup, string sumType, bool visible, bool readOnly, int decimals)
        {
            FieldId = fieldId;
            FieldName = fieldName;
            FieldLabel = fieldLabel;
            FieldWidth = fieldWidth;
            FieldGroup = fieldGroup;
            SumType = sumType;
            Visible = visible;
            ReadOnly = readOnly;
            Decimals = decimals;
        }
    }
}

namespace Cloud.Public
{
    using Cloud.Public.Entity;

    /// <summary>
    /// A call's request as the gateway hands it on: the user, the menu (screen) it comes from,
    /// the page, the named params and the posted data. Its JSON is the request's JSON.
    /// </summary>
    public partial class CloudParamEntity
    {
        /// <summary>The calling user: id, name, type, depot_id, merchant_id, parent_id.</summary>
        [JsonProperty("user")]
        public DbObject UserInfo { get; set; } = new DbObject();

        [JsonProperty("menu_id")]
        public int MenuId { get; set; }

        [JsonProperty("page_index")]
        public int PageIndex { get; set; } = 1;

        /// <summary>The named params of the call.</summary>
        [JsonProperty("params")]
        public DbObject Values { get; set; } = new DbObject();

        /// <summary>The posted data: an object or an array.</summary>
        [JsonProperty("data")]
        public JToken Data { get; set; }

        /// <summary>The posted values of a queued message.</summary>
        [JsonProperty("items")]
        public List<string> Items { get; set; } = new List<string>();

        /// <summary>The system parameters (codes such as P1001019), read when the call starts.</summary>
        [JsonProperty("system_params")]
        public DbObject SystemParams { get; set; } = new DbObject();

        [JsonIgnore]
        public string User_Id { get { return UserInfo.GetString("id"); } }

        [JsonIgnore]
        public string Depot_Id { get { return UserInfo.GetString("depotid"); } }

        [JsonIgnore]
        public string Merchant_Id { get { return UserInfo.GetString("merchant_id"); } }

        [JsonIgnore]
        public string Parent_Id { get { return UserInfo.GetString("parent_id"); } }

        [JsonIgnore]
        public EnumUserType UserType { get { return (EnumUserType)UserInfo.GetInt32("type"); } }

        /// <summary>A named param ("" when missing).</summary>
        public DbValue Get(string name)
        {
            return new DbValue(Values.GetValue(name));
        }

        /// <summary>Sets a named param.</summary>
        public void Set(string name, object value) { Values[name] = value; }

        /// <summary>True when the param is given and not blank.</summary>
        public bool CheckParameter(string name)
        {
            return !string.IsNullOrWhiteSpace(Get(name).Value);
        }
    }
}
