/*
 * Contract for intercepting a reflected method call with its arguments.
 */
using System.Reflection;

namespace Dalravik.Framework.Service
{
    public interface IInterceptor
    {
        object Call(MethodInfo methodInfo, params object[] args);
    }
}
