using System;
using Dalravik.Framework.BizModule;
using Dalravik.Framework.Service;
using Xunit;

namespace Dalravik.Tests.Web
{
    public class WrapperTests
    {
        /// <summary>A module whose methods read a field its initializer sets, as GirlModule's gService.</summary>
        public class GreetingModule : BizModule
        {
            private readonly string greeting = "您好，";
            public virtual string Greet(string name, int times) { return greeting + name + times; }
            public virtual int Count(string name, out int length, ref string echo) { length = name.Length; echo = greeting + echo; return 1; }
        }

        [Fact]
        public void ProxyCallGivesTheModuleMethodsResult()
        {
            var module = (GreetingModule)Activator.CreateInstance(Wrapper.CreateWrapper<GreetingModule>());

            Assert.IsAssignableFrom<IProxy>(module);
            Assert.Equal("您好，张三2", module.Greet("张三", 2));
        }

        [Fact]
        public void ProxyCallHandsBackOutAndRefArguments()
        {
            var module = (GreetingModule)Activator.CreateInstance(Wrapper.CreateWrapper<GreetingModule>());
            int length;
            string echo = "李四";

            Assert.Equal(1, module.Count("张三丰", out length, ref echo));
            Assert.Equal(3, length);
            Assert.Equal("您好，李四", echo);
        }

        [Fact]
        public void ProxyCallThrowsTheModulesOwnException()
        {
            var module = (GirlModule)Activator.CreateInstance(Wrapper.CreateWrapper<GirlModule>());

            Assert.Throws<BeanException>(() => module.InsertVote(1, 10000, "127.0.0.1"));
        }
    }

    [Collection("Database")]
    public class WrapperDatabaseTests
    {
        [Fact]
        public void ProxiedGirlModuleReadsThroughItsService()
        {
            var module = (GirlModule)Activator.CreateInstance(Wrapper.CreateWrapper<GirlModule>());

            Assert.Equal(BizModule.CreateModule<GirlModule>().GetGirlListDate(0).Count, module.GetGirlListDate(0).Count);
        }
    }
}
