using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cloud.Public;
using Cloud.Public.Entity;

namespace CALDATIX.Host
{
    /// <summary>
    /// The gateway's part: finds the BL method whose ApiAttr name is the call's, creates its
    /// class, hands it the request and invokes it.
    /// </summary>
    public static class ApiGateway
    {
        private static readonly Dictionary<string, MethodInfo> apis = typeof(CALDATIX.System.BusinessLogic.BLLookup).Assembly
            .GetTypes()
            .Where(t => typeof(BaseBusiness).IsAssignableFrom(t) && !t.IsAbstract)
            .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            .Where(m => m.GetCustomAttribute<ApiAttrAttribute>() != null)
            .ToDictionary(m => m.GetCustomAttribute<ApiAttrAttribute>().Name, StringComparer.OrdinalIgnoreCase);

        /// <summary>Every API name the BusinessLogic assembly offers.</summary>
        public static IEnumerable<string> Names { get { return apis.Keys; } }

        /// <summary>Runs the call named api on a request given as JSON; returns what the method returns.</summary>
        public static object Invoke(string api, string requestJson)
        {
            var request = JsonHelper.JsonToModel<CloudParamEntity>(string.IsNullOrWhiteSpace(requestJson) ? "{}" : requestJson);
            return Invoke(api, request);
        }

        /// <summary>Runs the call named api on the request.</summary>
        public static object Invoke(string api, CloudParamEntity request)
        {
            MethodInfo method;
            if (!apis.TryGetValue(api, out method)) throw new ResultException("未找到接口：" + api);
            var business = (BaseBusiness)Activator.CreateInstance(method.DeclaringType);
            business.self = new BusinessContext(request);
            try
            {
                return method.Invoke(business, null);
            }
            catch (TargetInvocationException e)
            {
                global::System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
