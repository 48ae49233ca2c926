/*
 * Records user activity in three steps. The public LogActivity overloads reduce enums to names and
 * numeric codes. The internal overload takes page URL, query string, user name, client address and
 * optional user agent from the current HTTP request. The private overload builds the ActivityItem,
 * attaches a hashed user-agent record, saves it through the repository taken once in the static
 * constructor, and returns its DTO. Nothing is saved, and null is returned, unless both the log
 * and storage sections are enabled.
 */
using ActivityTrackingLog.Configuration;
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Data.DTOs;
using ActivityTrackingLog.Storage;
using System;
using System.Web;
using System.Web.Mvc;

namespace ActivityTrackingLog.Utils
{
    public static class Log
    {
        private static ILogRepository logRepository;

        static Log()
        {
            logRepository = Factory.LogRepository;
        }

        public static ActivityItemDTO LogActivity(Enum category, Enum activity, bool isPostAction = false)
        {
            // ChangeType to the enum's own type code yields its underlying number. An enum member
            // with value 3 gives activity code "3", while activity.ToString() gives the member
            // name.
            object activityCode = Convert.ChangeType(activity, activity.GetTypeCode());
            return LogActivity(category.ToString(), activity.ToString(), isPostAction, activityCode.ToString());
        }

        public static ActivityItemDTO LogActivity(string category, string activity, bool isPostAction = false, string activityCode = null)
        {
            // String callers are always logged as UserServerSide, with the request URL recorded.
            return LogActivity(ActivityTypeEnum.UserServerSide, activity, true, category, isPostAction, activityCode);
        }

        internal static ActivityItemDTO LogActivity(ActivityTypeEnum type, string activity, bool recordPageUrl, string category = null, bool isPostAction = false, string activityCode = null, string pageUrl = null, string queryString = null)
        {
            if (!Enabled)
            {
                return null;
            }

            var context = HttpContext.Current;
            string urlPage = pageUrl;
            string queryStringValue = queryString;
            string userKey = null,
                clientHost = null,
                userAgent = null;

            if (context != null)
            {
                // When recordPageUrl is false, the pageUrl and queryString arguments are kept as
                // given. With no HttpContext they are kept as well, and the user fields stay null.
                if (recordPageUrl)
                {
                    // For a raw URL "/home/index?id=5", the page becomes "/home/index" and the
                    // query string "id=5". Without a '?', the query string keeps its argument
                    // value.
                    var url = context.Request.RawUrl.Split('?');
                    urlPage = url[0];
                    if (url.Length > 1)
                    {
                        queryStringValue = url[1];
                    }
                }

                if (context.Request.IsAuthenticated)
                {
                    userKey = context.User.Identity.Name;
                }

                clientHost = context.Request.UserHostAddress;
                if (ActivityTrackingLog.Configuration.Config.Log.LogUserAgent)
                {
                    userAgent = context.Request.UserAgent;
                }
            }

            return LogActivity(userKey, clientHost, ActivityTrackingLog.Configuration.Config.Log.ApplicationKey, type,
                category, activity, isPostAction, activityCode, urlPage, queryStringValue, userAgent);
        }

        private static ActivityItemDTO LogActivity(string userKey, string clientHost, string appKey, ActivityTypeEnum type, string category, string activity,
            bool isPostAction = false, string activityCode = null, string pageUrl = null, string queryString = null, string userAgent = null)
        {
            if (!Enabled)
            {
                return null;
            }

            var activityItem = new ActivityItem(userKey, clientHost, appKey, type, category, activity,
                isPostAction, activityCode, pageUrl, queryString);

            //params for UserAgent
            if (!string.IsNullOrWhiteSpace(userAgent))
            {
                var userAgentItem = new UserAgentItem();

                // The SHA-256 Base64 hash gives a fixed 44-character key for the agent string. A
                // fresh Guid is generated on every call.
                var userAgentHash = userAgent.ToSha256Base64();
                userAgentItem.ApplicationKey = ActivityTrackingLog.Configuration.Config.Log.ApplicationKey;
                userAgentItem.UserAgentId = Guid.NewGuid();
                userAgentItem.Hash = userAgentHash;
                userAgentItem.AgentString = userAgent;


                activityItem.UserAgentItem = userAgentItem;
            }

            logRepository.Save(activityItem);
            return activityItem.GetDTO();
        }

        private static bool Enabled
        {
            get
            {
                // Both switches must be on, so either section being disabled stops all logging.
                return ActivityTrackingLog.Configuration.Config.Log.Enabled 
                    && ActivityTrackingLog.Configuration.Config.Storage.Enabled;
            }
        }
    }

    public static class Build
    {
        public static string GetVersion()
        {
            // Gives the version of the assembly holding this class, not of the calling
            // application.
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
