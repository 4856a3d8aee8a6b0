// Stand-in for the maker's platform (Cloud.Public): SqlBuilderEntity, the SQL builder the DA
// classes write a batch into, with the user's data-rights tables (#dpt, #setdpt, #getdpt, #sty,
// #supp, #jms, #cstmer) and the placeholders @@temptable, @@db<name>. and ##name@user.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Cloud.Public.Entity;

namespace Cloud.Public
{
    /// <summary>
    /// Builds one SQL batch on a connection. Each AddPowerX adds to the batch the SQL that fills
    /// a temp table (column id) with the ids the user may see; the SQL written after it joins that
    /// table. ToSql resolves the placeholders: @@temptable is TableName (a table that outlives the
    /// batch, for the caller to read), @@db&lt;name&gt;. names another database (here the same one),
    /// ##name@user is the user's own table and ##power@kind the user's rights table of that kind.
    /// </summary>
    public partial class SqlBuilderEntity
    {
        private readonly DbFactory db;
        private readonly CloudParamEntity param;

        public SqlBuilderEntity(DbFactory db) : this(db, null) { }

        public SqlBuilderEntity(DbFactory db, CloudParamEntity p)
        {
            this.db = db;
            param = p;
            TableName = CloudHelper.TempTable();
        }

        /// <summary>The batch written so far.</summary>
        public StringBuilder Sql { get; } = new StringBuilder();

        /// <summary>The table @@temptable stands for; the caller reads (and drops) it after the batch.</summary>
        public string TableName { get; }

        /// <summary>The batch with its placeholders resolved.</summary>
        public string SqlValue { get { return ToSql(); } }

        public SqlBuilderEntity Append(string sql) { Sql.Append(sql); return this; }

        public SqlBuilderEntity AppendLine(string sql) { Sql.AppendLine(sql); return this; }

        public SqlBuilderEntity AppendLine() { Sql.AppendLine(); return this; }

        public SqlBuilderEntity AppendFormat(string format, params object[] args) { Sql.AppendFormat(format, args); return this; }

        /// <summary>Adds a condition (" and ...") to the WHERE written so far.</summary>
        public SqlBuilderEntity AddWhere(string where) { Sql.AppendLine(where); return this; }

        /// <summary>
        /// The batch with its placeholders resolved. The user's ##power@kind tables it names are
        /// filled on the connection first.
        /// </summary>
        public string ToSql()
        {
            string sql = Sql.ToString().Replace("@@temptable", TableName);
            sql = Regex.Replace(sql, @"@@db\w+\.", "", RegexOptions.IgnoreCase);
            if (param == null) return sql;
            string user = Regex.Replace(param.User_Id ?? "", @"\W", "_");
            sql = Regex.Replace(sql, @"(##\w+)@user\b", "$1_" + user, RegexOptions.IgnoreCase);
            foreach (Match m in Regex.Matches(sql, @"##power@(\w+)", RegexOptions.IgnoreCase))
            {
                string kind = m.Groups[1].Value.ToLowerInvariant(), table = "##power_" + kind + "_" + user;
                if (!sql.Contains(table)) FillPowerTable(table, kind);
                sql = sql.Replace(m.Value, table);
            }
            return sql;
        }

        public override string ToString() { return ToSql(); }

        /// <summary>Runs the batch.</summary>
        public int Execute(object param = null) { return db.Execute(ToSql(), param); }

        /// <summary>The rows of the batch's query.</summary>
        public DbArray Query(object param = null) { return db.Query(ToSql(), param); }

        /// <summary>The first row of the batch's query, or an empty object.</summary>
        public DbObject QueryItem(object param = null) { return db.QueryItem(ToSql(), param); }

        /// <summary>#dpt: the depots (shops) the user may see.</summary>
        public void AddPowerDepot(CloudParamEntity p) { AddPower("#dpt", DataRights.Depot, p); }

        /// <summary>#dpt for the chart screens: the depots the user may see, as AddPowerDepot.</summary>
        public void AddPowerDepot2(CloudParamEntity p) { AddPowerDepot(p); }

        /// <summary>#setdpt: the sending depots the user may see.</summary>
        public void AddPowerSetdpt(CloudParamEntity p) { AddPower("#setdpt", DataRights.Setdpt, p); }

        /// <summary>#getdpt: the receiving depots the user may see.</summary>
        public void AddPowerGetdpt(CloudParamEntity p) { AddPower("#getdpt", DataRights.Getdpt, p); }

        /// <summary>#supp: the suppliers the user may see.</summary>
        public void AddPowerSupplier(CloudParamEntity p) { AddPower("#supp", DataRights.Supplier, p); }

        /// <summary>#jms: the franchisees (merchants) the user may see.</summary>
        public void AddPowerMerchant(CloudParamEntity p) { AddPower("#jms", DataRights.Merchant, p); }

        /// <summary>#cstmer: the customers (merchants) the user may see.</summary>
        public void AddPowerCstmer(CloudParamEntity p) { AddPower("#cstmer", DataRights.Merchant, p); }

        /// <summary>#sty: the styles of the brands the user may see.</summary>
        public void AddPowerStyle(CloudParamEntity p) { AddPower("#sty", DataRights.Brand, p); }

        /// <summary>##dpt@user: the user's depots, in a table of the user's own.</summary>
        public void AddPowerDepotUser(CloudParamEntity p) { AddPower("##dpt@user", DataRights.Depot, p); }

        /// <summary>##sty@user: the user's styles, in a table of the user's own.</summary>
        public void AddPowerStyleUser(CloudParamEntity p) { AddPower("##sty@user", DataRights.Brand, p); }

