using System.Web;
using ActivityTrackingLog.Configuration;

namespace ActivityTrackingLog.Web.Handlers
{
    /// <summary>
    /// Serves the reports as JSON while the api section is enabled; with LocalOnly set, only to
    /// local requests.
    /// </summary>
    internal class ApiAnalyticsHandler : BaseAnalyticsHandler
    {
        protected override string GetContentType()
        {
            return "application/json";
        }

        protected override bool ValidateAccess(HttpContext context)
        {
            return Config.Api.Enabled && (!Config.Api.LocalOnly || context.Request.IsLocal);
        }
    }
}
