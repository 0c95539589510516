using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("Dalravik.Tests.Support.WebHost+Startup", "Dalravik.Tests")]

namespace Dalravik.Tests.Support
{
    /// <summary>
    /// In-process ASP.NET host (System.Web under Mono) for code that needs a real request.
    /// Write a public IHttpHandler (parameterless constructor) in the test assembly that runs the
    /// code under test and writes what the test checks to the response, then send it a request:
    /// <code>
    /// var r = WebHost.Send&lt;MyHandler&gt;("/shop/p.aspx?id=1", form: "a=1&amp;b=2",
    ///     cookies: "GirlVote=5=1; .DALRAVIK=" + login.Cookie(".DALRAVIK"), headers: "Referer: http://x/");
    /// Assert.Equal(200, r.Status); r.Body; r.Bytes; r.Header("Location"); r.Cookie("CPSinfo");
    /// </code>
    /// A form makes it a POST (url-encoded). The handler runs after the whole pipeline (forms
    /// authentication, MemberHttpModule, session state), with Session available; the session
    /// lives on when the next request carries "ASP.NET_SessionId=" + r.Cookie("ASP.NET_SessionId").
    /// The handler runs in the web application's own AppDomain: statics set by the test are not
    /// seen there, so pass data in the request. Request.Url is http://127.0.0.1/..., client 127.0.0.1.
    /// The application root is the test output folder (its bin is filled from it at start); its
    /// web.config (tests/Dalravik.Tests/WebRoot/web.config) holds the SqlServer connection string,
    /// forms authentication with cookie ".DALRAVIK", a fixed machineKey, MemberHttpModule and
    /// customErrors Off (a handler's exception gives status 500 and the stack in Body).
    /// One application serves the whole run; its statics are shared by all tests.
    /// </summary>
    public sealed class WebHost : MarshalByRefObject
    {
        private const string HandlerHeader = "X-Test-Handler";
        private static readonly Lazy<WebHost> Host = new Lazy<WebHost>(Start);

        public static Response Send<THandler>(string url, string form = null, string cookies = null, params string[] headers)
            where THandler : IHttpHandler, new()
        {
            var all = new List<string>(headers) { HandlerHeader + ": " + typeof(THandler).AssemblyQualifiedName };
            if (cookies != null) all.Add("Cookie: " + cookies);
            return Host.Value.Process(url, form, all.ToArray());
        }

        private static WebHost Start()
        {
            // The application loads assemblies from its bin folder only: copy the output there.
            string root = AppDomain.CurrentDomain.BaseDirectory, bin = Directory.CreateDirectory(Path.Combine(root, "bin")).FullName;
            foreach (string file in Directory.GetFiles(root).Where(f => f.EndsWith(".dll") || f.EndsWith(".pdb")))
                File.Copy(file, Path.Combine(bin, Path.GetFileName(file)), true);
            return (WebHost)ApplicationHost.CreateApplicationHost(typeof(WebHost), "/", root);
        }

        public override object InitializeLifetimeService() { return null; }
        public Response Process(string url, string form, string[] headers)
        {
            var request = new Worker(url, form, headers);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne();
            return request.Result;
        }

        /// <summary>What the test reads back: status, headers ("Name: value", in order) and body.</summary>
        [Serializable]
        public sealed class Response
        {
            public int Status;
            public List<string> Headers = new List<string>();
            public byte[] Bytes;
            public string Body { get { return Encoding.UTF8.GetString(Bytes); } }

            /// <summary>The first value of a response header, or null.</summary>
            public string Header(string name)
            {
                string line = Headers.FirstOrDefault(h => h.StartsWith(name + ": ", StringComparison.OrdinalIgnoreCase));
                return line == null ? null : line.Substring(name.Length + 2);
            }

            /// <summary>The value a Set-Cookie header gives the cookie, or null.</summary>
            public string Cookie(string name)
            {
                string set = Headers.Where(h => h.StartsWith("Set-Cookie: " + name + "=", StringComparison.OrdinalIgnoreCase)).LastOrDefault();
                return set == null ? null : set.Substring(13 + name.Length).Split(';')[0];
            }
        }

        /// <summary>
        /// Runs first in the test AppDomain. System.Web, once touched there (HttpCookie, HttpUtility,
        /// this host), replaces that domain's configuration with machine.config alone, losing the
        /// SqlServer connection string: start System.Web now and put the test configuration back.
        /// </summary>
        public sealed class Startup : XunitTestFramework
        {
            public Startup(IMessageSink sink) : base(sink)
            {
                FieldInfo system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static);
                RuntimeHelpers.RunClassConstructor(typeof(ConfigurationManager).TypeHandle);
                object own = system.GetValue(null);
                RuntimeHelpers.RunClassConstructor(typeof(HttpRuntime).TypeHandle);
                system.SetValue(null, own);
            }
        }

        /// <summary>Registered for every path in web.config: runs the handler the test named.</summary>
        public sealed class Dispatch : IHttpHandler, IRequiresSessionState
        {
            public bool IsReusable { get { return false; } }
            public void ProcessRequest(HttpContext context)
            {
                ((IHttpHandler)Activator.CreateInstance(Type.GetType(context.Request.Headers[HandlerHeader], true))).ProcessRequest(context);
            }
        }

        private sealed class Worker : SimpleWorkerRequest
        {
            private readonly string _form;
            private readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            private readonly MemoryStream _body = new MemoryStream();
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public readonly Response Result = new Response();

            public Worker(string url, string form, string[] headers)
                : base(url.Split('?')[0].TrimStart('/'), url.Contains("?") ? url.Substring(url.IndexOf('?') + 1) : "", TextWriter.Null)
            {
                _form = form;
                foreach (string h in headers)
                    _headers[h.Substring(0, h.IndexOf(':'))] = h.Substring(h.IndexOf(':') + 1).Trim();
                if (form != null)
                {
                    _headers["Content-Type"] = "application/x-www-form-urlencoded";
                    _headers["Content-Length"] = Encoding.UTF8.GetByteCount(form).ToString();
                }
            }

            public override string GetHttpVerbName() { return _form == null ? "GET" : "POST"; }
            public override string GetKnownRequestHeader(int index) { return GetUnknownRequestHeader(GetKnownRequestHeaderName(index)); }
            public override string GetUnknownRequestHeader(string name) { string v; return _headers.TryGetValue(name, out v) ? v : null; }
            public override string[][] GetUnknownRequestHeaders()
            {
                return _headers.Where(h => GetKnownRequestHeaderIndex(h.Key) < 0).Select(h => new[] { h.Key, h.Value }).ToArray();
            }
            public override byte[] GetPreloadedEntityBody() { return _form == null ? null : Encoding.UTF8.GetBytes(_form); }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override void SendStatus(int statusCode, string statusDescription) { Result.Status = statusCode; }
            public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }
            public override void SendUnknownResponseHeader(string name, string value) { Result.Headers.Add(name + ": " + value); }
            public override void SendResponseFromMemory(byte[] data, int length) { _body.Write(data, 0, length); }
            public override void EndOfRequest() { Result.Bytes = _body.ToArray(); Done.Set(); }
        }
    }
}
