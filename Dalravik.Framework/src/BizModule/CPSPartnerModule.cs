/*
 * Tracks partner referrals through a cookie named CPSinfo and turns them into partner order
 * records. WriteCPSCookie stores the partner, source user, referrer address, client IP, type and
 * visit time in that cookie. InsertCPSOrders later reads the cookie back and inserts a CPSOrders
 * row for the order, but not for the anonymous user. CPSRedirect follows only a relative path or
 * an http or https address on the current host, and otherwise goes to the site root.
 */
using System;
using System.Data;
using System.Web;
using Dalravik.Framework.Service;
using Dalravik.Framework.Member;
using Dalravik.DB.Service;
using Dalravik.DB.Entity;


namespace Dalravik.Framework.BizModule
{
    public class CPSPartnerModule : BizModule
    {
        CPSPartnerService cpsService = ServiceFactory.CreateService<CPSPartnerService>();
        public virtual DataRow GetPartnerInfo(int partnerID)
        {
            return this.cpsService.GetPartnerInfo(partnerID);
        }

        //写CPSCookies
        public void WriteCPSCookie(string PartnerID, string SourceUserID, int type)
        {
            // Type 1 skips the partner lookup and keeps this one-day lifetime; any other type
            // takes the lifetime from the partner's SaveCookieDate.
            int cookieDate = 1;
            if (type != 1)
            {
                try
                {
                    CPSPartnerModule cpsm = BizModule.CreateModule<CPSPartnerModule>();
                    DataRow dr = cpsm.GetPartnerInfo((int.Parse(PartnerID)));
                    if (!(bool)dr["IsEnabled"])
                    {
                        return;
                    }

                    if (int.Parse(PartnerID) != ((int)dr["PartnerID"]))
                    {
                        return;
                    }

                    // For example, a SaveCookieDate of 30 makes the cookie expire 30 days from
                    // now.
                    cookieDate = Convert.ToInt32(dr["SaveCookieDate"]);
                    dr = null;
                }
                catch (Exception)
                {
                    // A non-numeric PartnerID, a missing partner row or a failed cast all end
                    // here, so no cookie is written for an unknown partner, just as for a disabled
                    // or mismatched partner above.
                    return;
                }
            }

            HttpCookie cookiesCPS = HttpContext.Current.Request.Cookies["CPSinfo"];

            // An existing CPSinfo cookie is reused with its values cleared, so a new referral
            // replaces the old partner rather than merging with it.
            if (cookiesCPS != null)
            {
                cookiesCPS = HttpContext.Current.Request.Cookies["CPSinfo"];
                cookiesCPS.Values.Clear();
            }
            else
            {
                cookiesCPS = new HttpCookie("CPSinfo");
            }

            cookiesCPS.Expires = DateTime.Now.AddDays(cookieDate);
            cookiesCPS.Values["PartnerID"] = PartnerID;
            cookiesCPS.Values["SourceUserID"] = SourceUserID;
            cookiesCPS.Values["SourceURL"] = HttpContext.Current.Request.UrlReferrer != null ? HttpContext.Current.Request.UrlReferrer.AbsoluteUri : HttpContext.Current.Request.Url.AbsoluteUri;
            cookiesCPS.Values["SourceIP"] = HttpContext.Current.Request.UserHostAddress;
            cookiesCPS.Values["Type"] = type.ToString();
            cookiesCPS.Values["VisitDate"] = DateTime.Now.ToString();

            // Nothing reaches the browser until the cookie is added to the response here.
            HttpContext.Current.Response.Cookies.Add(cookiesCPS);
        }

        //CPS跳转
        public void CPSRedirect(string url)
        {
            if (!string.IsNullOrEmpty(url) && IsLocalUrl(url))
            {
                HttpContext.Current.Response.Redirect(url);
            }
            else
            {
                HttpContext.Current.Response.Redirect(VirtualPathUtility.ToAbsolute("~/"));
            }
        }

        /// <summary>
        /// Accepts a relative path, or an http/https address whose host equals the current
        /// request's host (compared case-insensitively). For example, "/order.aspx" passes, but
        /// "//host/x" and ftp addresses fail.
        /// </summary>
        private static bool IsLocalUrl(string url)
        {
            string value = url.Trim();
            // Trimming comes first, so leading and trailing whitespace is allowed, but a tab or
            // line break inside the value rejects it.
            if (value.IndexOfAny(new[] { '\t', '\r', '\n' }) >= 0)
            {
                return false;
            }
            Uri uri;
            if (!Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out uri))
            {
                return false;
            }
            // Mono reads a path such as "/cart.aspx" as an absolute file URI.
            if (!uri.IsAbsoluteUri || (uri.IsFile && value.StartsWith("/")))
            {
                // Values starting with two slashes, slash-backslash or a backslash are refused
                // even though they parse as relative.
                return !value.StartsWith("//") && !value.StartsWith("/\\") && !value.StartsWith("\\");
            }
            return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && string.Equals(uri.Host, HttpContext.Current.Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 写CPS订单
        /// </summary>
        public void InsertCPSOrders(int orderID, string source)
        {
            // The order source is recorded even when no CPSinfo cookie is present.
            if (!string.IsNullOrEmpty(source))
            {
                OrderService.UpdateOrderSource(orderID, source);
            }

            if (HttpContext.Current.Request.Cookies["CPSinfo"] != null)
            {
                int userID = MemberTicket.Current.UserID;
                HttpCookie cookiesCPS = HttpContext.Current.Request.Cookies["CPSinfo"];

                HttpContext.Current.Response.Cookies.Add(cookiesCPS);
                int PartnerID;
                // User ID 10000 is MemberTicket.AnonymousUser, so guests get no partner order row;
                // a non-numeric PartnerID also skips the insert.
                if (userID != 10000 && int.TryParse(cookiesCPS.Values["PartnerID"], out PartnerID))
                {
                    string SourceUserID = cookiesCPS.Values["SourceUserID"];
                    // WriteCPSCookie sets none of Subordinate, Activity or Ex3, so for a cookie it
                    // wrote these read back as null.
                    string Subordinate = cookiesCPS.Values["Subordinate"];
                    string Activity = cookiesCPS.Values["Activity"];
                    string ex3 = cookiesCPS.Values["Ex3"];

                    CPSOrders ci = new CPSOrders();
                    ci.Ex1 = Activity;
                    ci.Ex2 = Subordinate;
                    ci.Ex3 = ex3;
                    ci.OrderID = orderID;
                    ci.PartnerID = PartnerID;
                    ci.SourceUserID = SourceUserID;
                    cpsService.InsertCPSOrders(ci);
                }
            }
        }
    }
}
