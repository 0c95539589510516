/*
 * Tests CategoryModule and BrandService against a small category tree, navigation links,
 * recommended images and recommended brands, all seeded once for the class. The first test checks
 * how each list is filtered and ordered. The second checks the upward parent walk and the
 * one-level child list, which both skip categories whose IsShow is false. Both tests only read the
 * shared rows.
 */
using System;
using System.Data;
using System.Linq;
using Dalravik.DB.Service;
using Dalravik.Framework.BizModule;
using Xunit;
using Dalravik.Tests.Support;

namespace Dalravik.Tests.Content
{
    /// <summary>Job 4: categories, navigation, ad images, recommended brands, brand list.</summary>
    [Collection("Database")]
    public class CategoryModuleTests
    {
        private static readonly Lazy<bool> Seeded = new Lazy<bool>(() =>
        {
            // 80001 > 80002 > 80003 and 80001 > 80005; 80004 is hidden and 80006 hangs under it.
            const string cat = "insert into Category (CategoryID, ParentID, CategoryName, CategoryLevel, OrderID, IsShow) values (@p0, @p1, @p2, @p3, @p4, @p5)";
            Db.Exec(cat, 80001, 0, "P8 food", 1, 1, true);
            Db.Exec(cat, 80002, 80001, "P8 fruit", 2, 2, true);
            Db.Exec(cat, 80003, 80002, "P8 apples", 3, 1, true);
            Db.Exec(cat, 80004, 80001, "P8 hidden", 2, 3, false);
            Db.Exec(cat, 80005, 80001, "P8 milk", 2, 1, true);
            Db.Exec(cat, 80006, 80004, "P8 under hidden", 3, 1, true);
            Db.Insert("RecommendPage (PageID, PageName)", new object[] { 80001, "P8 page" });
            // ShowPage and ChannelID both take @p4, so each link's ShowPage equals its channel,
            // 80001 here.
            const string navig = "insert into CategoryNavig (NavigID, NavigContent, CategoryID, OrderID, ShowPage, NavigType, ChannelID) values (@p0, @p1, @p2, @p3, @p4, @p5, @p4)";
            Db.Exec(navig, 80001, "fruit link", 80002, 2, 80001, 1);
            Db.Exec(navig, 80002, "apple link", 80003, 1, 80001, 2);
            const string img = "insert into RecommendImages (ImgID, ImgTitle, ImgURL, RankRate, Type, CategoryID, ImgPage) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)";
            Db.Exec(img, 80001, "third", "a.jpg", 3, 1, 80001, 208);
            Db.Exec(img, 80002, "first", "a.jpg", 1, 1, 80001, 208);
            Db.Exec(img, 80003, "second", "a.jpg", 2, 1, 80001, 208);
            Db.Exec(img, 80004, "other type", "a.jpg", 0, 2, 80001, 208);
            const string brand = "insert into Brand (BrandID, BrandName, BrandENName, OrderID) values (@p0, @p1, @p1, @p2)";
            const string rb = "insert into ReCommendBrand (CategoryID, BrandID, OrderID) values (@p0, @p1, @p2)";
            for (int i = 1; i <= 3; i++)
            {
                Db.Exec(brand, 80000 + i, "P8 brand " + i, i);
                // Recommendation order is 2, 1, 3 for brands 80001 to 80003, so brand 2 sorts
                // first, unlike the brands' own OrderID, which equals i.
                Db.Exec(rb, 80001, 80000 + i, new[] { 2, 1, 3 }[i - 1]);
            }
            return true;
        });

        private readonly CategoryModule module = BizModule.CreateModule<CategoryModule>();

        public CategoryModuleTests()
        {
            Assert.True(Seeded.Value);
        }

        [Fact]
        public void CategoriesNavigationImagesAndBrandsComeBackFilteredAndOrdered()
        {
            Assert.Contains(module.GetCategorys(), c => c.CategoryID == 80001 && c.CategoryName == "P8 food");
            // Children of 80001 come back by OrderID, milk (1) before fruit (2), and the hidden
            // 80004 is dropped.
            Assert.Equal(new[] { 80005, 80002 }, module.GetCategorys(80001).Select(c => c.CategoryID));
            Assert.Equal("P8 apples", module.GetCategoryInfo(80003).Single().CategoryName);
            Assert.Contains(module.GetCategoryNavigation(80003), c => c.CategoryID == 80003);

            // Both links belong to channel 80001, and the apple link comes first with OrderID 1.
            Assert.Equal(new[] { 80002, 80001 }, module.GetNavigList(80001, 80001).Select(n => n.NavigID));
            // Passing 0 as the first argument still returns link 80001, with the category name
            // joined in and ShowPage read back as a string.
            Assert.Contains(module.GetNavigList(0, 80001), n => n.NavigID == 80001 && n.CategoryName == "P8 fruit" && n.ShowPage == "80001");
            DataTable navig = module.GetNavigTable(80001, 0, 2);
            // Only the NavigType 2 row is expected, joined with the name of its RecommendPage.
            Assert.Equal("apple link|P8 page", string.Join("|", navig.AsEnumerable().Select(r => r["NavigContent"] + "|" + r["PageName"])));

            // Only Type 1 images are expected, taken by ascending RankRate and cut to two, so
            // ranks 1 and 2 are kept and rank 3 is left out.
            Assert.Equal(new[] { "first", "second" }, module.GetCategoryADImg(208, 80001, 1, 2).AsEnumerable().Select(r => (string)r["ImgTitle"]));
            // Without the filters, every image of page 208 comes back by RankRate: 0, 1, 2, 3.
            Assert.Equal(new[] { 80004, 80002, 80003, 80001 }, module.GetCategoryADImg(208).Select(i => i.ImgID));

            // The top two recommended brands of category 80001, taken by recommendation order.
            Assert.Equal(new[] { "P8 brand 2", "P8 brand 1" }, module.GetReCommendBrandList(80001, 2).AsEnumerable().Select(r => (string)r["BrandName"]));
            var brandService = new BrandService();
            Assert.Contains(brandService.GetBrands(), b => b.BrandID == 80003 && b.OrderID == 3 && b.Letter == "");
            Assert.Contains(brandService.GetBrandList().AsEnumerable(), r => (int)r["BrandID"] == 80002);
        }

        [Fact]
        public void ParentWalkRunsUpToTheRootAndChildListSkipsHiddenCategories()
        {
            // The walk returns the root first and the requested category last.
            Assert.Equal(new[] { 80001, 80002, 80003 }, module.GetCategoryParent(80003).Select(c => c.CategoryID));
            Assert.Equal(new[] { 80001 }, module.GetCategoryParent(80001).Select(c => c.CategoryID));
            // The walk stops at a hidden parent: hidden categories never appear.
            Assert.Equal(new[] { 80006 }, module.GetCategoryParent(80006).Select(c => c.CategoryID));
            Assert.Empty(module.GetCategoryParent(80004));

            // The child list holds the category itself, then its visible direct children by ID;
            // the grandchild 80003 and the hidden 80004 branch are absent.
            Assert.Equal(new[] { 80001, 80002, 80005 }, module.GetCategoryChild(80001).Select(c => c.CategoryID));
        }
    }
}
