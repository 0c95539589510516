/*
 * Checks that Base64 encoding under the gb2312 code page gives a fixed string, and that decoding
 * it restores the mixed Chinese and ASCII text.
 */
using Dalravik.Framework.Web;
using Xunit;

namespace Dalravik.Tests.Web
{
    public class EncryptUtilityTests
    {
        [Fact]
        public void Base64RoundTripKeepsChineseTextInGb2312()
        {
            string encoded = EncryptUtility.EncodeBase64("gb2312", "达尔维克 shop");
            Assert.Equal("tO+2+86sv8sgc2hvcA==", encoded);
            Assert.Equal("达尔维克 shop", EncryptUtility.DecodeBase64("gb2312", encoded));
        }
    }
}
