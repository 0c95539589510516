using System;
using System.Runtime.Serialization;
namespace Dalravik.Framework.ValidManager
{
    /// <summary>
    /// 验证结果
    /// </summary>
    public struct ValidResult
    {
        /// <summary>
        /// Immutable pair of outcome and error text.
        /// </summary>
        public readonly bool Result;
        public readonly string Error;

        public ValidResult(bool _r, string _e) 
        {
            this.Result = _r;
            this.Error = _e;
        }
    }

    /// <summary>
    /// 当前类中的异常，用来描述异常的信息和类型
    /// </summary>
    [Serializable]
    public class ValidException : Exception
    {
        //
        // 对于标准异常，定义下面四个构造函数。
        //
        public ValidException() { }
        public ValidException(string message) : base(message) { }
        public ValidException(string message, Exception inner) : base(message, inner) { }
        protected ValidException(
          SerializationInfo info,
          StreamingContext context)
            : base(info, context) { }
    }

    public class ValidManager
    {
        private static ValidGroupCollection Groups;

        /// <summary>
        /// 获得验证分组的规则
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="ruleKey"></param>
        /// <returns></returns>
        public static ValidRule GetRule(string groupName, string ruleKey)
        {
            // Always returns a new default rule; neither argument is read.
            return new ValidRule();
        }
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static ValidManager()
        {
            // The group collection is created empty and nothing shown adds to it.
            Groups = new ValidGroupCollection();
        }

        public static string SerializationJSON()
        {
            // Always returns null.
            return null;
        }
    }
}
