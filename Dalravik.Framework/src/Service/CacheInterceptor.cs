/*
 * Passes each call straight to the next handler in its chain, and returns null when no handler is
 * set.
 */
using System.Reflection;

namespace Dalravik.Framework.Service {
    public class CacheInterceptor : InterceptorBase, IInterceptor {
        public object Call(MethodInfo methodInfo, params object[] args) {
            if (this.CallMethod != null) {
                return this.CallMethod(methodInfo, args);
            }
            return null;
        }
    }
}
