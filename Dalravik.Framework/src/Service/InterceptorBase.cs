/*
 * Invokes a method's final implementation through a delegate and lets interceptor objects be
 * chained in front of it. The static Call, which generated proxy overrides use, wraps the given
 * delegate in a new instance and runs FinalMethodCall. FinalMethodCall invokes the delegate's
 * method on its target by reflection. CreateIntcerceptor builds a chain on a stack: each new
 * interceptor's CallMethod points at the previous top's Call, and the first one points at the
 * root's FinalMethodCall.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.ExceptionServices;

namespace Dalravik.Framework.Service {

    public class InterceptorBase {

        public CallMethodHandler CallMethod { get; private set; }

        private readonly MulticastDelegate _finalMethodDelegate;

        public InterceptorBase() {
        }

        protected InterceptorBase(MulticastDelegate methodDelegate) {
            this._finalMethodDelegate = methodDelegate;
        }

        /// <summary>
        ///  拦截器栈可用的方法[用于静态调用]
        /// </summary>
        /// <param name="methodInfo"></param>
        /// <param name="methodDelegate"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static object Call(MethodInfo methodInfo, MulticastDelegate methodDelegate, params object[] args) {

            InterceptorBase intc = new InterceptorBase(methodDelegate);


            //调用:动态算法
            return intc.FinalMethodCall(methodInfo, args);
        }

        /// <summary>
        /// 创建拦截器
        /// </summary>
        /// <param name="interceptorStack"></param>
        /// <param name="interceptorTypeName"></param>
        /// <param name="rootIntc"></param>
        protected static void CreateIntcerceptor(ref Stack interceptorStack, string interceptorTypeName, InterceptorBase rootIntc) {
            Type type = Type.GetType(interceptorTypeName);

            if (type != null) {
                // The type must implement IInterceptor, which is checked by interface name. For
                // the casts below it must also derive from InterceptorBase.
                if (type.GetInterface(typeof(IInterceptor).Name) != null) {
                    object interceptor = Activator.CreateInstance(type);

                    if (interceptorStack.Count > 0) {
                        InterceptorBase top = (InterceptorBase)interceptorStack.Peek();
                        ((InterceptorBase)interceptor).CallMethod = new CallMethodHandler(((IInterceptor)top).Call);
                    } else {
                        ((InterceptorBase)interceptor).CallMethod = new CallMethodHandler(rootIntc.FinalMethodCall);
                    }
                    // The interceptor pushed last is the outermost one: calling its Call runs each
                    // interceptor in turn down to FinalMethodCall.
                    interceptorStack.Push(interceptor);
                }
            }
        }

        public object FinalMethodCall(MethodInfo methodInfo, params object[] args) {

            try {
                return _finalMethodDelegate.Method.Invoke(_finalMethodDelegate.Target, args);
            } catch (TargetInvocationException e) {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();//调用方收到原方法的异常（如 BeanException）
                // Never reached, because Throw rethrows the inner exception with its stack trace.
                // It keeps the compiler from treating the catch block as falling through.
                throw;
            }
        }

    }
}
