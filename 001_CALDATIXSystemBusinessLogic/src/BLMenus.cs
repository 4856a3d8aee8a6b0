/*
 * Declares an API-registered business class exposing one entry point that takes no arguments and
 * returns nothing.
 */
using CALDATIX.System.BusinessLogic;
using Cloud.Public;
using CALDATIX.System.DataAccess;
using Cloud.Public.Enum;
using Cloud.Public.BusinessLogic;
using Cloud.Public.BusinessLogic.doc;
using Cloud.Public.BusinessLogic.domain;

namespace CALDATIX.System.BusinessLogic {
    [ApiAttr("系统模块业务管理")]
    public class BLMenus : BaseBusiness {
        [ApiAttr("business.system.apps.reg" ,"系统模块自动注册")]
        public void RegisterApp() {
            
            }
        }
}
