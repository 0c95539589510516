using System.Xml.Serialization;

namespace Dalravik.Framework.ValidManager
{
    /// <summary>
    /// 数字类型规则
    /// </summary>
    [XmlRoot("numeric")]
    public class ValidNumeric
    {
        public enum NumericValueType
        {
            /// <summary>
            /// 范围
            /// </summary>
            Between,
            /// <summary>
            /// 非范围
            /// </summary>
            NotBetween,
            /// <summary>
            /// 大于
            /// </summary>
            GreaterThan,
            /// <summary>
            /// 小于
            /// </summary>
            LessThen,
            /// <summary>
            /// 大于等于
            /// </summary>
            EqualGreaterThan,
            /// <summary>
            /// 小于等于
            /// </summary>
            EqualLessThen
        }

        /// <summary>
        /// 错误提示信息
        /// </summary>
        [XmlAttribute("error")]
        public string Error { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [XmlAttribute("type")]
        public NumericValueType ValidType { get; set; }

        /// <summary>
        /// 最小数值
        /// </summary>
        [XmlAttribute("min")]
        public double MinValue { get; set; }

        /// <summary>
        /// 最大数值
        /// </summary>
        [XmlAttribute("max")]
        public double MaxValue { get; set; }

        /// <summary>
        /// 数值是否符合规则（大于、大于等于比较 min，小于、小于等于比较 max）
        /// </summary>
        public bool Valid(double value)
        {
            switch (ValidType)
            {
                case NumericValueType.Between: return value >= MinValue && value <= MaxValue;
                case NumericValueType.NotBetween: return value < MinValue || value > MaxValue;
                case NumericValueType.GreaterThan: return value > MinValue;
                case NumericValueType.LessThen: return value < MaxValue;
                case NumericValueType.EqualGreaterThan: return value >= MinValue;
                default: return value <= MaxValue;
            }
        }
    }
}
