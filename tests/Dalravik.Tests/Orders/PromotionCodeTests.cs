/*
 * Checks promotion codes, promotion actions, flash-sale order promotions and ICBC codes through
 * OrderModule and ICBCService. Each test seeds its own rows, places orders with Place under member
 * ids 60201-60204, then reads the results back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.DB.Service;
using Dalravik.Framework.BizModule;
using Xunit;
using static Dalravik.Tests.Orders.OrderData;
using Dalravik.Tests.Support;

namespace Dalravik.Tests.Orders
{
    [Collection("Database")]
    public class PromotionCodeTests
    {
        private readonly OrderModule _orders = BizModule.CreateModule<OrderModule>();

        /// <summary>
        /// One order of two kettles at 50 for the member, with an optional code; when no promotions
        /// are given, params passes an empty array rather than null.
        /// </summary>
        private int Place(int userID, string code, params OrderPromotion[] promotions)
        {
            return _orders.CreateOrder(NewOrder(userID), new List<OrderDetail> { Line(Kettle, 50m, 2) }, promotions, null, code);
        }

        [Fact]
        public void CpsCodeIsIssuedFoundAndCountedPerMemberOnceUsed()
        {
            // The code string is issued from this template and used as returned in every check
            // below.
            string code = BizModule.CreateModule<UserInforModule>().GetCPSPromotionCode(new PromotionCode
            {
                PromotionTitle = "Ord6 CPS", StartTime = DateTime.Today, EndTime = DateTime.Today.AddDays(30), UsedLimit = 1,
                PromotionCodeStatus = 2, PromotionAmount = 10m, OrderAmount = 100m, PromotionType = 0
            });

            Assert.Equal(10m, _orders.GetPromotionCode(code).PromotionAmount);
            // ValidPromotionCode is expected false before the member uses the code, true after an
            // order with it, and false for another member; the use count is then 1.
            Assert.False(_orders.ValidPromotionCode(code, 60201));
            Place(60201, code);
            Assert.True(_orders.ValidPromotionCode(code, 60201));
            Assert.False(_orders.ValidPromotionCode(code, 60202));
            Assert.Equal(1, _orders.ValidPromotionNumber(code));
        }

        [Fact]
        public void UnknownAndClosedCodesAreNotFoundAndAnUnknownCodeIsNotRecorded()
        {
            // Despite its name the constant holds the insert statement, reused for both rows.
            const string code = "insert into PromotionCode (PromotionCode, PromotionTitle, StartTime, EndTime, PromotionCodeStatus) values (@p0, @p1, @p2, @p3, @p4)";
            Db.Exec(code, "O6OPEN", "Ord6 open", new DateTime(2020, 1, 1), new DateTime(2099, 1, 1), 3);
            // O6OLD's end time has already passed.
            Db.Exec(code, "O6OLD", "Ord6 old", new DateTime(2020, 1, 1), new DateTime(2020, 2, 1), 4);

            // The lookup in lower case is expected to find the row stored in upper case.
            Assert.Equal("O6OPEN", _orders.GetPromotionCode("o6open").CodeValue);
            Assert.Null(_orders.GetPromotionCode("O6OLD"));
            Assert.Null(_orders.GetPromotionCode("O6NONE"));
            // An order with an unknown code still goes through, and the code's count stays 0.
            Place(60203, "O6NONE");
            Assert.Equal(0, _orders.ValidPromotionNumber("O6NONE"));
        }

        [Fact]
        public void ActivePromotionActionsFlashSaleOrdersAndIcbcCodes()
        {
            const string action = "insert into PromotionAction (PromotionActionID, PromotionActionTitle, StartTime, EndTime, GiftProductID, GiftProductQuantity, Disabled) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)";
            // 6001 is stored with Disabled true and 6002 with false; GetPromotionAction is
            // expected to list only 6001.
            Db.Exec(action, 6001, "Ord6 on", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), Cup, 1, true);
            Db.Exec(action, 6002, "Ord6 off", DateTime.Today.AddDays(-1), DateTime.Today.AddDays(1), Cup, 1, false);
            Db.Exec("insert into ICBCPromotion (PromotionCode, MobilePhoneNo) values (@p0, @p1)", "O6ICBC", "13800006204");
            Db.Exec("insert into ccbSalePrice (id, ProductID, SalePrice) values (@p0, @p1, @p2)", 6001, Kettle, 45m);
            // Only flashSale carries a type 2 promotion, so CheckOrderPromotion is expected true
            // for it and false for plain.
            int flashSale = Place(60204, null, new OrderPromotion { PromotionType = 2, PromotionAmount = 5m, PromotionID = 6001, PromotionQuantity = 1 });
            int plain = Place(60204, null);

            // Integer division keeps ids 6000-6999, this test's rows, since the shared database
            // may hold other actions; 6001 / 1000 = 6.
            Assert.Equal(new[] { 6001 }, _orders.GetPromotionAction().Select(a => a.PromotionActionID).Where(i => i / 1000 == 6).ToArray());
            Assert.True(_orders.CheckOrderPromotion(flashSale));
            Assert.False(_orders.CheckOrderPromotion(plain));
            Assert.Equal(1, ICBCService.CheckICBCProduct(Kettle));
            // A phone number that does not match the seeded row finds nothing.
            Assert.Equal(0, ICBCService.GetICBCPromotion("13800009999", "O6ICBC").Rows.Count);
            Assert.Equal(1, ICBCService.GetICBCPromotion("13800006204", "O6ICBC").Rows.Count);
            // Binding the code is expected to succeed for flashSale and fail for plain; afterwards
            // the row holds flashSale's id and the lookup that found one row finds none.
            Assert.True(ICBCService.UpdateICBCPromotion(flashSale, "O6ICBC"));
            Assert.False(ICBCService.UpdateICBCPromotion(plain, "O6ICBC"));
            Assert.Equal(flashSale, Db.Scalar<int>("select OrderId from ICBCPromotion where PromotionCode = @p0", "O6ICBC"));
            Assert.Equal(0, ICBCService.GetICBCPromotion("13800006204", "O6ICBC").Rows.Count);
        }
    }
}
