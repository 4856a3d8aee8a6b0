/*
 * Adds the styles a user selected to the detail table of a form. Execute reads the form id, a
 * method name and a menu id. A fixed table of menu ids picks one Add method of
 * DAFormSubSelstyleAdd and returns. For any other menu id, control falls through to a second
 * connection, where the method name itself is resolved by reflection and invoked with the same
 * form id and request parameters. The id property is set once at the start and is shared by both
 * paths.
 */
using Cloud.Public;
using Cloud.Public.Entity;
using CALDATIX.System.DataAccess;
using System;
using System.Reflection;

namespace CALDATIX.System.BusinessLogic
{
    /// <summary>
    /// 系统功能-单据明细添加选择款式-业务
    /// </summary>
    [ApiAttr("系统功能-单据明细添加选择款式-业务")]
    public class BLFormSubSelstyleAdd : BaseBusiness
    {

        /// <summary>
        /// 单据编号
        /// </summary>
        private string id { get; set; }

        /// <summary>
        /// 添加选择的款式到单据明细表
        /// </summary>
        [ApiAttr("system.form.addstyle.sub.set", "添加选择的款式到单据明细表")]
        public void Execute()
        {
            // Stored on the instance rather than in a local, so the table-driven branches and the
            // reflection call below both pass the same form number.
            id = this.self.Get("id").Value;
            // Validation of the form number happens before any connection is opened.
            this.self.CheckStringParams("单据编号", id, true, 301);
            // Only consulted by the reflection fallback; when menuid matches the table below, this
            // value is ignored.
            string method = this.self.Get("method").Value;
            // Several menu ids share one Add method; for example 1020101 and 3001007 both go to
            // AddIndent, and 1021001 and 3001008 both go to AddQuotaSub.
            int menuid = this.self.Get("menuid").ToInt32();

            using (DbBase db = this.self.GetDbBase())
            {
                DAFormSubSelstyleAdd da = new DAFormSubSelstyleAdd();
                if (menuid == 1020101 || menuid == 1020102
                    || menuid == 1020103 || menuid == 1020104
                    || menuid == 1020105 || menuid == 2001004
                    || menuid == 2001005 || menuid == 3001001
                    || menuid == 3001002 || menuid == 3001005
                    || menuid == 3001006 || menuid == 3001007)
                {
                    da.AddIndent(db, id, this.self.Params);
                    // Each matched branch returns at once, so the reflection block after this
                    // using statement only runs for menu ids that none of these conditions list.
                    return;
                }
                else if (menuid == 1020106)
                {
                    da.AddPlanSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1020115)
                {
                    da.AddMakeSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1020107)
                {
                    da.AddPlanSkedSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1020108)
                {
                    da.AddIndepotPlanSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1020109)
                {
                    da.AddIndepotSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1020110)
                {
                    da.AddOutdepotPlanSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1020111)
                {
                    da.AddOutdepotSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1021001 || menuid == 3001008)
                {
                    da.AddQuotaSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1021002 || menuid == 3001009)
                {
                    da.AddSellSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1022001 || menuid == 1022002 || menuid == 3001017)
                {
                    da.AddMovePlanSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1022003 || menuid == 1022004 || menuid == 2001006 || menuid == 2001007 || menuid == 3001018 || menuid == 3001019)
                {
                    da.AddMoveSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1022005 || menuid == 2001008 || menuid == 1022006 || menuid == 2001009)
                {
                    da.AddMSellSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1023001 || menuid == 1023002 || menuid == 2001011 || menuid == 3001003 || menuid == 3001012 || menuid == 3001013)
                {
                    da.AddOutindentSqSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1023003 || menuid == 3001014)
                {
                    da.AddOutindentChkSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1023004 || menuid == 2001012 || menuid == 3001004 || menuid == 3001015)
                {
                    da.AddOutindentSetSub(db, id, this.self.Params);
                    return;
                }
                else if (menuid == 1020113 || menuid == 1020114 || menuid == 1020117 || menuid == 3001024
                    || menuid == 3001022 || menuid == 3001023)
                {
                    da.AddInventorySub(db, id, this.self.Params);
                    return;
                }
            }

            //使用C#反射机制实现
            using (DbBase db = this.self.GetDbBase())
            {
                // The first connection has already been disposed when its using block ended, so
                // the fallback opens its own.
                DAFormSubSelstyleAdd dyna = new DAFormSubSelstyleAdd();
                //创建Dyna类的Type类型
                Type type = dyna.GetType();
                //调用GetMethod方法获取指定方法名称的MethodInfo对象(仅限本类声明的Add方法)
                MethodInfo method1 = null;
                // The ordinal prefix check is case-sensitive, so "addIndent" or an empty method
                // name leaves method1 null. Only names beginning with "Add" can be reached.
                if (!string.IsNullOrEmpty(method) && method.StartsWith("Add", StringComparison.Ordinal))
                {
                    // GetMethod needs an exact signature match (DbBase, string, CloudParamEntity).
                    // DeclaredOnly excludes inherited members, so a base-class method or an
                    // overload with other parameter types is not found and null comes back.
                    method1 = type.GetMethod(method,
                        BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly,
                        null,
                        new Type[] { typeof(DbBase), typeof(string), typeof(CloudParamEntity) },
                        null);
                }

                // Null here covers three cases: no method name, a name without the Add prefix, and
                // a name with no matching declared method. All of them end in the same
                // ResultException.
                if (method1 == null)
                {
                    throw new ResultException("业务构造方法不存在！");
                }

                // The order must follow the Type array given to GetMethod above. Exceptions thrown
                // inside the invoked method reach the caller wrapped in a
                // TargetInvocationException.
                object[] parameters = new object[] { db, id, this.self.Params };
                //调用所获取方法的Invoke方法执行对应的Add方法
                object value = method1.Invoke(dyna, parameters);
            }
        }
    }
}
