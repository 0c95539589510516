using System.Web;
using System.Web.Security;
using Dalravik.Framework.Member;
using Dalravik.Tests.Support;
using Xunit;

namespace Dalravik.Tests.Web
{
    public class MemberTicketTests
    {
        /// <summary>A login page: issues the forms cookie for the posted member.</summary>
        public class Login : IHttpHandler
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext context)
            {
                var member = new MemberTicket(int.Parse(context.Request.Form["id"]), context.Request.Form["name"], "zs@shop.example");
                string value = FormsAuthentication.Encrypt(member.CreateFormsAuthenticationTicket(false));
                context.Response.Cookies.Add(new HttpCookie(FormsAuthentication.FormsCookieName, value) { Path = FormsAuthentication.FormsCookiePath });
            }
        }

        public class WhoAmI : IHttpHandler
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext context)
            {
                MemberTicket member = MemberTicket.Current;
                context.Response.Write(member.UserID + "|" + member.UserName + "|" + member.Email);
            }
        }

        [Fact]
        public void RequestWithTheFormsCookieGivesTheLoggedInMember()
        {
            string cookie = WebHost.Send<Login>("/login.aspx", "id=123&name=%E5%BC%A0%E4%B8%89").Cookie(".DALRAVIK");

            Assert.Equal("123|张三|zs@shop.example", WebHost.Send<WhoAmI>("/my/orders.aspx", cookies: ".DALRAVIK=" + cookie).Body);
        }

        [Fact]
        public void RequestWithoutTheCookieGivesTheAnonymousUser()
        {
            Assert.Equal("10000|匿名用户|any@shop.example", WebHost.Send<WhoAmI>("/my/orders.aspx").Body);
        }
    }
}
