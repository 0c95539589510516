/*
 * Tests how a member's identity travels in the forms cookie through the in-process web host. Login
 * issues the cookie from the posted id and name, ExpiredLogin writes an already expired ticket,
 * and WhoAmI writes MemberTicket.Current as "id|name|email". The fact logs in and reads the
 * identity back. The theory checks that a missing cookie, an expired ticket and a value that
 * decrypts to no ticket each give the anonymous member 10000.
 */
using System;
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
                // Encrypt uses the fixed machineKey of the host's web.config, so a later request
                // to the same host can decrypt this cookie.
                string value = FormsAuthentication.Encrypt(member.CreateFormsAuthenticationTicket(false));
                context.Response.Cookies.Add(new HttpCookie(FormsAuthentication.FormsCookieName, value) { Path = FormsAuthentication.FormsCookiePath });
            }
        }

        /// <summary>Writes the forms cookie value of a ticket that ran out an hour ago.</summary>
        public class ExpiredLogin : IHttpHandler
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext context)
            {
                string userData = MemberTicket.SerializeToXml(new MemberTicket(123, "zs", "zs@shop.example"));
                // A version 3 ticket issued nine hours ago and expired one hour ago, with the
                // member serialized as XML in its user data, so it is well formed but past its
                // expiration.
                context.Response.Write(FormsAuthentication.Encrypt(new FormsAuthenticationTicket(3, "zs", DateTime.Now.AddHours(-9), DateTime.Now.AddHours(-1), false, userData)));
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
            // The form carries the name as URL-encoded UTF-8; the assertion expects it back as
            // Chinese text after the round trip through the cookie.
            string cookie = WebHost.Send<Login>("/login.aspx", "id=123&name=%E5%BC%A0%E4%B8%89").Cookie(".DALRAVIK");

            Assert.Equal("123|张三|zs@shop.example", WebHost.Send<WhoAmI>("/my/orders.aspx", cookies: ".DALRAVIK=" + cookie).Body);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("expired")]
        [InlineData("0123456789ABCDEF")] // a value that decrypts to no ticket
        public void RequestWithoutAValidCookieGivesTheAnonymousUser(string cookie)
        {
            if (cookie == "expired")
                cookie = WebHost.Send<ExpiredLogin>("/login.aspx").Body;
            Assert.Equal("10000|匿名用户|any@shop.example", WebHost.Send<WhoAmI>("/my/orders.aspx", cookies: cookie == null ? null : ".DALRAVIK=" + cookie).Body);
        }
    }
}
