/*
 * Delegate shape for invoking a reflected method with arguments and returning its result.
 */
using System.Reflection;

namespace Dalravik.Framework.Service
{
    public delegate object CallMethodHandler(MethodInfo methodInfo, params object[] args);
}
