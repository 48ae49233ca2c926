/*
 * Renders the chart report. The control renderer supplies the chart control template and list
 * styles. It also builds an HTML table for the current page of GetFlatList rows, with one header
 * per column plus an empty trailing last column. The page renderer reuses all of this with the
 * Page view type and the chart page template.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using System.Web.Script.Serialization;
using ActivityTrackingLog.Utils;
using ActivityTrackingLog.Data;

namespace ActivityTrackingLog.Web.Helpers.ViewEngines
{
    internal class ChartControlRenderer<T> : BaseRenderer<T> where T : class
    {
        public ChartControlRenderer()
            : base(HtmlHelper.ViewTypeEnum.Control, HtmlHelper.ReportTypeEnum.Chart)
        {
        }

        public ChartControlRenderer(HtmlHelper.ViewTypeEnum viewType)
            : base(viewType, HtmlHelper.ReportTypeEnum.Chart) { }

        public override string GetContentTemplate()
        {
            return ResourceHelper.GetChartControlHtml();
        }

        public override string GetStylesBody()
        {
            string str = ResourceHelper.GetListLayoutStyles();
            // Theme styles are appended only when EmbedThemeStyles is set.
            if (EmbedThemeStyles)
                str += ResourceHelper.GetListThemeStyles();
            return str;
        }

        public override string GetContentBody(out int totalRecords, out string navigationControls)
        {
            // This renderer produces no navigation controls.
            navigationControls = string.Empty;
            string bodyTemplate = "<table class=\"content\"><thead>{0}</thead><tbody>{1}</tbody></table>";
            string headerColumns = BuildTableHeader();
            headerColumns += "<th class=\"last_column\"></th>";
            string[][] rows = _logRepository.GetFlatList<T>(UserId, PageIndex, PageSize, Columns, out totalRecords);

            IEnumerable<string> dataRows = rows.Select(item =>
            {
                string row = "<tr>";
                // Values are HTML-encoded so stored text renders as text, not as markup.
                item.ToList().ForEach(value => row += "<td>" + HttpUtility.HtmlEncode(value) + "</td>");
                row += "<td class=\"last_column\"></td>";
                row += "</tr>";
                return row;
            });
            string[] strRows = dataRows.ToArray();

            // Aggregate throws on an empty sequence, hence the length check; with no rows the
            // tbody is empty.
            string bodyRows = (strRows.Length > 0 ? strRows.Aggregate((c, n) => c + n) : "");
            return String.Format(bodyTemplate, headerColumns, bodyRows);
        }
    }

    
    internal class ChartPageRenderer<T> : ChartControlRenderer<T> where T : class
    {
        public ChartPageRenderer()
            : base(HtmlHelper.ViewTypeEnum.Page)
        {
        }

        public override string GetContentTemplate()
        {
            return ResourceHelper.GetChartPageHtml();
        }
    }


}
