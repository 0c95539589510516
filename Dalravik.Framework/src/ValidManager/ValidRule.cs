/*
 * Checks one input value against the rules attached to a key: required, text length, numeric
 * bounds, regular expression and allowed list, in that order. The Error of the first failing rule
 * becomes the result, and any absent rule is skipped.
 */
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace Dalravik.Framework.ValidManager
{
    /// <summary>
    /// 验证规则
    /// </summary>
    [XmlRoot("rule")]
    public class ValidRule
    {
        #region 属性
        /// <summary>
        /// 校验控件的Key值
        /// </summary>
        [XmlAttribute("key")]
        public string Key { get; set; }

        /// <summary>
        /// 是否必填
        /// </summary>
        [XmlAttribute("required")]
        public bool RequiredValue { get; set; }

        /// <summary>
        /// 必填提示信息
        /// </summary>
        [XmlAttribute("alert")]
        public string Alert { get; set; }

        /// <summary>
        /// 数值型规则
        /// </summary>
        [XmlElement("numeric")]
        public ValidNumeric NumericRule { get; set; }

        /// <summary>
        /// 文本长度规则
        /// </summary>
        [XmlElement("textLength")]
        public ValidTextLength TextLengthRule { get; set; }

        /// <summary>
        /// 正则表达式规则
        /// </summary>
        [XmlElement("regularExpressions")]
        public ValidRegularExpressions RegularRule { get; set; }

        [XmlElement("range")]
        public ValidRange RangeRule { get; set; }
        #endregion

        /// <summary>
        /// 验证方法：验证通过时返回 “ValidResult（true,string.Empty）”
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public ValidResult Valid(string value)
        {
            // An empty value fails only a required rule; the other rules apply to what was entered.
            if (string.IsNullOrEmpty(value))
            {
                return new ValidResult(!RequiredValue, RequiredValue ? Alert : string.Empty);
            }
            double number;
            // MinLength and MaxLength are strings parsed on every call, so a non-numeric bound
            // throws FormatException. For example, min "3" rejects "12" (length 2) before any
            // numeric check.
            if (TextLengthRule != null
                && (!string.IsNullOrEmpty(TextLengthRule.MinLength) && value.Length < int.Parse(TextLengthRule.MinLength)
                    || !string.IsNullOrEmpty(TextLengthRule.MaxLength) && value.Length > int.Parse(TextLengthRule.MaxLength)))
            {
                return new ValidResult(false, TextLengthRule.Error);
            }
            // Parsing uses the invariant culture with Float style, so "1.5" and "1e3" parse but
            // "1,000" fails and returns the numeric error.
            if (NumericRule != null && !(double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && NumericRule.Valid(number)))
            {
                return new ValidResult(false, NumericRule.Error);
            }
            // IsMatch succeeds when any part of the value matches, so the whole value is checked
            // only if the pattern is anchored.
            if (RegularRule != null && !RegularRule.Regular.IsMatch(value))
            {
                return new ValidResult(false, RegularRule.Error);
            }
            // Array.IndexOf matches exact, case-sensitive strings, so "a" is not found in a list
            // holding "A"; a null Items array throws.
            if (RangeRule != null && Array.IndexOf(RangeRule.Items, value) < 0)
            {
                return new ValidResult(false, RangeRule.Error);
            }
            return new ValidResult(true, string.Empty);
        }

    }
}
