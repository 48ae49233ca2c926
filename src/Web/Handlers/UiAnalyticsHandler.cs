using System.Web;
using ActivityTrackingLog.Configuration;

namespace ActivityTrackingLog.Web.Handlers
{
    /// <summary>
    /// Serves the reports as HTML while the ui section is enabled.
    /// </summary>
    internal class UiAnalyticsHandler : BaseAnalyticsHandler
    {
        protected override string GetContentType()
        {
            return "text/html";
        }

        protected override bool ValidateAccess(HttpContext context)
        {
            return Config.Ui.Enabled;
        }
    }
}
