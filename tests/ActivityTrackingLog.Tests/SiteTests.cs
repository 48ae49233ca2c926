/*
 * Checks the client-side logging handler and the logging module. Client activities are posted with
 * the key the session's page handed out; a wrong key, a GET or a blank activity gets a false
 * result and stores nothing. The module tests read HttpApplication's private event list through
 * reflection to see which pipeline events Init attached under a swapped log section.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Web;
using ActivityTrackingLog.Storage.Implementations;
using ActivityTrackingLog.Web;
using ActivityTrackingLog.Web.Handlers;
using ActivityTrackingLog.Web.Helpers;
using Xunit;

namespace ActivityTrackingLog.Tests
{
    public class SiteTests
    {
        /// <summary>
        /// Runs the client handler in a session whose page handed out its key, as the page script
        /// does after the page wrote HtmlHelper.GetSecurityKey() into it.
        /// </summary>
        static string PostClientActivity(string verb, Func<string, string> query)
        {
            // Both requests share one session, so the key handed out on the page request is the
            // one the handler expects.
            var session = TestRequest.NewSession(Guid.NewGuid().ToString("N"));
            new TestRequest("GET", "/Default.aspx", session: session);
            string key = HtmlHelper.GetSecurityKey();

            // The key is URL-escaped because it travels in the query string.
            return new TestRequest(verb, "/activity.axd", query(Uri.EscapeDataString(key)), session: session).Run(new ClientActivitiesHandler());
        }

        [Fact]
        public void ClientActivity_PostedWithTheSessionKey_IsLoggedAndAnswered()
        {
            string activity = "Click " + Guid.NewGuid();

            string json = PostClientActivity("POST", key => "security_key=" + key + "&category=Buttons&activity=" + activity + "&activity_code=7&page_url=/Default.aspx");

            var stored = InMemoryRepository.ActivityListStorage.Single(a => a.Activity == activity);
            Assert.Equal("UserClientSide", stored.ActivityType);
            Assert.Equal("Buttons", stored.Category);
            Assert.Equal("7", stored.ActivityCode);
            // The JSON answer echoes the stored entry's id and activity.
            Assert.Contains("\"ActivityLogId\":\"" + stored.ActivityLogId + "\"", json);
            Assert.Contains("\"Activity\":\"" + activity + "\"", json);
        }

        [Fact]
        public void ClientActivity_WithWrongKeyGetOrBlankActivity_IsRefused()
        {
            int before = InMemoryRepository.ActivityListStorage.Count;

            // A wrong key is refused.
            Assert.Equal("{ \"result\": false }", PostClientActivity("POST", key => "security_key=wrong&activity=Click"));
            // A GET with a valid key is refused.
            Assert.Equal("{ \"result\": false }", PostClientActivity("GET", key => "security_key=" + key + "&activity=Click"));
            // An activity of only a space counts as blank and is refused.
            Assert.Equal("{ \"result\": false }", PostClientActivity("POST", key => "security_key=" + key + "&activity=%20"));
            // None of the three refused calls added an entry.
            Assert.Equal(before, InMemoryRepository.ActivityListStorage.Count);
        }

        static string[] AttachedEvents(string logSection)
        {
            var app = new HttpApplication();
            // The swap lasts only for Init, since the module reads the log section while attaching
            // handlers.
            using (new ConfigSectionSwap("log", logSection))
                new SystemEventsLoggingModule().Init(app);

            var events = (EventHandlerList)typeof(HttpApplication).GetProperty("Events", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app, null);
            // HttpApplication keeps each event's key in a static object field. A field is reported
            // when the event list holds a handler under its key, and names are sorted so the
            // comparisons don't depend on field order.
            return typeof(HttpApplication).GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(object) && f.GetValue(null) != null && events[f.GetValue(null)] != null)
                .Select(f => f.Name).OrderBy(n => n).ToArray();
        }

        [Fact]
        public void Module_AttachesOnlyTheConfiguredEventGroups()
        {
            // System events together with request events attach the begin and end request
            // handlers.
            Assert.Equal(new[] { "BeginRequestEvent", "EndRequestEvent" },
                AttachedEvents("<log enabled=\"true\" applicationKey=\"t\" logSystemEvents=\"true\" logRequestEvents=\"true\" />"));
            Assert.Equal(new[] { "PostAcquireRequestStateEvent", "PostAuthenticateRequestEvent", "PostAuthorizeRequestEvent", "PostLogRequestEvent", "PostReleaseRequestStateEvent" },
                AttachedEvents("<log enabled=\"true\" applicationKey=\"t\" logSystemEvents=\"true\" logSessionEvents=\"true\" logAuthEvents=\"true\" />"));
            // With logSystemEvents off, no events are attached even when every other group is on.
            Assert.Empty(AttachedEvents("<log enabled=\"true\" applicationKey=\"t\" logSessionEvents=\"true\" logRequestEvents=\"true\" logAuthEvents=\"true\" />"));
            // A disabled section attaches nothing either.
            Assert.Empty(AttachedEvents("<log enabled=\"false\" applicationKey=\"t\" logSystemEvents=\"true\" logRequestEvents=\"true\" />"));
        }
    }
}
