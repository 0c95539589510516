/*
 * Checks delivery lookups and fees against the data OrderData inserts: deliverers, invoice and
 * payment types, delivery area rules, and fees by address or area name. Each test reads
 * OrderData.Address first, which inserts that shared data once per process.
 */
using System.Data;
using System.Linq;
using Dalravik.Framework.BizModule;
using Xunit;
using static Dalravik.Tests.Orders.OrderData;

namespace Dalravik.Tests.Orders
{
    [Collection("Database")]
    public class DeliveryTests
    {
        private readonly OrderModule _orders = BizModule.CreateModule<OrderModule>();

        [Fact]
        public void DeliverersInvoiceAndPaymentTypesAndTheFeeToAnAddress()
        {
            // Reading Address triggers the one-time inserts before any lookup runs.
            int address = Address;

            Assert.Contains(_orders.GetDeliverList(), d => d.DeliverID == Express && d.DeliverName == "Ord6 Express");
            Assert.Contains(_orders.GetInvoiceType(), t => t.InvoiceTypeID == Vat && t.InvoiceTypeName == "Ord6 VAT");
            Assert.Contains(_orders.GetPaymentType(), p => p.OrderPaymentTypeID == Bank);
            // Payment type 207 has IsShow false, so the list leaves it out and its info lookup
            // returns null.
            Assert.DoesNotContain(_orders.GetPaymentType(), p => p.OrderPaymentTypeID == HiddenBank);
            Assert.Equal("ORD6", _orders.GetPaymentTypeInfo(Bank).Bankcode);
            Assert.Null(_orders.GetPaymentTypeInfo(HiddenBank));
            // The rule ids 6001 to 6004 divide to 6, and the count of four includes the
            // switched-off Post rule.
            Assert.Equal(4, _orders.GetDeliveryArea().Count(a => a.AreaDeliveryID / 1000 == 6));
            // 2.5 kg to a city of the province: ceiling(10 + 1.5 * 8).
            Assert.Equal(22m, _orders.GetDeliveryAddressFee(address, Express, 100m, 2.5m));
            // At 100 and 0.5 kg, only Express is offered, because Post's rule has AllowUse off;
            // the fee is the base 10.
            DataRow usable = _orders.GetDeliveryAddressFee(address, 100m, 0.5m).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { Express, 10m }, new[] { usable["DeliverID"], usable["DeliverFee"] });
        }

        /// <summary>
        /// A free price of -1 keeps the rule's base price, while 0 replaces it: 0 + 1.5 kg over × 8
        /// = 12.
        /// </summary>
        [Theory]
        [InlineData("Ord6City", 100, 0.5, -1, 10)]       // the province's rule, within the allowed weight
        [InlineData("Ord6City", 100, 1.1, -1, 11)]       // 0.1 kg over: ceiling(10 + 0.1 * 8)
        [InlineData("Ord6City", 200, 2.5, -1, 12)]       // free shipping from 200 on: only the overweight part
        [InlineData("Ord6Town", 100, 2.5, -1, 8)]        // the town's own rule wins: ceiling(6 + 0.5 * 3)
        [InlineData("Ord6City", 100, 2.5, 0, 12)]        // a free price replaces the base price only
        [InlineData("Ord6Nowhere", 100, 2.5, -1, 0)]
        public void AreaFeeFollowsAreaAmountBandAndWeight(string area, double amount, double weight, double freePrice, double fee)
        {
            // The discard still forces the shared inserts before the fee lookup.
            _ = Address;

            Assert.Equal((decimal)fee, _orders.GetDeliveryAreaFee(area, Express, (decimal)amount, (decimal)weight, (decimal)freePrice));
        }
    }
}
