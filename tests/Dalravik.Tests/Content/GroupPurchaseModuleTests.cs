/*
 * Tests GroupPurchaseModule voucher handling against five campaigns seeded once, which differ by
 * type, time window and Usable flag, with their product quantities and voucher codes. The tests
 * cover code validation, the product set a code unlocks, marking codes used by an order, and the
 * usable-campaign check served through a small HTTP handler run by WebHost. Only the first test
 * changes data, and only codes P8A3 and P8A4, so the theory cases on P8A1 and P8A2 hold in any run
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Dalravik.Framework.BizModule;
using Dalravik.Tests.Support;
using Xunit;

namespace Dalravik.Tests.Content
{
    /// <summary>Job 19: group-purchase vouchers.</summary>
    [Collection("Database")]
    public class GroupPurchaseModuleTests
    {
        private static readonly Lazy<bool> Seeded = new Lazy<bool>(() =>
        {
            const string gpas = "insert into GroupPurchases (GroupPurchaseID, GpasTitle, GpasType, StartTime, EndTime, Usable) values (@p0, @p1, @p2, @p3, @p4, @p5)";
            DateTime now = DateTime.Now;
            Db.Exec(gpas, 80001, "P8 gpas", 1, now.AddDays(-1), now.AddDays(1), true);
            Db.Exec(gpas, 80002, "P8 other", 2, now.AddDays(-1), now.AddDays(1), true);
            Db.Exec(gpas, 80003, "P8 not started", 1, now.AddDays(1), now.AddDays(2), true);
            Db.Exec(gpas, 80004, "P8 switched off", 1, now.AddDays(-1), now.AddDays(1), false);
            Db.Exec(gpas, 80005, "P8 ended", 1, now.AddDays(-2), now.AddDays(-1), true);
            const string product = "insert into GroupPurchaseProduct (GroupPurchaseID, ProductID, Quantity) values (@p0, @p1, @p2)";
            Db.Exec(product, 80001, 80301, 2);
            Db.Exec(product, 80001, 80302, 1);
            Db.Exec(product, 80003, 80301, 4);
            Db.Exec(product, 80005, 80301, 5);
            const string code = "insert into GroupPurchaseCode (GroupPurchaseID, VoucherCode, IsUsed) values (@p0, @p1, @p2)";
            foreach (string c in new[] { "P8A1", "P8A3", "P8A4" })
                Db.Exec(code, 80001, c, false);
            // P8A2 is seeded as already used, so it fails every validity check below.
            Db.Exec(code, 80001, "P8A2", true);
            Db.Exec(code, 80002, "P8B1", false);
            Db.Exec(code, 80003, "P8C1", false);
            Db.Exec(code, 80005, "P8E1", false);
            return true;
        });

        private readonly GroupPurchaseModule module = BizModule.CreateModule<GroupPurchaseModule>();

        public GroupPurchaseModuleTests()
        {
            Assert.True(Seeded.Value);
        }

        [Fact]
        public void VoucherCodeGivesItsCampaignProductsAndIsMarkedUsedByAnOrder()
        {
            var products = new Dictionary<int, int> { { 80301, 2 }, { 80302, 1 } };
            // The campaign's product lines map ProductID to quantity: 80301 to 2 and 80302 to 1.
            Assert.Equal(products, module.GetProductQuantity(80001));
            Assert.Equal(new Dictionary<int, int> { { 80001, 1 } }, module.ValidGpasCode("P8A1"));
            Assert.Contains(module.CheckGroupCode("P8A1"), new[] { 2, 1 });
            // A valid code is expected to yield the same product map as its campaign ID does.
            Assert.Equal(products, module.GetPromotionProduct("P8A1"));

            int order = Db.Order(80301, 1, 0, 80301, 2, 80302, 1);
            // Of the three codes only P8A3 and P8A4 are unused, so 2 is expected as the number
            // newly marked against the order.
            Assert.Equal(2, module.UpdateCodeUse(new Dictionary<string, int> { { "P8A3", 80001 }, { "P8A2", 80001 }, { "P8A4", 80001 } }, order));
            Assert.False(module.ValidGpasCode(80001, "P8A3"));
            // The order's group products are its distinct products, 80301 and 80302; their order
            // is not asserted.
            Assert.Equal(new[] { 80301, 80302 }, module.GetGroupProductID(order).OrderBy(p => p));
        }

        [Theory]
        [InlineData(80001, "P8A1", true)]
        [InlineData(80001, "P8ZZ", false)] // unknown
        [InlineData(80001, "P8A2", false)] // used
        [InlineData(80002, "P8A1", false)] // another campaign's code
        [InlineData(89999, "P8A1", false)] // no such campaign
        public void VoucherCodeIsValidOnlyUnusedAndForItsOwnCampaign(int gpasId, string code, bool valid)
        {
            Assert.Equal(valid, module.ValidGpasCode(gpasId, code));
        }

        [Theory]
        [InlineData("P8C1")] // not started
        [InlineData("P8E1")] // ended
        [InlineData("P8A2")] // used
        public void CodeOutsideItsCampaignWindowOrUsedGivesNothing(string code)
        {
            // A code whose campaign has not started or has ended, or a code already used, is
            // expected to give 0 and an empty product map.
            Assert.Equal(0, module.CheckGroupCode(code));
            Assert.Empty(module.GetPromotionProduct(code));
        }

        /// <summary>
        /// Writes the campaign title only after GetUsableGpasInfo returns, so the response shows
        /// whether the module let the request through.
        /// </summary>
        public class UsableGpas : IHttpHandler
        {
            public bool IsReusable { get { return false; } }

            public void ProcessRequest(HttpContext context)
            {
                // int.Parse reads the id query value; every case passes a number.
                var gp = BizModule.CreateModule<GroupPurchaseModule>().GetUsableGpasInfo(int.Parse(context.Request.QueryString["id"]));
                context.Response.Write("usable:" + gp.GpasTitle);
            }
        }

        [Theory]
        [InlineData(80001, "usable:P8 gpas")]
        [InlineData(80003, "alert('本次团购活动还未开始');window.location.href='/Default.aspx'")]
        [InlineData(80004, "alert('无效的团购')")]
        [InlineData(80005, "alert('本次团购活动已经过期')")]
        public void UsableCampaignIsReturnedElseThePageAlertsAndLeaves(int gpasId, string body)
        {
            var response = WebHost.Send<UsableGpas>("/gpas.aspx?id=" + gpasId);
            Assert.Equal(200, response.Status);
            Assert.Contains(body, response.Body);
            // For every campaign but 80001, the handler's own text must be absent. So the module
            // is expected to write its alert and stop the request before control reaches the
            // handler's Response.Write, while the status stays 200.
            Assert.Equal(gpasId == 80001, response.Body.Contains("usable:"));
        }
    }
}
