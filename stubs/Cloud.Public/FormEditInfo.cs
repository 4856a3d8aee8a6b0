// Stand-in for the maker's platform: the reference figures the two-dimensional bill editor can
// show (FormEditInfoEnums), the list of those a call picks (BLFormEditInfoHelper), and the name
// of the database its cache keys start with (myHelper).
using System.Collections.Generic;
using System.IO;

namespace Cloud.Public.Entity
{
    /// <summary>
    /// The figures of the editor's reference panel: setdpt* for the sending depot, getdpt* for
    /// the receiving one (x sales, ls15/ls7 sales of 15/7 days, k current stock, z in transit,
    /// p allocatable, stocktotal all stock, HaveNotKc allocated but not sent).
    /// </summary>
    public enum FormEditInfoEnums
    {
        setdptx_num,
        setdpls15_num,
        setdpls7_num,
        setdptk_num,
        setdptz_num,
        setdptp_num,
        setdptstocktotal_num,
        getdptx_num,
        getdpls15_num,
        getdpls7_num,
        getdptk_num,
        getdptz_num,
        getdptp_num,
        getdptstocktotal_num,
        getdptHaveNotKc_num
    }

    /// <summary>
    /// Names shared by the platform's helpers.
    /// </summary>
    public static class myHelper
    {
        /// <summary>The database's name, the first part of its cache keys (the stand-in's file name).</summary>
        public static string DataBaseRedisKeyName
        {
            get { return Path.GetFileNameWithoutExtension(DbBase.DatabasePath); }
        }
    }
}

namespace Cloud.Public.BusinessLogic.system
{
    using Cloud.Public.Entity;

    /// <summary>
    /// The figures one call of the editor's reference panel shows, in the order they were picked.
    /// </summary>
    public class BLFormEditInfoHelper
    {
        /// <summary>The picked figures.</summary>
        public List<FormEditInfoEnums> InfoItems { get; } = new List<FormEditInfoEnums>();

        /// <summary>Picks a figure (once).</summary>
        public void SetItem(FormEditInfoEnums item)
        {
            if (!InfoItems.Contains(item)) InfoItems.Add(item);
        }

        /// <summary>Drops a figure.</summary>
        public void DelItem(FormEditInfoEnums item)
        {
            InfoItems.Remove(item);
        }
    }
}
