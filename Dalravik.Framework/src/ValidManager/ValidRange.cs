/*
 * Lists the exact values an input may take and the message ValidRule returns when the value is not
 * among them.
 */
using System.Xml.Serialization;

namespace Dalravik.Framework.ValidManager
{
    /// <summary>
    /// 范围规则
    /// </summary>
    [XmlRoot("range")]
    public class ValidRange
    {
        /// <summary>
        /// 错误提示信息
        /// </summary>
        [XmlAttribute("error")]
        public string Error { get; set; }

        [XmlElement("item")]
        public string[] Items { get; set; }
    }
}
