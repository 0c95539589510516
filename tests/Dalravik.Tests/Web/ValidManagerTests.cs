/*
 * Tests the validation rules in two ways. The Register page checks three posted fields against the
 * "register" rule set and then writes every rule set as JSON. The remaining tests build single
 * ValidRule objects in code to exercise the required, length, numeric, regular expression and
 * range checks one at a time. Each Valid call gives a ValidResult. Its Error is empty when the
 * value passes and holds the failing rule's message otherwise.
 */
using System.Web;
using Dalravik.Framework.ValidManager;
using Dalravik.Tests.Support;
using Xunit;
using NumericType = Dalravik.Framework.ValidManager.ValidNumeric.NumericValueType;

namespace Dalravik.Tests.Web
{
    public class ValidManagerTests
    {
        /// <summary>A registration page: checks each posted field with the "register" rules (Web/valid-rules.xml).</summary>
        public class Register : IHttpHandler
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext context)
            {
                // Each field's error is followed by "|", so a field that passes leaves an empty
                // segment between two bars.
                foreach (string key in new[] { "UserName", "Age", "Sex" })
                    context.Response.Write(ValidManager.GetRule("register", key).Valid(context.Request.Form[key]).Error + "|");
                context.Response.Write(ValidManager.SerializationJSON());
            }
        }

        [Fact]
        public void PostedFormIsCheckedWithTheRulesFileAndTheRulesGoToTheBrowserAsJson()
        {
            string body = WebHost.Send<Register>("/register.aspx", "UserName=%E5%BC%A0%E4%B8%89&Age=17&Sex=%E7%94%B7").Body;

            // Expected: UserName and Age fail with their messages from the rules file, Sex passes
            // and leaves an empty segment, and the JSON of the "register" set follows directly.
            Assert.StartsWith("用户名只能含字母、数字|年龄须在18-99之间||{\"register\":{\"UserName\":{\"Key\":\"UserName\",\"RequiredValue\":true,", body);
            Assert.Contains("\"RegularText\":\"^\\\\w+$\"", body);
            Assert.Contains("\"Items\":[\"男\",\"女\"]", body);
        }

        [Theory]
        [InlineData("", false, "请输入用户名")]
        [InlineData("ab", true, "")]
        public void RequiredRuleAlertsOnAnEmptyValue(string value, bool result, string error)
        {
            ValidResult r = new ValidRule { RequiredValue = true, Alert = "请输入用户名" }.Valid(value);
            Assert.Equal(result, r.Result);
            Assert.Equal(error, r.Error);
        }

        [Fact]
        public void EmptyValueOfAnOptionalFieldPassesItsOtherRules()
        {
            // Without RequiredValue an empty string passes, even though "" is not one of the range
            // items.
            Assert.True(new ValidRule { RangeRule = new ValidRange { Items = new[] { "男" } } }.Valid("").Result);
        }

        [Theory]
        [InlineData("a", false)]
        [InlineData("ab", true)]
        [InlineData("abcd", true)]
        [InlineData("abcde", false)]
        public void TextLengthRuleKeepsTheLengthWithinMinAndMax(string value, bool result)
        {
            // MinLength and MaxLength are given as strings, and both bounds are inclusive: lengths
            // 2 and 4 pass, while lengths 1 and 5 fail with the rule's Error.
            ValidResult r = new ValidRule { TextLengthRule = new ValidTextLength { MinLength = "2", MaxLength = "4", Error = "长度" } }.Valid(value);
            Assert.Equal(result, r.Result);
            Assert.Equal(result ? "" : "长度", r.Error);
        }

        [Theory]
        [InlineData(NumericType.Between, "18", true)]
        [InlineData(NumericType.Between, "99.5", false)]
        [InlineData(NumericType.Between, "abc", false)]
        [InlineData(NumericType.NotBetween, "50", false)]
        [InlineData(NumericType.NotBetween, "100", true)]
        [InlineData(NumericType.GreaterThan, "18", false)]
        [InlineData(NumericType.EqualGreaterThan, "18", true)]
        [InlineData(NumericType.LessThen, "99", false)]
        [InlineData(NumericType.EqualLessThen, "99", true)]
        public void NumericRuleComparesWithMinAndMax(NumericType type, string value, bool result)
        {
            // With MinValue 18 and MaxValue 99, Between accepts 18 and rejects 99.5 and
            // non-numeric text, and NotBetween rejects 50 and accepts 100. EqualGreaterThan
            // accepts 18 and EqualLessThen accepts 99, while GreaterThan and LessThen reject those
            // same values.
            ValidResult r = new ValidRule { NumericRule = new ValidNumeric { ValidType = type, MinValue = 18, MaxValue = 99, Error = "数值" } }.Valid(value);
            Assert.Equal(result, r.Result);
            Assert.Equal(result ? "" : "数值", r.Error);
        }

        [Theory]
        [InlineData("13800138000", true)]
        [InlineData("1380013800x", false)]
        public void RegularExpressionRuleMatchesTheValue(string value, bool result)
        {
            // The pattern needs a 1 followed by exactly ten digits, so the eleven-digit value
            // passes and one ending in a letter fails.
            ValidResult r = new ValidRule { RegularRule = new ValidRegularExpressions { RegularText = @"^1\d{10}$", Error = "手机号" } }.Valid(value);
            Assert.Equal(result, r.Result);
            Assert.Equal(result ? "" : "手机号", r.Error);
        }

        [Theory]
        [InlineData("女", true)]
        [InlineData("未知", false)]
        public void RangeRuleAllowsOnlyItsItems(string value, bool result)
        {
            // Only exact members of Items pass; any other text fails with the rule's Error.
            ValidResult r = new ValidRule { RangeRule = new ValidRange { Items = new[] { "男", "女" }, Error = "性别" } }.Valid(value);
            Assert.Equal(result, r.Result);
            Assert.Equal(result ? "" : "性别", r.Error);
        }
    }
}
