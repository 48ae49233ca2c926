/*
 * Logs ASP.NET pipeline events as system activities. Init attaches one shared handler to the
 * groups of events chosen by the log flags. The handler records the current notification by name
 * and numeric code, skipping .axd requests.
 */
using System;
using System.Web;
using System.Web.SessionState;
using ActivityTrackingLog.Configuration;
using ActivityTrackingLog.Utils;

namespace ActivityTrackingLog.Web
{
	public class SystemEventsLoggingModule : IHttpModule, IReadOnlySessionState
    {
		public void Dispose()
        {
        }

		public void Init(HttpApplication app)
        {
			// Nothing is subscribed unless both the master switch and LogSystemEvents are on, so
			// the three group flags alone have no effect.
			if (!Config.Log.Enabled || !Config.Log.LogSystemEvents) { return; }

			if (Config.Log.LogSessionEvents)
            {
                app.PostAcquireRequestState += App_Handler;
                app.PostReleaseRequestState += App_Handler;
            }

            if (Config.Log.LogRequestEvents)
            {
                app.BeginRequest += App_Handler;
                app.EndRequest += App_Handler;
            }

            if (Config.Log.LogAuthEvents)
            {
                app.PostAuthenticateRequest += App_Handler;
                app.PostAuthorizeRequest += App_Handler;
                app.PostLogRequest += App_Handler;
            }
        }

		public void App_Handler(object source, EventArgs e)
        {
            HttpApplication app = (HttpApplication)source;
            HttpContext context = app.Context;

            // The match is on the lower-cased raw URL anywhere, so a path such as
            // /WebResource.axd?d=x is skipped.
            if (context.Request.RawUrl.ToLower().Contains(".axd")){return;}
			// Every subscribed event shares this handler, so CurrentNotification tells which one
			// fired.
			Log.LogActivity(ActivityTypeEnum.System, context.CurrentNotification.ToString(), recordPageUrl: true, isPostAction: true, activityCode: ((int)context.CurrentNotification).ToString());
        }
	}
}
