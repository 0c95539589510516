/*
 * Loads validation rule groups once from an XML file named in the application settings, and
 * exposes them by group name and rule key and as JSON. ValidResult pairs a pass flag with an error
 * text, and ValidException carries validation failures as exceptions.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Runtime.Serialization;
using System.Web.Hosting;
using System.Web.Script.Serialization;
using System.Xml;
using System.Xml.Serialization;
namespace Dalravik.Framework.ValidManager
{
    /// <summary>
    /// 验证结果
    /// </summary>
    public struct ValidResult
    {
        public readonly bool Result;
        public readonly string Error;

        public ValidResult(bool result, string error) 
        {
            this.Result = result;
            this.Error = error;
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
        /// <summary>
        /// Set only by the static constructor, so every caller reads the same groups.
        /// </summary>
        private static ValidGroupCollection Groups;

        /// <summary>
        /// 获得验证分组的规则
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="ruleKey"></param>
        /// <returns></returns>
        public static ValidRule GetRule(string groupName, string ruleKey)
        {
            return Groups[groupName].Rules[ruleKey];
        }
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static ValidManager()
        {
            // appSettings["ValidRulesFile"] names the rules file, a virtual path such as
            // "~/App_Data/valid.xml": <groups><group name=".."><rule key=".." ..>..</rule></group></groups>
            using (XmlReader reader = XmlReader.Create(HostingEnvironment.MapPath(ConfigurationManager.AppSettings["ValidRulesFile"])))
            {
                // If the file cannot be read or parsed, the static constructor throws, and every
                // later use of ValidManager fails with TypeInitializationException.
                Groups = (ValidGroupCollection)new XmlSerializer(typeof(ValidGroupCollection), new XmlRootAttribute("groups")).Deserialize(reader);
            }
        }

        /// <summary>
        /// 分组及规则的 JSON：{ 分组名: { 规则Key: 规则 } }，正则表达式为 ECMAScript
        /// </summary>
        public static string SerializationJSON()
        {
            // ToDictionary throws on a repeated group name, or on a repeated rule key within a
            // group.
            return new JavaScriptSerializer().Serialize(Groups.ToDictionary(g => g.Name, g => g.Rules.ToDictionary(r => r.Key)));
        }
    }
}
