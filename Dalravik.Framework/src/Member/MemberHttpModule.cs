/*
 * Restores member details for each request. On AuthenticateRequest it reads the
 * forms-authentication cookie and decrypts it into a ticket. When the ticket exists, has not
 * expired and carries user data, that data goes to MemberTicket.DeserializeToHttpContext.
 */
using System;
using System.Web;
using System.Web.Security;

namespace Dalravik.Framework.Member {
    public class MemberHttpModule : IHttpModule {

        #region IHttpModule 成员

        public void Dispose() {

        }

        /// <summary>
        /// Init 是初始化模块并使其准备好处理请求的地方
        /// </summary>
        /// <param name="context"></param>
        public void Init(HttpApplication context) {
            context.AuthenticateRequest += new EventHandler(context_AuthenticateRequest);
        }

        private void context_AuthenticateRequest(object sender, EventArgs e) {
            
            HttpApplication application = (HttpApplication)sender;
            HttpContext context = application.Context;
            HttpCookie attrCookie = context.Request.Cookies[FormsAuthentication.FormsCookieName];
            if (attrCookie != null) {
                FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(attrCookie.Value);

                // Without a cookie, or with a missing, expired or data-less ticket, the request
                // goes on with nothing restored.
                if (ticket != null && !ticket.Expired && !string.IsNullOrEmpty(ticket.UserData)) {
                    MemberTicket.DeserializeToHttpContext(ticket.UserData);
                }
            }

        }
        #endregion
    }
}
