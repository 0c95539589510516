/*
 * Exception the business modules throw to carry a message meant for the user, such as a refused
 * vote, up to the caller; it keeps the standard constructors, including the one used by runtime
 * serialization.
 */
using System;
using System.Runtime.Serialization;
namespace Dalravik.Framework.BizModule
{
    /// <summary>
    /// BizModule的异常类
    /// </summary>
    [Serializable]
    public class BeanException : Exception
    {
        //
        // 对于标准异常，定义下面四个构造函数。
        //

        /// <summary>
        /// 初始化 BeanException 类的新实例
        /// </summary>
        public BeanException() { }

        public BeanException(string message) : base(message) { }
        public BeanException(string message, Exception inner) : base(message, inner) { }
        protected BeanException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }
}
