using System.Xml.Serialization;

namespace Dalravik.Framework.ValidManager
{
    /// <summary>
    /// 文本长度规则
    /// </summary>
    [XmlRoot("textLength")]
    public class ValidTextLength
    {
        /// <summary>
        /// 错误提示信息
        /// </summary>
        [XmlAttribute("error")]
        public string Error { get; set; }

        /// <summary>
        /// 最小长度
        /// </summary>
        [XmlAttribute("min")]
        public string MinLength { get; set; }

        /// <summary>
        /// 最大长度
        /// </summary>
        [XmlAttribute("max")]
        public string MaxLength { get; set; }
    }
}
