/*
 * Holds one read-only cookie name, returning the same fixed string on every access.
 */
namespace Dalravik.Framework.Web
{
    public static class CookieName
    {
        public static string PromotionActionCookieName
        {
            get { return "PromotionActionCookie"; }
        }
    }
}
