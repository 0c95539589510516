/*
 * Checks AreasModule's region tree lookups against four seeded rows: a province, two level-2
 * children and one level-3 grandchild. A single test asserts listing by level and parent, single
 * lookups with an optional level check, and the walk from a district up to its province.
 */
using System.Data;
using System.Linq;
using Dalravik.Framework.BizModule;
using Xunit;
using Dalravik.Tests.Support;

namespace Dalravik.Tests.Content
{
    /// <summary>Job 6: the region tree and a user's area detail.</summary>
    [Collection("Database")]
    public class AreasModuleTests
    {
        [Fact]
        public void RegionTreeListsChildrenAndAreaDetailWalksUpToTheProvince()
        {
            const string area = "insert into Areas (AreaID, AreaName, AreaLevel, ParentID) values (@p0, @p1, @p2, @p3)";
            Db.Exec(area, 80001, "P8 province", 1, 0);
            Db.Exec(area, 80002, "P8 city", 2, 80001);
            Db.Exec(area, 80003, "P8 district", 3, 80002);
            Db.Exec(area, 80004, "P8 town", 2, 80001);
            var module = BizModule.CreateModule<AreasModule>();

            Assert.Equal(new[] { 80002, 80004 }, module.GetAreaList(2, 80001).Select(a => a.AreaID).OrderBy(id => id));
            Assert.Contains(module.GetAreaList(3), a => a.AreaID == 80003);
            Assert.Contains(module.GetAreaList(), a => a.AreaID == 80001);
            Assert.Equal("P8 district", module.GetArea(80003).AreaName);
            Assert.NotNull(module.GetArea(80003, 3));
            // A level-filtered lookup is expected to return null when the area exists but has a
            // different AreaLevel: 80003 is level 3, so asking for level 2 finds nothing.
            Assert.Null(module.GetArea(80003, 2));

            DataTable detail = module.GetUserAreaDetail(80003).Tables[0];
            // The detail table starts at the given area and ends at the root, district first, so
            // the row order itself is asserted.
            Assert.Equal(new[] { "P8 district", "P8 city", "P8 province" }, detail.AsEnumerable().Select(r => (string)r["AreaName"]));
        }
    }
}
