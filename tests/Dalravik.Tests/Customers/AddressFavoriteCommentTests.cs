/*
 * Checks member addresses, favorites, product comments and feedback against the shared test
 * database. The constructor seeds one province, one city and three products, and skips the inserts
 * when area 7001 already exists. Each test registers a fresh member through NewUser, so its rows
 * never mix with another test's rows. Tests call the user address, favorites, comment and user
 * info modules, then read results back through those modules or through direct SQL on Db.
 */
using System.Data;
using System.Linq;
using Dalravik.DB.Entity;
using Dalravik.Framework.BizModule;
using Xunit;
using static Dalravik.Tests.Customers.CustomerData;

using Dalravik.Tests.Support;

namespace Dalravik.Tests.Customers
{
    /// <summary>Jobs 15–17: user addresses, favorites and a user's lists, product comments and feedback.</summary>
    [Collection("Database")]
    public class AddressFavoriteCommentTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own module objects.
        /// </summary>
        private readonly UserAddressModule addresses = BizModule.CreateModule<UserAddressModule>();
        private readonly ProductCommentModule comments = BizModule.CreateModule<ProductCommentModule>();

        /// <summary>
        /// This constructor runs before every test, so the existence check on area 7001 makes the
        /// inserts happen only while the database lacks them.
        /// </summary>
        public AddressFavoriteCommentTests()
        {
            // Areas 7001 (province) > 7002 (city, warehouse 7); products 7001–7003 on sale.
            if (Db.Scalar<int>("select count(*) from Areas where AreaID=@p0", 7001) > 0)
                return;
            // The placeholders @p0 to @p5 take the arguments that follow, in order.
            const string area = "insert into Areas(AreaID,AreaName,AreaLevel,ParentID,AreaDetail,WareHouseID) values(@p0,@p1,@p2,@p3,@p4,@p5)";
            Db.Exec(area, 7001, "C7Province", 1, 0, "C7Province", 7);
            // The city's AreaDetail joins the province and city names, and GetUserAddress returns
            // it for any address in area 7002.
            Db.Exec(area, 7002, "C7Harbour", 2, 7001, "C7Province C7Harbour", 7);
            const string product = "insert into Product(ProductID,ProductName,CategoryID,AllowSale,SalePrice,MarketPrice) values(@p0,@p1,@p2,@p3,@p4,@p5)";
            Db.Exec(product, 7001, "C7 tea", 7001, true, 10m, 12m);
            Db.Exec(product, 7002, "C7 rice", 7001, true, 20m, 22m);
            Db.Exec(product, 7003, "C7 salt", 7001, true, 30m, 32m);
        }

        /// <summary>
        /// Every address sits in city 7002, so its area detail and warehouse 7 are known in
        /// advance; only the owner, street text and default flag vary.
        /// </summary>
        private static UserAddress Address(int userID, string address, bool isDefault)
        {
            return new UserAddress
            {
                UserID = userID, AddressTitle = "home", RealName = "Real", AreaID = 7002, Address = address,
                Email = "a@t.example", Telephone = "010-1", Cellphone = "139", ZipCode = "100000", IsDefault = isDefault
            };
        }

        [Fact]
        public void AddEditListAndDeleteAddresses()
        {
            string name;
            int user = NewUser(out name);
            // AddUserAddress returns the new row's id, which the lookups below use.
            int id = addresses.AddUserAddress(Address(user, "1 Harbour Road", true));
            Assert.Equal("1 Harbour Road", addresses.GetAddress(id).Address);
            Assert.Equal("C7Province C7Harbour", addresses.GetUserAddress(user).Rows[0]["AreaDetail"]);
            // The address resolves to its city and the parent province; the names are sorted
            // because the test does not rely on the order they come back in.
            Assert.Equal(new[] { "C7Harbour", "C7Province" }, addresses.GetAreasList(id).Select(a => a.AreaName).OrderBy(n => n));
            // The warehouse is found by area name and matches the 7 seeded for the city.
            Assert.Equal(7, addresses.GetAreaWareHouseID("C7Harbour"));

            UserAddress edited = Address(user, "2 Hill Street", true);
            edited.UserAddressID = id;
            // Changing the street text gives the address a new id, and the row under the old id is
            // gone.
            edited = addresses.EditUserAddress(edited);
            Assert.NotEqual(id, edited.UserAddressID);
            Assert.Null(addresses.GetAddress(id));

            // Changing only the zip code keeps the same id, unlike the street change above.
            edited.ZipCode = "200000";
            Assert.Equal(edited.UserAddressID, addresses.EditUserAddress(edited).UserAddressID);
            Assert.Equal("200000", addresses.GetAddress(edited.UserAddressID).ZipCode);

            // DeleteUserAddress reports one row removed, after which the member has no addresses
            // left.
            Assert.Equal(1, addresses.DeleteUserAddress(edited.UserAddressID));
            Assert.Empty(addresses.GetAddressList(user));
        }

        [Fact]
        public void TheLastAddressMadeDefaultIsTheOnlyDefaultAndTheMembersAddress()
        {
            string name;
            int user = NewUser(out name);
            // Both addresses are added as default; the second clears the first one's flag and
            // becomes the member's UserAddressID.
            int first = addresses.AddUserAddress(Address(user, "1 Harbour Road", true));
            int second = addresses.AddUserAddress(Address(user, "2 Hill Street", true));
            Assert.False(addresses.GetAddress(first).IsDefault);
            Assert.Equal(second, BizModule.CreateModule<UserInforModule>().GetUserInfo(user, null)["UserAddressID"]);

            UserAddress again = addresses.GetAddress(first);
            again.IsDefault = true;
            // Setting only the default flag keeps the id, and afterwards exactly one of the
            // member's addresses is default.
            Assert.Equal(first, addresses.EditUserAddress(again).UserAddressID);
            Assert.Equal(new[] { first }, addresses.GetAddressList(user).Where(a => a.IsDefault).Select(a => a.UserAddressID));

            // After the first address is deleted, the member record points at the second address
            // again.
            addresses.DeleteUserAddress(first);
            Assert.Equal(second, BizModule.CreateModule<UserInforModule>().GetUserInfo(user, null)["UserAddressID"]);
        }

