/*
 * Reads and writes data-permission detail rows in s_datahtysub; each row ties a permission code to
 * one data_id of one d_type and carries the by1 to by9 flags. The Get methods list brands,
 * merchants, depots or suppliers with a LEFT JOIN on s_datahtysub for a given code and d_type, so
 * every item that passes the filter appears and a missing flag reads as 0. For merchant users, the
 * merchant and depot lists are cut to children of p.Parent_Id. The save methods upsert rows by
 * (code, data_id, d_type) with MERGE, link users to permissions in plat_userdata, copy one
 * permission's rows to a new code, and copy one depot's rows to another depot.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using System;
using System.Linq;
using System.Text;

namespace CALDATIX.System.DataAccess
{
    /// <summary>
    /// 数据权限明细
    /// </summary>
    public class DADatahtySub
    {

        #region 获取数据

        /// <summary>
        /// 品牌
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public DbArray GetBrand(DbBase db, string code)
        {
            // Uses d_type 1 and the b_looksub entries with code '1000'; by1 is 0 when code has no
            // row for the brand.
            string sql = @"SELECT a.id,a.lookid AS name_id,a.name,a.comment,ISNULL(b.by1,0) as by1
FROM b_looksub a
LEFT JOIN s_datahtysub b ON a.id=b.data_id AND b.code=@code AND b.d_type=1
WHERE  a.code='1000'
ORDER BY a.lookid,a.name;";

            return db.Query(sql, new
            {
                code = code,
            });
        }

        /// <summary>
        /// 加盟商
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray GetMerchant(DbBase db, string code, CloudParamEntity p)
        {
            StringBuilder sbr = new StringBuilder();
            // Uses d_type 2. ISNULL(states,0) <> 0 drops merchants whose states is NULL or 0. The
            // parent columns come from the merchant named by parentid and are NULL when there is
            // none.
            sbr.AppendLine(@"SELECT a.id,a.merchantid AS name_id,a.s_name AS name,
	a.helpid,a.comment,ISNULL(by1,0) AS by1,ISNULL(b.by2,0) AS by2,ISNULL(by3,0) AS by3,ISNULL(b.by4,0) AS by4
    ,ISNULL(b.by5,0) AS by5,
    s1.merchantid AS parent_code,s1.s_name AS parent_name
FROM dbo.b_merchant a
LEFT JOIN s_datahtysub b ON a.id=b.data_id AND b.code=@code AND b.d_type=2
LEFT JOIN dbo.b_merchant s1 ON a.parentid = s1.id
where isnull(a.states,0) <> 0");
            // parent_id is always sent but is only read when this filter is added, which limits a
            // merchant user to merchants whose parentid equals p.Parent_Id.
            if (p.UserType == EnumUserType.User_Merchant)
            {
                sbr.AppendLine(" and a.parentid = @parent_id");
            }
            sbr.AppendLine(" order by a.merchantid;");

            return db.Query(sbr.ToString(), new
            {
                code = code,
                parent_id = p.Parent_Id,
            });
        }

        /// <summary>
        /// 增加记录
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        public void AddData(DbBase db, object p)
        {
            db.Insert("s_datahtysub", p);
        }

        /// <summary>
        /// 设置调拨店铺
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public DbArray GetSetdpt(DbBase db, string code, CloudParamEntity p)
        {
            StringBuilder sbr = new StringBuilder();
            // Uses d_type 3. a.states <> 0 also drops depots whose states is NULL, because that
            // comparison is unknown. parent_* comes from parentid and merchant_* from merchant_id,
            // through two separate joins on b_merchant.
            sbr.AppendLine(@"SELECT a.id,a.depotid AS name_id,a.s_name AS name,
	a.helpid,a.comment,ISNULL(by1,0) AS by1,isnull(b.by9,0) as by9,
    s1.merchantid AS parent_code,s1.s_name AS parent_name,s2.merchantid AS merchant_code,s2.s_name AS merchant_name
FROM dbo.b_depot a
LEFT JOIN s_datahtysub b ON a.id=b.data_id AND b.code=@code AND b.d_type=3
LEFT JOIN dbo.b_merchant s1 ON a.parentid = s1.id
LEFT JOIN b_merchant s2 ON a.merchant_id = s2.id
where a.states <> 0
");
            if (p.UserType == EnumUserType.User_Merchant)
            {
                sbr.AppendLine(" and a.parentid = @parentid");
            }
            sbr.AppendLine("ORDER BY a.depotid;");

            return db.Query(sbr.ToString(), new
            {
                code = code,
                parentid = p.Parent_Id,
            });
        }

        /// <summary>
        /// 设置收货店铺
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public DbArray GetGetdpt(DbBase db, string code, CloudParamEntity p)
        {
            // Same query as GetSetdpt but with d_type 4. The text goes to the StringBuilder
            // constructor, and its trailing line break keeps the appended filter on its own line.
            StringBuilder sbr = new StringBuilder(@"SELECT a.id,a.depotid AS name_id,a.s_name AS name,
	a.helpid,a.comment,ISNULL(by1,0) AS by1,isnull(b.by9,0) as by9,
    s1.merchantid AS parent_code,s1.s_name AS parent_name,s2.merchantid AS merchant_code,s2.s_name AS merchant_name
FROM dbo.b_depot a
LEFT JOIN s_datahtysub b ON a.id=b.data_id AND b.code=@code AND b.d_type=4
LEFT JOIN dbo.b_merchant s1 ON a.parentid = s1.id
LEFT JOIN b_merchant s2 ON a.merchant_id = s2.id
where a.states <> 0
");
            if (p.UserType == EnumUserType.User_Merchant)
            {
                sbr.AppendLine(" and a.parentid = @parentid");
            }
            sbr.AppendLine("ORDER BY a.depotid;");

            return db.Query(sbr.ToString(), new
            {
                code = code,
                parentid = p.Parent_Id
            });
        }
        
        /// <summary>
        /// 供应商
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public DbArray GetSupplier(DbBase db, string code)
        {
            // Uses d_type 5. The states filter is commented out, so every supplier is listed.
            string sql = @"SELECT a.id,a.supplierid AS name_id,a.s_name AS name,
	a.helpid,a.comment,ISNULL(by1,0) AS by1,isnull(b.by9,0) as by9
FROM dbo.b_supplier a
LEFT JOIN s_datahtysub b ON a.id=b.data_id AND b.code=@code AND b.d_type=5
--WHERE a.states= 1
ORDER BY a.supplierid;";
            return db.Query(sql, new
            {
                code = code,
            });
        }

        /// <summary>
        /// 权限是否存在
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool exists(DbBase db, object p)
        {
            // Matches on code, d_type and data_id, the same key the MERGE methods use, so p has to
            // carry those three properties.
            return db.ExistsSql(
                "select top 1 1 from s_datahtysub where code=@code and d_type=@d_type and data_id=@data_id;", p);
        }

        /// <summary>
        /// 修改权限
        /// </summary>
        /// <param name="db"></param>
        /// <param name="values"></param>
        /// <param name="where"></param>
        public void update(DbBase db, object values, object where)
        {
            db.UpdateMerge("s_datahtysub", values, where);
        }

        /// <summary>
        /// 增加权限
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        public void insert(DbBase db, object p)
        {
            db.Insert("s_datahtysub", p);
        }
        /// <summary>
        /// 删除权限
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        public void delete(DbBase db, object p)
        {
            db.Delete("s_datahtysub", p);
        }

        /// <summary>
        /// 增加任务记录
        /// </summary>
        /// <param name="db"></param>
        /// <param name="p"></param>
        public void addtask(DbBase db, object p)
        {
            // Writes to s_datatask, not to s_datahtysub.
            db.Insert("s_datatask", p);
        }

        #endregion

        #region 绑定新的权限界面


        /// <summary>
        /// 店铺
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public object GetDepot(DbBase db, string code, CloudParamEntity p)
        {

            StringBuilder sbr = new StringBuilder();
            // Uses d_type 6 with the same columns and merchant-user filter as GetSetdpt, but
            // returns object rather than DbArray.
            sbr.AppendLine(@"SELECT a.id,a.depotid AS name_id,a.s_name AS name,
	a.helpid,a.comment,ISNULL(by1,0) AS by1,isnull(b.by9,0) as by9,
    s1.merchantid AS parent_code,s1.s_name AS parent_name,s2.merchantid AS merchant_code,s2.s_name AS merchant_name
FROM dbo.b_depot a
LEFT JOIN s_datahtysub b ON a.id=b.data_id AND b.code=@code AND b.d_type=6
LEFT JOIN dbo.b_merchant s1 ON a.parentid = s1.id
LEFT JOIN b_merchant s2 ON a.merchant_id = s2.id
where a.states <> 0 
");
            if (p.UserType == EnumUserType.User_Merchant)
            {
                sbr.AppendLine(" and a.parentid = @parentid");
            }
            sbr.AppendLine("ORDER BY a.depotid;");

            return db.Query(sbr.ToString(), new
            {
                code = code,
                parentid = p.Parent_Id
            });


        }

        /// <summary>
        /// 出货仓
        /// </summary>
        /// <param name="db"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public DbArray getOutdepot(DbBase db, string code, CloudParamEntity p)
        {

            StringBuilder sbr = new StringBuilder();
            // Uses d_type 7, and only depots whose d_type is in the listed set appear.
            sbr.AppendLine(@"SELECT a.id,a.depotid AS name_id,a.s_name AS name,
	a.helpid,a.comment,ISNULL(by1,0) AS by1,isnull(b.by9,0) as by9,
    s1.merchantid AS parent_code,s1.s_name AS parent_name,s2.merchantid AS merchant_code,s2.s_name AS merchant_name
FROM dbo.b_depot a
LEFT JOIN s_datahtysub b ON a.id=b.data_id AND b.code=@code AND b.d_type=7
LEFT JOIN dbo.b_merchant s1 ON a.parentid = s1.id
LEFT JOIN b_merchant s2 ON a.merchant_id = s2.id
where a.states <> 0 and a.d_type in(0,1,10,80,81,90,91)
");
            if (p.UserType == EnumUserType.User_Merchant)
            {
                sbr.AppendLine(" and a.parentid = @parentid");
            }
            sbr.AppendLine("ORDER BY a.depotid;");

            return db.Query(sbr.ToString(), new
            {
                code = code,
                parentid = p.Parent_Id
            });
        }

        #endregion

        #region 数据保存在新的权限界面

        /// <summary>
        /// 检查权限名称
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        /// <param name="name"></param>
        public void check_copypower(DbFactory db, string id, string name)
        {
            // Only name is checked: any existing plat_datahty row with that name throws
            // ResultException. The id argument is not read.
            string sql = "SELECT top 1 1 FROM dbo.plat_datahty WHERE name=@name";
            if (db.ExistsSql(sql, new
            {
                name = name,
            }))
            {
                throw new Cloud.Public.Entity.ResultException("复制数据权限，名称重复！");
            }
        }

        /// <summary>
        /// 增加权限
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        public void addPower(DbFactory db, object data)
        {
            db.Insert("plat_datahty", data);
        }
        /// <summary>
        /// 增加权限明细
        /// </summary>
        /// <param name="db"></param>
        /// <param name="newid"></param>
        /// <param name="old_id"></param>
        /// <param name="userName"></param>
        /// <param name="getDate"></param>
        public void addPowerSub(DbBase db, string newid, string old_id, string userName, DateTime getDate)
        {
            // Copies every detail row of code old_id to code newid, with fresh ids from func_newid
            // and the given creator and date; the old rows stay. An old_id with no rows inserts
            // nothing, and a second call for the same newid inserts the rows again, since nothing
            // checks for existing ones.
            db.Execute(@"INSERT dbo.s_datahtysub(id, code, data_id, d_type, by1, by2, by3, 
                by4, by5, by6, by7, by8, by9, cr_name, cr_date)
        SELECT dbo.func_newid(), @newid, data_id, d_type, by1, by2, by3, by4, by5, by6, by7, by8, by9, @userName, @getDate
        FROM s_datahtysub WHERE code = @old_id",
                new
                {
                    newid = newid,
                    old_id = old_id,
                    userName = userName,
                    getDate = getDate,
                });

        }
        /// <summary>
        /// 增加权限基本信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        public void addHtySub(DbBase db, object data, int d_type)
        {
            // Upserts one row keyed by code, data_id and d_type and writes only by1 and by9; other
            // by columns of an existing row are left as they are. The d_type argument is not read,
            // so data must carry code, data_id, d_type, by1, by9 and username.
            string sql = @"MERGE INTO dbo.s_datahtysub AS a
USING
(
	SELECT @code AS code,@data_id AS data_id,@d_type AS d_type
	) b ON a.code = b.code AND a.data_id = b.data_id AND a.d_type = b.d_type
WHEN NOT MATCHED THEN
INSERT(id,code,data_id,d_type,by1,by9,cr_name,cr_date)
VALUES(dbo.func_id(),b.code,b.data_id,b.d_type,@by1,@by9,@username,GETDATE())
WHEN MATCHED THEN UPDATE SET a.by1 = @by1,a.by9=@by9;";
            db.Execute(sql, data);
        }

        /// <summary>
        /// 增加权限基本信息
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        /// <param name="d_type"></param>
        public void addHtySub2(DbBase db, object data, int d_type)
        {
            // Same upsert as addHtySub but writes by1 to by5, the flags that GetMerchant returns.
            string sql = @"MERGE INTO dbo.s_datahtysub AS a
USING
(
	SELECT @code AS code,@data_id AS data_id,@d_type AS d_type
	) b ON a.code = b.code AND a.data_id = b.data_id AND a.d_type = b.d_type
WHEN NOT MATCHED THEN
INSERT(id,code,data_id,d_type,by1,by2,by3,by4,by5,cr_name,cr_date)
VALUES(dbo.func_id(),b.code,b.data_id,b.d_type,@by1,@by2,@by3,@by4,@by5,@username,GETDATE())
WHEN MATCHED THEN UPDATE SET a.by1 = @by1,a.by2 = @by2,a.by3 = @by3,a.by4 = @by4,a.by5 = @by5;";
            db.Execute(sql, data);
        }

        /// <summary>
        /// 增加用户与数据权限
        /// </summary>
        /// <param name="db"></param>
        /// <param name="data"></param>
        public void addUserDataHtySub(DbBase db, object data)
        {
            // Inserts the link only when the (user_id, datahty_id) pair is missing. An existing
            // pair is left untouched, so repeated calls add no duplicates.
            string sql = @"MERGE INTO plat_userdata AS aa
USING
(
	SELECT @user_id AS user_id,@datahty_id AS datahty_id
	) AS bb ON aa.user_id = bb.user_id AND aa.datahty_id = bb.datahty_id
WHEN NOT MATCHED
THEN INSERT(id,user_id,datahty_id,cr_name,cr_date)
VALUES(dbo.func_id(),bb.user_id,bb.datahty_id,@username,GETDATE());";
            db.Execute(sql, data);
        }

        /// <summary>
        /// 删除用户与数据权限
        /// </summary>
        /// <param name="db"></param>
        /// <param name="id"></param>
        public void delUserDataHty(DbBase db, string id)
        {
            // Deletes by the link row's own id, while delUserDataHty2 deletes by whatever columns
            // where holds.
            db.Delete("plat_userdata", new
            {
                id = id,
            });
        }

        /// <summary>
        /// 删除数据权限
        /// </summary>
        /// <param name="db"></param>
        /// <param name="where"></param>
        public void delUserDataHty2(DbBase db, object where)
        {
            db.Delete("plat_userdata", where);
        }


        #endregion

        #region 复制店铺权限


        /// <summary>
        /// 复制权限
        /// </summary>
        /// <param name="db"></param>
        /// <param name="depot_id"></param>
        /// <param name="copy_from_depot"></param>
        /// <param name="userName"></param>
        public void copyFromDepot(DbBase db, string depot_id, string copy_from_depot, string userName)
        {
            // For each row of copy_from_depot with d_type 3, 4 or 6, inserts a row for depot_id
            // under the same code and d_type unless one already exists; existing rows of depot_id
            // keep their flags. For example, source rows (A,3) and (A,6), with the target already
            // holding (A,3), add only (A,6).
            string sql = @"MERGE INTO dbo.s_datahtysub AS aa
USING
(
	SELECT * FROM dbo.s_datahtysub 
	WHERE data_id = @copy_from_depot
		AND d_type IN(3,4,6)
		) bb ON aa.code = bb.code AND aa.data_id = @depot_id
			AND aa.d_type = bb.d_type
WHEN NOT MATCHED
THEN INSERT(id,code,data_id,d_type,by1,by2,by3,by4,by5,by6,by7,by8,by9,cr_name,cr_date)
VALUES(dbo.func_id(),bb.code,@depot_id,bb.d_type,bb.by1,bb.by2,bb.by3,bb.by4,bb.by5,bb.by6,bb.by7,bb.by8,bb.by9,
	@username,GETDATE());";

            db.Execute(sql,
                new
                {
                    copy_from_depot = copy_from_depot,
                    depot_id = depot_id,
                    username = userName,
                });
        }
        #endregion
    }
}
