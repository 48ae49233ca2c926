/*
 * Gives the tests a fake ASP.NET host. TestRequest feeds one request to System.Web through
 * HttpWorkerRequest, makes its HttpContext current when constructed, and collects the bytes a
 * handler writes. ConfigSectionSwap uses reflection to put a section read from XML into the
 * library's static section dictionary and puts the original back on Dispose. Test parallelization
 * is off for the assembly because tests share the current context, the static sections and stored
 * data.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Xml;
using ActivityTrackingLog.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ActivityTrackingLog.Tests
{
    /// <summary>
    /// A request as the host hands it to the library, with the response body kept for reading.
    /// </summary>
    class TestRequest : HttpWorkerRequest
    {
        /// <summary>
        /// Request values handed to System.Web through the overrides below.
        /// </summary>
        readonly string verb, path, query, userAgent, remoteAddress;
        /// <summary>
        /// Collects every response byte System.Web sends from memory.
        /// </summary>
        readonly MemoryStream body = new MemoryStream();

        public HttpContext Context { get; private set; }

        /// <summary>
        /// Once System.Web's runtime starts, configuration is read as a site's web.config, so the
        /// library's sections are read from the test's App.config before the first request. The
        /// application's virtual path is the one a host would give, for System.Web's MapPath.
        /// </summary>
        static TestRequest()
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Config).TypeHandle);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        public string ResponseText { get { return Encoding.UTF8.GetString(body.ToArray()); } }

        public TestRequest(string verb, string path, string query = "", string userAgent = null,
            string remoteAddress = "127.0.0.1", string user = null, HttpSessionStateContainer session = null)
        {
            this.verb = verb;
            this.path = path;
            this.query = query;
            this.userAgent = userAgent;
            this.remoteAddress = remoteAddress;
            // HttpContext reads path, query, verb and headers from this worker request through the
            // overrides.
            Context = new HttpContext(this);
            if (user != null)
                Context.User = new GenericPrincipal(new GenericIdentity(user), new string[0]);
            if (session != null)
                SessionStateUtility.AddHttpSessionStateToContext(Context, session);
            // Stays current until the next TestRequest or an explicit null replaces it, so later
            // library calls in the test see this request.
            HttpContext.Current = Context;
        }

        public static HttpSessionStateContainer NewSession(string id)
        {
            // A new in-process session with cookies, a 20-minute timeout, not read-only.
            return new HttpSessionStateContainer(id, new SessionStateItemCollection(), new HttpStaticObjectsCollection(),
                20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
        }

        /// <summary>
        /// Runs a handler as the host does; the response ends inside ProcessRequest.
        /// </summary>
        public string Run(IHttpHandler handler)
        {
            try
            {
                handler.ProcessRequest(Context);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Cancels the abort raised by ending the response; otherwise it would be rethrown
                // at the end of the catch and fail the test.
                System.Threading.Thread.ResetAbort();
            }
            // Flushing pushes buffered output through SendResponseFromMemory into body before it
            // is read.
            Context.Response.Flush();
            return ResponseText;
        }

        public override string GetUriPath() { return path; }
        public override string GetFilePath() { return path; }
        /// <summary>
        /// File paths map under the temp folder so MapPath has a real directory.
        /// </summary>
        public override string GetFilePathTranslated() { return Path.Combine(Path.GetTempPath(), path.TrimStart('/')); }
        public override string GetAppPath() { return "/"; }
        public override string GetAppPathTranslated() { return Path.GetTempPath(); }
        public override string MapPath(string virtualPath) { return Path.Combine(Path.GetTempPath(), virtualPath.TrimStart('/')); }
        public override string GetQueryString() { return query; }
        public override string GetRawUrl() { return string.IsNullOrEmpty(query) ? path : path + "?" + query; }
        public override string GetHttpVerbName() { return verb; }
        public override string GetHttpVersion() { return "HTTP/1.0"; }
        public override string GetRemoteAddress() { return remoteAddress; }
        public override int GetRemotePort() { return 50000; }
        public override string GetLocalAddress() { return "127.0.0.1"; }
        public override int GetLocalPort() { return 80; }
        /// <summary>
        /// Only the user-agent header is known; every other header reads as absent.
        /// </summary>
        public override string GetKnownRequestHeader(int index) { return index == HeaderUserAgent ? userAgent : null; }
        public override void SendStatus(int statusCode, string statusDescription) { }
        public override void SendKnownResponseHeader(int index, string value) { }
        public override void SendUnknownResponseHeader(string name, string value) { }
        /// <summary>
        /// Only memory sends are kept; file-based sends are discarded.
        /// </summary>
        public override void SendResponseFromMemory(byte[] data, int length) { body.Write(data, 0, length); }
        public override void SendResponseFromFile(string filename, long offset, long length) { }
        public override void SendResponseFromFile(IntPtr handle, long offset, long length) { }
        public override void FlushResponse(bool finalFlush) { }
        public override void EndOfRequest() { }
    }

    /// <summary>
    /// Puts a section read from the given XML in place of the configured one until disposed.
    /// </summary>
    class ConfigSectionSwap : IDisposable
    {
        /// <summary>
        /// The live dictionary from Config, so changes take effect for all library code at once.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<string, BaseConfigSection> sections;
        readonly string name;
        readonly BaseConfigSection original;

        public ConfigSectionSwap(string name, string xml)
        {
            sections = (System.Collections.Generic.Dictionary<string, BaseConfigSection>)typeof(Config)
                .GetField("_sections", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            this.name = name;
            // The name must already be a configured section; the original is kept for Dispose.
            original = sections[name];
            // The replacement is a fresh instance of the same section type.
            sections[name] = Read(original.GetType(), xml);
        }

        public static BaseConfigSection Read(Type sectionType, string xml)
        {
            // true allows non-public constructors.
            var section = (BaseConfigSection)Activator.CreateInstance(sectionType, true);
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                // ConfigurationSection's non-public DeserializeSection fills the section from the
                // XML attributes; absent attributes keep their defaults.
                typeof(ConfigurationSection).GetMethod("DeserializeSection", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(section, new object[] { reader });
            }
            return section;
        }

        public void Dispose()
        {
            // Restores the original; inside a using block this happens even when an assertion
            // fails.
            sections[name] = original;
        }
    }
}
