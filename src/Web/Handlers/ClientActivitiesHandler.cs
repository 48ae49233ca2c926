/*
 * Records a client-side activity posted from the browser and answers with JSON. Only POST requests
 * that carry the session's security key and a non-blank activity are logged, through
 * Log.LogActivity as UserClientSide. The returned DTO is serialized back to the client, and any
 * other case writes {"result": false}.
 */
using System.Web;
using System.Web.SessionState;
using System.Text;
using System.Web.Script.Serialization;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Configuration;
using ActivityTrackingLog.Data.DTOs;

namespace ActivityTrackingLog.Web.Handlers
{
    internal class ClientActivitiesHandler : BaseHandler, IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            string securityKey = context.Request["security_key"];
            ActivityItemDTO result = null;
            if (context.Request.RequestType == "POST"
                && ValidateSecurityKey(securityKey))
            {
                string category = context.Request["category"];
                string activity = context.Request["activity"];
                string activityCode = context.Request["activity_code"];
                string url = context.Request["page_url"];
                string queryString = context.Request["query_string"];

                // A missing or blank activity logs nothing, and the response falls through to the
                // false result.
                if (!string.IsNullOrWhiteSpace(activity))
                    result = Log.LogActivity(ActivityTypeEnum.UserClientSide, activity, false, category, false, activityCode, url, queryString);
            }

            context.Response.ContentType = "application/json";
            context.Response.ContentEncoding = Encoding.Default;

            if (result != null)
            {
                JavaScriptSerializer serializer = new JavaScriptSerializer();
                context.Response.Write(serializer.Serialize(result));
            }
            else
                context.Response.Write("{ \"result\": false }");
            context.Response.End();
        }
    }
}