        /// <summary>Adds to the batch the SQL that fills the table with the ids the user may see.</summary>
        private void AddPower(string table, int kind, CloudParamEntity p)
        {
            KeepUser(p);
            Sql.AppendLine("DROP TABLE IF EXISTS " + table + ";");
            Sql.AppendLine("SELECT id INTO " + table + " FROM (" + DataRights.Ids(kind, p.UserType, "@power_user_id", "@power_depot_id", "@power_merchant_id", 1) + ") AS power_ids;");
        }

        /// <summary>Fills the user's ##power table of a kind (dpt, sty, ...): id, access, selection.</summary>
        private void FillPowerTable(string table, string kind)
        {
            int k = kind == "sty" || kind == "style" ? DataRights.Brand : kind == "supp" ? DataRights.Supplier
                : kind == "jms" || kind == "cstmer" ? DataRights.Merchant : kind == "setdpt" ? DataRights.Setdpt
                : kind == "getdpt" ? DataRights.Getdpt : DataRights.Depot;
            KeepUser(param);
            db.Execute("DROP TABLE IF EXISTS " + table + ";\nSELECT id, 1 AS access, 1 AS selection INTO " + table + " FROM ("
                + DataRights.Ids(k, param.UserType, "@power_user_id", "@power_depot_id", "@power_merchant_id", 1) + ") AS power_ids;");
        }

        /// <summary>Keeps the user's ids on the connection as the parameters the rights SQL reads.</summary>
        private void KeepUser(CloudParamEntity p)
        {
            db.KeepParameter("@power_user_id", p.User_Id);
            db.KeepParameter("@power_depot_id", p.Depot_Id);
            db.KeepParameter("@power_merchant_id", p.Merchant_Id);
        }
    }

    /// <summary>
    /// The data rights: which ids of a kind a user may see. A headquarters user sees all; a depot
    /// user sees its own depot; any other user the rows granted (by1 = 1) in the data-rights
    /// profiles linked to the user (plat_userdata -> s_datahtysub, d_type the kind), and a
    /// merchant user also its merchant's own depots and its merchant with those under it. Styles
    /// follow the brands selected for the user in plat_user_brand.
    /// </summary>
    internal static class DataRights
    {
        public const int Brand = 1, Merchant = 2, Setdpt = 3, Getdpt = 4, Supplier = 5, Depot = 6;

        /// <summary>
        /// A SELECT of the ids (column id). user, depot and merchant are SQL values (parameters
        /// or quoted literals); flag n &gt; 0 asks for grant flag by&lt;n&gt; (plat_user_brand: selection).
        /// </summary>
        public static string Ids(int kind, EnumUserType type, string user, string depot, string merchant, int flag)
        {
            bool isDepot = kind == Depot || kind == Setdpt || kind == Getdpt;
            string all = kind == Brand ? "b_style" : kind == Merchant ? "b_merchant" : kind == Supplier ? "b_supplier" : "b_depot";
            if (type == EnumUserType.HQ) return "SELECT id FROM " + all;
            if (kind == Brand)
                return "SELECT a.id FROM b_style a INNER JOIN plat_user_brand b ON a.brand_id = b.brand_id WHERE b.user_id = " + user
                    + (flag > 0 ? " AND b.selection = 1" : "");
            if (isDepot && type == EnumUserType.Depot) return "SELECT id FROM b_depot WHERE id = " + depot;
            string granted = "SELECT s.data_id AS id FROM plat_userdata u INNER JOIN s_datahtysub s ON s.code = u.datahty_id WHERE u.user_id = "
                + user + " AND s.d_type = " + kind + (flag > 0 ? " AND s.by" + flag + " = 1" : "");
            if (type != EnumUserType.FX && type != EnumUserType.JM) return granted;
            if (isDepot) return granted + " UNION SELECT id FROM b_depot WHERE merchant_id = " + merchant;
            if (kind == Merchant) return granted + " UNION SELECT id FROM b_merchant WHERE id = " + merchant + " OR parentid = " + merchant;
            return granted;
        }

        /// <summary>A value as a quoted SQL literal.</summary>
        public static string Literal(string value) { return "'" + (value ?? "").Replace("'", "''") + "'"; }
    }

    public partial class CloudParamEntity
    {
        /// <summary>A subquery for EXISTS(...): the depot in column is one the user may see (flag n: by&lt;n&gt; granted).</summary>
        public string GetDepot(int flag, string column) { return Rights(DataRights.Depot, flag, column); }

        /// <summary>A subquery for EXISTS(...): the sending depot in column is one the user may see.</summary>
        public string GetSetdpt(int flag, string column) { return Rights(DataRights.Setdpt, flag, column); }

        /// <summary>A subquery for EXISTS(...): the receiving depot in column is one the user may see.</summary>
        public string GetGetdpt(int flag, string column) { return Rights(DataRights.Getdpt, flag, column); }

        /// <summary>A subquery for EXISTS(...): the supplier in column is one the user may see.</summary>
        public string GetSupplier(int flag, string column) { return Rights(DataRights.Supplier, flag, column); }

        /// <summary>A subquery for EXISTS(...): the style in column is of a brand the user may see.</summary>
        public string GetStyle(int flag, string column) { return Rights(DataRights.Brand, flag, column); }

        private string Rights(int kind, int flag, string column)
        {
            return "SELECT 1 FROM (" + DataRights.Ids(kind, UserType, DataRights.Literal(User_Id), DataRights.Literal(Depot_Id),
                DataRights.Literal(Merchant_Id), flag) + ") AS power_ids WHERE power_ids.id = " + column;
        }
    }
}
