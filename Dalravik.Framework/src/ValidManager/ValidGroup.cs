using System.Xml.Serialization;

namespace Dalravik.Framework.ValidManager
{
    /// <summary>
    /// 校验分组
    /// </summary>
    [XmlRoot("group"), XmlType("group")]
    public class ValidGroup
    {
        /// <summary>
        /// 分组名称
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// 分组内的规则
        /// </summary>
        [XmlElement("rule")]
        public ValidRuleCollection Rules { get; set; }
    }
}
