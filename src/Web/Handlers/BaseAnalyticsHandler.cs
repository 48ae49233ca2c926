/*
 * Serves analytics reports over HTTP. After a subclass-defined access check, the request
 * parameters pick the entity type, and HtmlHelper.Render produces the output for ActivityItem or
 * UserAgentItem with the requested view, report type, styles, paging, columns and user. Subclasses
 * supply the content type and access rule and may override how parameters are read.
 */
using System.Linq;
using System.Text;
using System.Web;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Configuration;
using ActivityTrackingLog.Storage;
using ActivityTrackingLog.Data;
using ActivityTrackingLog.Web.Utils;
using ActivityTrackingLog.Web.Helpers;

namespace ActivityTrackingLog.Web.Handlers
{
    internal abstract class BaseAnalyticsHandler : BaseHandler, IHttpHandler
    {
        public bool IsReusable { get { return true; } }

        public void ProcessRequest(HttpContext context)
        {
            string result = "";

            // If access fails or the entity type matches neither case, an empty body is written
            // with the usual content type.
            if (ValidateAccess(context))
            {
                QueryParams queryParams = GetQueryParams(context);

                switch (queryParams.EntityType)
                {
                    case HtmlHelper.EntityEnum.ActivityItem:
                        result = ActivityTrackingLog.Web.Helpers.HtmlHelper.Render<ActivityItem>(
                            queryParams.ViewType, queryParams.ReportType, queryParams.EmbedStyles, queryParams.PageIndex,
                            queryParams.PageSize, queryParams.Columns, queryParams.UserId);
                        break;
                    case HtmlHelper.EntityEnum.UserAgentItem:
                        result = ActivityTrackingLog.Web.Helpers.HtmlHelper.Render<UserAgentItem>(
                            queryParams.ViewType, queryParams.ReportType, queryParams.EmbedStyles, queryParams.PageIndex,
                            queryParams.PageSize, queryParams.Columns, queryParams.UserId);
                        break;
                }
            }

            context.Response.ContentType = GetContentType();
            context.Response.ContentEncoding = Encoding.Default;
            context.Response.Write(result);
            // Ends the response right after the report, so nothing else is appended.
            context.Response.End();
        }

        /// <summary>
        /// Extract params from HttpContext.Request and assign them to an object
        /// </summary>
        protected virtual QueryParams GetQueryParams(HttpContext context)
        {
            return new QueryParams(context);
        }

        /// <summary>
        /// Response content type
        /// </summary>
        protected abstract string GetContentType();

        /// <summary>
        /// Authentication before accessing analytics data
        /// </summary>
        protected abstract bool ValidateAccess(HttpContext context);
    }
}
