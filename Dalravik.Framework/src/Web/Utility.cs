/*
 * Works out the application's root path and absolute root URI for building links. The path is
 * cached in a static field. The URI is cached per request in HttpContext.Items. SessionName holds
 * fixed session key strings, one of which ValidateCode uses to store its arithmetic answer.
 */
using System;
using System.Web;
using System.Net;


namespace Dalravik.Framework.Web
{
	public static class Utility
	{
		private static string _relativeWebRoot;

		public static string RelativeWebRoot
		{
			get
			{
				// Filled on first read, then reused for every later read in the process.
				if (_relativeWebRoot == null)
				{
					_relativeWebRoot = VirtualPathUtility.ToAbsolute("~/");
				}
				return _relativeWebRoot;
			}
		}

        public static Uri AbsoluteWebRoot
        {
            get
            {
                HttpContext ctx = HttpContext.Current;
                if (ctx == null)
                {
                    throw new WebException("The current HttpContext is null");
                }

                // HttpContext.Items lasts one request, so the URI is built once per request and
                // shared by later reads within it.
                if (ctx.Items["absoluteurl"] == null)
                {
					// Joins the request's scheme, host and port with the relative root, so a site
					// under a virtual directory keeps that directory.
					ctx.Items["absoluteurl"] = new Uri(ctx.Request.Url.GetLeftPart(UriPartial.Authority) + Utility.RelativeWebRoot);
                }

				return ctx.Items["absoluteurl"] as Uri;
            }
        }
	}
    public static class SessionName
    {
        public static string SecKillSeesionName
        {
            get
            {
                return "SecKillSession";
            }
        }

        public static string ValiCalResultSessionName
        {
            get
            {
                return "ValiCalResult";
            }
        }

        public static string ValiCalResultOKSessionName
        {
            get
            {
                return "ValiCalResultOK";
            }
        }

        public static string AlipayTokenName
        {
            get
            {
                return "AlipayToken";
            }
        }

        public static string AdvertSessionName
        {
            get
            {
                return "AdvertProgramId";
            }
        }
    }
}