        [Fact]
        public void AnAddressEditedBackToItsFormerTextKeepsTheNewText()
        {
            string name;
            int user = NewUser(out name);
            UserAddress a = Address(user, "1 Harbour Road", false);
            // The returned id is written back so the following edit targets the stored row.
            a.UserAddressID = addresses.AddUserAddress(a);
            a.Address = "2 Hill Street";
            a = addresses.EditUserAddress(a);
            a.Address = "1 Harbour Road";
            // A text edit creates a new row (see the first test), so this checks that going back
            // to the first text still returns the latest text.
            Assert.Equal("1 Harbour Road", addresses.EditUserAddress(a).Address);
        }

        [Fact]
        public void FavoritesPagedAndAUsersFeedbackAndComments()
        {
            var favorites = BizModule.CreateModule<FavoritesModule>();
            string name;
            int user = NewUser(out name);
            // The first add reports 1; adding the same product again reports less than 1 and
            // stores no second row.
            Assert.Equal(1, favorites.AddFavorites(user, 7001));
            Assert.True(favorites.AddFavorites(user, 7001) < 1);
            favorites.AddFavorites(user, 7002);
            favorites.AddFavorites(user, 7003);

            int total;
            // Page 1 of size 2 holds two of the three favorites, and total reports all 3.
            Assert.Equal(2, favorites.GetUserFavoritesList(user, 1, 2, out total).Count);
            Assert.Equal(3, total);
            // Page 9 is past the end, yet one item comes back: with 3 favorites and a page size of
            // 2, that matches the last page's single item.
            Assert.Single(favorites.GetUserFavoritesList(user, 9, 2, out total));
            Assert.Equal(2, favorites.GetUserFavoritesList(user, 2).Count);
            Assert.Equal(1, favorites.DelFavorites(user, 7001));
            // After DelFavorites returns 1, product 7001 no longer appears even in a list of up to
            // 10.
            Assert.DoesNotContain(7001, favorites.GetUserFavoritesList(user, 10).Select(p => p.ProductID));

            // Feedback on 7002 and a comment on 7003 by the same member show up in that member's
            // own lists, each with the product name joined in.
            comments.AddProductFeedBack(7002, user, name + "@t.example", name, "fresh?");
            comments.AddProductComment(new ProductComment { ProductID = 7003, RankRate = 4, CommentTitle = "ok", CommentContent = "good", UserID = user, UserName = name });
            Assert.Equal("C7 rice", favorites.GetFeedBackList(user).Rows[0]["ProductName"]);
            Assert.Equal("C7 salt", favorites.GetCommentList(user).Rows[0]["ProductName"]);
        }

        [Fact]
        public void CommentsRepliesAndFeedbackShowOncePublished()
        {
            string name;
            int user = NewUser(out name);
            int product = 7001;
            Assert.Equal(1, comments.AddProductComment(new ProductComment { ProductID = product, RankRate = 5, CommentTitle = "t", CommentContent = "c", UserID = user, UserName = name }));
            // The new comment's id is read back as the member's highest commentID.
            int comment = Db.Scalar<int>("select max(commentID) from ProductComment where UserID=@p0", user);
            // A reply id above 255, which a one-byte parameter could not carry.
            comments.AddProductComment(new ProductComment { ProductID = product, RankRate = 5, CommentTitle = "re", CommentContent = "r", UserID = user, UserName = name, ReplyID = 7001 });
            // The comment and the reply are not yet published, so the product's list has none of
            // this member's rows.
            Assert.DoesNotContain(comments.GetProductComment(product, 0, 1), c => c.UserID == user);

            // CommentState 2 publishes both of the member's rows.
            Db.Exec("update ProductComment set CommentState=@p1 where UserID=@p0", user, 2);
            // With 0 as the last argument, only the comment whose ReplyID is 0 comes back; with 1,
            // the reply with ReplyID 7001 comes back as well.
            Assert.Equal(new[] { comment }, comments.GetProductComment(product, 0, 0).Where(c => c.UserID == user).Select(c => c.commentID));
            Assert.Equal(new[] { 0, 7001 }, comments.GetProductComment(product, 0, 1).Where(c => c.UserID == user).Select(c => c.ReplyID).OrderBy(r => r));

            // The show row links the comment to category 7001 and uses the member id as ShowPage,
            // so the lookup by category and page below finds exactly this comment.
            Db.Exec("insert into PCommentShow(CommentID,InCategoryID,ShowPage,OrderID) values(@p0,@p1,@p2,@p3)", comment, 7001, user, 1);
            DataRow shown = comments.GetProductComment(7001, user).Rows[0];
            Assert.Equal("C7 tea", shown["ProductName"]);

            Assert.Equal(1, comments.AddProductFeedBack(product, user, name + "@t.example", name, "fresh?"));
            // Feedback stays hidden until FeedBackStatus is 2; DataTable.Select filters the
            // returned rows by the member's id.
            Assert.Empty(comments.GetProductFeedBack(product).Select("UserID=" + user));
            Db.Exec("update FeedBack set FeedBackStatus=@p1 where UserID=@p0", user, 2);
            Assert.Equal(name, comments.GetProductFeedBack(product).Select("UserID=" + user)[0]["UserName"]);
        }
    }
}
