using Xunit;

namespace Dalravik.Tests.WebPay
{
    /// <summary>
    /// SPDB and BOCC sign and verify through the banks' COM components, which cannot be created
    /// here (no COM under Mono); only what happens before the signer runs.
    /// </summary>
    [Collection("Database")]
    public class SignedGatewayTests
    {
        [Theory, InlineData("SPDB"), InlineData("BOCC")]
        public void EmptyReplyIsRefusedBeforeTheSigner(string gateway)
        {
            Assert.Equal(new[] { "订单支付失败，请在您的订单明细中重新提交支付。" }, Shop.Reply(gateway, "/NetPay/Return.aspx", ""));
        }
    }
}
