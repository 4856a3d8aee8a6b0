// Stand-in for the maker's platform (Cloud.Public.Entity): BusinessParamEntity, the definition of
// one setting a settings screen draws (a text box, a pick list or a check box).
namespace Cloud.Public.Entity
{
    /// <summary>
    /// One setting: its id, label, group, the key it is stored under, its first value, the
    /// values a pick list offers, a note, and whether the screen shows it.
    /// </summary>
    public class BusinessParamEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Group { get; set; }
        public string Key { get; set; }
        /// <summary>text, combox or check.</summary>
        public string EditType { get; set; }
        public object DefaultValue { get; set; }
        public DbArray ListData { get; set; }
        public string Comment { get; set; }
        public bool Visible { get; set; }

        /// <summary>A text box setting.</summary>
        public static BusinessParamEntity AddText(int id, string name, string group, string key, string defaultValue, string comment, bool visible)
        {
            return new BusinessParamEntity { Id = id, Name = name, Group = group, Key = key, EditType = "text", DefaultValue = defaultValue, Comment = comment, Visible = visible };
        }

        /// <summary>A pick list setting; the first value is one of the list's values.</summary>
        public static BusinessParamEntity AddCombox(int id, string name, string group, string key, string defaultValue, DbArray listData, string comment, bool visible)
        {
            return new BusinessParamEntity { Id = id, Name = name, Group = group, Key = key, EditType = "combox", DefaultValue = defaultValue, ListData = listData, Comment = comment, Visible = visible };
        }

        /// <summary>A check box setting.</summary>
        public static BusinessParamEntity AddCheck(int id, string name, string group, string key, bool defaultValue, string comment, bool visible)
        {
            return new BusinessParamEntity { Id = id, Name = name, Group = group, Key = key, EditType = "check", DefaultValue = defaultValue, Comment = comment, Visible = visible };
        }
    }
}
