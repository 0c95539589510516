using System;
using System.Web;
using System.Web.Security;
using Dalravik.Framework.BizModule;
using Dalravik.Framework.Member;

namespace Dalravik.Tests.Customers
{
    /// <summary>Test data for the customer tests: parameterised SQL and registered members.</summary>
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

    /// <summary>A login page: issues the forms cookie for member ?id.</summary>
    public class LoginPage : IHttpHandler
    {
        public bool IsReusable { get { return false; } }

        public void ProcessRequest(HttpContext context)
        {
            var member = new MemberTicket(int.Parse(context.Request["id"]), "m", "m@t.example");
            context.Response.Cookies.Add(new HttpCookie(FormsAuthentication.FormsCookieName,
                FormsAuthentication.Encrypt(member.CreateFormsAuthenticationTicket(false))));
        }
    }
}
