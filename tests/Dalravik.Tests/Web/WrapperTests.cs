/*
 * Tests the proxy types that Wrapper.CreateWrapper builds for business modules. The module's own
 * BeanException reaches the caller, and the proxy type is reused for a class. On the shared
 * database, a proxied module returns the same results as one made by BizModule.CreateModule,
 * including out arguments.
 */
using System;
using Dalravik.Framework.BizModule;
using Dalravik.Framework.Service;
using Dalravik.Tests.Support;
using Xunit;

namespace Dalravik.Tests.Web
{
    public class WrapperTests
    {
        [Fact]
        public void ProxyCallThrowsTheModulesOwnException()
        {
            var module = (GirlModule)Activator.CreateInstance(Wrapper.CreateWrapper<GirlModule>());

            Assert.Throws<BeanException>(() => module.InsertVote(1, 10000, "127.0.0.1"));
        }

        [Fact]
        public void OneProxyTypeServesEveryCallForAClass()
        {
            Assert.Same(Wrapper.CreateWrapper<GirlModule>(), Wrapper.CreateWrapper<GirlModule>());
        }
    }

    [Collection("Database")]
    public class WrapperDatabaseTests
    {
        [Fact]
        public void ProxiedGirlModuleReadsThroughItsService()
        {
            var module = (GirlModule)Activator.CreateInstance(Wrapper.CreateWrapper<GirlModule>());

            Assert.IsAssignableFrom<IProxy>(module);
            Assert.Equal(BizModule.CreateModule<GirlModule>().GetGirlListDate(0).Count, module.GetGirlListDate(0).Count);
        }

        [Fact]
        public void ProxyCallHandsBackOutArguments()
        {
            // Inserts an Information row so the first page has at least one item before the direct
            // and proxied calls compare their totals.
            Db.Exec("insert into Information (InID, InTitle, OrderID, ShowType, CategoryID) values (@p0, @p1, @p2, @p3, @p4)", 80901, "proxied info", 1, 1, 209);
            var module = (ArticleModule)Activator.CreateInstance(Wrapper.CreateWrapper<ArticleModule>());
            int expected, total;
            BizModule.CreateModule<ArticleModule>().GetInformationList(1, 1, out expected);

            Assert.Single(module.GetInformationList(1, 1, out total));
            Assert.True(total >= 1);
            Assert.Equal(expected, total);
        }
    }
}
