/*
 * Contract for a report renderer: callers set the report URL, theme embedding, user filter, paging
 * and columns, then call RenderContent.
 */
using ActivityTrackingLog.Web.Utils;

namespace ActivityTrackingLog.Web.Helpers.ViewEngines
{
    internal interface IViewEngine
    {
        string ReportBaseUrl { get; set; }
        bool EmbedThemeStyles { get; set; }
        string UserId { get; set; }
        int PageIndex { get; set; }
        int PageSize { get; set; }
        ColumnData[] Columns { get; set; }

        string RenderContent();
    }
}
