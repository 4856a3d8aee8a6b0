// Stand-in for the maker's platform (Cloud.Public.Entity): the definition of one report query
// parameter as the report screen draws it (EnumDefineParam, DefineReportParam), and the kinds of
// row rights a role is given (enum_role_type).
namespace Cloud.Public.Entity
{
    /// <summary>
    /// The control a report parameter is drawn as.
    /// </summary>
    public enum EnumDefineParam
    {
        /// <summary>A free text box.</summary>
        DefineName = 1,
        /// <summary>A date picker.</summary>
        DateSelecter = 2,
        /// <summary>An on/off switch.</summary>
        Switch = 3,
        /// <summary>A pick list of given values.</summary>
        SelecterDefine = 4
    }

    /// <summary>
    /// One parameter of a report: its control, the name its SQL reads (@name), its label, the
    /// group it shows under, its first value and, for a pick list, the values to pick from.
    /// </summary>
    public class DefineReportParam
    {
        public EnumDefineParam ParamType { get; set; }
        public string ParamName { get; set; }
        public string ParamText { get; set; }
        public string ParamGroup { get; set; }
        public object DefaultValue { get; set; }
        /// <summary>The values of a pick list (rows with a value field), else null.</summary>
        public DbArray ListData { get; set; }

        public DefineReportParam(EnumDefineParam type, string name, string text, string group, object defaultValue)
        {
            ParamType = type;
            ParamName = name;
            ParamText = text;
            ParamGroup = group;
            DefaultValue = defaultValue;
        }

        public DefineReportParam(EnumDefineParam type, string name, string text, string group, string defaultValue, DbArray listData)
            : this(type, name, text, group, defaultValue)
        {
            ListData = listData;
        }
    }

    /// <summary>
    /// The kinds of data a role is given row rights on (plat_role_sule.role_type).
    /// </summary>
    public enum enum_role_type
    {
        /// <summary>The reports of the report tool.</summary>
        报表工具 = 6
    }
}
