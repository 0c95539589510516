using System;
using Dalravik.Framework.BizModule;

namespace Dalravik.Tests.Customers
{
    /// <summary>Test data for the customer tests: unique names and registered members.</summary>
    internal static class CustomerData
    {
        /// <summary>A name nobody else uses.</summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>Registers a member as the register page does; returns its id.</summary>
        public static int NewUser(out string name)
        {
            name = Unique("c7");
            BizModule.CreateModule<UserInforModule>().AddUserInfo(name, name + "@t.example", 1);
            return (int)BizModule.CreateModule<UserInforModule>().GetUserInfo(0, name)["UserID"];
        }
    }
}
