/*
 * Holds a regular expression taken from XML element text, along with its error message, and
 * compiles it on first use.
 */
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using System.Xml.Serialization;

namespace Dalravik.Framework.ValidManager
{
    /// <summary>
    /// 正则表达式规则
    /// </summary>
    [XmlRoot("regularExpressions")]
    public class ValidRegularExpressions
    {
        private Regex _regular;

        /// <summary>
        /// 错误提示信息
        /// </summary>
        [XmlAttribute("error")]
        public string Error { get; set; }

        [XmlIgnore, ScriptIgnore]
        public Regex Regular
        {
            get
            {
                // Built once with ECMAScript syntax and cached, so changing RegularText afterwards
                // does not rebuild it; a null RegularText makes the Regex constructor throw.
                if (null == _regular)
                {
                    _regular = new Regex(this.RegularText,
                        RegexOptions.ECMAScript | RegexOptions.Compiled);
                }
                return _regular;
            }
        }

        [XmlText]
        public string RegularText { get; set; }
    }
}
